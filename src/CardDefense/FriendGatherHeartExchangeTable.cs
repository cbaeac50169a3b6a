/*
 * Loads the heart gift exchange table from db_heart_gift, each row holding four reward slots of
 * id, account and quantity. SetValue does not fill array fields from CSV cells, so after Load
 * fills the scalar fields the constructor copies every row's slots into three zero-indexed arrays.
 */
namespace CardDefense
{
    /// <summary>
    /// 好友活动表
    /// </summary>
    public class FriendGatherHeartExchangeTable : DataTable<FriendGatherHeartExchangeTable, FriendGatherHeartExchangeTable.Item>
    {
        /// <summary>
        /// 数组长度
        /// </summary>
        public const int FieldLength = 4;

        public class Item : DataItem
        {
            public int startColor;
            public int heartgiftItem1Id;
            public int heartgiftItem1Account;
            public int heartgiftItem1Quantity;
            public int heartgiftItem2Id;
            public int heartgiftItem2Account;
            public int heartgiftItem2Quantity;
            public int heartgiftItem3Id;
            public int heartgiftItem3Account;
            public int heartgiftItem3Quantity;
            public int heartgiftItem4Id;
            public int heartgiftItem4Account;
            public int heartgiftItem4Quantity;

            /// <summary>
            /// These are parallel arrays: index 0 holds slot 1 and index 3 holds slot 4, matching
            /// FieldLength.
            /// </summary>
            public int[] heartgiftItemIDs;
            public int[] heartgiftItemAccounts;
            public int[] heartgiftItemQuantities;
        }

        public FriendGatherHeartExchangeTable()
        {
            mDict.Clear();
            Load("db_heart_gift");

            // Runs over every loaded row; the ints are copied, so later changes to a scalar field
            // are not reflected in the arrays.
            foreach (var item in mDict)
            {
                var temp = item.Value;
                temp.heartgiftItemIDs = new int[] { temp.heartgiftItem1Id, temp.heartgiftItem2Id, temp.heartgiftItem3Id, temp.heartgiftItem4Id };
                temp.heartgiftItemAccounts = new int[] { temp.heartgiftItem1Account, temp.heartgiftItem2Account, temp.heartgiftItem3Account, temp.heartgiftItem4Account };
                temp.heartgiftItemQuantities = new int[] { temp.heartgiftItem1Quantity, temp.heartgiftItem2Quantity, temp.heartgiftItem3Quantity, temp.heartgiftItem4Quantity };
            }
        }
    }
}
