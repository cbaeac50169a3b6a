using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;

namespace CardDefense
{
	public abstract class MainBase : MonoBehaviour
	{
		protected bool _HasBind 			= false;
		protected bool _IsInitialized 		= false;
		public object Parameter;
		
		protected List<GameObject> _PrefabsCloneList = new List<GameObject>();
		
		public UISprite Background
		{
			get; 
			protected set;
		}
		
		public Transform Target
		{
			get{ return transform; }
		}
		
		public Transform Parent
		{
			get{ return transform.parent; }
		}

		public List<GameObject> PrefabsCloneList 
		{
			get{ return _PrefabsCloneList; }
		}
		
		public bool HasBind
		{
			get{ return _HasBind; }
		}
		
		public bool IsInitialized
		{
			get{ return _IsInitialized; }
		}
		
		protected C GetCollection<C> () where C : ABaseDataCollection
		{
			return DataCollectionFactory.Instance.GetDataCollection<C>();
		}
		
		protected PlayerData playerData
		{
			get{ return DataCollectionFactory.CurrentPlayerData; }
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected virtual void Awake()
		{
			name = ToString();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected IEnumerator Start()
		{
			yield return StartCoroutine(Load());

			/* 
			 * @remind!! GameObject.Start() will be the run in first frame and leader to
			 *           some bugs when vector loading.So we have to wait for 1 frame 
			 *           until loading completed.
			 */
			RealStart();
			yield return new WaitForEndOfFrame();
			
			_IsInitialized = true;	
			
			//After initialized, bind
			Bind();
		}

		public GameObject AddPrefabs(string resource)
		{
			if(!string.IsNullOrEmpty(resource)) {
				GameObject go = gameObject.AddChild(resource);
				if(go != null) {
					// Every clone is recorded so that subclasses can reach the prefabs they added.
					_PrefabsCloneList.Add(go);
					// The name prefix up to and including the first underscore is removed, e.g.
					// "01_Panel" becomes "Panel"; names without an underscore stay the same.
					int sIndex = go.name.IndexOf("_");
					if(sIndex > -1) {
						go.name = go.name.Substring(sIndex + 1, go.name.Length - (sIndex + 1));
					}
					
					return go;
				}
			}
			
			return null;
		}
		
		public virtual void Refresh()
		{
		}
		
		#region Bind
		protected abstract void _Bind ();
		
		public void Bind()
		{
			// HasBind is only set after _Bind returns, so it stays false if _Bind throws.
			_Bind ();
			_HasBind = true;
		}
		
		protected abstract void RealStart();
		
		public abstract IEnumerator Load();
		
		/// <summary>
		/// The clear values and variables won't be removed.
		/// </summary>
		public virtual void Clear()
		{

		}
		
		/// <summary>
		/// The reset and rebind everything.
		/// </summary>
		public virtual void Reset()
		{
			// Reset runs Clear before Bind so that the new binding starts from cleared values.
			Clear();
			Bind();
		}
		#endregion Bind
	}
}
