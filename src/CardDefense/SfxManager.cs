using System.Collections.Generic;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// The visual effects of a fight. An effect is a prefab named by its file name (the sfx
    /// columns of SkillTable, SfxTable rows), loaded through FileLoader like the other fight
    /// resources: Load(0) requests the preloaded ones (fx_preload and the fight banners), Load(1)
    /// takes them once downloaded, Load(name) takes one on demand. CreateSfx puts a copy on a
    /// character (at the dummy its SfxTable row names), a floor position or a UI node; error
    /// tells whether the last effect could not be loaded.
    /// </summary>
    public class SfxManager : Singleton<SfxManager>
    {
        public const string UiSgFight = "ui_sg_fight";
        public const string UiSgYouWin = "ui_sg_youwin";
        public const string UiSgFinalWave = "ui_sg_finalwave";
        public const string UiSgNoTarget = "ui_sg_notarget";

        /// <summary>
        /// Seconds an effect of no looping row lives when it was created with SfxOption.AddComp,
        /// and a banner or number lives.
        /// </summary>
        public const float SfxLifeTime = 2f;

        /// <summary>
        /// True when the last Load or CreateSfx found no effect.
        /// </summary>
        public static bool error;

        public GameObject uiSgFightPrefab;
        public GameObject uiSgYouWinPrefab;
        public GameObject uiSgFinalWavePrefab;
        private GameObject uiSgNoTargetPrefab;

        private readonly Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();

        public SfxManager()
        {
        }

        #region Load

        private static List<string> PreloadNames()
        {
            List<string> names = new List<string> { UiSgFight, UiSgYouWin, UiSgFinalWave, UiSgNoTarget };
            if (!DataTable<SfxPreloadTable, SfxPreloadTable.Item>.IsAwake)
            {
                DataTable<SfxPreloadTable, SfxPreloadTable.Item>.Init();
            }
            foreach (SfxPreloadTable.Item item in DataTable<SfxPreloadTable, SfxPreloadTable.Item>.Instance.Values)
            {
                if (!Utils.IsBlank(item.fileName))
                {
                    names.Add(item.fileName);
                }
            }
            return names;
        }

        /// <summary>
        /// Stage 0 requests the preloaded effects; any later stage takes them.
        /// </summary>
        public void Load(int iStage)
        {
            List<string> names = PreloadNames();
            for (int i = 0; i < names.Count; i++)
            {
                if (iStage == 0)
                {
                    FileLoader.CheckAndRequest(names[i], LoadType.FromCache);
                }
                else
                {
                    Load(names[i]);
                }
            }
            if (iStage != 0)
            {
                uiSgFightPrefab = Load(UiSgFight);
                uiSgYouWinPrefab = Load(UiSgYouWin);
                uiSgFinalWavePrefab = Load(UiSgFinalWave);
                uiSgNoTargetPrefab = Load(UiSgNoTarget);
            }
        }

        /// <summary>
        /// The prefab of an effect; null (and error) when it is blank or missing.
        /// </summary>
        public GameObject Load(string strName)
        {
            GameObject prefab = null;
            if (!Utils.IsBlank(strName) && !mPrefabs.TryGetValue(strName, out prefab))
            {
                prefab = FileLoader.Load<GameObject>(strName);
                if (prefab != null)
                {
                    mPrefabs[strName] = prefab;
                }
            }
            error = prefab == null;
            return prefab;
        }

        public void UnloadAll()
        {
            mPrefabs.Clear();
            uiSgFightPrefab = null;
            uiSgYouWinPrefab = null;
            uiSgFinalWavePrefab = null;
            uiSgNoTargetPrefab = null;
        }
        #endregion

        #region Create

        /// <summary>
        /// A copy of prefab under parent (a UI node), gone after SfxLifeTime.
        /// </summary>
        public GameObject CreateSfx(GameObject prefab, Transform parent)
        {
            error = prefab == null || parent == null;
            if (error)
            {
                return null;
            }
            GameObject go = NGUITools.AddChild(parent.gameObject, prefab);
            Sfx.Attach(go, SfxLifeTime);
            return go;
        }

        public GameObject CreateSfx(string strName, Transform parent)
        {
            return CreateSfx(Load(strName), parent);
        }

        public void PlayNoTargetSfx()
        {
            CreateSfx(uiSgNoTargetPrefab, Fight.panelFront);
        }

        /// <summary>
        /// An effect on the character, at the dummy its SfxTable row names.
        /// </summary>
        public GameObject CreateSfx(Character pChr, string strName, int option)
        {
            return CreateSfx(pChr, strName, option, null, null);
        }

        /// <summary>
        /// An effect on the character for a hit; its height follows the hit's screen y when it
        /// has one.
        /// </summary>
        public GameObject CreateSfx(Character pChr, string strName, int option, Character.HitInfo pInfo)
        {
            GameObject go = CreateSfx(pChr, strName, option, null, null);
            if (go != null && pInfo != null)
            {
                if (pInfo.screenY != null)
                {
                    Vector3 pos = go.transform.position;
                    go.transform.position = new Vector3(pos.x, pInfo.screenY.Value, pos.z);
                }
                pInfo.endSfxCreated = true;
            }
            return go;
        }

        /// <summary>
        /// An effect of the character placed in the fight scene (or under parent).
        /// </summary>
        public GameObject CreateSfx(Character pChr, string strName, int option, Transform parent)
        {
            return CreateSfx(pChr, strName, option, null, parent);
        }

        /// <summary>
        /// An effect of the character carried by a flying skill: it moves with it and the fly
        /// destroys it.
        /// </summary>
        public GameObject CreateSfx(Character pChr, string strName, int option, Fly fly)
        {
            return CreateSfx(pChr, strName, option & ~SfxOption.AddComp, null, fly != null ? fly.transform : null);
        }

        /// <summary>
        /// An effect of the character: at floorPosition (fight scene coordinates) when given,
        /// else at the character's dummy; under parent when given, else under the dummy (on
        /// the character). SfxOption.AddComp ends it after SfxLifeTime unless its row loops;
        /// SfxOption.AutoInvertScaleX mirrors it when the character faces right.
        /// </summary>
        public GameObject CreateSfx(Character pChr, string strName, int option, Vector3? floorPosition, Transform parent = null)
        {
            GameObject prefab = Load(strName);
            if (prefab == null)
            {
                return null;
            }
            Transform dummy = pChr != null ? FindDummy(pChr, strName) : Fight.fightScene;
            if (floorPosition != null && parent == null)
            {
                parent = Fight.fightScene;
            }
            GameObject go = NGUITools.AddChild((parent ?? dummy).gameObject, prefab);
            if (floorPosition != null)
            {
                go.transform.localPosition = floorPosition.Value;
            }
            else if (parent != null && dummy != null)
            {
                go.transform.position = dummy.position;
            }

            if ((option & SfxOption.AutoInvertScaleX) != 0 && pChr != null && !pChr.IsFaceLeft())
            {
                Vector3 scale = go.transform.localScale;
                go.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
            }
            if ((option & SfxOption.AddComp) != 0)
            {
                SfxTable.Item row = DataTable<SfxTable, SfxTable.Item>.IsAwake ? DataTable<SfxTable, SfxTable.Item>.Instance.GetData(strName) : null;
                if (row == null || row.loop == 0)
                {
                    Sfx.Attach(go, SfxLifeTime);
                }
            }
            return go;
        }

        /// <summary>
        /// The node of the character named by the effect's SfxTable dummy: 1 up, 2 middle,
        /// 3 down (floor), 4 attack point, 5 weapon; the character itself otherwise.
        /// </summary>
        private static Transform FindDummy(Character pChr, string strName)
        {
            SfxTable.Item row = DataTable<SfxTable, SfxTable.Item>.IsAwake ? DataTable<SfxTable, SfxTable.Item>.Instance.GetData(strName) : null;
            Transform dummy = null;
            switch (row != null ? row.dummy : 0)
            {
                case 1: dummy = pChr.upDummy; break;
                case 2: dummy = pChr.middleDummy; break;
                case 3: dummy = pChr.downDummy; break;
                case 4: dummy = pChr.attpointDummy; break;
                case 5: dummy = pChr.weaponDummy; break;
            }
            return dummy != null ? dummy : pChr.transform;
        }

        /// <summary>
        /// A number over the character's head: damage, or a heal (negative, green); a critical
        /// hit is yellow. It rises and is gone after SfxLifeTime.
        /// </summary>
        public void PopNumber(Character pChr, int value, bool isCritical, School element)
        {
            if (pChr == null || pChr.hudNode == null)
            {
                return;
            }
            UILabel label = NGUITools.AddWidget<UILabel>(pChr.hudNode.gameObject);
            label.text = Mathf.Abs(value).ToString();
            label.color = value < 0 ? new Color(0f, 1f, 0f) : (isCritical ? new Color(1f, 0.92f, 0.016f) : Color.white);
            Sfx sfx = Sfx.Attach(label.gameObject, SfxLifeTime);
            sfx.rise = 30f;
        }
        #endregion

        /// <summary>
        /// Added to an effect (SfxOption.AddComp): it rises by rise units a second and is destroyed
        /// when its life is over.
        /// </summary>
        public class Sfx : MonoBehaviour
        {
            public float endTime;
            public float rise;

            public static Sfx Attach(GameObject go, float lifeTime)
            {
                Sfx sfx = go.AddComponent<Sfx>();
                sfx.endTime = Time.time + lifeTime;
                return sfx;
            }

            private void Update()
            {
                if (rise != 0f)
                {
                    transform.localPosition += new Vector3(0f, rise * Time.deltaTime, 0f);
                }
                if (Time.time >= endTime)
                {
                    Destroy(gameObject);
                }
            }
        }
    }
}
