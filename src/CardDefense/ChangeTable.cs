/*
 * Loads the db_change purchase rows and groups their ids by villiageShop name, so that one shop's
 * items can be fetched as a list. The grouping is built in the constructor right after loading;
 * mCityDict already exists then because field initializers run before the constructor body.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    //为了寿司店功能中的购买卡片
    public class ChangeTable : DataTable<ChangeTable, ChangeTable.Item>
    {
        public ChangeTable()
        {
            Load("db_change");
            SetupItem();
        }

        /// <summary>
        /// 生成被实例中设置物品的可视数据
        /// </summary>
        public void SetupItem()
        {
            // Null rows and rows with an empty villiageShop are left out; ids are appended in
            // dictionary enumeration order, one list per shop name.
            var enmerator = mDict.GetEnumerator();
            while (enmerator.MoveNext())
            {
                var item = enmerator.Current.Value;
                if (item == null)
                    continue;
                if (string.IsNullOrEmpty(item.villiageShop))
                    continue;

                if (!mCityDict.ContainsKey(item.villiageShop))
                {
                    List<int> list = new List<int>();
                    list.Add(item.id);
                    mCityDict.Add(item.villiageShop, list);
                }
                else
                {
                    List<int> list = mCityDict[item.villiageShop];
                    list.Add(item.id);
                }
            }
        }
        Dictionary<string, List<int>> mCityDict = new Dictionary<string, List<int>>();

        /// <summary>
        /// 取出一个虚拟店的数据列表
        /// </summary>
        /// <param name="villageName"></param>
        /// <returns></returns>
        public List<int> GetGroup(string villageName)
        {
            // Returns the stored list itself, so a caller's changes alter the group; unknown names
            // give null.
            if(mCityDict.ContainsKey(villageName))
            {
                return mCityDict[villageName];
            }
            return null;
        }

        /// <summary>
        /// Each row offers up to six card ids, each paired with the chance in the field after it.
        /// </summary>
        public class Item : DataItem
        {
            public string villiageShop;//虚拟的店铺
            public int itemId;//商品Id
            public int cost;//价格
            public int star;//星数
            public int card1;//卡片id
            public float chance1;//对应卡片的概率
            public int card2;//卡片id
            public float chance2;//对应卡片的概率
            public int card3;//卡片id
            public float chance3;//对应卡片的概率
            public int card4;//卡片id
            public float chance4;//对应卡片的概率
            public int card5;//卡片id
            public float chance5;//对应卡片的概率
            public int card6;//卡片id
            public float chance6;//对应卡片的概率
        }
    }
}
