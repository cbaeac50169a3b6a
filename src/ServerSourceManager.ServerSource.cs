/*
 * A ServerSource names a server by Key and refers, by serialized index, to one Uri in the
 * ServerSourceManager singleton's runtime UriList. Every derived property reads through that Uri.
 * With no list or an index past its end, the getters fall back to null, port 0 or scheme "http",
 * and setting CurrentUri does nothing.
 */
using UnityEngine;

using System;
using System.Linq;

using Renmeto.UnityEngine;

using AlbeRex.Extensions;

public partial class ServerSourceManager
{
	[Serializable]
	public class ServerSource
	{
		public ServerSource() {}
		public ServerSource( string key )
		{
			this._Key = key;
		}
		
		[SerializeField][HideInInspector] private int _SpecifyUriIdx;
		/// <summary>
		/// A source built with the parameterless constructor keeps the key "Default".
		/// </summary>
		[SerializeField][HideInInspector] private string _Key = "Default" ;
		
		/// <summary>
		/// The setter replaces the shared list entry itself, so every source holding the same index
		/// sees the new Uri.
		/// </summary>
		public Uri CurrentUri { get { return ( ServerSourceManager.Instance.UriList != null && SpecifyUriIdx < ServerSourceManager.Instance.UriList.Count ) ? ( ServerSourceManager.Instance.UriList[ SpecifyUriIdx ] ) : ( null ); } set { if( ServerSourceManager.Instance.UriList != null && SpecifyUriIdx < ServerSourceManager.Instance.UriList.Count ) { ServerSourceManager.Instance.UriList[ SpecifyUriIdx ] = value; } } }
		
		public string AbsoluteUri { get { return ( CurrentUri != null ) ? ( CurrentUri.AbsoluteUri ) : ( null ); } }
		
		public string Host { get { return ( CurrentUri != null ) ? ( CurrentUri.Host ) : ( null ); } }
		public int Port { get { return ( CurrentUri != null ) ? ( CurrentUri.Port ) : ( 0 ); } }
		public string Scheme { get { return ( CurrentUri != null ) ? ( CurrentUri.Scheme ) : ( "http" ); } }
		public string Root { get { return ( CurrentUri != null ) ? ( CurrentUri.IndexPath() ) : ( null ); } }
		
		public string Key { get { return this._Key; } }
		
		public int SpecifyUriIdx { get { return this._SpecifyUriIdx; } }
	}
}
