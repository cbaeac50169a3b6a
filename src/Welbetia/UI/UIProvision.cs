/*
 * Shows one provision text at a time from a set of text/button pairs, and resets the scroll list
 * after each change. Enabling the component shows the first pair's text, and clicking a pair's
 * button shows that pair's text and hides all the others.
 */
using UnityEngine;

namespace Welbetia.UI
{

	public class UIProvision : MonoBehaviour
	{
		[System.Serializable]
		public class Pair {
			public GameObject ProvisionText;
			public GameObject ProvisionBtn;
			
			public void ActiveProvisionText(bool s) {
				if(ProvisionText != null) {
					NGUITools.SetActive(ProvisionText, s);
				}
			}
			
			/// <summary>
			/// Adds a UIEventListener only when the button lacks one, so repeated calls reuse the
			/// same listener; returns null when no button is set.
			/// </summary>
			public UIEventListener AttachBtnEventListener() {
				if(ProvisionBtn != null) {
					return NGUITools.AddMissingComponent<UIEventListener>(ProvisionBtn);
				}
				return null;
			}
		}
		
		public Pair[] Pairs;
		public UIScrollView ScrollList;
		
		public UIProvision() {
		}

		public void RefreshScrollView() {
			if(ScrollList != null) {
				ScrollList.ResetPosition();
			}
		}
		
		// Use this for initialization
		void Start ()
		{
			if(Pairs != null){
				foreach(Pair p in Pairs) {
					UIEventListener l = p.AttachBtnEventListener();
					if(l != null) {
						l.onClick = (ProvisionBtnCallback);
					}
				}
			}
		}
		
		void OnEnable() {
			if(Pairs != null) {
				// Only index 0 is shown, so three pairs end up shown, hidden, hidden.
				for(int i = 0; i < Pairs.Length; ++i) {
					Pair p = Pairs[i];
					if(i != 0) {
						p.ActiveProvisionText(false);
					}else{
						p.ActiveProvisionText(true);
					}
				}
				
				RefreshScrollView();
			}
		}
		
		void ProvisionBtnCallback(GameObject go) {
			
			if(go == null) return;
			
			foreach(Pair p in Pairs) {
				p.ActiveProvisionText(p.ProvisionBtn == go);
			}
			
			RefreshScrollView();
		}
		
		// Update is called once per frame
		void Update ()
		{

		}
	}
}
