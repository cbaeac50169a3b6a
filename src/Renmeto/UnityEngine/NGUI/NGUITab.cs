/*
 * Shows one picture out of a list of sprite-name and integer-value pairs on a target widget, which
 * is the first UISprite or UITexture found on tweenTarget. The current entry is tracked both as a
 * list position (_index) and as its value (_value), and the setters keep the two in step. Until
 * the first Update sets _IsDone, the setters do not render; they raise pending flags that
 * Reposition later consumes in a fixed order. Entries come from Add, or from scanning the target
 * sprite's atlas for names that begin or end with spriteReferenceFormat, with the rest of the name
 * parsed as the value.
 */
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

namespace Renmeto.UnityEngine.NGUI {
    public class NGUITab : ANGUIBase,ILoadMono {

        /// <summary>
        /// Stays false until Update has run once, so it reports whether the component has passed
        /// its first frame.
        /// </summary>
        public bool IsDone{
            get {
                return _IsDone;
            }
        }

        /// <summary>
        /// Returns a constant false, so this component never reports an error.
        /// </summary>
        public bool IsError{
            get{
                return false;
            }
        }

        #region Single
        public virtual int depth {
            get{
                // GetValueOrDefault turns a missing depth into 0.
                return NGUIUtil.ComponentDepth(gameObject).GetValueOrDefault();
            }
            set{
                NGUIUtil.AdjustDepth(gameObject, value);
            }
        }
        #endregion

        /// <summary>
        /// Every deferring setter checks this flag: false means record a pending flag, true means
        /// render at once.
        /// </summary>
        bool _IsDone = false;

        [Serializable]
        public class Defined {
            public string spriteName;
            public int value;
        }

        /// <summary>
        /// 所有定义的集合
        /// </summary>
        [SerializeField]
        List<Defined> _DefinedList;
        /// <summary>
        /// Indexes outside 0..count-1 read as null, and writes to them are silently dropped, so the
        /// list never grows here. Replacing an entry does not refresh _value or the picture on
        /// screen.
        /// </summary>
        public Defined this[int idx] {
            get {
                if (_DefinedList != null && idx >= 0 && idx < _DefinedList.Count){
                    return _DefinedList[idx];
                }else {
                    return null;
                }
            }
            set {
                if (_DefinedList != null && idx >= 0 && idx < _DefinedList.Count){
                    _DefinedList[idx] = value;
                }
            }
        }

        public int count {
            get {
                return _DefinedList != null ? _DefinedList.Count : 0;
            }
        }

        /// <summary>
        /// Paired with _value: _index is the list position of the entry whose value is stored in
        /// _value.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        int _index = 0;

        [SerializeField,HideInInspector]
        int _value = 0;
        public int value{
            get {
                return _value;
            }
            set {
                // The render or the deferral happens before the value is validated. An unknown
                // value makes findIndex return -1, so nothing is drawn, and _value and _index keep
                // their old contents.
                if (_IsDone){
                    renderByValue(value);
                }else {
                    playValueRenderRefresh = true;
                }

                if (containValue(value)){
                    _value = value;
                    _index = findIndex(value);
                }
            }
        }

        public int index {
            get {
                return _index;
            }
            set{
                // An out-of-range index draws nothing and leaves both _index and _value unchanged.
                // Before the first Update a refresh is still scheduled, and it redraws the stored
                // _index.
                if (_IsDone){
                    renderByIdx(value);
                }else {
                    playIndexRenderRefresh = true;
                }

                if (containIndex(value)){
                    _index = value;
                    _value = findValue(value);
                }
            }
        }

        [SerializeField]
        string _spriteReferenceFormat;
        [SerializeField]
        ReferenceAlignment _referenceAlignment;
        public string spriteReferenceFormat{
            get {
                return _spriteReferenceFormat;
            }
            set {
                // After the first Update the atlas is scanned immediately with the new format.
                // Before it, a null or empty format schedules no scan.
                if (_IsDone){
                    addFromSpriteReference(value);
                }else { 
                    if (!string.IsNullOrEmpty(value))
                        playAddSpriteReference = true;
                }
                _spriteReferenceFormat = value;
            }
        }
        public ReferenceAlignment referenceAlignment {
            get { 
                return _referenceAlignment;
            }
            set {
                // Only an actual change schedules a rescan. Entries added by an earlier scan stay
                // in the list.
                if (value != _referenceAlignment)
                    playAddSpriteReference = true;
                this._referenceAlignment = value;
            }
        }

        public enum ReferenceAlignment {
            Prefix,Suffix
        }

        public bool Add(string spriteName,int value) {
            // The list is created before validation, so even a rejected call leaves a non-null
            // list.
            if (_DefinedList == null) {
                _DefinedList = new List<Defined>();
            }
            if (string.IsNullOrEmpty(spriteName)){
                return false;
            }

            // Values and sprite names must both be unique among entries. A repeat of either
            // returns false and adds nothing.
            if (containValue(value)){
                return false;
            }
            if (containsSpriteName(spriteName)){
                return false;
            }
            realAdd(spriteName,value);
            return true;
        }

        public bool allowMakePixelPerfect {
            get {
                return _allowMakePixelPerfect;
            }
            set {
                // After the first Update, enabling the flag applies pixel-perfect sizing at once
                // and disabling it does nothing. Before the first Update, Reposition applies it on
                // each pass while the flag holds.
                if (_IsDone){
                    if (value)
                        MakePixelPerfect();
                }else {
                    RepositionNow = true;
                }
                _allowMakePixelPerfect = value;
            }
        }

        public virtual UIAtlas atlas {
            get {
                // The atlas exists only when the target is a UISprite. With a UITexture target,
                // the getter returns null and the setter does nothing.
                UISprite sprite = this.BGSprite;
                if (sprite != null){
                    return sprite.atlas;
                }
                return null;
            }
            set {
                UISprite sprite = this.BGSprite;
                if (sprite != null && sprite.atlas != value){
                    sprite.atlas = value;
                    playIndexRenderRefresh = true;
                }
            }
        }

        public void Next() {
            // _index is incremented before the bounds test, so the last entry wraps to 0. For
            // example, with count 3, index 2 becomes 3, fails the test, and resets to 0. With an
            // empty list, the index stays 0, the value becomes 0, and nothing is drawn.
            if (!containIndex(_index += 1)){
                _index = 0;
            }
            _value = findValue(_index);
            renderByIdx(_index);
        }

        public void Prev() {
            // Index 0 steps to -1 and wraps to count-1. With an empty list that gives -1, so
            // _index is left at -1.
            if (!containIndex(_index -= 1)){
                _index = count - 1;
            }
            _value = findValue(_index);
            renderByIdx(_index);
        }

        /// <summary>
        /// Only the definitions are removed. _index and _value keep their old numbers.
        /// </summary>
        public override void Clear() {
            if (_DefinedList != null){
                _DefinedList.Clear();
            }
            base.Clear();
        }

        public GameObject tweenTarget;

        bool _playIndexRenderRefresh = false;
        protected bool playIndexRenderRefresh {
            get {
                return _playIndexRenderRefresh;
            }
            // The index and value refresh flags exclude each other: setting one true clears the
            // other. Any assignment, even false, raises RepositionNow.
            set {
                if (value)
                    _playValueRenderRefresh = false;
                _playIndexRenderRefresh = value;
                RepositionNow = true;
            }
        }

        bool _playValueRenderRefresh = false;
        protected  bool playValueRenderRefresh {
            get {
                return _playValueRenderRefresh;
            }
            set {
                if (value)
                    _playIndexRenderRefresh = false;
                _playValueRenderRefresh = value;
                RepositionNow = true;
            }
        }
        public string referenceResourceDirectory;
        public bool useReferenceDirectory;
        bool _playAddSpriteReference = false;
        bool _allowMakePixelPerfect = false;

        /// <summary>
        /// Assigning this flag raises RepositionNow. Reposition consumes it by rescanning the atlas
        /// with the current format and alignment.
        /// </summary>
        protected bool playAddSpriteReference {
            get {
                return _playAddSpriteReference;
            }
            set {
                _playAddSpriteReference = value;
                RepositionNow = true;
            }
        }

        protected UIWidget GetTargetComponent(){
            // Returns the first UISprite or UITexture in GetComponents order. Any other UIWidget
            // is skipped, and a missing tweenTarget yields null.
            if (tweenTarget != null) {
                foreach (UIWidget widget in tweenTarget.GetComponents<UIWidget>())
                {
                    if (widget is UISprite || widget is UITexture)
                    {
                        return widget;
                    }
                }
            }
            return null;
        }

        protected bool containsSpriteName(string spriteName){
            // A null or empty name is never counted as present, even if an entry holds one.
            if (!string.IsNullOrEmpty(spriteName)){
                return find(d => d.spriteName == spriteName) != null;
            }
            return false;
        }

        protected bool containValue(int value){
            // Goes through find, so null entries in the list are skipped rather than dereferenced.
            return find(d => d.value == value) != null;
        }

        protected int findValue(int idx){
            if (_DefinedList != null && idx >= 0 && idx < _DefinedList.Count){
                Defined def = _DefinedList[idx];
                return def.value;
            }
            return 0;
        }

        protected string findSpriteName(int idx){
            if (_DefinedList != null && idx >= 0 && idx < _DefinedList.Count){
                Defined def = _DefinedList[idx];
                return def.spriteName;
            }
            return null;
        }

        protected bool containIndex(int idx) {
            return _DefinedList != null && idx >= 0 && idx < _DefinedList.Count;
        }

        /// <summary>
        /// 根据值获取指定项的下标
        /// </summary>
        /// <param name="value"></param>
        protected int findIndex(int value){
            if (_DefinedList != null){
                return _DefinedList.FindIndex(d => d.value == value);
            }else {
                return -1;
            }
        }

        protected Defined find(Predicate<Defined> predicate){
            if (_DefinedList != null){
                // The wrapper skips null list elements and treats a null predicate as matching
                // nothing, so List.Find never calls through a null reference.
                Predicate<Defined> f = (d) => {
                    if (d != null && predicate != null) {
                        return predicate(d);
                    }
                    return false;
                };
                return _DefinedList.Find(f);
            }
            return null;
        }

        /// <summary>
        /// Performs no uniqueness checks; Add and the atlas scan do their own.
        /// </summary>
        protected void realAdd(string spriteName,int value) {
            if (_DefinedList == null) {
                _DefinedList = new List<Defined>();
            }
            Defined def = new Defined{
                spriteName = spriteName,
                value = value,
            };
            // The check runs before the new entry is appended, so it fires only for the first
            // entry added before the first Update. That entry becomes the current selection and
            // gets a value refresh scheduled.
            if (!_IsDone && this.count == 0){
                _value = value;
                _index = 0;
                playValueRenderRefresh = true;
            }
            _DefinedList.Add(def);
        }

        /// <summary>
        /// 根据下标渲染具体图片
        /// </summary>
        /// <param name="idx"></param>
        protected void renderByIdx(int idx){
            if (count > 0 && idx >= 0 && idx < count){
                UIWidget widget = GetTargetComponent();
                if (widget != null){
                    string resource = findSpriteName(idx);
                    if (widget is UISprite){
                        // A UISprite target receives the bare sprite name, and the reference
                        // directory is ignored.
                        widget.Display(resource, false);
                    }else if (widget is UITexture) {
                        // A UITexture target can have the directory joined in front of the
                        // resource name with a single slash. For example, "Icons" with "a" gives
                        // "Icons/a", and "Icons/" with "a" also gives "Icons/a".
                        if (useReferenceDirectory && !string.IsNullOrEmpty(referenceResourceDirectory)){
                            if (!referenceResourceDirectory.EndsWith("/")){
                                resource = referenceResourceDirectory + "/" + resource;
                            }else {
                                resource = referenceResourceDirectory + resource;
                            }
                        }
                        widget.Display(resource,false);
                    }
                }
            }
        }

        /// <summary>
        /// 根据值获取素材，并切换显示
        /// </summary>
        /// <param name="value"></param>
        protected void renderByValue(int value){
            // Goes from value to index to picture. An unknown value gives -1 and leaves the
            // display unchanged.
            this.renderByIdx(findIndex(value));
        }

        protected void enableTargetComponent(bool s){
            UIWidget widget = GetTargetComponent();
            if (widget != null)
                widget.enabled = s;
        }

        protected void addFromSpriteReference(string n){
            this.addFromSpriteReference(BGSprite, n);
        }

        protected void addFromSpriteReference(UISprite target,string n){
            // Each non-empty atlas sprite name is matched against the format n, and only
            // whole-integer remainders become entries. With Prefix and n = "tab_", "tab_3" adds
            // value 3 and "tab_x" is skipped. With Suffix and n = "_tab", "3_tab" adds value 3.
            if (target != null && !string.IsNullOrEmpty(n)){
                UIAtlas atlas = target.atlas;
                if (atlas != null){
                    BetterList<string> names = atlas.GetListOfSprites();
                    int value = 0;
                    for (int i = 0; i < names.size;i++ ){
                        string sprite = names[i];
                        if (string.IsNullOrEmpty(sprite))
                            continue;
                        switch (referenceAlignment){
                            case ReferenceAlignment.Prefix:
                                // Only sprite names are checked against existing entries. The
                                // parsed value goes straight to realAdd without a uniqueness
                                // check.
                                if (sprite.StartsWith(n) && !containsSpriteName(sprite)){
                                    string s = sprite.Substring(n.Length);
                                    if (int.TryParse(s, out value)){
                                        realAdd(sprite, value);
                                    }
                                }
                                break;
                            case ReferenceAlignment.Suffix:
                                if (sprite.EndsWith(n) && !containsSpriteName(sprite)){
                                    string s1 = sprite.Substring(0,sprite.Length - n.Length);
                                    if (int.TryParse(s1, out value)){
                                        realAdd(sprite, value);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        UISprite BGSprite {
            get { 
                UIWidget widget = GetTargetComponent();
                if (widget != null && widget is UISprite){
                    return (UISprite)widget;
                }
                return null;
            }
        }

        UITexture BGTexture {
            get {
                UIWidget widget = GetTargetComponent();
                if (widget != null && widget is UITexture){
                    return (UITexture)widget;
                }
                return null;
            }
        }

        protected virtual void MakePixelPerfect(){
            UIWidget widget = GetTargetComponent();
            if (widget != null){
                widget.MakePixelPerfect();
            }
        }

        public override void Reposition(){
            // The rescan runs first so that entries it adds exist before any render. An index
            // refresh takes priority over a value refresh, and pixel-perfect sizing is applied
            // only while the list is non-empty.
            if (_playAddSpriteReference){
                this.addFromSpriteReference(_spriteReferenceFormat);
                _playAddSpriteReference = false;
            }
            if (count > 0) {
                if (_playIndexRenderRefresh) {
                    this.renderByIdx(_index);
                    _playIndexRenderRefresh = false;
                } else if (_playValueRenderRefresh) {
                    this.renderByValue(_value);
                    _playValueRenderRefresh = false;
                }

                if (_allowMakePixelPerfect){
                    MakePixelPerfect();
                }
            }
        }

        void Awake() {
            // The atlas is scanned only when the target is a UISprite with a non-empty format.
            // Scanning needs the sprite's atlas.
            UIWidget widget = GetTargetComponent();
            if(widget != null && widget is UISprite && !string.IsNullOrEmpty(_spriteReferenceFormat)){
                addFromSpriteReference((UISprite)widget, _spriteReferenceFormat);
            }

            // _value is rebuilt from the serialized _index, and an index refresh is scheduled.
            // Setting that flag clears any value refresh that a scan through realAdd just raised.
            if (count > 0) {
                this._value = findValue(this._index);
                playIndexRenderRefresh = true;
            }
        }

        protected override void Update() {
            base.Update();
            // Runs after the base update on every frame. From the first frame on, setters render
            // immediately instead of deferring.
            _IsDone = true;
        }
    }
}
