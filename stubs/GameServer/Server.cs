// Stand-in for the game's server: not a rebuild of it. It listens on 127.0.0.1 only, decodes each
// ClientRequestProto with the game's own serializer, answers every path and command the client
// sends with a well-formed ClientResponseProto (Commands.cs), keeps the records the client saves,
// sets a session cookie on login/register, and serves the "file" source (tables, app parameters)
// from the files the game ships.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CardDefense;

namespace GameServer
{
	public partial class Server
	{
		public const string PortVariable = "CARDDEFENSE_SERVER_PORT";
		public const int DefaultPort = 18080;

		public readonly int Port;
		public readonly string DataRoot;
		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		Thread thread;

		public Server(int port, string dataRoot = null)
		{
			Port = port;
			DataRoot = dataRoot ?? FindDataRoot();
			listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
		}

		/// <summary>The port from the argument, else the CARDDEFENSE_SERVER_PORT variable, else 18080.</summary>
		public static int PortSetting(string argument)
		{
			int port;
			if (int.TryParse(argument, out port) || int.TryParse(Environment.GetEnvironmentVariable(PortVariable), out port)) return port;
			return DefaultPort;
		}

		/// <summary>The game's shipped Resources folder, searched upward from the program's folder.</summary>
		public static string FindDataRoot()
		{
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "Resources");
				if (Directory.Exists(candidate)) return candidate;
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		public void Start()
		{
			listener.Start();
			thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			try
			{
				var request = context.Request;
				string path = request.Url.AbsolutePath.Trim('/');
				bool isCommand = request.HttpMethod == "POST" && (request.ContentType ?? "").Contains("protobuf");
				if (isCommand) HandleCommand(context, path);
				else ServeFile(context, path);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: {0}", e);
				try { context.Response.StatusCode = 500; } catch (InvalidOperationException) { }
			}
			finally
			{
				try { context.Response.Close(); } catch (Exception) { }
			}
		}

		void HandleCommand(HttpListenerContext context, string path)
		{
			ClientRequestProto request;
			using (var body = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(body);
				body.Position = 0;
				request = SerialUtils.ProtoBufDeserialize<ClientRequestProto>(body);
			}
			var cookie = context.Request.Cookies["SID"];
			string session = cookie != null ? cookie.Value : null;
			ClientResponseProto response;
			lock (sync)
			{
				response = Answer(path, request, ref session);
			}
			Console.WriteLine("GameServer: {0}/{1} -> {2} ({3} records)", path, request.Command, response.CurrentResult == ClientResponseProto.Result.Success ? "Success" : "Fail", response.GetMissingDataList().Count);
			if (session != null) context.Response.Headers.Add("Set-Cookie", "SID=" + session + "; Path=/");
			context.Response.ContentType = "application/x-protobuf";
			using (var body = new MemoryStream())
			{
				SerialUtils.ProtoBufSerialize(body, response);
				byte[] bytes = body.ToArray();
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
		}

		/// <summary>
		/// The "file" source, under "data/": "tablelist.txt" lists the shipped tables, one name a line;
		/// "name.gz" is the shipped table "name" (any case) gzipped, the server list with the stand-in's own
		/// address; other files (appparameters.txt, ver.txt) are served as shipped.
		/// </summary>
		void ServeFile(HttpListenerContext context, string path)
		{
			byte[] bytes = FileBytes(Uri.UnescapeDataString(path));
			if (bytes == null)
			{
				context.Response.StatusCode = 404;
				return;
			}
			context.Response.ContentType = "application/octet-stream";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		public byte[] FileBytes(string path)
		{
			if (path.Contains("..") || !Directory.Exists(DataRoot)) return null;
			if (path.StartsWith("data/", StringComparison.Ordinal)) path = path.Substring(5);
			var tables = Directory.GetFiles(DataRoot, "*.csv").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).ToList();
			if (path == "tablelist.txt") return Encoding.UTF8.GetBytes(string.Join("\n", tables) + "\n");
			if (path.EndsWith(".gz", StringComparison.Ordinal))
			{
				string table = tables.FirstOrDefault(n => string.Equals(n + ".gz", path, StringComparison.OrdinalIgnoreCase));
				if (table == null) return null;
				byte[] csv = File.ReadAllBytes(Path.Combine(DataRoot, table + ".csv"));
				// The server list names the stand-in at its own address, whatever port it listens on.
				if (table == "db_serverlist") csv = Encoding.UTF8.GetBytes(Regex.Replace(Encoding.UTF8.GetString(csv), @"http://[^,\r\n]*", "http://127.0.0.1:" + Port));
				using (var output = new MemoryStream())
				{
					using (var gzip = new GZipStream(output, CompressionMode.Compress)) gzip.Write(csv, 0, csv.Length);
					return output.ToArray();
				}
			}
			string shipped = Path.Combine(DataRoot, path);
			return File.Exists(shipped) ? File.ReadAllBytes(shipped) : null;
		}

	}
}
