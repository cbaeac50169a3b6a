using UnityEngine;
using UnityEngine;

/// <summary>
/// 战斗表读取数据
/// </summary>
namespace CardDefense
{
    public class FightTable : DataTable<FightTable, FightTable.Item>
    {
        public class Item: DataItem
        {
            /// <summary>
            /// 副本关卡名称
            /// </summary>
            public string name;
            /// <summary>
            /// 背景
            /// </summary>
            public string background;
            /// <summary>
            /// 推荐等级
            /// </summary>
            public int lv;
            /// <summary>
            /// 难度等级 暂无效
            /// </summary>
            public int difficulty;
            /// <summary>
            /// 关卡类型:伏击Boss名称类型裂隙等
            /// </summary>
            public int stageType;
            /// <summary>
            /// 时间:防守类关卡
            /// </summary>
            public int time;
            /// <summary>
            /// 掉落ID
            /// </summary>
            public int dropId;
        }


        public FightTable()
        {
            mDict.Clear();
            // Rows link to DropTable through dropId. A zero dropId makes GetData return null
            // without logging.
            Load("db_fight");
        }


    }
}
