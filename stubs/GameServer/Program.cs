// Stand-in for the game's server: a console program that lets the client run (see Server.cs).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Usage: GameServer [port] [data folder]; the port also comes from CARDDEFENSE_SERVER_PORT.</summary>
		public static int Main(string[] args)
		{
			int port = Server.PortSetting(args.Length > 0 ? args[0] : null);
			var server = new Server(port, args.Length > 1 ? args[1] : null);
			server.Start();
			Console.WriteLine("GameServer stand-in listening on http://127.0.0.1:{0}/ (data {1})", port, server.DataRoot);
			var quit = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
			quit.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
