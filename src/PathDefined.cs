/*
 * Maps lookup keys to path strings through the singleton Instance. It holds two string pools and a
 * list of Path entries that refer into them by index. The Add methods grow the pools, rejecting
 * null, empty and case-insensitive duplicates with a warning and false. FindPath and Value match a
 * key without regard to case and return the first matching entry, or its path string.
 */
using UnityEngine;
using AlbeRex;

using System;
using System.Linq;
using System.Collections.Generic;

using Renmeto.UnityEngine;

[Prefab( "Prefabs/" + PathDefined.SELFNAME ) ]
public partial class PathDefined : AMonoSingleton< PathDefined >
{
	public const string SELFNAME = "PathDefined";
	
	[SerializeField] private List< PathDefined.Path > _PathList;
	
	[HideInInspector][SerializeField] private List< string > _PathValueCollection = new List<string>();
	[HideInInspector][SerializeField] private List< string > _KeyValueCollection = new List<string>();
	
	/// <summary>
	/// ToArray returns a copy, so changing the returned array leaves the pools untouched.
	/// </summary>
	public static string[] Keys { get { return Instance.KeyValueCollection.ToArray(); } }
	public static string[] Paths { get { return Instance.PathValueCollection.ToArray(); } }
	
	public List< PathDefined.Path > PathList { get { return this._PathList; } }
	
	public List< string > PathValueCollection { get { return this._PathValueCollection; } }
	public List< string > KeyValueCollection { get { return this._KeyValueCollection; } }
	
	public bool AddKeyValueOnSafe( string key )
	{
		if( string.IsNullOrEmpty( key ) == false && this._KeyValueCollection != null )
		{
			// The comparison uses a lowercased copy of the whole pool on each call, so "Foo" is
			// rejected once "foo" is present, while the stored entry keeps its original case.
			List< string > lower_list = _KeyValueCollection.Select(s => s.ToLower()).ToList();
			
			if( lower_list.Contains( key.ToLower() ) == false ) {
				this._KeyValueCollection.Add( key );
				return true;
			}
			else {
				Debug.LogWarning(string.Format("{0}::AddKeyValueOnSafe - key '{1}' has exist",
											   this.ToString(),
											   key));
			}
		}
		else {
			Debug.LogWarning(string.Format("{0}::AddKeyValueOnSafe - fail",
										   this.ToString()));
		}
		
		return false;
	}
	
	public bool AddPathValueOnSafe( string path )
	{
		// Same rules as for keys, applied to the path pool.
		if( string.IsNullOrEmpty( path ) == false && this._PathValueCollection != null )
		{
			List< string > lower_list = _PathValueCollection.Select(s => s.ToLower()).ToList();
			
			if( lower_list.Contains( path.ToLower() ) == false ) {
				this._PathValueCollection.Add( path );
				return true;
			}
			else {
				Debug.LogWarning(string.Format("{0}::AddPathValueOnSafe - path '{1}' has exist",
											   this.ToString(),
											   path));
			}
		}
		else {
			Debug.LogWarning(string.Format("{0}::AddPathValueOnSafe - fail",
										   this.ToString()));
		}
		
		return false;
	}
	
	public PathDefined.Path FindPath( string key )
	{
		if( string.IsNullOrEmpty( key ) == false ) {
			
			// Lowercasing both sides makes the match case-insensitive. List.Find returns the first
			// matching entry when several share a key.
			key = key.ToLower();
			
			// A Path whose key index is out of range has a null KeyValue, and is skipped here.
			return this.PathList.Find( p => p.KeyValue != null && p.KeyValue.ToLower() == key );
		}
		
		return null;
	}
	
	/// <summary>
	/// Null means either no entry matched or the matched entry's path index is out of range.
	/// </summary>
	public string FindValue( string key )
	{
		var prefab = FindPath( key );
		
		return ( prefab != null ) ? prefab.PathValue : null;
	}
	
	public static Path Find( string key ) { return Instance.FindPath( key ); }
	
	public static string Value( string key ) { return Instance.FindValue( key ); }
}
