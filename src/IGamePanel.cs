using System.Collections;
using UnityEngine;

/// <summary>
/// A game screen that the screen switch (TransformHandler, PlayTransform) initialises, shows,
/// hides and refreshes, and whose coroutines it runs; isFullyDone is true once the screen is
/// ready to be seen.
/// </summary>
public interface IGamePanel
{
	void Init();
	void Show();
	void Hide();
	void Refresh();
	bool IsInitialized { get; }
	bool isFullyDone { get; }
	GameObject gameObject { get; }
	Coroutine StartCoroutine(IEnumerator routine);
	Coroutine StartCoroutine(string methodName);
	Coroutine StartCoroutine(string methodName, object parameter);
}
