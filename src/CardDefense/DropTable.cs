/// <summary>
/// 战斗掉落表读取数据
/// </summary>
namespace CardDefense
{
	/// <summary>
	/// Rows describe battle drops with up to five slots, each with an item id, a percentage and a
	/// quantity, filled from CSV columns whose converted names match the fields.
	/// </summary>
	public class DropTable : DataTable<DropTable, DropTable.Item>
    {
        /// <summary>
        /// Slot 5 has no name field, so only its id, percentage and quantity are read.
        /// </summary>
        public class Item : DataItem
        {
            //每个掉落ID的需要最多总战力
            public int drop_level;
            //掉落物总个数
            public int dropNumber;
            //掉落图片名字
            public string dropPic;
            //掉落物名字
            public string item1Name;
            //掉落物id
            public int item1Id;
            //掉落概率
            public int item1Percentage;
            //掉落数量
            public int item1Quantity;
            //掉落物名字
            public string item2Name;
            //掉落物id
            public int item2Id;
            //掉落概率
            public int item2Percentage;
            //掉落数量
            public int item2Quantity;
            //掉落物名字
            public string item3Name;
            //掉落物id
            public int item3Id;
            //掉落概率
            public int item3Percentage;
            //掉落数量
            public int item3Quantity;
            //掉落物名字
            public string item4Name;
            //掉落物id
            public int item4Id;
            //掉落概率
            public int item4Percentage;
            //掉落数量
            public int item4Quantity;
            //掉落物id
            public int item5Id;
            //掉落概率
            public int item5Percentage;
            //掉落数量
            public int item5Quantity;
        }

        public DropTable()
        {
            // A new instance starts with an empty dictionary, so loading begins from no rows.
            mDict.Clear();
            // Load chooses local or remote data and fills mDict before the constructor returns.
            Load("db_drop");
        }
    }
}
