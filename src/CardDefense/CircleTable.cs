/*
 * Loads the db_circle rows and, for each row, gathers its sixteen numbered skill, color and memo
 * fields into 4-by-4 arrays for indexed access.
 */
namespace CardDefense
{
    public class CircleTable : DataTable<CircleTable, CircleTable.Item>
    {
        public CircleTable()
        {
            Load("db_circle");

            var enmerator = mDict.GetEnumerator();
            while (enmerator.MoveNext())
            {
                var item = enmerator.Current.Value;
                // The second digit of a field name picks the row and the first digit the column:
                // skills[r, c] holds skill(c+1)(r+1), e.g. skills[0, 1] is skill21 and skills[2,
                // 0] is skill13. colors and memos use the same layout.
                item.skills = new int[,]
                { 
                    { item.skill11, item.skill21, item.skill31, item.skill41 }, 
                    { item.skill12, item.skill22, item.skill32, item.skill42 }, 
                    { item.skill13, item.skill23, item.skill33, item.skill43 }, 
                    { item.skill14, item.skill24, item.skill34, item.skill44 }
                };
                item.colors = new int[,]
                {
                    {item.color11, item.color21, item.color31, item.color41},
                    {item.color12, item.color22, item.color32, item.color42},
                    {item.color13, item.color23, item.color33, item.color43}, 
                    {item.color14, item.color24, item.color34, item.color44}
                };
                item.memos = new string[,]
                {
                    {item.memo11, item.memo21, item.memo31, item.memo41},
                    {item.memo12, item.memo22, item.memo32, item.memo42},
                    {item.memo13, item.memo23, item.memo33, item.memo43}, 
                    {item.memo14, item.memo24, item.memo34, item.memo44}
                };
            }
        }
        /// <summary>
        /// One formation row; the numbered fields hold the loaded values, while skills, colors and
        /// memos are filled only by the CircleTable constructor.
        /// </summary>
        public class Item : DataItem
        {
            public string name;//陣名
            public int lv;//Lv
            public int color;//屬種
            public string picture;//Image檔名
            public string memo;//設計バフ
            public int skill11;//設計バフ適用技能
            public int skill12;//設計バフ適用技能
            public int skill13;//設計バフ適用技能
            public int skill14;//設計バフ適用技能
            public int skill21;//設計バフ適用技能
            public int skill22;//設計バフ適用技能
            public int skill23;//設計バフ適用技能
            public int skill24;//設計バフ適用技能
            public int skill31;//設計バフ適用技能
            public int skill32;//設計バフ適用技能
            public int skill33;//設計バフ適用技能
            public int skill34;//設計バフ適用技能
            public int skill41;//設計バフ適用技能
            public int skill42;//設計バフ適用技能
            public int skill43;//設計バフ適用技能
            public int skill44;//設計バフ適用技能
            public int color11;
            public int color12;
            public int color13;
            public int color14;
            public int color21;
            public int color22;
            public int color23;
            public int color24;
            public int color31;
            public int color32;
            public int color33;
            public int color34;
            public int color41;
            public int color42;
            public int color43;
            public int color44;
            public string memo11;//設計バフ説明
            public string memo12;//設計バフ説明
            public string memo13;//設計バフ説明
            public string memo14;//設計バフ説明
            public string memo21;//設計バフ説明
            public string memo22;//設計バフ説明
            public string memo23;//設計バフ説明
            public string memo24;//設計バフ説明
            public string memo31;//設計バフ説明
            public string memo32;//設計バフ説明
            public string memo33;//設計バフ説明
            public string memo34;//設計バフ説明
            public string memo41;//設計バフ説明
            public string memo42;//設計バフ説明
            public string memo43;//設計バフ説明
            public string memo44;//設計バフ説明
            /// <summary>
            /// Indexed [row, column] as built in the constructor; null on an Item the constructor
            /// did not process.
            /// </summary>
            public int[,] skills;//設計バフ適用技能列表
            public int[,] colors;
            public string[,] memos;//設計バフ説明列表
        }
    }
}
