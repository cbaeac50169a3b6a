/*
 * Keeps the server endpoint list in two parallel forms: _UrlCollection holds serialized URL
 * strings, and mUriList holds the Uri objects Awake parses from them. At most one Uri per
 * authority is kept. ServerSource entries refer into mUriList by index, Master is the first
 * source, and Find matches a source's key exactly and case-sensitively. The static add and remove
 * helpers always act on Instance and update both lists together. A removal shifts later Uris down,
 * so sources indexing past it then resolve to a different Uri.
 */
using UnityEngine;
using AlbeRex.Extensions;

using System;
using System.Linq;
using System.Collections.Generic;

using Renmeto.UnityEngine;

[Prefab( "Prefabs/" + ServerSourceManager.SELFNAME ) ]
public partial class ServerSourceManager : AMonoSingleton< ServerSourceManager >
{
	public const string SELFNAME = "ServerSourceManager";
	public static string[] AuthorityStrings { get { return Instance.UriList.Select( uri => uri.Authority ).ToArray(); } }
	
	private List< Uri > mUriList = new List<Uri>();
	
	[SerializeField] private List< ServerSource > _ServerSourceList;
	
	/// <summary>
	/// Without serialized data, the list starts with localhost.
	/// </summary>
	[HideInInspector][SerializeField] private List< string > _UrlCollection = new List<string> { "http://localhost" };
	
	public List< Uri > UriList { get { return this.mUriList; } }
	
	public List< ServerSource > ServerSourceList { get { return this._ServerSourceList; } }
	
	public static ServerSource Master { get { return (Instance._ServerSourceList != null && Instance._ServerSourceList.Count > 0) ? Instance._ServerSourceList[0] : null; } }
	
	void Awake()
	{
		ResetUriList();
	}
	
	/// <summary>
	/// Only URLs not yet parsed are added, so calling this again adds nothing new. URLs that fail
	/// to parse, or that share an authority with an existing Uri, are skipped but stay in
	/// _UrlCollection.
	/// </summary>
	public void ResetUriList()
	{
		if( this._UrlCollection != null && this.mUriList != null ) {
			
			for( int idx = 0; idx < this._UrlCollection.Count; idx++ ) {
				
				string url = this._UrlCollection[ idx ];
				
				Uri uri = this.mUriList.Find( u => u.OriginalString == url );
				
				if( uri == null ) {
					
					ServerSourceManager.AddUriOnSafe( url );
				}
			}
		}
		else {
			Debug.LogWarning(string.Format("{0}::ResetUriList - fail",
										   this.ToString()));
		}
	}
	
	public static bool AddUriOnSafe( string url )
	{
		if( string.IsNullOrEmpty( url ) == false ) {
			
			try {
				
				// A malformed URL makes the Uri constructor throw; that is caught, logged and
				// reported as false.
				return AddUriOnSafe( new Uri( url ) );
			}
			catch( System.Exception e ) {
				
				Debug.LogWarning( string.Format( "Exception => {0}", e.Message ) );
				
				Debug.LogWarning(string.Format("{0}::AddUriOnSafe - input new host '{1}' is incorrect",
											   typeof(ServerSourceManager).Name,
											   url));
			}
		}
		
		return false;
	}
	
	public static bool AddUriOnSafe( Uri uri )
	{
		if( uri != null ) {
			
			Uri find_uri = ServerSourceManager.Instance.UriList.Find( i => i.Authority == uri.Authority );
			
			if( find_uri == null && ServerSourceManager.Instance.UriList.Contains( uri ) == false ) {
				
				ServerSourceManager.Instance.UriList.Add( uri );
				
				if( ServerSourceManager.Instance._UrlCollection.Contains( uri.OriginalString ) == false ) {
					
					ServerSourceManager.Instance._UrlCollection.Add( uri.OriginalString );
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public static bool RemoveUriOnSafe( string url )
	{
		if( string.IsNullOrEmpty( url ) == false ) {
			
			Uri find_uri = ServerSourceManager.Instance.UriList.Find( u => u.OriginalString == url );
			
			if( find_uri != null ) {
				
				// The Uri is removed first, so a false result can still mean it left UriList while
				// its string was not found in _UrlCollection.
				return ServerSourceManager.Instance.UriList.Remove( find_uri ) && ServerSourceManager.Instance._UrlCollection.Remove( url );
			}
		}
		
		return false;
	}
	
	public static bool RemoveUriOnSafe( Uri uri )
	{
		if( uri != null && ServerSourceManager.Instance.UriList.Contains( uri ) ) {
			
			return ServerSourceManager.Instance.UriList.Remove( uri ) && ServerSourceManager.Instance._UrlCollection.Remove( uri.OriginalString );
		}
		
		return false;
	}
	
	public ServerSource Find( string key )
	{
		if( string.IsNullOrEmpty( key ) == false && this.ServerSourceList != null ) {
			
			return ServerSourceList.Find( s => s.Key == key );
		}
		
		return null;
	}
	
	public static ServerSource FindSource( string key ) { return ServerSourceManager.Instance.Find( key ); }
	
}
