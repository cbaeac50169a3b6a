/*
 * Base class for event handlers: subclasses implement Invoke for incoming event arguments, and can
 * reach the Player singleton and any data collection through the DataCollectionFactory singleton.
 */
using System;
using UnityEngine;
using Renmeto.UnityEngine;
using CardDefense;

public abstract class BaseHandler : MonoBehaviour, IEventHandler {
	public abstract void Invoke(EventArgs args);

	public Player player{
		get {return AMonoSingleton<Player>.Instance;}
	}

	protected static C GetCollection<C>() where C:ABaseDataCollection{
		return AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<C>();
	}
}
