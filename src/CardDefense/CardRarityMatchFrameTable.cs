/*
 * Loads rarity-to-frame rows from Db_CardRarityMatchFrame, where the rarity value is the row id,
 * and returns a row's sprite name or its atlas loaded from Resources.
 */
using System.Reflection;
using UnityEngine;

namespace CardDefense
{
	public class CardRarityMatchFrameTable : DataTable<CardRarityMatchFrameTable, CardRarityMatchFrameTable.Item>
	{
		public class Item : DataItem {
			public string atlasName;
			public string fileName;
		}

		public CardRarityMatchFrameTable()
		{
			Load("Db_CardRarityMatchFrame");
		}

		public static void CompilerHints() {
			DataTable<CardRarityMatchFrameTable, CardRarityMatchFrameTable.Item>.CompilerHints(new CardRarityMatchFrameTable().mDict.GetEnumerator());
		}

        public string GetSpriteNameByRarity(int rarity) {
            // A rarity of 0 or below, or one with no row, gives null.
            if (rarity > 0) {
                Item pItemData = GetData(rarity);
                if (null != pItemData) return pItemData.fileName;
            }
            return null;
        }

        public UIAtlas GetAtlasByRarity(int rarity) {
            if (rarity > 0) {
                Item pItemData = GetData(rarity);
                if (null != pItemData) { 
                    // The atlas path is Atlases/ plus the row's atlasName; when nothing loads
                    // there, an error naming this method and the path is logged and null is
                    // returned.
                    string path = "Atlases/" + pItemData.atlasName;
                    UIAtlas pAtlas = Resources.Load<UIAtlas>(path);
                    if (null == pAtlas) Debug.LogError(string.Format("{0}::{1} - lost atlas in path '{2}'", this, System.Reflection.MethodBase.GetCurrentMethod().Name, path));
                    return pAtlas;
                }
            }
            return null;
        }
	}
}
