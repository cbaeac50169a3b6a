/*
 * Fills an evolution animation with card icons: the card before evolution, the card after it and a
 * row of material cards, then lets the base class play it. Awake finds any icons not assigned in
 * the inspector by fixed child names before base.Awake starts playback. The properties bind data
 * to those icons through Bind and read it back from Parameter. Create builds the prefab and
 * attaches the component, and Clear unbinds everything before resetting the base event handlers.
 */
namespace CardDefense
{
    using System.Collections.Generic;
    using System.Linq;
    using Renmeto;
    using Renmeto.UnityEngine;
    using Renmeto.UnityEngine.Extensions;
    using UnityEngine;

    /// <summary>進化 Animator 補助原件</summary>
    [RequireComponent(typeof(UIPlayTween))]
    public class EvoluAnimateHelper : BaseAnimateHelper
    {
        #region Static

        /// <summary>材料節點名稱格式</summary>
        private const string MaterialFormatString = "ui_card_{0}";

        #endregion /* Static */

        #region Inspectors

        /// <summary>進化後的卡片 Icon</summary>
        [SerializeField]
        private UICardIcon targetNewIcon;

        /// <summary>進化前的卡片 Icon</summary>
        [SerializeField]
        private UICardIcon targetOldIcon;

        /// <summary>材料卡片 Icon 列表</summary>
        [SerializeField]
        private List<UICardIcon> materialIconList;

        #endregion /* Inspectors */

        #region Events

        /// <summary>
        /// Icons are resolved before base.Awake, which attaches the object to the UI root and calls
        /// Play.
        /// </summary>
        protected override void Awake()
        {
            if (targetNewIcon == null)
            {
                // 找到進化後的卡片節點
                targetNewIcon = this.transform.Find("ui_card_new").GetComponentInChildren<UICardIcon>(true);
            }

            if (targetOldIcon == null)
            {
                // 找到進化前的卡片節點
                targetOldIcon = this.transform.Find("ui_card_old").GetComponentInChildren<UICardIcon>(true);
            }

            if (materialIconList == null)
            {
                materialIconList = new List<UICardIcon>();
            }

            // 初始化進化材料
            int i = 0;
            // Looks for ui_card_01, ui_card_02 and so on (PadLeft turns 1 into "01" and leaves 12
            // as "12") and stops at the first missing name, so with children 01, 02 and 04 only
            // the first two are found. Icons already in the inspector list are not added again.
            while (true)
            {
                var materialTarget = this.transform.Find(string.Format(MaterialFormatString, (++i).ToString().PadLeft(2, '0')));
                if (materialTarget != null)
                {
                    var icon = materialTarget.GetComponentInChildren<UICardIcon>(true);
                    if (!materialIconList.Contains(icon))
                    {
                        materialIconList.Add(icon);
                    }
                }
                else
                {
                    break;
                }
            }

            base.Awake();
        }

        #endregion /* Events */

        #region Methods

        /// <summary>取得或設定進化後的目標</summary>
        public object TargetNew
        {
            get
            {
                return this.targetNewIcon.Parameter;
            }

            set
            {
                this.targetNewIcon.Bind(value);
            }
        }

        /// <summary>取得或設定進化前的目標</summary>
        public object TargetOld
        {
            get
            {
                return this.targetOldIcon.Parameter;
            }

            set
            {
                this.targetOldIcon.Bind(value);
            }
        }

        /// <summary>取得或設定進化所使用的材料</summary>
        public object[] Materials
        {
            get
            {
                // Gives one Parameter per icon in list order, or an empty array when there are no
                // icons.
                return this.materialIconList != null && this.materialIconList.Count > 0 ?
                    this.materialIconList.Select(o => o.Parameter).ToArray() :
                    new object[] { };
            }

            set
            {
                // Icons are matched to values by index. With three icons and two values, icons 0
                // and 1 are shown and bound, and icon 2 is cleared and hidden. Values beyond the
                // icon count are ignored.
                if (value != null && value.Length > 0)
                {
                    // 綁定 Materials
                    for (int i = 0; i < this.materialIconList.Count; i++)
                    {
                        var materialIcon = this.materialIconList[i];
                        if (materialIcon != null)
                        {
                            if (i < value.Length)
                            {
                                // 對應的項目存在於 value，綁定後顯示
                                NGUITools.SetActive(materialIcon.gameObject, true);
                                materialIcon.Bind(value[i]);
                            }
                            else
                            {
                                // 對應的項目不存在於 value，清除後隱藏
                                materialIcon.Clear();
                                NGUITools.SetActive(materialIcon.gameObject, false);
                            }
                        }
                    }
                }
                else
                {
                    // 不存在任何 Material，清除後隱藏
                    for (int i = 0; i < this.materialIconList.Count; i++)
                    {
                        var materialIcon = this.materialIconList[i];
                        materialIcon.Clear();
                        NGUITools.SetActive(materialIcon.gameObject, false);
                    }
                }
            }
        }

        /// <summary>
        /// 建立 EvoluAnimateHelper 對象
        /// </summary>
        /// <param name="resources">Prefab 資源路徑</param>
        /// <returns>EvoluAnimateHelper</returns>
        public static EvoluAnimateHelper Create(string resources)
        {
            // Returns null when no object could be built from the path; otherwise the object gets
            // an EvoluAnimateHelper through AddMissingComponent.
            var go = UnityUtil.Create(resources);
            if (go != null)
            {
                return go.AddMissingComponent<EvoluAnimateHelper>();
            }

            return null;
        }

        public override void Clear()
        {
            // Null is passed through Bind for both targets, and the null Materials setter hides
            // every material icon. Each icon is then cleared, and base.Clear resets the finish and
            // trigger handlers.
            this.TargetNew = null;
            this.TargetOld = null;
            this.Materials = null;

            this.targetNewIcon.Clear();
            this.targetOldIcon.Clear();
            for (int i = 0; i < this.materialIconList.Count; i++)
            {
                this.materialIconList[i].Clear();
            }

            base.Clear();
        }

        #endregion /* Methods */
    }
}
