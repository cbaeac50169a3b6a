/*
 * Shows one or more integer amounts as UILabel text, with an optional unit object beside them. The
 * labels are gathered once, in Awake or on first use, from the inspector array plus any child
 * label whose name begins with "value", and each index into that merged array addresses one
 * amount. The indexer and FirstValue read and write amounts as text, Clear resets them to 0, and
 * Reposition shows or hides the unit object according to UseUnit.
 */
namespace CardDefense {
    using System;
    using System.Linq;
    using UnityEngine;
    using Renmeto.UnityEngine;
    using Renmeto.UnityEngine.Extensions;

    public class AmountTip : AMonoBase {
        [SerializeField]
        private UILabel[] _AmountLabels;

        /// <summary>
        /// unit object
        /// </summary>
        [SerializeField]
        private GameObject _UnitObject;

        /// <summary>
        /// When false, Reposition deactivates the unit object.
        /// </summary>
        [SerializeField]
        private Boolean _UseUnit = true;

        /// <summary>
        /// whether the amount labels have already been collected
        /// </summary>
        private Boolean HasCollectAmountLabel;

        /// <summary>
        /// Collection runs here only while the array is empty and no collection has happened yet,
        /// so an object with no matching labels keeps an empty array instead of rescanning on every
        /// call.
        /// </summary>
        protected UILabel[] GetAmountLabels() {
            if (_AmountLabels == null || _AmountLabels.Length == 0) {
                if (!HasCollectAmountLabel) {
                    CollectAmountLabel();
                }
            }

            return _AmountLabels;
        }

        protected UILabel GetAmountLabel(int idx) {
            if (idx > -1) {
                var amountLabels = this.GetAmountLabels();

                if (amountLabels != null) {
                    // The loop returns the label at idx when idx is below the array length, so a
                    // larger idx reaches the warning and returns null, while a negative idx
                    // returns null with no warning.
                    for (int i = 0; i < amountLabels.Length; i++) {
                        if (i == idx) {
                            return amountLabels[i];
                        }
                    }

                    Debug.LogWarning(string.Format("{0}::GetAmountLabel - missing the {1} amount label", this, idx));
                }
            }

            return null;
        }

        public int GetAmountLabelCount() {
            var amountLabels = this.GetAmountLabels();

            if (amountLabels != null) {
                return amountLabels.Length;
            }

            return 0;
        }

        protected GameObject UnitObject {
            get {
                if (_UnitObject == null) {
                    Debug.LogWarning(string.Format("{0} - missing UnitObject.", this));
                }
                return _UnitObject;
            }
        }

        #region Unity editor function
        void Awake() {
            RepositionNow = true;

            if (!HasCollectAmountLabel) {
                CollectAmountLabel();
            }

            if (_UnitObject == null) {
                _UnitObject = gameObject.Fetch("Unit");
            }
        }
        #endregion

        private void CollectAmountLabel() {
            var amountLabels = new BetterList<UILabel>();
            
            if (_AmountLabels != null) {
                for (int i = 0; i < _AmountLabels.Length; i++) {
                    amountLabels.Add(_AmountLabels [i]);
                }
            }

            // Passing true includes inactive children. Inspector labels stay first and matching
            // children follow in hierarchy order; a child named ValueGold matches because the name
            // is lowercased before the prefix test, and a label already in the inspector array is
            // not added twice.
            foreach (UILabel label in gameObject.GetComponentsInChildren<UILabel>(true)) {
                if (label.name.ToLower ().StartsWith ("value", System.StringComparison.Ordinal) && !amountLabels.Contains (label)) {
                    amountLabels.Add (label);
                }
            }

            _AmountLabels = amountLabels.ToArray();

            HasCollectAmountLabel = true;
        }

        public override void Reposition() {
            if (UnitObject != null) {
                NGUITools.SetActive(UnitObject.gameObject, _UseUnit);
            }
        }

        public override void Clear() {
            var amountLabels = GetAmountLabels();

            if (amountLabels != null) {
                for (int i = 0; i < amountLabels.Length; i++) {
                    amountLabels [i].text = "0";
                }
            }

            base.Clear();
        }

        public virtual int this[int idx] {
            get {
                var amountLabel = GetAmountLabel(idx);
                int amount = 0;

                if (amountLabel != null) {
                    // If the text is not a whole number, TryParse sets amount to 0, so text such
                    // as "1,200" or an empty label reads as 0.
                    int.TryParse(amountLabel.text, out amount);
                }

                return amount;
            }
            set {
                var amountLabel = GetAmountLabel(idx);

                if (amountLabel != null) {
                    amountLabel.text = value.ToString();
                }
            }
        }

        public int FirstValue {
            get { return this [0]; }
            set { this [0] = value; }
        }

        public Boolean UseUnit {
            get { return _UseUnit; }
            set {
                // RepositionNow becomes true only when the new value differs from the current one;
                // assigning the same value sets it to false.
                RepositionNow = _UseUnit != value;
                _UseUnit = value;
            }
        }
    }
}
