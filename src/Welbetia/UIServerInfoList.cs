using UnityEngine;
using Renmeto;
using Renmeto.UnityEngine;
using CardDefense;
using AlbeRex;

namespace Welbetia
{
	/// <summary>
	/// Fills a scroll box with one UIServerInfo per server in ServerListTable, reusing existing
	/// elements before creating new ones, and binds the recommended entry to the newest server.
	/// Every entry gets OnEachServInfoClick, so a single handler receives all the clicks.
	/// </summary>
	public class UIServerInfoList : AMonoBase
	{
		#region UI Binding
		public ExampleScrollViewBox ScrollViewBox;
		public UIServerInfo RecommendServInfo;
		#endregion UI Binding
		
		public UIServerInfo.OnClickSerInfoDelegate OnEachServInfoClick;


		void Start()
		{
			if (!ServerListTable.IsAwake)
				ServerListTable.Init();

			if (ScrollViewBox != null) {
				ScrollViewBox.Clear();	
			}
			
			RepositionNow = true;
		}

		void OnEnable()
		{
			RepositionNow = true;
		}
		
		/// <summary>
		/// Reassigns the current OnEachServInfoClick to every element, so a handler set after the
		/// list was built also reaches the entries already in it.
		/// </summary>
		public void UpdateServInfoClick()
		{
			BetterList<Transform> elems = ScrollViewBox.GetElementBetterList(true);
			if(elems != null) {
				for(int i = 0; i < elems.size; i++) {
					Transform t = elems[i];
					UIServerInfo uis = t.GetComponent<UIServerInfo>();
					if(uis != null) {
						uis.OnClick = OnEachServInfoClick;
					}
				}
			}
		}
		
		public override void Reposition ()
		{
			ServerListTable.Item[] items = ServerListTable.Instance.GetServItems(false);	
			
			if(ScrollViewBox != null) {
				// All elements are hidden first, and only the first items.Length are shown again;
				// with 5 pooled elements and 3 servers, elements 3 and 4 stay hidden instead of
				// being destroyed.
				ScrollViewBox.SetAllElementActive(false);
				
				UIServerInfo uis = null;
				for(int i = 0; i < items.Length; i++) {
					ServerListTable.Item cli = items[i];
					Transform t = ScrollViewBox.GetElement(i);
					if(t == null) {
						uis = UIServerInfo.Create();
						if(uis != null) {
							t = uis.transform;
						}

						ScrollViewBox.AddElement(t);
					}else{
						uis = t.GetComponent<UIServerInfo>();
					}
					
					NGUITools.SetActive(t.gameObject, true);
					
					uis.Bind(cli);
					uis.OnClick = OnEachServInfoClick;
				}
				
				ScrollViewBox.Refresh(false);
			}

			if(RecommendServInfo != null) {
				RecommendServInfo.Bind(ServerListTable.Instance.GetNewestItem());
			}
		}
	}
}
