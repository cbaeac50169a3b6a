/*
 * Platform-neutral clipboard contract that sets text directly and hands read text to a callback.
 */
using System;

public interface ITextClipboard
{
	void SetClipboard(string text);
	void GetClipboard(Action<string> callback);
}
