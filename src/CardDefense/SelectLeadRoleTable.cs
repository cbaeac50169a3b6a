/*
 * Loads lead-character rows from db_maincharacter and ties each one to a card through its cardid.
 * GetCommentMemo turns a card id or a card entry into the memo of the first row naming that card,
 * or into null. Each row carries twenty add values, and GetDeployerBonusCardIdArray collects the
 * positive ones by reflection into an array.
 */
namespace CardDefense
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Linq;
    using UnityEngine;

    public class SelectLeadRoleTable : DataTable<SelectLeadRoleTable, SelectLeadRoleTable.Item>
    {
        public SelectLeadRoleTable()
        {
            base.Load("db_maincharacter");
        }

        public new static void CompilerHints()
        {
            // Builds a throwaway instance, which loads the data, and passes its dictionary
            // enumerator to the base CompilerHints.
            CompilerHints(new SelectLeadRoleTable().mDict.GetEnumerator());
        }

        public string GetCommentMemo(int cardId)
        {
            // The id is resolved through CardTable first, so an unknown card id reaches the
            // overload below as null and gives null.
            return this.GetCommentMemo(BaseEntities.Table<CardTable>().GetData(cardId));
        }

        public string GetCommentMemo(CardTable.Item cardData)
        {
            if (cardData != null)
            {
                // A linear scan over all rows. If several rows share a cardid, the first one
                // enumerated is used.
                Item leadroleData = Enumerable.Cast<Item>(base.Values).FirstOrDefault<Item>(__leadroleData => (__leadroleData.cardid == cardData.id));
                if (leadroleData != null)
                {
                    return leadroleData.memo;
                }
            }
            return null;
        }

        public class Item : DataItem
        {
            public int color;
            public int cardid;
            public string memo;
            public int add1;
            public int add2;
            public int add3;
            public int add4;
            public int add5;
            public int add6;
            public int add7;
            public int add8;
            public int add9;
            public int add10;
            public int add11;
            public int add12;
            public int add13;
            public int add14;
            public int add15;
            public int add16;
            public int add17;
            public int add18;
            public int add19;
            public int add20;

            public Item()
            {
            }

            public CardTable.Item GetLeaderCardItem()
            {
                // Looks the id up in the shared CardTable instance.
                return DataTable<CardTable, CardTable.Item>.Instance.GetData(this.cardid);
            }

            public int[] GetDeployerBonusCardIdArray()
            {
                string searchKeyStr = "add";
                // GetFields returns the public fields of the runtime type, inherited ones
                // included. Each field whose name contains "add" is read as an int.
                FieldInfo[] fields = base.GetType().GetFields();
                int[] destObjs = null;
                if (fields.Length > 0)
                {
                    List<int> targetObjList = null;
                    for (int i = 0; i < fields.Length; i++)
                    {
                        FieldInfo field = fields[i];
                        if (field.Name.Contains(searchKeyStr))
                        {
                            int tmpVal = (int)field.GetValue(this);
                            // Zero and negative values are skipped, so add1 = 105, add2 = 0, add3
                            // = 210 gives an array holding 105 and 210.
                            if (tmpVal > 0)
                            {
                                if (targetObjList == null)
                                {
                                    targetObjList = new List<int>();
                                }
                                targetObjList.Add(tmpVal);
                            }
                        }
                    }
                    if (targetObjList != null)
                    {
                        destObjs = targetObjList.ToArray();
                    }
                }
                // Callers get an empty array rather than null when no add field holds a positive
                // value.
                if (destObjs == null)
                {
                    destObjs = new int[0];
                }
                return destObjs;
            }
        }
    }
}
