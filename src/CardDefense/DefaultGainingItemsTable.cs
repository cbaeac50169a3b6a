/*
 * Reads the rows of items and cards granted by default, each giving a type, an id and a count,
 * from db_default_gaining_items when the table is constructed.
 */
using System;

namespace CardDefense
{
    /// <summary>
    /// 资源设定
    /// </summary>
    public class DefaultGainingItemsTable : DataTable<DefaultGainingItemsTable, DefaultGainingItemsTable.Item>
    {
        [Serializable]
        public enum Type
        {
            None = 0,
            Item = 1,		//道具
            Card = 2,		//角色
        }

        public class Item : DataItem
        {
            //获取类型
            public Type tableItemType;

            //获取ID
            public int tableItemId;

            //获取个数
            public int count;

            public override string ToString()
            {
                // For a Card row with id 5 this gives Item - 5 type 'Card:2', showing the enum
                // name and then its number.
                return string.Format("{0} - {1} type '{2}:{3}'", GetType().Name, tableItemId, tableItemType, (int)tableItemType);
            }
        }

        public DefaultGainingItemsTable()
        {
            Load("db_default_gaining_items");
        }

        public static void CompilerHints()
        {
            CompilerHints(new DefaultGainingItemsTable().mDict.GetEnumerator());
        }
    }
}
