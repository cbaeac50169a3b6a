using UnityEngine;

namespace CardDefense{
	public static class UISpriteExtension
	{
		/// <summary>
		/// The atlas and sprite name are applied only once the request responds; nothing changes if
		/// the atlas fails to load.
		/// </summary>
		public static void AsyncLoad( this global::UISprite currentUISprite, string newSpriteName, string newAtlasPath )
		{
			FileLoader.OnResponseDelegate responseDelegate = delegate(WWW www)
			{
				global::UIAtlas newAtlas = FileLoader.Load<global::UIAtlas>(newAtlasPath);
				
				if( newAtlas == null )
				{
					return;
				}
				
				currentUISprite.atlas = newAtlas;
				currentUISprite.spriteName = newSpriteName;
			};
			
			FileLoader.CheckAndRequest( newAtlasPath , responseDelegate , LoadType.FromCache);	
		}
	}
}
