/*
 * Spawns treasure pickups when monsters carrying a treasure flag die while a fight is in progress.
 * Awake caches four drop target positions and a separate super-boss position from child
 * transforms, and loads the treasure prefab. Start builds a texture cache indexed by item rarity.
 * OnChrDestroy passes only Monster deaths on to Drop. Drop takes the next item id from the quest's
 * treasure list, or the super-boss treasure, and spawns the prefab where the monster stood, giving
 * it a target position and a rarity texture. Reset rewinds both counters for the next run.
 */
using UnityEngine;
using Renmeto;
using CardDefense;
using System.Collections.Generic;

namespace CardDefense
{
    public class DropManager : MonoSingleton<DropManager>
    {
        /// <summary>
        /// One texture per rarity, 0 to 7, filled in Start; a rarity with no matching item keeps a
        /// null slot.
        /// </summary>
        Texture[] treasureImages;
        Vector3[] treasurePoss;
        Vector3 superBossTreasurePos;
        /// <summary>
        /// Next slot in treasurePoss; it wraps back to 0 after the last slot is used.
        /// </summary>
        int currentPosIndex;

        GameObject treasurePrefab;
        /// <summary>
        /// Index into the quest's treasure list of the next item to drop; only treasure-flagged
        /// monsters advance it.
        /// </summary>
        int currentTreasureIndex;

        void Awake()
        {
            Init();
            // Four fixed slots from children TreasurePos1 to TreasurePos4; a missing child leaves
            // that slot at Vector3.zero.
            treasurePoss = new Vector3[4];
            for (int i=0; i<treasurePoss.Length; i++){
                Transform trans = transform.Find("TreasurePos"+(i+1));
                if(trans!=null){
                    treasurePoss[i] = trans.localPosition;
                }
            }
            Transform superBossTrans = base.transform.Find("TreasurePos5");
            if (superBossTrans != null)
            {
                superBossTreasurePos = superBossTrans.localPosition;
            }
            treasurePrefab = Resources.Load<GameObject>("Treasure");
        }

        void Start()
        {
            treasureImages = new Texture[8];
            var e = DataTable<ItemTable, ItemTable.Item>.Instance.GetEnumerator();
            while (e.MoveNext())
            {
                ItemTable.Item data = e.Current.Value;
                // Only subType 51 rows count, and only the first row found for each rarity
                // supplies its texture. Rarities above 7 are skipped because the cache has 8
                // slots.
                if (data.subType != 51) continue;

                int rarity = data.rarity;
                if (rarity > 7) continue;
                if (treasureImages[rarity] == null)
                {
                    Texture texture = Resources.Load<Texture>(UIIcon.DEFAULT_FILE_DIRECTORY + data.smallFile);
                    treasureImages[rarity] = texture;
                }
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < treasureImages.Length; i++)
            {
                Texture t = treasureImages[i];
                Resources.UnloadAsset(t);
            }
            System.Array.Clear(treasureImages, 0, treasureImages.Length);
            treasurePrefab = null;
        }

        public void Reset()
        {
            currentTreasureIndex = 0;
            currentPosIndex = 0;
            // Counts down from the last child and destroys every child object, which includes
            // spawned treasures.
            for (int i = transform.childCount; i-- > 0;)
            {
                Transform trans = transform.GetChild(i);
                GameObject.DestroyObject(trans.gameObject);
            }
        }

        public void OnChrDestroy(Character pChr)
        {
            // Deaths outside an existing, in-progress fight drop nothing.
            if (MonoSingleton<Fight>.IsNull() || Fight.Instance.state != Fight.State.InProgress)
                return;

            // This is an exact type match, so classes derived from Monster do not drop here.
            if (pChr.GetType() != typeof(Monster)) return;

            Drop(pChr);
        }

        void Drop(Character pChr)
        {
            int itemId = 0;
            Vector3 endPos = Vector3.zero;

            Monster monster = (Monster)pChr;
            // The treasure flag is tested before the super-boss flag, so a monster with both takes
            // the list path. Once the list is used up, itemId stays 0 and nothing spawns.
            if ((monster.flag & Incoming.treasureFlag) > 0)
            {
                List<int> treasureList = QuestManager.Instance.GetTreasure();
                if (currentTreasureIndex < treasureList.Count)
                {
                    itemId = treasureList[currentTreasureIndex++];
                    endPos = treasurePoss[currentPosIndex++];
                    // The index moves on after each use. The fourth treasure takes slot 3, which
                    // raises the index to 4, so the error is logged and the index wraps; a fifth
                    // treasure then reuses slot 0.
                    if (currentPosIndex >= treasurePoss.Length)
                    {
                        Debug.LogError("Drop more than " + treasurePoss.Length + " treasures.");
                        currentPosIndex = 0;
                    }
                }
            }
            else if ((monster.flag & Incoming.superBossTreasureFlag) > 0)
            {
                itemId = QuestManager.Instance.superBossTreasure.itemId;
                endPos = superBossTreasurePos;
            }
            if (itemId > 0)
            {
                GameObject go = (GameObject)GameObject.Instantiate(treasurePrefab);
                Utils.AddChild(this.gameObject, go);
                // Only x and y are copied, so the pickup sits at local z 0.
                go.transform.localPosition = new Vector3(pChr.transform.localPosition.x, pChr.transform.localPosition.y);

                Treasure treasureScript = go.GetComponentInChildren<Treasure>();
                treasureScript.endPos = endPos;

                ItemTable.Item item = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(itemId);
                UITexture animTexture = go.transform.Find("Animation").GetComponent<UITexture>();
                // The icon is chosen by the dropped item's rarity from the cache built in Start.
                animTexture.mainTexture = treasureImages[item.rarity];
                Audio.PlayOneShot(Fight.Instance.acTreasure);
            }
        }
    }
}
