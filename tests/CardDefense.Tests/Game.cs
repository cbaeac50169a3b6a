using System;
using System.Net;
using System.Net.Sockets;
using CardDefense;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are process-wide, as in a running game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardDefense.Tests
{
	/// <summary>
	/// The game as the program joins it: the server stand-in on 127.0.0.1, the first scene made by
	/// the start (example/), the engine stand-in's frames running, and the tables downloaded and
	/// loaded as the title screen's tap does.
	/// </summary>
	public static class Game
	{
		static GameServer.Server server;
		public static string Url { get; private set; }

		public static void Start()
		{
			if (server != null) return;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = new GameServer.Server(port);
			server.Start();
			Url = "http://127.0.0.1:" + port;
			Program.Scene(Url);
			StandIn.RunFrames(3);
			bool downloaded = false;
			FileManager.downloadFinished += () => downloaded = true;
			FileManager.Instance.DownloadTableList();
			Assert.True(Run(() => downloaded), "the tables did not download");
			DataCollectionFactory.Instance.Init();
			GameInit.InitTables();
		}

		/// <summary>Runs frames until the condition holds; false when it never did.</summary>
		public static bool Run(Func<bool> condition, int frames = 5000)
		{
			return StandIn.RunUntil(condition, frames);
		}

		/// <summary>Calls a service with a callback and runs frames until the callback comes.</summary>
		public static T Await<T>(Func<Action<T>, object> call)
		{
			T result = default(T);
			bool done = false;
			call(r => { result = r; done = true; });
			Assert.True(Run(() => done), "no answer came");
			return result;
		}

		public static T Service<T>() where T : AService
		{
			return ServiceFactory.Instance.GetService<T>();
		}

		public static T Collection<T>() where T : ABaseDataCollection
		{
			return DataCollectionFactory.Instance.GetDataCollection<T>();
		}

		/// <summary>Registers a new player and makes it the current one, as the nickname page does.</summary>
		public static PlayerData NewPlayer(string name = null)
		{
			Start();
			name = name ?? "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
			PlayerData player = null;
			bool done = false;
			Service<AuthService>().Register(name, null, OpenIdType.None, (p, error) => { player = p; done = true; });
			Assert.True(Run(() => done), "register got no answer");
			Assert.NotNull(player);
			DataCollectionFactory.CurrentPlayerData = player;
			return player;
		}

		/// <summary>The owned items as the server keeps them, loaded afresh by the collection's own load.</summary>
		public static OwnItemCollection Items()
		{
			var items = Collection<OwnItemCollection>();
			items.ResetAll(new System.Collections.Generic.List<OwnItemData>());
			var load = items.Load();
			Assert.True(Run(() => load.state == Network.Frame.State.Done));
			return items;
		}
	}
}
