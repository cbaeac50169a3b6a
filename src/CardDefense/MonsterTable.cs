/*
 * Loads monster rows, which reuse the row fields of CardTable, and extends field parsing to
 * CardTable.Move columns.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace CardDefense
{
	[Serializable()]
	public class MonsterTable : DataTable<MonsterTable, MonsterTable.Item>
	{
		public MonsterTable()
		{
			Load("db_monster");
		}

		public static void CompilerHints()
		{
			DataTable<MonsterTable, MonsterTable.Item>.CompilerHints(new MonsterTable().mDict.GetEnumerator());
		}

		/// <summary>
		/// Tries the base parser first. Only when the base declines and the field type is
		/// CardTable.Move is the text parsed as an int, so "3" stores 3 and non-numeric text makes
		/// int.Parse throw FormatException; any other type returns false.
		/// </summary>
		override protected bool SetValue(Item pItem, FieldInfo pField, string strValue)
		{
			if( base.SetValue(pItem, pField, strValue) )
			{
				return true;
			}
			// Card String To Integer
			if( pField.FieldType == typeof(CardTable.Move) )
			{
				pField.SetValue(pItem, int.Parse(strValue));
			}
			else
			{
				return false;
			}
			return true;
		}

		public class Item : CardTable.Item
		{
		}
	}
}
