/*
 * Loads rows from fx_preload into a table whose items each hold a single effect file name.
 */
using UnityEngine;
using System.Linq;

namespace CardDefense
{
	/// <summary>
	/// Effect file names from fx_preload.
	/// </summary>
	public class SfxPreloadTable : DataTable<SfxPreloadTable, SfxPreloadTable.Item>
	{
		public class Item : DataItem
		{
			public string fileName;
		}

		public SfxPreloadTable()
		{
			Load("fx_preload");
		}

		public new static void CompilerHints()
		{
			// Builds a new table, loading fx_preload again, only to pass its dictionary enumerator
			// on.
			CompilerHints(new SfxPreloadTable().mDict.GetEnumerator());
		}
	}
}
