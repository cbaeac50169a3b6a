/*
 * Loads the invite reward table from db_friend, whose rows hold four reward slots of id, account
 * and quantity. SetValue leaves array fields untouched, so after Load has filled the scalar fields
 * the constructor copies each row's slots into three parallel arrays.
 */
namespace CardDefense
{
    /// <summary>
    /// 朋友邀请有礼表
    /// </summary>
    public class FacebookInviteExchangeTable : DataTable<FacebookInviteExchangeTable, FacebookInviteExchangeTable.Item>
    {
        /// <summary>
        /// 数组长度
        /// </summary>
        public const int FieldLength = 4;

        public class Item : DataItem
        {
            public int startColor;
            public int inviteItem1Id;
            public int inviteItem1Account;
            public int inviteItem1Quantity;
            public int inviteItem2Id;
            public int inviteItem2Account;
            public int inviteItem2Quantity;
            public int inviteItem3Id;
            public int inviteItem3Account;
            public int inviteItem3Quantity;
            public int inviteItem4Id;
            public int inviteItem4Account;
            public int inviteItem4Quantity;

            /// <summary>
            /// Index k of each array holds slot k+1, so each array has FieldLength entries.
            /// </summary>
            public int[] inviteItemIDs;
            public int[] inviteItemAccounts;
            public int[] inviteItemQuantities;
        }

        public FacebookInviteExchangeTable()
        {
            mDict.Clear();
            Load("db_friend");

            // Must follow Load because the arrays copy values set there; the ints are copied, so
            // changing a scalar field afterwards does not update the arrays.
            foreach (var item in mDict)
            {
                var temp = item.Value;
                temp.inviteItemIDs = new int[] { temp.inviteItem1Id, temp.inviteItem2Id, temp.inviteItem3Id, temp.inviteItem4Id };
                temp.inviteItemAccounts = new int[] { temp.inviteItem1Account, temp.inviteItem2Account, temp.inviteItem3Account, temp.inviteItem4Account };
                temp.inviteItemQuantities = new int[] { temp.inviteItem1Quantity, temp.inviteItem2Quantity, temp.inviteItem3Quantity, temp.inviteItem4Quantity };
            }
        }
    }
}
