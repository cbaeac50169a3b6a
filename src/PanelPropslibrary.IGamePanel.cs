/*
 * Implements IGamePanel explicitly by forwarding each member (the three coroutine starters,
 * gameObject, IsInitialized and Init) to the panel's own inherited member of the same name.
 * Callers that hold only the interface reach the panel's own behaviour this way.
 */
using UnityEngine;
using System.Collections;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI;

using CardDefense;

public partial class PanelPropslibrary : BaseGamePanel<PanelPropslibrary>
{
	Coroutine IGamePanel.StartCoroutine(System.Collections.IEnumerator routine)
	{
		return StartCoroutine(routine);
	}

	Coroutine IGamePanel.StartCoroutine(string methodName)
	{
		return StartCoroutine(methodName);
	}

	Coroutine IGamePanel.StartCoroutine(string methodName, object parameter)
	{
		return StartCoroutine(methodName, parameter);
	}

	GameObject IGamePanel.gameObject
	{
		get
		{
			return gameObject;
		}
	}

	bool IGamePanel.IsInitialized
	{
		get
		{
			return IsInitialized;
		}
	}

	void IGamePanel.Init()
	{
		Init();
	}
}
