// The start: does the host's (Unity's) part and no more. It creates the objects the game's first
// scene holds, sets the serialized fields a scene would hold, and runs the engine stand-in's frames
// until Application.Quit or a frame limit. The game's logic is all in its own classes.
using System;
using System.Collections.Generic;
using System.Reflection;
using CardDefense;
using UnityEngine;

public static class Program
{
	/// <summary>Usage: Example [frames] [--tap]; the server stand-in's port comes from CARDDEFENSE_SERVER_PORT.</summary>
	public static int Main(string[] args)
	{
		int frames = args.Length > 0 && int.TryParse(args[0], out frames) ? frames : 600;
		bool tap = Array.IndexOf(args, "--tap") >= 0;
		string port = Environment.GetEnvironmentVariable("CARDDEFENSE_SERVER_PORT") ?? "18080";
		string server = "http://127.0.0.1:" + port;

		Scene(server);
		Debug.Log("Example - scene objects created; the server stand-in is " + server);
		StandIn.RunFrames(10);
		Debug.Log("Example - Network takes the \"app\" source: " + Network.CurrentUriBuilder.Uri + "; FileLoader the \"file\" source: " + FileLoader.Instance.host);
		if (tap)
		{
			// The player's tap on the title screen: what its Background's event trigger calls.
			Debug.Log("Example - tap on the title screen");
			try
			{
				typeof(PanelLogin).GetMethod("EventStart", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(PanelLogin.Instance, null);
			}
			catch (TargetInvocationException e)
			{
				// As in Unity, an exception in an event handler is logged and the frames go on.
				Debug.LogException(e.InnerException);
			}
		}
		bool quit = StandIn.RunUntil(() => StandIn.QuitRequested, frames);
		Debug.Log(quit ? "Example - Application.Quit" : "Example - frame limit reached");
		return 0;
	}

	/// <summary>The first scene: each object as the scene holds it, its fields set before it wakes.</summary>
	public static void Scene(string server)
	{
		var root = new GameObject("UI Root");
		root.AddComponent<UIRoot>();
		var camera = new GameObject("Camera");
		camera.transform.parent = root.transform;
		camera.AddComponent<Camera>();
		camera.AddComponent<UICamera>();

		Add<ServerSourceManager>(s =>
		{
			Set(s, "_UrlCollection", new List<string> { server });
			Set(s, "_ServerSourceList", new List<ServerSourceManager.ServerSource> { Source("app", 0), Source("file", 0) });
		});
		Add<PathDefined>(p =>
		{
			var keys = new List<string> { "CommonTexture", "Font", "Atlas", "Icon", "Artwork", "Audio", "Bg", "Prefab", "WindowPrefab", "CardPrefab", "DialoguePrefab", "Anim", "Game", "Kanban" };
			var paths = new List<string> { "Textures/Common", "Font", "Atlases", "Textures/Icons", "Textures/Artworks", "Audio", "Textures/Bg", "Prefabs", "Prefabs/Windows", "Prefabs/Cards", "Prefabs/Dialogue", "Animations", "Game", "Textures/Kanban" };
			var list = new List<PathDefined.Path>();
			for (int i = 0; i < keys.Count; i++)
			{
				var path = new PathDefined.Path();
				Set(path, "_SpecifyKeyListIdx", i);
				Set(path, "_SpecifyPathListIdx", i);
				list.Add(path);
			}
			Set(p, "_KeyValueCollection", keys);
			Set(p, "_PathValueCollection", paths);
			Set(p, "_PathList", list);
		});
		Add<GameConfigDefined>(null);
		Add<Network>(null);
		Add<FileLoader>(null);
		Add<FileManager>(null);
		Add<ServiceFactory>(null);
		Add<DataCollectionFactory>(null);
		Add<BetterWaitPanel>(null);
		Add<CardDefense.Logger>(null);
		Add<Padding>(null);
		Add<Audio>(null);
		Add<CrittercismInit>(null);
		Add<InMobiInit>(null);
		Add<MobileAppTrackingInit>(null);
		Add<PartyTrackInit>(null);
		Add<PanelLogin>(null);
	}

	static ServerSourceManager.ServerSource Source(string key, int uriIndex)
	{
		var source = new ServerSourceManager.ServerSource(key);
		Set(source, "_SpecifyUriIdx", uriIndex);
		return source;
	}

	/// <summary>A scene object: made inactive, its serialized fields set, then activated (Awake, OnEnable).</summary>
	static T Add<T>(Action<T> serialized) where T : MonoBehaviour
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T component = go.AddComponent<T>();
		if (serialized != null) serialized(component);
		go.SetActive(true);
		Debug.Log("Example - created " + typeof(T).Name);
		return component;
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
