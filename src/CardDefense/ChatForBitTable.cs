/*
 * Loads the db_chatforbit word list and uses it to detect or mask listed words inside names and
 * text by plain substring matching.
 */
using System.Collections.Generic;
using AlbeRex;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CardDefense
{
    public class ChatForBitTable : DataTable<ChatForBitTable, ChatForBitTable.Item> 
    {
        public ChatForBitTable()
        {
            Load("db_chatforbit");
            SetupItem();
        }

        /// <summary>
        /// 生成被实例中设置物品的可视数据
        /// </summary>
        public void SetupItem()
        {
            // Indexes rows by name; a later row whose name is already present is ignored.
            var enmerator = mDict.GetEnumerator();
            while (enmerator.MoveNext())
            {
                var item = enmerator.Current.Value;

                if (!nouseDict.ContainsKey(item.name))
                {
                    nouseDict.Add(item.name, item);
                }
            }
        }

        Dictionary<string, Item> nouseDict = new Dictionary<string, Item>();

        /// <summary>
        /// True when any listed word occurs anywhere in the nickname, so a listed word inside a
        /// longer name still matches.
        /// </summary>
        public bool IsNoUseName(string nickname)
        {
            var enumerator = nouseDict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var pair = enumerator.Current.Value;
                string buckle = pair.name;
                if (nickname.Contains(buckle))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces every occurrence of each listed word with as many asterisks as it has
        /// characters, e.g. listed "ab" turns "xaby" into "x**y"; words are applied one after
        /// another to the already masked text.
        /// </summary>
        public string MaskNoUseName(string text)
        {
            
            var enumerator = nouseDict.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var pair = enumerator.Current.Value;
                string buckle = pair.name;
                if (text.Contains(buckle))
                {
                    int checkLen = buckle.Length;
                    string mask = string.Empty;
                    for (int i = 0; i < checkLen; i++)
                    {
                        mask += "*";
                    }
                    text = text.Replace(buckle, mask);
                }

            }
            return text;
        }



        public class Item : DataItem
        {
            public string name;//掩码
        }
    }
}
