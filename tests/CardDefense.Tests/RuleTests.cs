/*
 * Checks rules the client applies itself: CSV table parsing, a refused quick login, the network
 * queue holding answers behind a failed request until Retry, the saved accounts file, and purchase
 * receipts kept in PlayerPrefs. The transport test changes the shared Network address and queue.
 * Its finally block puts both back so later tests can still reach the server.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CardDefense;
using Xunit;

namespace CardDefense.Tests
{
	public class RuleTests
	{
		/// <summary>A table of the game's kind, read from CSV text as a shipped table is.</summary>
		class ProbeTable : DataTable<ProbeTable, ProbeTable.Item>
		{
			/// <summary>
			/// The fields are named unlike the CSV headers (ITEM1_ID, dropNumber, kind_number), so
			/// the test shows that headers map to fields with case and underscores ignored.
			/// </summary>
			public class Item : DataItem
			{
				public int item1Id;
				public int dropnumber;
				public string name;
				public float rate;
				public float speed;
				public bool on;
				public OpenIdType kind;
				public OpenIdType kindNumber;
			}

			public void Read(string csv)
			{
				Load(Encoding.UTF8.GetBytes(csv));
			}
		}

		[Fact]
		public void CsvCellsFillTheTableFieldsByTheirTypes()
		{
			var table = new ProbeTable();
			// Read on a device whose culture writes a decimal comma: the table's dot decimals still hold.
			var culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			table.Read("id,ITEM1_ID,dropNumber,name,rate,speed,on,kind,kind_number\n" +
				"1,7,3,\"Sword, \"\"big\"\"\",25%,1.5,1,Google,3\n" +
				"2,x,0,bad,0,0,0,None,0\n" +
				"3,,,,,,0,,\n");
			// Restored right after the read, so the asserts below run under the usual culture.
			CultureInfo.CurrentCulture = culture;

			var row = table.GetData(1);
			Assert.Equal(7, row.item1Id);
			Assert.Equal(3, row.dropnumber);
			// The quoted cell keeps its comma, and each doubled quote reads as one quote.
			Assert.Equal("Sword, \"big\"", row.name);
			// A percent cell is divided by 100, so 25% becomes 0.25.
			Assert.Equal(0.25f, row.rate, 5);
			Assert.Equal(1.5f, row.speed, 5);
			Assert.True(row.on);
			Assert.Equal(OpenIdType.Google, row.kind);
			// An enum cell may hold a member name or a number: the cell 3 reads as Solnevan.
			Assert.Equal(OpenIdType.Solnevan, row.kindNumber);
			// A row with a bad number is skipped; the rows after it still load, empty cells at their defaults.
			Assert.False(table.Contains(2));
			Assert.Equal(0, table.GetData(3).item1Id);
			Assert.Null(table.GetData(3).name);
		}

		[Fact]
		public void AFailedQuickLoginCallsBackWithNoPlayerAndKeepsTheCurrentAccount()
		{
			var player = Game.NewPlayer();
			// The id and account are right but the salt is wrong, so only the salt makes the login
			// fail.
			var wrong = new AccountsProto.Pack { Id = player.Id, Account = player.Account, Salt = "wrong" };
			var before = Accounts.GetCurrentAccount();

			PlayerData back = Game.Await<PlayerData>(done => Game.Service<AuthService>().LoginQuick(wrong, done));

			Assert.Null(back);
			Assert.Same(before, Accounts.GetCurrentAccount());
		}

		[Fact]
		public void ATransportErrorStaysOnTheFrameAndHoldsLaterAnswersUntilRetry()
		{
			Game.NewPlayer();
			var auth = Game.Service<AuthService>();
			// Binding port 0 lets the system pick a free port. Stopping the listener leaves that
			// port closed, so the first request meets a refused connection.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			UriBuilder saved = Network.CurrentUriBuilder;
			GameServer.Server back = null;
			NetworkFrame failed = null;
			try
			{
				bool? first = null, second = null;
				Network.CurrentUriBuilder = new UriBuilder("http", "127.0.0.1", port);
				failed = auth.CheckAlive(a => first = a);
				// The address is restored before the second request, so only the first request
				// fails.
				Network.CurrentUriBuilder = saved;
				auth.CheckAlive(a => second = a);

				Assert.True(Game.Run(() => failed.isError), "the closed port gave no error");
				Assert.IsType<WebException>(failed.error);
				// In the short wait neither callback runs, because the second request sits behind
				// the failed frame.
				Assert.False(Game.Run(() => first != null || second != null, 100), "an answer passed the failed frame");

				// The server is back on that port: Retry sends the failed frame again and the queue moves on.
				back = new GameServer.Server(port);
				back.Start();
				Network.Instance.Retry();
				Assert.True(Game.Run(() => first != null && second != null), "no answer after Retry");
				Assert.True(second.Value);
			}
			finally
			{
				Network.CurrentUriBuilder = saved;
				if (failed != null && failed.isError)
				{
					// If the test stopped early, the failed frame would still block the queue. So
					// it is pointed at the usual server and retried.
					failed.uriBuilder = new UriBuilder(saved.Uri);
					Network.Instance.Retry();
				}
				if (back != null) back.Stop();
			}
		}

		[Fact]
		public void AccountsSavedToTheProtoFileReadBackAndTheLastPackOfADomainWins()
		{
			string domain = "http://127.0.0.1:" + Guid.NewGuid().ToString("N").Substring(0, 6);
			Accounts.AddAccount(1, "first", "one", "s1", domain);
			Accounts.AddAccount(2, "second", "two", "s2", domain);
			Accounts.Save();

			var file = SerialUtils.LoadProtoFile<AccountsProto>(Accounts.FileFullName);
			var saved = file.LoginPackList.FindLast(p => p.Domain == domain);
			Assert.Equal("second", saved.Account);
			Assert.Equal("s2", saved.Salt);
			Assert.Equal("two", saved.Nickname);
			// Lookup ignores the case of the domain, and an empty domain finds nothing.
			Assert.Equal(2, Accounts.GetAccount(domain.ToUpperInvariant()).Id);
			Assert.Null(Accounts.GetAccount(""));
		}

		[Fact]
		public void IabReceiptsSurviveInPlayerPrefsAndEraseKeepsSkuAndReceiptTogether()
		{
			string a = "sku.a." + Guid.NewGuid().ToString("N"), b = "sku.b." + Guid.NewGuid().ToString("N");
			var container = new IABReceiptContainer();
			container.SaveAReceipt(a, "{\"receipt\":\"A\"}");
			container.SaveAReceipt(b, "{\"receipt\":\"B\"}");

			// A new container reads what the previous one saved, so these checks go through
			// PlayerPrefs.
			var reread = new IABReceiptContainer();
			Assert.Equal("{\"receipt\":\"A\"}", reread.GetAReceipt(a));
			reread.EraseAReceipt(a);
			// Erasing an unknown sku leaves the other receipts as they were.
			reread.EraseAReceipt("sku.unknown");

			var after = new IABReceiptContainer();
			Assert.False(after.HaveAReceipt(a));
			Assert.Equal("{\"receipt\":\"B\"}", after.GetAReceipt(b));
			Assert.Null(after.GetAReceipt(a));
		}
	}
}
