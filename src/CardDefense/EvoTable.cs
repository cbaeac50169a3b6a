/// <summary>
/// 进化表读取数据
/// </summary>
namespace CardDefense
{
    public class EvoTable : DataTable<EvoTable, EvoTable.Item>
    {
        public class Item : DataItem
        {
            //达到几星
            public int icon1;
            //原材料1-5
            public int icon2;
            //原材料1-5
            public int icon3;
            //原材料1-5
            public int icon4;
            //原材料1-5
            public int icon5;
        }

        /// <summary>
        /// Each construction, including the one Init performs, reads db_evolution afresh into the
        /// new instance.
        /// </summary>
        public EvoTable()
        {
            mDict.Clear();
            Load("db_evolution");
        }
    }
}
