/*
 * Shows one banner from NewsTable and acts on a click. A named linkFunction is invoked by
 * reflection on a GotoPanel component; otherwise webLink is opened.
 */
using System.Reflection;
using UnityEngine;

namespace CardDefense
{
	public class LinkListItem : MonoBehaviour
	{
		public UITexture Banner;

		private NewsTable.Item mItemData;

		/// <summary>
		/// The click handler goes on the whole GameObject, but only when Banner is assigned.
		/// </summary>
		protected void Start()
		{
			if ( Banner != null )
			{
				UIEventListener.Get(gameObject).onClick = OnBannerClick;
			}
		}

		public NewsTable.Item ItemData
		{
			get
			{
				return mItemData;
			}
			set
			{
				mItemData = value;
				// A null or empty banner name loads nothing; otherwise the texture is fetched from
				// the internet under "textures/".
				SetBanner(value.banner);
			}
		}

		// Banner 相關
		private void SetBanner(string bannerString)
		{
			if (Banner == null)
			{
				return;
			}
			if (string.IsNullOrEmpty(bannerString))
			{
				return;
			}
			Banner.AsyncLoad("textures/" + bannerString, LoadType.FromInternet);
		}

		/// <summary>
		/// linkFunction takes priority when both fields are set.
		/// </summary>
		private void OnBannerClick(GameObject go)
		{
			if (!Utils.IsBlank(ItemData.linkFunction))
			{
                GotoUI();
			}
			else if (!Utils.IsBlank(ItemData.webLink))
			{
				OpenURLButton.OpenURL(ItemData.webLink);
			}
		}

		/// <summary>
		/// GotoPanel is added if missing. linkFunction must name a public method on it, which is
		/// called with functionId as its only argument; an unknown name does nothing.
		/// </summary>
		private void GotoUI()
		{
			var item = NGUITools.AddMissingComponent<GotoPanel> (gameObject);
			MethodInfo mf = item.GetType ().GetMethod (ItemData.linkFunction);
			if (mf == null) 
			{
				return;
			}
			mf.Invoke (item, new object[]{ItemData.functionId});
		}
	}
}
