/*
 * Implements the text clipboard interface for iOS, deriving from BaseIOSBinding.
 */
using System;

public class TextClipboardIOSBinding : BaseIOSBinding, ITextClipboard
{
	public TextClipboardIOSBinding()
	{

	}

	public void SetClipboard(string text)
	{

	}

	public void GetClipboard(Action<string> callback)
	{

	}
}
