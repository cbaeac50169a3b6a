/*
 * Loads game assets by resource path and keeps them in a pool keyed by path. A request either
 * loads at once from Resources, or queues a LoadRequest that Update starts as a coroutine; the
 * coroutine gets an asset bundle through FileManager or a WWW download and pools its main asset or
 * texture. Callbacks wait on a request and run when it reaches Finished, or straight away if it
 * already has. Static counts of Null and Finished requests are kept in step by the loadState
 * setter, and by hand wherever requests are removed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Renmeto.UnityEngine;
using AlbeRex;
using Object = UnityEngine.Object;

namespace CardDefense
{
	public class FileLoader : MonoSingleton<FileLoader> , IWaitProcessor
	{
		public delegate void					OnResponseDelegate( WWW www );
		/// <summary>
		/// One pending or completed download, shared by every caller that asks for the same URI,
		/// with the callbacks still waiting on it.
		/// </summary>
		public class LoadRequest
		{
			private LoadState mLoadState;
			private Queue<OnResponseDelegate> mOnResponseQueue = new Queue<OnResponseDelegate>();
			public float loadStateChanged;
			public string resPath;
			public string resourceRoot;
			public Uri uri;
			public WWW www;
			public string error;
			public Stopwatch stopwatch;
			public LoadType assetType;

			public LoadRequest( Uri pUri )
			{
				uri = pUri;
				if( uri == null )
				{
					UnityEngine.Debug.LogError( string.Format( "{0} - uri error", this ) );
				}
			}

			public string path
			{
				get { return uri == null ? null : uri.OriginalString; }
			}

			/// <summary>
			/// Each change moves one unit between the static counters: leaving Null or Finished
			/// decrements that count and entering one increments it. Setting the same state again
			/// returns early, so the counts are never bumped twice. Update reads nullStateCount to
			/// decide whether to scan for work.
			/// </summary>
			public LoadState loadState
			{
				get { return mLoadState; }
				set
				{
					if( mLoadState == value )
						return;

					if( mLoadState == LoadState.Null )
					{
						--nullStateCount;
					}
					else if( mLoadState == LoadState.Finished )
					{
						--finishedStateCount;
					}

					if( value == LoadState.Null )
						++nullStateCount;
					else if( value == LoadState.Finished )
						++finishedStateCount;

					mLoadState = value;
					// Real time is used so the stamp keeps advancing while Time.timeScale is zero.
					loadStateChanged = Time.realtimeSinceStartup;
				}
			}

			public Queue<OnResponseDelegate> onResponseQueue
			{
				get { return mOnResponseQueue; }
			}

			/// <summary>
			/// Unload(true) also destroys objects already loaded from the bundle, so anything
			/// pooled from this request's bundle goes with it. Failed downloads are skipped.
			/// </summary>
			public void Destroy()
			{
				if( www != null                    &&
				   www.error   == null    &&
				   www.assetBundle != null )
				{
					www.assetBundle.Unload( true );
				}
			}

			/// <summary>
			/// Delegates are compared by target and method, so the same handler is queued only once
			/// per request.
			/// </summary>
			public void AddResponseDelQueueOnSafe( OnResponseDelegate onResponse )
			{
				if( onResponse != null && !onResponseQueue.Contains( onResponse ) )
					onResponseQueue.Enqueue( onResponse );
			}

			/// <summary>
			/// Draining the queue means each callback runs once; a handler added during dispatch
			/// also runs in this loop. Callbacks receive whatever www the request holds at that
			/// moment, which may be null.
			/// </summary>
			public void DispatchAllQueue()
			{
				while( mOnResponseQueue.Count > 0 )
					mOnResponseQueue.Dequeue().Invoke( www );
			}
		}	
			
		private const string FileLoaderTag = "FileLoader";
		public const string FileExt = ".dat";
		public bool debug;
		public int version;
		public bool cleanCache;
		/// <summary>
		/// Number of requests in the Null state; only the loadState setter, AddRequestOnSafe and
		/// the Clear methods change it.
		/// </summary>
		private static int nullStateCount;
		/// <summary>
		/// Pool of loaded assets, keyed by the path key of the resource that produced them.
		/// </summary>
		private Dictionary<string, UnityEngine.Object> objects = new Dictionary<string, UnityEngine.Object>();

		[NonSerialized]
		public string host = "http://localhost:8888";
		[NonSerialized]
		public string ResourceRoot = "data";
		[NonSerialized]
		public string PublishResourceRoot = "publisher";

		#region Property

		public static int ResourcePoolCount
		{
			get { return MonoSingleton<FileLoader>.Instance.objects.Count; }
		}

		public static int finishedStateCount { get; private set; }

		public List<LoadRequest> requests { get; private set; }

		public static void ShowPoolInfo ()
		{
			if( Instance.objects != null )
			{
				UnityEngine.Debug.Log( string.Format( "pool has {0} object", Instance.objects.Count ) );
				foreach( KeyValuePair<string, Object> pair in Instance.objects )
				{
					UnityEngine.Debug.Log( string.Format( "pool {0} => {1} [{2}]", pair.Key, 
						pair.Value != null ? pair.Value.name : "null",
						pair.Value != null ? pair.Value.GetType().Name : "UnknowType" ) );
				}
			}
		}

		/// <summary>
		/// Returns true when the asset was loaded from Resources or a download was queued, false
		/// only when a local Resources load found nothing.
		/// </summary>
		public static bool CheckAndRequest( string strPath, LoadType assetType = LoadType.FromCache )
		{
			return MonoSingleton<FileLoader>.Instance.InternalCheckAndRequest( strPath, (OnResponseDelegate)null, assetType );
		}

		public static bool CheckAndRequest( string strPath, System.Type type )
		{
			return MonoSingleton<FileLoader>.Instance.InternalCheckAndRequest( strPath, (OnResponseDelegate)null, LoadType.FromCache, type );
		}

		/// <summary>
		/// Empty or null entries are skipped. The return value counts paths accepted by
		/// CheckAndRequest, not assets finished loading.
		/// </summary>
		public static int CheckAndRequests( string[] strPaths, LoadType assetType )
		{
			if( strPaths != null && strPaths.Length > 0 )
			{
				int count = 0;
				for( int i = 0; i < strPaths.Length; ++i )
				{
					var key = strPaths[ i ];
					if( !string.IsNullOrEmpty( key ) )
					{
						if( CheckAndRequest( key, assetType ) )
							count++;
					}
				}

				return count;
			}

			return 0;
		}

		public static bool CheckAndRequest( string strPath, OnResponseDelegate onResponse, LoadType assetType = LoadType.FromCache )
		{
			return MonoSingleton<FileLoader>.Instance.InternalCheckAndRequest( strPath, onResponse, assetType );
		}
		private bool InternalCheckAndRequest( string strPath, OnResponseDelegate onResponse, LoadType assetType = LoadType.FromCache, System.Type type = null )
		{
			DebugLog( "CheckAndRequest " + strPath );
			if( assetType == LoadType.FromCache && !MonoSingleton<FileManager>.Instance.HasFile( strPath ) )
			{	
				Object obj;

				if( type == null )
					obj = Resources.Load( strPath );
				else
					obj = Resources.Load( strPath, type );

				if ( obj == null ) 
				{
					UnityEngine.Debug.LogError( string.Format( "Miss file '{0}'", strPath ) );
					return false;
				}
				objects[FileManager.PathToKey(strPath)] = obj;

				if( onResponse != null )
					onResponse( null );

				return true;
			}
			else
			{
				// Any other case queues a download and reports true at once, whether or not a
				// request could be created.
				InternalRequest( strPath, onResponse, assetType );

				return true;
			}
		}

		public static void Request( string resPath, OnResponseDelegate onResponse, LoadType assetType = LoadType.FromCache )
		{
			MonoSingleton<FileLoader>.Instance.InternalRequest( resPath, onResponse, assetType );
		}

		private void InternalRequest( string resPath, OnResponseDelegate onResponse, LoadType assetType )
		{
			string url = null;
			if( assetType == LoadType.FromCache )
			{
				url = host + "/" + ResourceRoot + "/" + resPath;
				if( !url.EndsWith( FileExt, StringComparison.OrdinalIgnoreCase ) )
				{
					url += FileExt;
				}
			}

			if( assetType == LoadType.FromInternet )
			{
				url = host + "/" + PublishResourceRoot + "/" + resPath;
			}

			// Lowercasing makes the URL used for request deduplication case-insensitive.
			url = AlbeRex.StringUtils.CorrectedAbsoluteUri( url.ToLower() );
			LoadRequest request = AddRequestOnSafe( url, assetType );
			if( request == null )
			{
				UnityEngine.Debug.LogError( string.Format( "FileLoader::InternalRequest - missing a request for '{0}'", url ) );
				return;
			}
			request.resPath = resPath;
			if( onResponse != null )
				request.AddResponseDelQueueOnSafe( onResponse );

			// A request that already finished will not be dispatched again by its coroutine, so a
			// late callback is run here at once.
			if( request.loadState == LoadState.Finished )
				request.DispatchAllQueue();
		}

		// 강제로 모든 Request를 날린다.
		public static void ClearAllRequests()
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			// Requests are discarded without going through the loadState setter, so the counters
			// are zeroed by hand to match the empty list.
			nullStateCount = 0;
			finishedStateCount = 0;

			var loader = MonoSingleton<FileLoader>.Instance;
			foreach( var req in loader.requests )
				req.Destroy();

			loader.requests.Clear ();
		}

		/// <summary>
		/// GameObjects are not destroyed, but the dictionary is still cleared of every entry.
		/// Assets with neither load-type suffix in their name are only dropped from the pool and
		/// left to UnloadUnusedAssets.
		/// </summary>
		public static void ReleaseAll()
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			ClearAllRequests();

			var loader = MonoSingleton<FileLoader>.Instance;
			foreach( var pair in loader.objects )
			{
				if( pair.Value is GameObject)
					continue;
				
				if( pair.Value == null )
					UnityEngine.Debug.LogWarning( pair.Key + " object is null." );
				else if( pair.Value.name.Contains( LoadType.FromInternet.ToString() ) ) 
					Object.Destroy( pair.Value );
				else if( pair.Value.name.Contains( LoadType.FromCache.ToString() ) )
					Resources.UnloadAsset( pair.Value );
			}
			loader.objects.Clear();

			Resources.UnloadUnusedAssets();
		}
			
		/// <summary>
		/// Keeps any request whose lowercased path contains one of the given strings, and drops the
		/// rest. Removal is done in a second pass so the list is not changed while it is scanned.
		/// </summary>
		public static void ClearAllRequestsExcept( List<string> noClearList )
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			var loader = MonoSingleton<FileLoader>.Instance;
			var reqList = new List<LoadRequest>();
			for( int i = 0; i < loader.requests.Count; ++i )
			{
				var req = loader.requests[i];

				bool bFind = false;
				foreach( var str in noClearList )
				{
					bFind = req.path.Contains( str.ToLower() );
					if( bFind )
						break;
				}

				if( !bFind )
					reqList.Add( req );
			}

			foreach( var req in reqList )
			{
				// Counters are adjusted before removal, since Remove does not pass through the
				// loadState setter.
				if( req.loadState == LoadState.Null )
					nullStateCount--;
				else if( req.loadState == LoadState.Finished )
					finishedStateCount--;

				loader.requests.Remove( req );
				req.Destroy();
			}
			reqList.Clear ();
		}

		/// <summary>
		/// Also keeps pooled objects whose lowercased name contains a listed string. GameObjects
		/// and null entries are never removed here.
		/// </summary>
		public static void ReleaseAllExcept( List<string> noClearList )
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			ClearAllRequestsExcept( noClearList );

			var loader = MonoSingleton<FileLoader>.Instance;
			var objKeyList = new List<string>();
			foreach( var pair in loader.objects )
			{
				if( pair.Value is GameObject)
					continue;
				
				if( pair.Value == null )
				{
					UnityEngine.Debug.LogWarning( pair.Key + " object is null." );
					continue;
				}

				bool bFind = false;
				foreach( var noName in noClearList )
				{				
					// Object names keep their original case plus the "(LoadType)" suffix, so both
					// sides are lowercased before the match.
					if( pair.Value.name.ToLower().Contains( noName.ToLower() ) ) 
					{
						bFind = true;
						break;
					}
				}

				if( !bFind )
				{
					objKeyList.Add( pair.Key );
					// The "(FromInternet)" or "(FromCache)" suffix added by AddObjectOnSafe
					// decides whether the object is destroyed or unloaded as a Resources asset.
					if( pair.Value.name.Contains( LoadType.FromInternet.ToString() ) ) 
						Object.Destroy( pair.Value );
					else if( pair.Value.name.Contains( LoadType.FromCache.ToString() ) )
						Resources.UnloadAsset( pair.Value );				
				}
			}
			// Keys are removed after the enumeration because a Dictionary cannot be changed while
			// it is being enumerated.
			foreach( var key in objKeyList )
				loader.objects.Remove( key );
			objKeyList.Clear ();

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// Inverse of ClearAllRequestsExcept: a request is dropped when its path contains any
		/// listed string, lowercased.
		/// </summary>
		public static void ClearRequests( List<string> clearList )
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			var loader = MonoSingleton<FileLoader>.Instance;
			var reqList = new List<LoadRequest>();
			for( int i = 0; i < loader.requests.Count; ++i )
			{
				var req = loader.requests[i];

				foreach( var str in clearList )
				{				
					if( req.path.Contains( str.ToLower() ) )
					{
						reqList.Add( req );
						break;
					}
				}
			}

			foreach( var req in reqList )
			{
				if( req.loadState == LoadState.Null )
					nullStateCount--;
				else if( req.loadState == LoadState.Finished )
					finishedStateCount--;
				
				loader.requests.Remove( req );
				req.Destroy();
			}
			reqList.Clear ();
		}

		/// <summary>
		/// Drops matching requests, then unloads and removes pooled objects whose name matches any
		/// listed string. GameObjects and null entries are left in the pool.
		/// </summary>
		public static void Release( List<string> clearList )
		{
			if( MonoSingleton<FileLoader>.IsNull() )
				return;

			ClearRequests( clearList );

			var loader = MonoSingleton<FileLoader>.Instance;
			var objKeyList = new List<string>();
			foreach( var pair in loader.objects )
			{
				if( pair.Value is GameObject)
					continue;
	
				if( pair.Value == null )
				{
					UnityEngine.Debug.LogWarning( pair.Key + " object is null." );
					continue;
				}

				foreach( var clearName in clearList )
				{				
					// As above, matching is a substring test of the lowercased entry against the
					// lowercased object name.
					if( pair.Value.name.ToLower().Contains( clearName.ToLower() ) ) 
					{
						objKeyList.Add( pair.Key );
						if( pair.Value.name.Contains( LoadType.FromInternet.ToString() ) ) 
							Object.Destroy( pair.Value );
						else if( pair.Value.name.Contains( LoadType.FromCache.ToString() ) )
							Resources.UnloadAsset( pair.Value );
						break;
					}
				}
			}
			foreach( var key in objKeyList )
				loader.objects.Remove( key );
			objKeyList.Clear ();

			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// True only when every request has finished without error, so an empty request list counts
		/// as done.
		/// </summary>
		public bool IsDone
		{			
			get
			{
				for( int i = 0; i < requests.Count; ++i )
				{					
					var req = requests[ i ];
					if( req.loadState != LoadState.Finished || req.error != null )
						return false;
				}

				return true;
			}
		}

		public bool IsError
		{			
			get
			{
				for( int i = 0; i < requests.Count; ++i )
				{					
					var req = requests[ i ];
					if( req.loadState == LoadState.Finished && req.error != null )
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Only failed FromInternet requests are reset. Putting them back to Null raises
		/// nullStateCount through the setter, so the next Update starts them again. Failed
		/// FromCache requests stay finished with their error.
		/// </summary>
		public void Retry()
		{
			for( int i = 0; i < requests.Count; ++i )
			{					
				var req = requests[ i ];
				if( req.assetType == LoadType.FromInternet && req.loadState == LoadState.Finished && req.error != null )
				{
					req.error = null;
					req.loadState = LoadState.Null;
				}
			}
		}

		public static bool isDone
		{
			get
			{
				var loader = MonoSingleton<FileLoader>.Instance;
				return loader.IsDone;
			}
		}

		#endregion			

		#region queryResource methed
		/// <summary>
		/// The lookup uses the lowercased path as key. A key whose object has been destroyed counts
		/// as missing, because Unity objects compare equal to null after destruction.
		/// </summary>
		public static bool HasFile( string strPath )
		{
			if( !string.IsNullOrEmpty( strPath ) )
			{
				var key = strPath.ToLower();
				return MonoSingleton<FileLoader>.Instance.objects.ContainsKey( key ) ? 
					MonoSingleton<FileLoader>.Instance.objects[key] != null : false;
			}

			return false;
		}			

		/// <summary>
		/// Falls back to Resources when the path is not pooled; that result is not added to the
		/// pool.
		/// </summary>
		public static T Load<T>( string strPath ) where T : UnityEngine.Object
		{
			if( string.IsNullOrEmpty( strPath ) )
				return null;

			var loader = MonoSingleton<FileLoader>.Instance;
			Object obj;
	
			var key = strPath.ToLower();
			if( !loader.objects.TryGetValue( key, out obj ) )
			{
				// With a count of 1, IndexOf checks only the first character. So "/ui/icon"
				// becomes "ui/icon", while "ui/icon" is left unchanged.
				var length = strPath.IndexOf( "/", 0, 1, StringComparison.OrdinalIgnoreCase ) + 1;
				if( length > 0 )
					strPath = strPath.Substring( length );
				obj = Resources.Load( strPath );

				if( obj == null )
				{
					UnityEngine.Debug.LogError( string.Format( "FileLoader::Load - resource '{0}' isn`t exist in local", strPath ) );
					return null;
				}
			}

			// Casting to object first makes this a plain runtime type test, so a mismatch logs and
			// returns null instead of throwing.
			if( !( ( object )obj is T ) )
			{
				UnityEngine.Debug.LogError( string.Format( "Can't convert {0} to type {1}", strPath, typeof( T ) ) );

				return null;
			}

			return ( T )obj;
		}
		#endregion

		#region MonoSingleton

		private void Awake()
		{
			Init( this );
			// The request list exists only after Awake, so the instance members that use requests
			// depend on Awake having run.
			requests = new List<LoadRequest>();
		}

		private void Start()
		{
			var serverSource = ServerSourceManager.Instance.Find( "file" );
			if( serverSource == null )
			{
				UnityEngine.Debug.LogError( string.Format( "{0} - missing '{1}' connect source.", ToString(), "file" ) );
				return;
			}

			// If no "file" source exists, the field initializer's host stays in use.
			host = serverSource.Root;

			UnityEngine.Debug.Log( string.Format( "FileLoader - {0} host : {1} ({2}), resource : {3}", ServerSourceManager.Instance.ServerSourceList.Count, serverSource.Root, serverSource.Host , ResourceRoot) );
		}

		/// <summary>
		/// Each Null request gets its own coroutine. DownloadAndCache moves it to Started at once,
		/// which stops later frames from starting it twice.
		/// </summary>
		private void Update()
		{
			if( nullStateCount > 0 )
			{
				for( int i = 0; i < requests.Count; ++i )
				{
					var request = requests[ i ];

					if( request.loadState == LoadState.Null )
					{
						StartCoroutine( DownloadAndCache( request ) );
					}
				}
			}
		}

		private IEnumerator DownloadAndCache( LoadRequest pRequest )
		{
			pRequest.loadState = LoadState.Started;
			if( !MonoSingleton<FileManager>.IsNull() && pRequest.assetType == LoadType.FromCache )
				yield return StartCoroutine( DownloadAndCache1( pRequest ) );
			else
				yield return StartCoroutine( DownloadAndCache2( pRequest ) );

			if( pRequest.error != null )
			{
				UnityEngine.Debug.LogError( pRequest.error );
			}
		}

		private IEnumerator DownloadAndCache1( LoadRequest pRequest )
		{
			UnityEngine.Debug.Log( string.Format( "DownloadAndCache1 {0}", pRequest.resPath ) );
			// Waits for FileManager's request coroutine to finish, then reads the bundle it left
			// in its assetBundle property.
			yield return StartCoroutine( MonoSingleton<FileManager>.Instance.CheckAndRequest( pRequest.resPath ) );
			var bundle = MonoSingleton<FileManager>.Instance.assetBundle;
			if( bundle == null )
			{
				yield return StartCoroutine( DownloadAndCache2( pRequest ) );
			}
			else
			{
				// The request is marked Finished before callbacks run, so a callback that requests
				// the same path is answered at once through InternalRequest.
				pRequest.loadState = LoadState.Finished;
				pRequest.error = null;
				try
				{
					RefreshMissingShader( bundle );
					AddObjectOnSafe( pRequest, bundle.mainAsset );

				}
				catch( Exception e )
				{
					pRequest.error = string.Format( "{0}::DownloadAndCache1 - {1}", this, e.Message );
				}
				// Unload(false) frees the bundle while keeping the main asset already pooled.
				bundle.Unload( false );
				pRequest.DispatchAllQueue();
			}
		}

		private void RefreshMissingShader( AssetBundle bundle )
		{
		}

		private IEnumerator DownloadAndCache2( LoadRequest pRequest )
		{
			var url = pRequest.uri.ToString();
			UnityEngine.Debug.Log( string.Format( "DownloadAndCache2 {0}", url ) );

			WWW www;
			
			// FromCache downloads go through Unity's bundle cache with version 0; FromInternet
			// uses a plain WWW fetch.
			if( pRequest.assetType == LoadType.FromCache )
				www = WWW.LoadFromCacheOrDownload( url , 0);
			else
				www = new WWW( url );

			pRequest.www = www;
			pRequest.stopwatch = new Stopwatch();
			pRequest.stopwatch.Start();
			yield return www;

			pRequest.loadState = LoadState.Finished;

			if( pRequest.stopwatch != null )
				pRequest.stopwatch.Stop();
			// On failure the error is recorded and the coroutine stops: queued callbacks are not
			// dispatched, and they stay queued for a later Retry.
			if( www.error != null )
			{
				pRequest.error = string.Format( "Download '{0}' error: {1}",  url, www.error );
				yield break;
			}

			pRequest.error = null;
			if (pRequest.stopwatch!=null)
			{
				UnityEngine.Debug.Log( string.Format( "Download '{0}' elapsed {1}", Path.GetFileNameWithoutExtension( pRequest.path ), StringUtils.ToBetterString( pRequest.stopwatch.Elapsed ) ) );
			}

			try
			{
				// A bundle yields its main asset; otherwise only a response whose Content-Type
				// contains "image" is pooled, as a texture. Other responses store nothing, but
				// callbacks still run.
				if( www.assetBundle != null )
				{
					AddObjectOnSafe( pRequest, www.assetBundle.mainAsset );
					www.assetBundle.Unload( false );
				}
				else if ( www.responseHeaders["CONTENT-TYPE"].Contains( "image" ) )
				{
					AddObjectOnSafe( pRequest, www.texture );
				}
			}
			catch( Exception e )
			{
				pRequest.error = String.Format( "{0}::DownloadAndCache2 - {1}", this, e.Message );
				UnityEngine.Debug.LogException( e );
			}

			pRequest.DispatchAllQueue();

			// After dispatch the WWW is disposed and cleared, so later callbacks on this request
			// receive null.
			if( pRequest.www != null )
			{
				pRequest.www.Dispose();
				pRequest.www = null;
			}
		}

		/// <summary>
		/// Null objects are ignored. The load type is appended to the name, for example "Icon"
		/// becomes "Icon(FromCache)"; the release methods test for this suffix. A later object for
		/// the same path replaces the earlier entry.
		/// </summary>
		private void AddObjectOnSafe( LoadRequest pRequest, Object obj )
		{
			if( obj == null )
				return;
		
			obj.name = obj.name + "(" + pRequest.assetType + ")";
			objects[FileManager.PathToKey(pRequest.resPath)] = obj;
		}

		/// <summary>
		/// Returns the existing request when one with an equal Uri is already listed, so repeated
		/// calls share one download. A malformed URL makes the Uri constructor throw; it is logged
		/// and null is returned.
		/// </summary>
		private LoadRequest AddRequestOnSafe( string url, LoadType assetType )
		{
			try
			{
				var uri = new Uri( url );
				var request = requests.Find( r => r.uri == uri );
				if( request == null )
				{
					request = new LoadRequest( uri );
					request.assetType = assetType;
					if( assetType == LoadType.FromCache )
						request.resourceRoot = ResourceRoot;
					else
						request.resourceRoot = PublishResourceRoot;
					
					requests.Add( request );
					// The counter is raised by hand because creating the request does not pass
					// through the loadState setter. Update relies on this count to notice the new
					// work.
					nullStateCount++;
		
					DebugLog( string.Format( "{0}::AddRequestOnSafe - success add a new Request => {1}", ToString(), request.path ) );
				}

				return request;
			}
			catch( Exception e )
			{
				UnityEngine.Debug.LogError( string.Format( "'{0}' - {1}", url, e ) );
				return null;
			}
		}

		/// <summary>
		/// Always writes to the tagged console; the Unity log also gets the message when debug is
		/// set.
		/// </summary>
		private static void DebugLog( string message )
		{
			VoxelBusters.DebugPRO.Console.Log( FileLoaderTag, message, null );
			if( Instance.debug )
				UnityEngine.Debug.Log( message );
		}

		#endregion
	}
}
