/*
 * Checks that the game's tables load in full, both from the download and from local resources, by
 * comparing the loaded keys with the ids in the shipped CSV files. Each test starts the game with
 * Game.Start. The download test then runs the title screen's order: app parameters, then, when not
 * in maintenance, the table list, waiting with Game.Run until downloadFinished fires. A missing
 * table or row is caught by listening for log lines containing "Miss" while GameInit.InitTables
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CardDefense;
using UnityEngine;
using Welbetia;
using Xunit;

namespace CardDefense.Tests
{
	public class StartTests
	{
		[Fact]
		public void AppParametersThenTablesDownloadAndEveryTableHoldsTheShippedRows()
		{
			Game.Start();
			FileManager files = FileManager.Instance;
			bool downloaded = false;
			Action finished = () => downloaded = true;
			// What the title screen's tap does: app parameters, then (not in maintenance) the tables.
			files.DownLoadAppParameters();
			files.OnDownloadAppParameters = () =>
			{
				// Cleared first, so the table download starts once.
				files.OnDownloadAppParameters = null;
				if (!AppParamters.IsMaintence)
				{
					FileManager.downloadFinished += finished;
					files.DownloadTableList();
				}
			};
			Assert.True(Game.Run(() => downloaded), "the tables did not download");
			// downloadFinished is static, so the handler is removed to keep it from setting this
			// test's flag later.
			FileManager.downloadFinished -= finished;

			AssertNoMiss();
			AssertShippedRows();
		}

		[Fact]
		public void LocalTablesFromResourcesGiveTheSameRows()
		{
			Game.Start();
			GameConfigDefined.Instance.useLocalTables = true;
			try
			{
				AssertNoMiss();
				AssertShippedRows();
			}
			finally
			{
				// Restores downloaded tables and reloads them, so later tests in the same run do
				// not see local ones.
				GameConfigDefined.Instance.useLocalTables = false;
				GameInit.InitTables();
			}
		}

		static void AssertNoMiss()
		{
			List<string> misses = InitTablesMisses();
			Assert.True(misses.Count == 0, string.Join("\n", misses));
		}

		static void AssertShippedRows()
		{
			Assert.Equal(Ids("db_card"), CardTable.Instance.Keys.OrderBy(k => k));
			Assert.Equal(Ids("db_quest"), QuestTable.Instance.Keys.OrderBy(k => k));
			Assert.Equal(Ids("db_serverlist"), ServerListTable.Instance.Keys.OrderBy(k => k));
			Assert.Equal(Ids("Db_Message_frame"), DialogueWindowTable.Instance.Keys.OrderBy(k => k));
			Assert.Equal("Server 1", ServerListTable.Instance.GetData(1).serverName);
		}

		/// <summary>Runs GameInit.InitTables and gives the log lines that tell of a missing table or row.</summary>
		static List<string> InitTablesMisses()
		{
			var misses = new List<string>();
			// Any log text containing "Miss" counts, whatever its level.
			Application.LogCallback listen = (text, stack, type) => { if (text.Contains("Miss")) misses.Add(text); };
			CardDefense.Logger.LogCallbacks.value.Add(listen);
			try
			{
				GameInit.InitTables();
			}
			finally
			{
				CardDefense.Logger.LogCallbacks.value.Remove(listen);
			}
			return misses;
		}

		/// <summary>The ids in the first column of a shipped CSV table.</summary>
		static List<int> Ids(string table)
		{
			var ids = new SortedSet<int>();
			// Skip(1) drops the header row; rows whose first field is not an int are ignored, and
			// the SortedSet removes duplicates and sorts, matching the ordered keys.
			foreach (string line in File.ReadAllLines(Path.Combine(GameServer.Server.FindDataRoot(), table + ".csv")).Skip(1))
			{
				int id;
				if (int.TryParse(line.Split(',')[0], out id)) ids.Add(id);
			}
			return ids.ToList();
		}
	}
}
