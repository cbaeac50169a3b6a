/*
 * One selectable server entry. Bind copies a server list item's name and status and keeps the item
 * in Parameter, Reposition writes them to the label and the state objects, and a click passes this
 * entry to the OnClick delegate. The click hook is added on enable and removed on disable.
 * BindNetwork makes the bound item's address the current network target.
 */
using System;
using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;
using Renmeto.UnityEngine.Extensions;

namespace Welbetia
{

	[RequireComponent(typeof(BoxCollider))]
	public class UIServerInfo : AMonoBase
	{
		public delegate void OnClickSerInfoDelegate(UIServerInfo servinfo);

		#region UI Binding
		[SerializeField]
		GameObject[] States;
		[SerializeField]
		UILabel ServNameLabel;
		#endregion

		private string _ServName;
		private CardDefense.ServerListTable.ServState _ServState;
		
		public OnClickSerInfoDelegate OnClick;

		public string ServName
		{
			// While a label is assigned, this reads the label's text, so a name set after the last
			// Reposition is not returned yet.
			get{ return ServNameLabel != null ? ServNameLabel.text : _ServName; }
			set{ _ServName = value; RepositionNow = true; }
		}
		
		public CardDefense.ServerListTable.ServState ServState
		{
			get{ return  _ServState; }
			set{ _ServState = value; RepositionNow = true; }
		}

		void OnEnable()
		{
			SetClickEvent(new EventDelegate.Callback(EventClick));
		}
		
		void OnDisable()
		{
			UnsetClickEvent();
		}

		public override void Reposition ()
		{
			if(ServNameLabel != null) {
				ServNameLabel.text = _ServName;
			}
			
			// The state value minus one picks the state object to show, and anything below zero is
			// clamped to the first object; an enum value of 3 shows States[2] and hides the rest.
			int i = (int)_ServState - 1;
			if(i < 0) i = 0;
			
			if(States != null) 
			{
				for(int ii=0; ii<States.Length; ++ii)
				{
					GameObject go = States[ii];
					if(go != null){
						if(ii == i) {
							NGUITools.SetActive(go, true);
						}else{
							NGUITools.SetActive(go, false);
						}
					}
				}
			}
		}

		public override string ToString ()
		{
			return String.Format ("[{0}: ServName={1}, ServState={2}]", GetType ().Name, ServName, ServState);
		}


		public override void Clear()
		{
			OnClick = null;
			ServName = "Unknow";
			ServState = CardDefense.ServerListTable.ServState.Normal;

			base.Clear();
		}

		/// <summary>
		/// A null item leaves the name and state as they were but still sets Parameter to null, so
		/// GetServInfoItem then returns null.
		/// </summary>
		public void Bind(CardDefense.ServerListTable.Item servListItem)
		{
			if(servListItem != null) {
				ServName = servListItem.serverName;
				ServState = servListItem.status;
			}

			Parameter = servListItem;
		}

		public CardDefense.ServerListTable.Item GetServInfoItem()
		{
			if(Parameter != null && Parameter is CardDefense.ServerListTable.Item) {
				return Parameter as CardDefense.ServerListTable.Item;
			}

			return null;
		}


		/// <summary>
		/// Does nothing when no item is bound. When the item's host cannot be turned into a
		/// UriBuilder, it logs an error and leaves the current network address unchanged.
		/// </summary>
		public void BindNetwork()
		{
			CardDefense.ServerListTable.Item item = GetServInfoItem();
			if(item != null) {
				System.UriBuilder builder = item.GetUriBuilder();
				if(builder != null) {
					Debug.Log(string.Format("{0}::BindNetwork - {1}", 
					                        this, 
					                        item));
					
					CardDefense.Network.CurrentUriBuilder = builder;
				}else{
					Debug.LogError(string.Format("{0}::BindNetwork - can't parse host '{1}'", 
					                             this,
					                             item.host));
				}
			}			
		}

		#region NGUI Event Click
		protected void EventClick () 
		{
			if(OnClick != null) {
				OnClick(this);
			}
		}
		#endregion NGUI Event Click

		#region NGUI Click event
		protected void SetClickEvent(EventDelegate.Callback callback)
		{
			SetClickEvent(new EventDelegate(callback));
		}
		/// <summary>
		/// A UIButton takes priority over a UIEventTrigger; when neither component is present, the
		/// click is not hooked up at all.
		/// </summary>
		protected void SetClickEvent(EventDelegate ed)
		{
			UIButton btn = gameObject.GetComponent<UIButton>();
			if(btn != null) {
				btn.AddClickEvent(ed);
				return;
			}

			UIEventTrigger evTrigg = gameObject.GetComponent<UIEventTrigger>();
			if(evTrigg != null) {
				evTrigg.Add(EventTriggerBehavior.Click, ed);
				return;
			}			
		}

		/// <summary>
		/// Uses the same component choice as SetClickEvent, so the callback is removed from the
		/// same list it was added to.
		/// </summary>
		protected void UnsetClickEvent()
		{
			UIButton btn = gameObject.GetComponent<UIButton>();
			if(btn != null) {
				btn.RemoveClickEvent(new EventDelegate.Callback(EventClick));
				return;
			}

			UIEventTrigger evTrigg = gameObject.GetComponent<UIEventTrigger>();
			if(evTrigg != null) {
				evTrigg.Remove(EventTriggerBehavior.Click, new EventDelegate.Callback(EventClick));
				return;
			}			
		}
		#endregion NGUI Click event

		#region Static Create Method
		public static UIServerInfo Create()
		{
			return UnityUtil.Create<UIServerInfo>("Game/Login/ServerInfo");
		}
		#endregion Static Create Method
	}
}
