/*
 * Loads named on/off switches from db_specialswitch, each row holding a name and an isOpen flag,
 * and provides the CompilerHints entry point.
 */
namespace CardDefense
{
    using AlbeRex;
    using UnityEngine;

    public class SpecialSwitchTable : DataTable<SpecialSwitchTable, SpecialSwitchTable.Item>
    {
        public SpecialSwitchTable()
        {
            base.Load("db_specialswitch");
        }

        public new static void CompilerHints()
        {
            CompilerHints(new SpecialSwitchTable().mDict.GetEnumerator());
        }

        public class Item : DataItem
        {
            public string name;
            public bool isOpen;

            public Item()
            {
            }
        }
    }
}
