using System;
using UnityEngine;

namespace CardDefense{
	public static class UITextureExtension
	{
		/// <summary>
		/// An empty or null path leaves the texture untouched. The loaded texture is looked up by
		/// the key derived from the path, not the raw path.
		/// </summary>
		public static void AsyncLoad( this global::UITexture currentUITexture, string newTexturePath, LoadType assetType=LoadType.FromCache  )
		{
			if( String.IsNullOrEmpty( newTexturePath ) )
				return;
			
			FileLoader.OnResponseDelegate responseDelegate = delegate(WWW www)
			{
				string key = FileManager.PathToKey( newTexturePath );
				
				Texture2D newTexture = FileLoader.Load<Texture2D>(key);
				
				if( newTexture == null )
				{
					return;
				}
				
				currentUITexture.mainTexture = newTexture;
			};
			
			FileLoader.CheckAndRequest( newTexturePath , responseDelegate, assetType );
		}
	}
}
