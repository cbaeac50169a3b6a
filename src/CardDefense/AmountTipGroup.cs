/*
 * Holds several AmountTip children and keeps just the selected one active. Awake merges the
 * serialized tips with those found among the children, including inactive ones. Setting
 * CurrentIndex, directly or through Get, sets RepositionNow, and Reposition then activates the tip
 * at CurrentIndex and deactivates all the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// 飘字动画组
    /// 将飘字动画的表达方式作为一个Component，挂载到可复用的预制中
    /// 飘字表达动作和基本参数可以通过编辑器修改
    /// </summary>
    public class AmountTipGroup : AMonoBase
    {
        [SerializeField]
        private AmountTip[] AmountTips;

        [SerializeField]
        private int _CurrentIndex;

        public AmountTipGroup() {}

        /// <summary>
        /// 当前使用的飘字动画模式索引
        /// </summary>
        public int CurrentIndex
        {
            get { return _CurrentIndex; }
            set
            {
                _CurrentIndex = value;
                // Flags the group so that Reposition applies the new selection.
                RepositionNow = true;
            }
        }

        public int Count
        {
            get
            {
                if (AmountTips != null) return AmountTips.Length;
                return 0;
            }
        }

        /// <summary>
        /// Child tips come first, then serialized tips that are not among them, so nothing is
        /// duplicated. Example: children A, B and serialized B, C → A, B, C.
        /// </summary>
        void Awake()
        {
            RepositionNow = true;
            var tipAreas = new List<AmountTip>();
            gameObject.GetComponentsInChildren<AmountTip>(true, tipAreas);
            if (AmountTips == null) AmountTips = tipAreas.ToArray();
            else
            {
                var tipList = AmountTips.ToArray();
                for (int i = 0; i < tipList.Length; i++)
                {
                    AmountTip t = tipList[i];
                    if (!tipAreas.Contains(t)) tipAreas.Add(t);
                }
                AmountTips = tipAreas.ToArray();
            }
        }

        public override void Reposition()
        {
            if (AmountTips != null)
            {
                for (int i = 0; i < AmountTips.Length; i++)
                {
                    var tip = AmountTips[i];
                    // Only the matching index stays active; an out-of-range CurrentIndex leaves
                    // every tip inactive.
                    if (CurrentIndex == i) NGUITools.SetActive(tip.gameObject, true);
                    else NGUITools.SetActive(tip.gameObject, false);
                }
            }
        }

        /// <summary>
        /// 当前使用的飘字动画模式
        /// </summary>
        public AmountTip CurrentAmountTip
        {
            get
            {
                if (AmountTips != null)
                {
                    // An out-of-range index is caught and logged, and the getter returns null.
                    try { return AmountTips[CurrentIndex]; }
                    catch (System.Exception e) { Debug.LogException(e); }
                }
                return null;
            }
        }

        /// <summary>
        /// 返回第i个飘字动画
        /// </summary>
        /// <param name="i">动画索引，从0开始</param>
        public AmountTip Get(int i)
        {
            // Get also selects the tip as a side effect; an out-of-range i leaves CurrentIndex
            // unchanged and returns null.
            if ( ( AmountTips != null ) && ( i > -1 ) && ( i < AmountTips.Length ) )
            {
                this.CurrentIndex = i;

                return AmountTips[i];
            }
            else
                return null;
        }
        
        public override void Clear()
        {
            // Each tip is cleared before the base Clear runs.
            for (int i = 0; i < AmountTips.Length; i++)
            {
                AmountTips[i].Clear();
            }
            base.Clear();
        }

        /// <summary>
        /// 用Prefab创建实例
        /// </summary>
        public static AmountTipGroup Create()
        {
            return UnityUtil.Create<AmountTipGroup>("Prefabs/AmountTipGroup");
        }
    }
}
