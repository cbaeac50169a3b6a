/*
 * Drives one combatant in a tile-based lane fight. Init turns a card-table row, plus an optional
 * weapon row, into layered stats, a model, an HP bar, animator bindings and skills. FixedUpdate
 * and Update then run a Scouting, Casting and Dying state machine while the shared Fight is in
 * progress. Scouting tries skills in priority order or else walks toward the far end of the move
 * range. Casting times the attack animation, hands targets to the skill at the cast point, then
 * freezes and returns to Scouting. Incoming hits pass immunity checks and UpdateHp's damage maths,
 * and a finished death animation destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

using AlbeRex;

namespace CardDefense
{
    [System.Serializable]
    public class Character : SceneObject
    {
        /// <summary>
        /// Skill id that InitSkills uses to build a separate melee skill when the basic skill is
        /// not itself a melee cast.
        /// </summary>
        public const int MeleeSkill = 119001;
        /// <summary>
        /// Minimum pause in seconds that SetStopTime imposes after each finished skill, for every
        /// move type except Siege.
        /// </summary>
        private const float EnemyStopTime = 1.5f;

        /// <summary>
        /// Values of characterState. Assigning a new value runs its Begin action in the setter:
        /// Idle plays the idle animation, and Scouting, Casting and Dying call their Begin methods.
        /// Null is the value before Init sets Scouting.
        /// </summary>
        public enum State
        {
            Null,
            Idle,
            Scouting,
            Casting,
            Dying,
        };

        /// <summary>
        /// Side of the fight. Two characters with equal chrType are treated as allies by the
        /// targeting, aggro and sneak code here. The side also selects the physics layer, forward
        /// facing and walking direction.
        /// </summary>
        public enum ChrType
        {
            Null,
            Friend,
            Enemy,
        };

        /// <summary>
        /// Any value other than Null makes targetable false. Only BeHeld also makes canAttack
        /// false, so a Flying character can still attack while it cannot be targeted.
        /// </summary>
        public enum Untargetable
        {
            Null,
            BeHeld,
            Flying,
        };

        /// <summary>
        /// Kept out of Unity serialization, so every instance starts from the field initializer,
        /// Null.
        /// </summary>
        [System.NonSerialized]
        public Untargetable untargetable = Untargetable.Null;

        public delegate void CharacterEvent(Character pChr);
        
        /// <summary>
        /// Raised by OnBeginDying when this character enters Dying. The skillTargets setter
        /// subscribes casters here, so a dying target drops out of a pending cast.
        /// </summary>
        public event CharacterEvent beginDying;
        /// <summary>
        /// Raised at the start of OnDestroy, while chrData and linkedTile are still set and before
        /// Fight removes the character.
        /// </summary>
        public event CharacterEvent beginDestroy;

        /// <summary>
        /// Cached Fight instance, set in Init. FixedUpdate and Update read its state before doing
        /// anything else.
        /// </summary>
        protected Fight mFight;

        /// <summary>
        /// Card-table row this character was built from. Attributes, skills, model prefab and move
        /// type are all read from it, and OnDestroy clears it.
        /// </summary>
        public CardTable.Item chrData;

        public ChrType chrType { get; protected set; }

        /// <summary>
        /// Stat split into base, buff and weapon layers, and converting it to int sums all three.
        /// Example: bas 100, buff 20 and weapon 5 give 125. Buff code writes only the buff layer,
        /// so ResetBuffedAttributes can drop buffs without touching base or weapon values.
        /// </summary>
        public class IntAttribute
        {
            public int bas;
            public int buff;
            public int weapon;

            /// <summary>
            /// Assigning a plain int creates a new attribute whose buff and weapon layers start at
            /// zero. Because of this, InitAttributes discards any layers from an earlier object.
            /// </summary>
            public static implicit operator IntAttribute(int value)
            {
                IntAttribute x = new IntAttribute();
                x.bas = value;
                return x;
            }

            public static implicit operator int(IntAttribute x)
            {
                return x.bas + x.buff + x.weapon;
            }
        }

        /// <summary>
        /// Float counterpart of IntAttribute, with the same three layers summed on conversion.
        /// </summary>
        public class FloatAttribute
        {
            public float bas;
            public float buff;
            public float weapon;

            public static implicit operator FloatAttribute(float value)
            {
                FloatAttribute x = new FloatAttribute();
                x.bas = value;
                return x;
            }

            public static implicit operator float(FloatAttribute x)
            {
                return x.bas + x.buff + x.weapon;
            }
        }

        /// <summary>
        /// Layered stats filled by InitAttributes. UpdateAttr changes only their buff layers, and
        /// ResetBuffedAttributes sets those layers back to zero.
        /// </summary>
        protected IntAttribute command;
        /// <summary>
        /// Detection radius in tile units. InitAttributes sets it to the table value plus 0.5 when
        /// the table value is positive; otherwise it stays 0, which turns off sneaking and the
        /// stealth setter. Example: a table aggro of 3 gives 3.5, so a foe 3.4 tiles away is in
        /// range.
        /// </summary>
        private float aggro;
        protected IntAttribute mHpMax;
        protected IntAttribute attackPower;
        protected FloatAttribute criticalChance;
        protected FloatAttribute criticalDamage;
        protected FloatAttribute attackSpeed;
        protected IntAttribute def;
        protected IntAttribute mdef;
        /// <summary>
        /// Percentage damage reduction by element. UpdateHp uses index 0 for Normal-element hits
        /// and the numeric element value as the index for the others.
        /// </summary>
        protected IntAttribute[] dmgReduce = new IntAttribute[6];
        protected IntAttribute movement;

        /// <summary>
        /// Called from the characterState setter when the state becomes Dying. It notifies
        /// beginDying listeners before starting the death animation. UpdateSfx later destroys the
        /// object when that animation has played through.
        /// </summary>
        protected virtual void BeginDying()
        {
            OnBeginDying();
            PlayDeathAnim();
        }

        protected void OnBeginDying()
        {
            if (beginDying != null)
            {
                beginDying(this);
            }
        }

        /// <summary>
        /// When the Fight singleton exists and its debugCharacter flag is on, the text also shows
        /// logId and a side marker: g for Friend, r otherwise. Otherwise only chrData is formatted.
        /// </summary>
        public override string ToString()
        {
            if (!MonoSingleton<Fight>.IsNull() && MonoSingleton<Fight>.Instance.debugCharacter)
                return string.Format("{0} @c={1}#{2}", chrData, logId, chrType == ChrType.Friend ? "g" : "r");

            return System.Convert.ToString(chrData);
        }

        /// <summary>
        /// The attribute getters return the live attribute objects, so callers that change a buff
        /// or weapon layer change this character's stat.
        /// </summary>
        public IntAttribute attrHpMax
        {
            get { return mHpMax; }
        }

        /// <summary>
        /// Sum of the base, buff and weapon layers of maximum HP.
        /// </summary>
        public int hpMax
        {
            get { return (int)mHpMax; }
        }

        public IntAttribute attrAttackPower
        {
            get { return attackPower; }
        }

        public FloatAttribute attrCriticalChance
        {
            get { return criticalChance; }
        }

        public FloatAttribute attrCriticalDamage
        {
            get { return criticalDamage; }
        }

        public FloatAttribute attrAttackSpeed
        {
            get { return attackSpeed; }
        }

        public IntAttribute attrDef
        {
            get { return def; }
        }

        public IntAttribute attrMDef
        {
            get { return mdef; }
        }

        public IntAttribute[] attrDmgReduce
        {
            get { return dmgReduce; }
        }

        public IntAttribute attrMovement
        {
            get { return movement; }
            // Assigning a new object replaces all three layers at once, and later buff changes act
            // on the new object.
            set { movement = value; }
        }

        private int mHp;
        /// <summary>
        /// These flags are refreshed every FixedUpdate from active buffs, and any one of them
        /// immobilizes the character. Phase-out and knock-back also make ReceiveEffect ignore
        /// incoming hits.
        /// </summary>
        private bool isStunned = false;
        private bool isPhasedOut = false;
        private bool isKnockedBack = false;

        /// <summary>
        /// The setter clamps only from above, to hpMax; zero and negative values are stored as they
        /// are, and UpdateHp then checks hp &lt;= 0 to enter Dying. Example: with hpMax 100, a heal
        /// from 90 to 120 stores 100.
        /// </summary>
        public virtual int hp
        {
            get { return mHp; }
            set
            {
                mHp = value;

                int maxHp = hpMax;
                if (mHp > maxHp)
                    mHp = maxHp;
            }
        }

        /// <summary>
        /// Rebuilds every stat from chrData, replacing the previous objects. Weapon stats are
        /// layered in only when weaponData is set and realWeapon is true, and hp is then filled to
        /// the new maximum. Attack speed is stored as the reciprocal of the table's attack
        /// interval, which InitSkills also uses as the basic cooldown. Example: an interval of 0.5
        /// gives a speed of 2.
        /// </summary>
        protected void InitAttributes()
        {
            command = chrData.command;
            if (chrData.aggro > 0) {
                aggro = chrData.aggro + 0.5f;
            }
            mHpMax = chrData.maxHp;
            movement = chrData.movement;

            attackPower = chrData.attackPower;

            criticalChance = chrData.critical;
            criticalDamage = VariableTable.fightCriticalDamage;
            // A zero or negative table interval cannot be inverted, so it is logged and
            // float.MinValue is stored as the base speed.
            if (chrData.attackSpeed <= 0) {
                Debug.LogError(string.Format("{0} attackSpeed {1}", this, chrData.attackSpeed));
                attackSpeed = float.MinValue;
            } else {
                attackSpeed = 1 / chrData.attackSpeed;
            }

            def = chrData.def;
            mdef = chrData.mdf;
            // Each slot is assigned a new attribute from 0, so buff values from an earlier init do
            // not carry over.
            for (int i = 0; i < dmgReduce.Length; i++) {
                dmgReduce[i] = 0;
            }

            if (weaponData != null && realWeapon)
            {
                command.weapon = weaponData.command;
                mHpMax.weapon = weaponData.maxHp;
                movement.weapon = weaponData.movement;

                attackPower.weapon = weaponData.attackPower;

                criticalChance.weapon = weaponData.critical;
                // A zero or negative weapon interval leaves the weapon layer of attackSpeed at
                // zero.
                if (weaponData.attackSpeed > 0) {
                    attackSpeed.weapon = 1f / weaponData.attackSpeed;
                }

                def.weapon = weaponData.def;
                mdef.weapon = weaponData.mdf;
            }

            // Runs after the weapon layers are set, so the character starts at the full combined
            // maximum.
            hp = hpMax;
        }

        /// <summary>
        /// Sets only the buff layers back to zero. Base values, weapon values and the current hp
        /// are left as they are.
        /// </summary>
        public void ResetBuffedAttributes()
        {
            command.buff = 0;
            mHpMax.buff = 0;
            attackPower.buff = 0;
            criticalChance.buff = 0;
            criticalDamage.buff = 0;
            attackSpeed.buff = 0;
            def.buff = 0;
            mdef.buff = 0;
            for (int i = 0; i < dmgReduce.Length; i++) {
                dmgReduce[i].buff = 0;
            }
            movement.buff = 0;
        }

        /// <summary>
        /// The call order matters. The model must exist before the HUD reads its height and
        /// InitScouting sets facing. The state becomes Scouting, running BeginScouting, before
        /// attributes exist. InitSkills must come before InitAnimation, which registers each active
        /// skill's animations.
        /// </summary>
        public virtual void Init(CardTable.Item pData)
        {
            mFight = Fight.Instance;

            chrData = pData;

            // Enemies and friends go on separate physics layers taken from Fight.
            if (chrType == ChrType.Enemy) {
                gameObject.layer = Fight.enemyLayer;
            } else {
                gameObject.layer = Fight.friendLayer;
            }

            InitModel();
            InitHUD();
            InitSfx();

            // Joins the floor tile under the spawn position before any movement happens.
            UpdateLinkedTile();

            characterState = State.Scouting;

            InitAttributes();

            // Shows a full bar, matching hp, which InitAttributes set to hpMax.
            uiHp.value = 1f;

            InitSkills();
            InitScouting();
            InitCasting();

            InitAnimation();
        }

        /// <summary>
        /// Listeners see a complete character, because chrData and linkedTile are cleared only
        /// after the event and after removal from Fight. Setting linkedTile to null takes this
        /// character off the tile's lists through the property setter.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (beginDestroy != null)
            {
                beginDestroy(this);
            }

            Fight.RemoveCharacter(this);

            linkedTile = null;
            chrData = null;
        }

        /// <summary>
        /// One-shot flags used by TryCastSkill conditions 1 and 2. FixedUpdate clears them on the
        /// first non-immobilized tick where canAttack holds, or where the fight reports that heroes
        /// have finished entering.
        /// </summary>
        private bool firstOnScene = true;
        private bool firstOnCircle = true;

        /// <summary>
        /// Same test as immobilized: true while stunned, phased out or knocked back.
        /// </summary>
        public bool hasSpecialState
        {
            get
            {
                return isStunned || isPhasedOut || isKnockedBack;
            }
        }

        private bool immobilized
        {
            get
            {
                return isStunned || isPhasedOut || isKnockedBack;
            }
        }

        /// <summary>
        /// Physics-rate tick that runs only while the fight is in progress. It syncs localPosition
        /// from the transform, updates the casts of active and passive skills and passive auras,
        /// and tries passive skills. It then ticks buffs, refreshes the control flags from them
        /// and, unless immobilized, advances Scouting or Casting. Passive skills are tried even
        /// while the character is stunned.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (mFight.state != Fight.State.InProgress)
                return;

            localPosition = transform.localPosition;

            for (int i = 0; i < activeSkills.Length; i++) {
                Skill skill = activeSkills[i];
                if (skill != null && skill.cast != null) {
                    skill.cast.Update();
                }
            }

            for (int i = 0; i < passiveSkills.Count; i++) {
                Skill skill = passiveSkills[i];
                if (skill != null && skill.cast != null) {
                    skill.cast.Update();
                }
            }

            for (int i = 0; i < passiveSkills.Count; i++) {
                Skill skill = passiveSkills[i];
                if (skill != null && skill.data != null && skill.data.isAura) {
                    skill.UpdateAura();
                }
            }

            for (int i = 0; i < passiveSkills.Count; i++) {
                TryCastSkill(passiveSkills[i]);
            }

            // Without a buff container nothing below runs, including state updates. InitSkills
            // creates the container.
            if (buffs == null)
                return;

            buffs.FixedUpdate();

            // Each flag is true exactly while a buff of that effect type is present.
            isStunned = buffs.Get(EffectType.Stun) != null;
            isPhasedOut = buffs.Get(EffectType.PhaseOut) != null;
            isKnockedBack = buffs.Get(EffectType.KnockBack) != null;

            if (!immobilized)
            {
                FixedUpdateState();

                // The stay timer starts the first time the character can attack. Example: a table
                // stayTime of 2 holds it in place for 2 seconds after it first enters attack
                // range. FixedUpdateScouting waits on this timer before moving.
                if (firstOnScene && canAttack) {
                    firstOnScene = false;
                    if (chrData.stayTime > 0) {
                        stayTime = Time.time + chrData.stayTime;
                    }
                }
                if (firstOnCircle && mFight.heroEnteringFinished) {
                    firstOnCircle = false;
                }
            }
        }

        /// <summary>
        /// Frame-rate tick that runs only while the fight is in progress. It covers
        /// attack-animation tracking, the HP bar, critical and colour effects, the death check, and
        /// then position and tile syncing.
        /// </summary>
        protected override void Update()
        {
            if (mFight.state != Fight.State.InProgress)
                return;

            UpdateAnimState();

            UpdateHUD();

            UpdateSfx();

            UpdateState();
        }

        State mCharacterState = State.Null;

        /// <summary>
        /// Assigning the current value does nothing, so Begin actions run only on a real
        /// transition.
        /// </summary>
        public State characterState
        {
            get { return mCharacterState; }
            set
            {
                if (mCharacterState == value)
                    return;

                mCharacterState = value;

                if (mFight.debugState)
                    Utils.DebugLogFormat("" + this + " State " + mCharacterState);

                switch (mCharacterState)
                {
                case State.Idle:
                    PlayIdleAnim();
                    break;

                case State.Scouting:
                    BeginScouting();
                    break;

                case State.Casting:
                    BeginCasting();
                    break;

                case State.Dying:
                    BeginDying();
                    break;
                }
            }
        }

        /// <summary>
        /// Only Scouting and Casting have per-tick logic; Idle and Dying do nothing here.
        /// </summary>
        private void FixedUpdateState()
        {
            switch (characterState)
            {
            case State.Scouting:
                FixedUpdateScouting();
                break;

            case State.Casting:
                FixedUpdateCasting();
                break;
            }
        }

        /// <summary>
        /// Only when x or y changed since the last frame does it recompute depth z from the
        /// position plus offsetZ and re-link the floor tile. This keeps depth sorting and tile
        /// membership in step with movement.
        /// </summary>
        private void UpdateState()
        {
            localPosition = transform.localPosition;

            switch (characterState)
            {
            case State.Scouting:
                UpdateScouting();
                break;
            }

            if (mLastPos.x != localPosition.x || mLastPos.y != localPosition.y)
            {
                mLastPos = localPosition;

                localPosition.z = Utils.GetSceneObjectPosZ(localPosition) + offsetZ;
                transform.localPosition = localPosition;

                UpdateLinkedTile();
            }
        }

        /// <summary>
        /// Found by name under this transform in InitModel. model is the instantiated prefab, and
        /// the sign of its x scale encodes which way the character faces.
        /// </summary>
        public Transform modelParent;
        public Transform modelOffsetV;
        public Transform model;
        protected Animator animator;

        /// <summary>
        /// Attachment points looked up by name after the model is instantiated. Each stays null if
        /// the model has no such child.
        /// </summary>
        [System.NonSerialized]
        public Transform upDummy;
        [System.NonSerialized]
        public Transform middleDummy;
        [System.NonSerialized]
        public Transform downDummy;
        [System.NonSerialized]
        public Transform attpointDummy;
        [System.NonSerialized]
        public Transform weaponDummy;

        public Transform hudNode;

        /// <summary>
        /// uiHp is the health slider chosen for this character type. uiHpSfx is a trailing sprite
        /// whose width tweens over uiHpSfxDuration seconds, and uiHpSfxScale converts slider widths
        /// into the sprite's parent space.
        /// </summary>
        private float uiHpSfxDuration = 1f;
        private UISlider uiHp;
        private UISprite uiHpSfx;
        private float uiHpSfxScale;


        /// <summary>
        /// Character's localPosition, synchronously set to transform.localPosition in FixedUpdate().
        /// </summary>
        public Vector3 localPosition;

        /// <summary>
        /// Written by UpdateLinkedTile. tileVector is the fractional tile coordinate that
        /// targetable and canAttack test against the grid bounds.
        /// </summary>
        [System.NonSerialized]
        public TilePos tilePos;

        [System.NonSerialized]
        public Vector2 tileVector;

        private UIFloorTile mLinkedTile = null;

        public bool debugAnimation = false;

        /// <summary>
        /// Without a model prefab it logs and returns before weapons and dummies are set up,
        /// leaving model null.
        /// </summary>
        protected virtual void InitModel() 
        {
            modelParent = Utils.FindChildR(transform, "ModelParent");
            modelOffsetV = Utils.FindChildR(transform, "ModelOffsetV");

            if (chrData.modelPrefab1 == null)
            {
                Debug.LogError(chrData + ": Miss model '" + chrData.modelFile1 + "'");
                return;
            }

            GameObject model0 = (GameObject)GameObject.Instantiate(chrData.modelPrefab1);
            Utils.AddChild(modelOffsetV.gameObject, model0);
            model = model0.transform;

            // Weapon prefabs are parented to named bones, which exist only after the model prefab
            // above has been instantiated.
            if (weaponData != null)
            {
                if (weaponData.modelPrefab1 != null)
                    AttachObjectToBone(gameObject, "Bip01 Prop1", (Object)weaponData.modelPrefab1);
                if (weaponData.modelPrefab2 != null)
                    AttachObjectToBone(gameObject, "Bip01 Prop2", (Object)weaponData.modelPrefab2);
            }

            upDummy = Utils.FindChildR(transform, "up_dummy");
            middleDummy = Utils.FindChildR(transform, "middle_dummy");
            downDummy = Utils.FindChildR(transform, "down_dummy");
            attpointDummy = Utils.FindChildR(transform, "attpoint_dummy");
            weaponDummy = Utils.FindChildR(transform, "weapon_dummy");
        }

        /// <summary>
        /// Loads the prefab from Resources by path and delegates to the overload below.
        /// </summary>
        private void AttachObjectToBone(GameObject pParent, string strBone, string strObject)
        {
            GameObject objPrefab = Resources.Load<GameObject>(strObject);
            AttachObjectToBone(pParent, strBone, (Object)objPrefab);
        }

        /// <summary>
        /// Does nothing if no bone with that name is found. Re-applying the saved local scale after
        /// parenting makes the object take on the bone's scale instead of keeping its world size.
        /// </summary>
        private void AttachObjectToBone(GameObject pParent, string strBone, Object pPrefab)
        {
            Transform pBone = Utils.FindChildR(pParent.transform, strBone);
            if (pBone != null)
            {
                GameObject objAttacehd = (GameObject)GameObject.Instantiate(pPrefab, pBone.position, pBone.rotation);

                Vector3 v3ThisScale = objAttacehd.transform.localScale;
                objAttacehd.transform.parent = pBone;
                objAttacehd.transform.localScale = v3ThisScale;
            }
        }

        /// <summary>
        /// Picks the HUD variant by exact runtime type: Soldier, Monster or Hero. Any other type,
        /// including subclasses of these, is logged and gets no bar. The method raises the HUD node
        /// by the model height, instantiates the shared prefab, activates only the matching child
        /// and takes its slider; for heroes it uses the slider under the life-meter child.
        /// </summary>
        protected virtual void InitHUD() {
            // This local hides the chrType property and holds the runtime Type.
            var chrType = GetType();
            string hudType, hudTypeLife = null;
            if (chrType == typeof(Soldier)) {
                hudType = "ui_blood_soldier_01";
            } else if (chrType == typeof(Monster)) {
                hudType = "ui_blood_monster_01";
            } else if (chrType == typeof(Hero)) {
                hudType = "ui_blood_hero_01";
                hudTypeLife = "ui_blood_hero_life_meter";
            } else {
                Debug.LogError("Invalid type " + chrType);
                return;
            }

            hudNode = Utils.FindChildR(transform, "HUD");
            hudNode.localPosition += new Vector3(0, GetModelHeight(), -10);
            GameObject hud = (GameObject)GameObject.Instantiate(mFight.characters.hudPrefab);
            Utils.AddChild(hudNode, hud);
            // Every other variant is deactivated, so only the matching HUD child stays visible.
            for (int i = 0; i < hud.transform.childCount; i++) {
                var trHudType = hud.transform.GetChild(i);
                if (trHudType.name != hudType) {
                    trHudType.gameObject.SetActive(false);
                    continue;
                }

                trHudType.gameObject.SetActive(true);
                
                if (hudTypeLife != null) {
                    uiHp = trHudType.FindChild(hudTypeLife).GetComponentInChildren<UISlider>();
                }
                else {
                    uiHp = trHudType.GetComponentInChildren<UISlider>();
                }
            }
        
            // The trailing sprite is sized to the slider foreground converted into its parent's
            // space. It is moved to the foreground's first world corner so it lines up under the
            // bar.
            if (uiHp != null) {
                uiHpSfx = hud.transform.FindChild("ForegroundSfx").GetComponent<UISprite>();
                uiHpSfx.gameObject.SetActive(true);

                var trForeground = uiHp.foregroundWidget;
                var trSfxParent = uiHpSfx.transform.parent;
                Vector3[] corners = trForeground.worldCorners;
                uiHpSfxScale = GetScaleX(trSfxParent, trForeground.transform);

                uiHpSfx.width = Mathf.RoundToInt(trForeground.width * uiHpSfxScale);
                uiHpSfx.height = Mathf.RoundToInt(trForeground.height * uiHpSfxScale);

                corners[0] = trSfxParent.InverseTransformPoint(corners[0]);
                uiHpSfx.transform.localPosition = corners[0];
            }
        }

        /// <summary>
        /// Height of all skinned meshes in this object's local space, rounded. yMin and yMax start
        /// at 0, so the span always includes the local origin, and with no skinned meshes the
        /// result is 0. Example: meshes spanning y 5 to 80 give 80.
        /// </summary>
        private float GetModelHeight() {
            SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            float yMax = 0, yMin = 0;

            foreach (SkinnedMeshRenderer renderer in renderers) {
                Vector3 maxPos = transform.InverseTransformPoint(renderer.bounds.max);
                Vector3 minPos = transform.InverseTransformPoint(renderer.bounds.min);
                yMax = Mathf.Max(yMax, maxPos.y);
                yMin = Mathf.Min(yMin, minPos.y);
            }

            return Mathf.Round(yMax - yMin);
        }

        /// <summary>
        /// Multiplies the local x scales from the child up to, but not including, the parent.
        /// Example: scales of 2 and 0.5 on the way give 1. If the parent is not an ancestor, it
        /// multiplies all the way to the root.
        /// </summary>
        private float GetScaleX(Transform pParent, Transform pChild) {
            float scale = 1f;
            for (; pChild != null && pChild != pParent; pChild = pChild.parent) {
                scale *= pChild.localScale.x;
            }

            return scale;
        }

        /// <summary>
        /// When the HP fraction changes, the slider jumps to the new value while the trailing
        /// sprite tweens down or up to the matching width. Example: hp 30 of 120 gives 0.25, so
        /// with a 200-wide foreground at scale 1 the sprite tweens to 50.
        /// </summary>
        protected virtual void UpdateHUD()
        {
            if (uiHp != null)
            {
                float hpPan = (float)mHp / (float)hpMax;

                if (uiHp.value != hpPan)
                {
                    float width = uiHp.foregroundWidget.width * hpPan * uiHpSfxScale;

                    TweenWidth.Begin(uiHpSfx, uiHpSfxDuration, Mathf.RoundToInt(width));
                    uiHp.value = hpPan;
                }
            }
        }

        /// <summary>
        /// Keeps tile membership consistent. The character leaves the old tile's linkedChrs, and
        /// its linkedIdleHeroes for a hero, before joining the new tile. A hero joins the idle list
        /// only when it is not walking. The exact-type check means subclasses of Hero are not
        /// treated as heroes here.
        /// </summary>
        public UIFloorTile linkedTile
        {
            get { return mLinkedTile; }
            set
            {
                if (mLinkedTile == value)
                    return;

                if (mLinkedTile != null)
                {
                    mLinkedTile.linkedChrs.Remove(this);
                    if (debug) {
                        Utils.DebugLogFormat("" + this + " linkedTile.linkedChars " + StringUtils.StringJoin(",", linkedTile.linkedChrs));
                    }

                    if (GetType() == typeof(Hero))
                    {
                        mLinkedTile.linkedIdleHeroes.Remove(this);
                    }
                }

                if (value != null)
                {
                    value.linkedChrs.Add(this);

                    if (GetType() == typeof(Hero) && !IsPlayingWalkAnim())
                    {
                        value.linkedIdleHeroes.Add(this);
                    }
                }

                mLinkedTile = value;
            }
        }

        /// <summary>
        /// Does nothing until the fight has floor tiles. Otherwise it converts the transform
        /// position to a tile vector and a tile position, and links the tile found there.
        /// </summary>
        public virtual void UpdateLinkedTile()
        {
            if (mFight.floorTiles == null)
                return;

            tileVector = Fight.PosToTileVector(transform.localPosition);
            tilePos = Fight.TileVectorToTilePos(tileVector);
            UIFloorTile floorTile = mFight.GetFloorTile(tilePos);

            linkedTile = floorTile;
        }

        protected CharacterAnimator chrAnimator;

        /// <summary>
        /// skillAnim is the handle returned by the last attack trigger, and attackAnimState reads
        /// its state. deathAnim is watched by UpdateSfx to detect the end of dying.
        /// </summary>
        private CharacterAnim skillAnim = null;
        private CharacterAnim deathAnim = null;
        public Skill.Animation currentAnim = null;
        private CharacterAnim enteringCannonAnim = null;
        private CharacterAnimState mAttackAnimState;

        /// <summary>
        /// Hashes of animator states and parameters. The attack2 pair is not readonly because
        /// InitAnimation points it at the plain attack pair when the controller has no attack2
        /// parameter.
        /// </summary>
        private readonly int mAttackStateId = Animator.StringToHash("Base Layer.attack");
        private readonly int mAttackParameterId = Animator.StringToHash("attack");

        private int mAttackStateId2 = Animator.StringToHash("Base Layer.attack2");
        private int mAttackParameterId2 = Animator.StringToHash("attack2");

        private readonly int mSpeedParameterId = Animator.StringToHash("speed");

        private readonly int mDeathStateId = Animator.StringToHash("Base Layer.dead");

        private readonly int enteringCannonStateId = Animator.StringToHash("Base Layer.in_cannon");

        /// <summary>
        /// Probes the controller for the attack and attack2 bools by setting each one and reading
        /// it back, with warnings muted. A missing attack parameter is only logged. A missing
        /// attack2 makes both attack2 ids alias the attack ids, so later state checks still match.
        /// </summary>
        void InitAnimation()
        {
            animator = model.GetComponent<Animator>();
            if (animator == null)
            {
                Debug.LogError(this + ": Miss animator", this.gameObject);
                return;
            }

            animator.logWarnings = false;

            animator.SetBool(mAttackParameterId, true);
            if (!animator.GetBool(mAttackParameterId))
            {
                Debug.LogError(string.Format("{0}: Miss attack parameter", this));
            }
            else
            {
                animator.SetBool(mAttackParameterId, false);
            }

            animator.SetBool(mAttackParameterId2, true);
            if (!animator.GetBool(mAttackParameterId2))
            {
                mAttackStateId2 = mAttackStateId;
                mAttackParameterId2 = mAttackParameterId;
            }
            else
            {
                animator.SetBool(mAttackParameterId2, false);
            }

            animator.logWarnings = true;

            // Registers the shared clips first, then each active skill's cast animations.
            chrAnimator = NGUITools.AddMissingComponent<CharacterAnimator>(gameObject);
            chrAnimator.Init(animator);

            chrAnimator.AddAnim("idle");
            chrAnimator.AddAnim("walk");
            chrAnimator.AddAnim("dead");
            chrAnimator.AddAnim("in_cannon");

            for (int i = 0; i < activeSkills.Length; i++)
            {
                Skill skill = activeSkills[i];
                if (skill == null)
                {
                    continue;
                }

                // Skills that already carry animations are kept as they are; when there is exactly
                // one, it is only checked against castAni.
                if (skill.anims.Count > 0)
                {
                    if (skill.anims.Count == 1)
                    {
                        Skill.Animation a = skill.anims[0];
                        if (skill.data.castAni != a.name) {
                            Debug.LogError(string.Format("{0}: castAni {1} != Skill.Animation {2}", this, skill.data.castAni, a.name));
                        }
                    }
                }
                else
                {
                    // Non-humanoid characters, and cast animations with no random set in the
                    // animation table, get one animation built from the skill row with up to three
                    // start effects. Humanoids with a random set get one entry per variant, and
                    // PlayAttackAnim picks among them at random.
                    List<AnimationTable.Item> randomList;
                    if (chrData.humanoid <= 0 || !AnimationTable.Instance.randomDic.TryGetValue(skill.data.castAni, out randomList))
                    {
                        Skill.Animation a = new Skill.Animation();
                        a.name = skill.data.castAni;
                        a.speed = skill.data.animationSpeed;
                        a.attackTime = skill.data.attackTime;
                        a.hitTime = skill.data.hitTime;
                        a.startSfxs.Add(skill.data.startSfx);
                        a.startSfxs.Add(skill.data.startSfx2);
                        a.startSfxs.Add(skill.data.startSfx3);

                        a.id = chrAnimator.AddAnim(a.name);

                        skill.anims.Add(a);
                    }
                    else
                    {
                        for (int j = 0; j < randomList.Count; j++)
                        {
                            AnimationTable.Item animationItem = randomList[j];

                            Skill.Animation a = new Skill.Animation();
                            a.name = animationItem.animation;
                            a.speed = animationItem.animationSpeed;
                            a.attackTime = animationItem.attackTime;
                            a.hitTime = animationItem.hitTime;
                            a.startSfxs.Add(animationItem.sfxStart);

                            a.id = chrAnimator.AddAnim(a.name);

                            skill.anims.Add(a);
                        }
                    }

                    // Critical hits reuse the first animation unless the character is humanoid and
                    // the animation table has a critical entry for castAni.
                    if (chrData.humanoid <= 0)
                    {
                        skill.criticalAnim = skill.anims[0];
                    }
                    else
                    {
                        AnimationTable.Item criticalItem;
                        if (!AnimationTable.Instance.criticalDic.TryGetValue(skill.data.castAni, out criticalItem))
                        {
                            skill.criticalAnim = skill.anims[0];
                        }
                        else
                        {
                            skill.criticalAnim = new Skill.Animation();
                            skill.criticalAnim.name = criticalItem.animation;
                            skill.criticalAnim.speed = criticalItem.animationSpeed;
                            skill.criticalAnim.attackTime = criticalItem.attackTime;
                            skill.criticalAnim.hitTime = criticalItem.hitTime;
                            skill.criticalAnim.startSfxs.Add(criticalItem.sfxStart);

                            skill.criticalAnim.id = chrAnimator.AddAnim(skill.criticalAnim.name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves mAttackAnimState from Waiting to Playing once layer 0's current or next state is
        /// an attack state. It moves back to Null when the attack ends or the animator leaves the
        /// attack states. Nothing happens while the controller has no layers or the tracker is
        /// Null.
        /// </summary>
        void UpdateAnimState()
        {
            chrAnimator.Update();

            if (animator.layerCount == 0)
                return;

            if (mAttackAnimState == CharacterAnimState.Null)
                return;

            AnimatorStateInfo currAnimInfo = animator.GetCurrentAnimatorStateInfo(0);
            AnimatorStateInfo nextAnimInfo = animator.GetNextAnimatorStateInfo(0);

            switch (mAttackAnimState)
            {
            case CharacterAnimState.Waiting:
                // 等攻击动画开始播放
                if (currAnimInfo.nameHash == mAttackStateId || nextAnimInfo.nameHash == mAttackStateId
                    || currAnimInfo.nameHash == mAttackStateId2 || nextAnimInfo.nameHash == mAttackStateId2)
                {
                    mAttackAnimState = CharacterAnimState.Playing;
                    if (debugAnimation)
                        LogAnimation();
                }
                break;

            case CharacterAnimState.Playing:
                // 等攻击动画结束
                bool normalEnd = ((currAnimInfo.nameHash == mAttackStateId || currAnimInfo.nameHash == mAttackStateId2)
                                  && currAnimInfo.normalizedTime >= 1.0f);
                // Cancelled when neither the current nor the next state is an attack state, for
                // example after an interrupt.
                bool cancel = (currAnimInfo.nameHash != mAttackStateId && nextAnimInfo.nameHash != mAttackStateId
                               && currAnimInfo.nameHash != mAttackStateId2 && nextAnimInfo.nameHash != mAttackStateId2);

                if (cancel || normalEnd)
                {
                    mAttackAnimState = CharacterAnimState.Null;
                    if (debugAnimation)
                        LogAnimation();
                }
                break;
            }
        }

        /// <summary>
        /// Comes from the handle of the last attack trigger, not from mAttackAnimState. It is Null
        /// before any attack.
        /// </summary>
        public CharacterAnimState attackAnimState {
            get {
                return skillAnim == null ? CharacterAnimState.Null : skillAnim.state;
            }
        }

        /// <summary>
        /// Reports the animator wrapper's error flag once, naming the animation and, if given, the
        /// skill, then clears the flag.
        /// </summary>
        private void LogAnimError(CharacterAnim chrAnim, Skill skill = null) {
            if (chrAnimator.error && chrAnim != null) {
                string err = string.Format("{0}: Invalid animation '{1}'", this, chrAnim.name);
                if (skill != null) {
                    err += string.Format(" in skill '{0}'", skill);
                }
                Debug.LogError(err);
                chrAnimator.error = false;
            }
        }

        /// <summary>
        /// Uses the critical animation for crits; otherwise it picks a random animation among the
        /// skill's animations. It fires the chosen trigger and sets the speed parameter to zero so
        /// the controller leaves walking.
        /// </summary>
        private Skill.Animation PlayAttackAnim(bool isCritical)
        {
            Skill.Animation attackAni;
            if (isCritical)
            {
                attackAni = castingSkill.criticalAnim;
            }
            else
            {
                // The int overload of Random.Range excludes the upper bound, so with 3 animations
                // n is 0, 1 or 2.
                int n = castingSkill.anims.Count > 1 ? UnityEngine.Random.Range(0, castingSkill.anims.Count) : 0;
                attackAni = castingSkill.anims[n];
            }

            {
                skillAnim = chrAnimator.SetTrigger(attackAni.id);
                LogAnimError(skillAnim, castingSkill);
            }

            animator.SetFloat(mSpeedParameterId, 0);

            if (debugAnimation)
                LogAnimation();

            return attackAni;
        }

        /// <summary>
        /// Walking is driven by the speed float, set to the current movement value, not by a
        /// trigger. A hero also leaves its tile's idle list.
        /// </summary>
        public void PlayWalkAnim()
        {
            if (attackAnimState != CharacterAnimState.Null) {
                Debug.LogError("Play walk animation when attacking");
            }

            animator.SetFloat(mSpeedParameterId, (float)movement);

            if (debugAnimation)
                LogAnimation();
            
            if (linkedTile != null && GetType() == typeof(Hero))
            {
                linkedTile.linkedIdleHeroes.Remove(this);
            }
        }

        /// <summary>
        /// Walking means the speed parameter is above zero. Returns false when there is no
        /// animator.
        /// </summary>
        public bool IsPlayingWalkAnim()
        {
            return animator != null && animator.GetFloat(mSpeedParameterId) > 0;
        }

        /// <summary>
        /// A speed of zero means idle. A hero is added to its tile's idle heroes.
        /// </summary>
        public void PlayIdleAnim()
        {
            animator.SetFloat(mSpeedParameterId, 0);

            if (debugAnimation)
                LogAnimation();

            if (linkedTile != null && GetType() == typeof(Hero))
            {
                linkedTile.linkedIdleHeroes.Add(this);
            }
        }

        /// <summary>
        /// Sets the dead state bool through the wrapper, speeds up enemy deaths by
        /// VariableTable.deathAcceleration, stops walking and takes a hero off the idle list.
        /// UpdateSfx destroys the object once this state's normalized time passes 1.
        /// </summary>
        public void PlayDeathAnim()
        {
            deathAnim = chrAnimator.SetBool(mDeathStateId, true);
            LogAnimError(deathAnim);

            if (chrType == ChrType.Enemy) {
                animator.speed = VariableTable.deathAcceleration;
            }

            animator.SetFloat(mSpeedParameterId, 0);

            if (debugAnimation)
                LogAnimation();

            if (linkedTile != null && GetType() == typeof(Hero))
            {
                linkedTile.linkedIdleHeroes.Remove(this);
            }
        }

        public void LogAnimation()
        {
            Utils.DebugLogFormat(string.Format("{0} attAnim {1} attParm {2} spdParm {3}", 
                    this, mAttackAnimState, 
                    animator.GetBool(mAttackParameterId), 
                    animator.GetFloat(mSpeedParameterId)));
        }

        /// <summary>
        /// Starts the cannon-entry state and stops walking. IsPlayingEnterCannonAnim reports its
        /// progress.
        /// </summary>
        public void PlayEnteringCannonAnim()
        {
            enteringCannonAnim = chrAnimator.SetBool(enteringCannonStateId, true);
            LogAnimError(enteringCannonAnim);

            animator.SetFloat(mSpeedParameterId, 0);

            if (debugAnimation)
                LogAnimation();
        }

        /// <summary>
        /// True while the animator is moving into the cannon state, or while that state has not yet
        /// passed one full play (normalized time at most 1).
        /// </summary>
        public bool IsPlayingEnterCannonAnim() {
            var nextState = animator.GetNextAnimatorStateInfo(0);
            if (nextState.nameHash == enteringCannonStateId) {
                return true;
            }
            
            var currentState = animator.GetCurrentAnimatorStateInfo(0);
            return currentState.nameHash == enteringCannonStateId && currentState.normalizedTime <= 1;
        }

        public float animatorSpeed
        {
            get { return animator.speed; }
            set { animator.speed = value; }
        }


        /// <summary>
        /// Next position of character when stepping, except blocked.
        /// </summary>
        public Vector2 stepNextPos
        {
            get {
                // Once the frame step has stopped, the current position is reported instead of the
                // next position stored by FixedUpdateMove.
                if (mTestMove.stepStopped)
                    return (Vector2)transform.localPosition;
                return mTestMove.stepNextPos;
            }
        }

        /// <summary>
        /// Shown by ToString in debug mode; -1 until assigned.
        /// </summary>
        public int logId = -1;

        /// <summary>
        /// A non-negative x scale on the model counts as facing left, matching TurnLeft; a scale of
        /// exactly zero also counts as left.
        /// </summary>
        public bool IsFaceLeft()
        {
            if (model.localScale.x < 0)
            {
                return false;
            }

            return true;
        }

        private float bodyRadius;
        protected TestMove mTestMove;
        protected bool moveWhenScouting;
        /// <summary>
        /// lastCastTime is the time of the last entry into Casting; condition 22 rolls once for
        /// each new value. nextDodgePos is the target of a dodge move and is cleared when the move
        /// stops. nextStopTime is a pending pause in seconds. stopTime and stayTime are absolute
        /// times that movement waits for.
        /// </summary>
        private float lastCastTime;
        private Vector2? nextDodgePos;
        public float? nextStopTime;
        public float? stopTime;
        public float? stayTime;

        /// <summary>
        /// Adds a trigger circle with a radius of half a tile width, rounded down, as the body,
        /// plus the TestMove component that all movement goes through. Example: a tileWidth of 75
        /// gives a radius of 37.
        /// </summary>
        protected virtual void InitScouting()
        {
            TurnForward();

            bodyRadius = Mathf.Floor(Fight.tileWidth * 0.5f);
            CircleCollider2D body = gameObject.AddComponent<CircleCollider2D>();
            body.radius = bodyRadius;
            body.isTrigger = true;

            mTestMove = gameObject.AddComponent<TestMove>();
        }

        /// <summary>
        /// Turns only when the horizontal gap is more than 10 units, so a target almost straight
        /// above or below keeps the current facing. A target to the right makes the character face
        /// right.
        /// </summary>
        protected void FaceToPos(Vector3 v3Pos)
        {
            float fDirX = v3Pos.x - transform.localPosition.x;
            if (Mathf.Abs(fDirX) > 10)
            {
                if (fDirX > 0)
                    TurnLeft(false);
                else
                    TurnLeft(true);
            }
        }

        /// <summary>
        /// Enemies face left and everyone else faces right, matching the direction FixedUpdateMove
        /// walks them.
        /// </summary>
        public void TurnForward()
        {
            if (chrType == ChrType.Enemy)
            {
                TurnLeft(true);
            }
            else
            {
                TurnLeft(false);
            }
        }

        /// <summary>
        /// Facing is the sign of the model's x scale, positive for left and negative for right. The
        /// size of the scale is kept.
        /// </summary>
        public void TurnLeft(bool bLeft)
        {
            Vector3 v3Scale = model.localScale;
            v3Scale.x = bLeft ? Mathf.Abs(v3Scale.x) : -Mathf.Abs(v3Scale.x);
            model.localScale = v3Scale;
        }

        protected virtual void BeginScouting()
        {}

        /// <summary>
        /// Subclass hook. Returning true ends this scouting tick before dodge movement and any
        /// skill attempt.
        /// </summary>
        protected virtual bool BeforeTryCastSkills() {
            return false;
        }

        /// <summary>
        /// Each tick works in priority order. It waits for any attack animation, runs a queued
        /// nextSkill, lets subclasses intercept, and finishes a dodge move. It then tries skill2,
        /// skill1 (not for heroes), melee if it differs from basic, and basic. Only when none fires
        /// does it check sneaking and the stop and stay timers before moving.
        /// </summary>
        protected virtual void FixedUpdateScouting()
        {
            if (attackAnimState != CharacterAnimState.Null)
                return;

            if (FixedUpdateNextSkill())
                return;

            // Exact Hero type only.
            if (GetType() == typeof(Hero)) {
                Singleton<FightInput>.Instance.FadeSelection(this);
            }

            if (BeforeTryCastSkills()) {
                return;
            }

            if (nextDodgePos != null)
            {
                FixedUpdateMove();
                return;
            }

            if (TryCastSkill(skill2))
                return;

            if (GetType() != typeof(Hero) && TryCastSkill(skill1))
                return;

            if (basicSkill.data.id != meleeSkill.data.id && TryCastSkill(meleeSkill))
                return;

            if (TryCastSkill(basicSkill))
                return;

            FixedUpdateSneak();

            // Both timers hold absolute times, and each is cleared once it has passed, so movement
            // resumes when both lie in the past.
            if (stopTime != null)
            {
                if (Time.time < stopTime.Value)
                {
                    return;
                }

                stopTime = null;
            }

            if (stayTime != null)
            {
                if (Time.time < stayTime.Value)
                {
                    return;
                }

                stayTime = null;
            }

            FixedUpdateMove();
        }

        /// <summary>
        /// A queued skill waits while the character cannot attack. If it needs targets and none are
        /// found, it is dropped instead of retried.
        /// </summary>
        protected bool FixedUpdateNextSkill() {
            if (!canAttack || nextSkill == null) {
                return false;
            }

            Targets skillTargets = null;
            if (!nextSkill.needTarget) {
                // Skills without a target requirement get an empty target set owned by this
                // character.
                skillTargets = new Targets(this);
            } else {
                skillTargets = FindTargets(ref localPosition, nextSkill);
                if (!Targets.Any(skillTargets)) {
                    nextSkill = null;
                    return false;
                }
            }

            GoCasting(skillTargets, nextSkill);
            nextSkill = null;

            return true;
        }

        /// <summary>
        /// For Sneak movers with an aggro radius, stealth turns on when any opposing character is
        /// within aggro tiles. This method never turns stealth off; TryCastSkill does that when a
        /// skill fires.
        /// </summary>
        private void FixedUpdateSneak() {
            if (chrData.move != CardTable.Move.Sneak || aggro <= 0) {
                return;
            }

            var myTileVector = Fight.PosToTileVector(localPosition);
            var characters = mFight.characters;
            for (int i = 0; i < characters.Count; i++) {
                var enemy = characters[i];
                if (chrType == enemy.chrType) {
                    continue;
                }

                var enemyTileVector = Fight.PosToTileVector(enemy.transform.localPosition);
                enemyTileVector -= myTileVector;
                float distance = enemyTileVector.magnitude;
                if (distance <= aggro) {
                    stealthy = true;
                }
            }
        }

        /// <summary>
        /// Moves only when moveWhenScouting is set and movement is positive. The destination is the
        /// pending dodge point, or else the far end of the move range along the current row:
        /// moveRange[1] for friends and moveRange[0] for enemies. The animator speed is move
        /// divided by movement, which equals 1 because both read the same value.
        /// </summary>
        protected void FixedUpdateMove() {
            float move = movement;
            if (moveWhenScouting && move > 0)
            {
                Vector2 vTargetPos;
                if (nextDodgePos.HasValue) {
                    vTargetPos = nextDodgePos.Value;
                } else {
                    vTargetPos = (Vector2)localPosition;
                    if (chrType == ChrType.Friend) {
                        vTargetPos.x = Fight.moveRange[1];
                    } else if (chrType == ChrType.Enemy) {
                        vTargetPos.x = Fight.moveRange[0];
                    }
                }

                mTestMove.targetPos = vTargetPos;
                mTestMove.speed = move;
                animator.speed = move / (int)(movement);

                Vector3 nextPos;
                mTestMove.FixedStep(ref localPosition, out nextPos);

                mTestMove.stepNextPos = (Vector2)nextPos;

                // A dodge ends once the fixed step reports that it stopped, letting normal
                // movement resume.
                if (nextDodgePos != null && mTestMove.fixedStepStopped)
                {
                    nextDodgePos = null;
                }
            }
        }

        /// <summary>
        /// True only inside the full tile grid, when not dying and with untargetable at Null.
        /// Example: a tileVector.x of -0.2, while still entering, is not targetable.
        /// </summary>
        public bool targetable {
            get {
                return tileVector.x >= 0 && tileVector.x < Fight.numTileX
                    && tileVector.y >= 0 && tileVector.y < Fight.numTileY
                    && characterState != State.Dying 
                    && untargetable == Untargetable.Null;
            }
        }

        /// <summary>
        /// Same checks as targetable, but bounded by enemyAttackTileX instead of numTileX, and only
        /// BeHeld blocks it.
        /// </summary>
        protected bool canAttack {
            get {
                return tileVector.x >= 0 && tileVector.x < Fight.enemyAttackTileX
                       && tileVector.y >= 0 && tileVector.y < Fight.numTileY
                       && characterState != State.Dying 
                       && untargetable != Untargetable.BeHeld;
            }
        }

        /// <summary>
        /// Fires a skill whose cooldown has finished when its cast condition yields any targets.
        /// Returns true once GoCasting has run and false otherwise, including for null skills and
        /// unknown condition codes.
        /// </summary>
        private bool TryCastSkill(Skill pSkill)
        {
            if (pSkill == null)
                return false;

            if (!pSkill.isCooldownFinished)
                return false;

            // Self-targeted skills skip the condition checks and reuse the current skillTargets
            // set.
            if (pSkill.data.targetType == TargetType.Self)
            {
                GoCasting(skillTargets, pSkill);
                return true;
            }

            int castCondition = pSkill.condition;
            int castValue = pSkill.value;
            Targets pTargets = null;
            switch (castCondition)
            {
            // Condition 1 searches only while firstOnScene is still set and the character can
            // attack.
            case 1:
                if (firstOnScene && canAttack)
                {
                    pTargets = FindTargets(ref localPosition, pSkill);
                }
                break;

            // Condition 2 searches only while firstOnCircle is still set and the fight reports
            // that heroes have finished entering.
            case 2:
                if (firstOnCircle && mFight.heroEnteringFinished)
                {
                    pTargets = FindTargets(ref localPosition, pSkill);
                }
                break;

            case 11: // 一旦发现目标就使用该技能
                pTargets = FindTargets(ref localPosition, pSkill);
                break;

            // These conditions first require a matching character within aggro range, as filtered
            // by AnyTargetInAggro.
            case 34:
            case 35:
            case 12:
            case 13:
                if (AnyTargetInAggro(castCondition, castValue))
                {
                    pTargets = FindTargets(ref localPosition, pSkill);
                }
                break;

            // Rolls once per new cast time. value is a percent chance; for example, value 30 fires
            // when NextInt(100) returns a number below 30. Storing lastCastTime in lastRollTime
            // blocks another roll until a new cast happens.
            case 22:
                {
                    if (pSkill.lastRollTime < lastCastTime) {
                        int prob = mFight.randomGenerator.NextInt(100);
                        if (prob < castValue) {
                            pTargets = FindTargets(ref localPosition, pSkill);
                        }
                        pSkill.lastRollTime = lastCastTime;
                    }
                    break;
                }

            case 31: // HP_低于一定比例
                // Integer percent of own HP. Example: hp 29 of 100 gives 29, which passes a value
                // of 30.
                if (hp * 100 / hpMax <= castValue) {
                    pTargets = FindTargets(ref localPosition, pSkill);
                }
                break;

            // Both conditions are passed into FindTargets, which uses them to choose the single
            // target by HP.
            case 32:
            case 33: // HP_低于一定比例值
                pTargets = FindTargets(ref localPosition, pSkill, castCondition, castValue);
                break;

            // Checks once per new hit and fires when the last hit's damage was at most value.
            // Example: value 10 and a last hit of 8 fire.
            case 41:
                {
                    if (pSkill.lastRollTime < lastHitTime) {
                        if (castValue >= lastDamage)
                        {
                            pTargets = FindTargets(ref localPosition, pSkill);
                        }
                        pSkill.lastRollTime = lastHitTime;
                    }
                    break;
                }

            case 42: // 被攻击X%概率触发
                {
                    // Checks once per new hit, like condition 41, but rolls a percent chance
                    // instead of comparing damage.
                    if (pSkill.lastRollTime < lastHitTime) {
                        int prob = mFight.randomGenerator.NextInt(100);
                        if (prob < castValue) {
                            pTargets = FindTargets(ref localPosition, pSkill);
                        }
                        pSkill.lastRollTime = lastHitTime;
                    }
                    break;
                }

            default:
                return false;
            }

            if (!Targets.Any(pTargets))
                return false;

            // Any successful cast breaks stealth.
            stealthy = false;

            // For conditions 11, 12 and 13, the first successful cast queues a pause of value
            // seconds, which SetStopTime applies when the skill ends. firstStop makes this happen
            // only once per skill.
            switch (castCondition)
            {
            case 11: // 一旦发现目标就使用该技能
            case 12:
            case 13:
                if (pSkill.firstStop)
                {
                    nextStopTime = (float)castValue;
                    pSkill.firstStop = false;
                }
                break;
            }

            GoCasting(pTargets, pSkill);

            return true;
        }

        /// <summary>
        /// Scans targetable characters with a filter chosen by condition. 12 takes the opposing
        /// side; 13 takes the own side except self; 34 takes opposing characters at or below value
        /// percent HP; 35 takes own-side characters except self at or below value percent HP. Other
        /// codes filter nothing. The distance in tile units is compared against aggro.
        /// </summary>
        private bool AnyTargetInAggro(int iCondition, int iValue)
        {
            Vector2 v2MyTilePos = Fight.PosToTileVector(localPosition);
            List<Character> pEnemies = mFight.characters;
            int iCount = pEnemies.Count;
            for (int i = 0; i < iCount; i++)
            {
                Character pEnemy = pEnemies[i];
                if (!pEnemy.targetable)
                    continue;

                if (iCondition == 12)
                {
                    if (chrType == pEnemy.chrType)
                        continue;
                }
                else if (iCondition == 13)
                {
                    if (chrType != pEnemy.chrType || this == pEnemy)
                        continue;
                }
                else if (iCondition == 34)
                {
                    if (chrType == pEnemy.chrType || pEnemy.hp * 100 / pEnemy.hpMax > iValue)
                        continue;
                }
                else if (iCondition == 35)
                {
                    if (chrType != pEnemy.chrType || this == pEnemy || pEnemy.hp * 100 / pEnemy.hpMax > iValue)
                        continue;
                }

                Vector2 v2EnemyTilePos = Fight.PosToTileVector(pEnemy.transform.localPosition);
                v2EnemyTilePos -= v2MyTilePos;
                float dis = v2EnemyTilePos.magnitude;
                if (dis <= aggro)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Shared by all characters and looked up the first time any stealth state changes.
        /// </summary>
        private static Shader normalShader;
        private static Shader stealthyShader;
        private bool mStealthy = false;

        /// <summary>
        /// Only enemies with non-zero aggro change stealth. The shader of the first skinned mesh's
        /// material is swapped, and mStealthy records the state that FindTargets checks to skip
        /// stealthy enemies.
        /// </summary>
        private bool stealthy
        {
            set
            {
                if (chrType != ChrType.Enemy || aggro == 0)
                {
                    return;
                }

                if (mStealthy == value)
                    return;

                Renderer pRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
                if (pRenderer != null)
                {
                    if (normalShader == null)
                        normalShader = Shader.Find("Transparent/Cutout/Diffuse");

                    if (stealthyShader == null)
                        stealthyShader = Shader.Find("CardDefense/AlphaOnly");

                    // Reading Renderer.material gives this renderer its own material instance, so
                    // the shader swap affects only this character.
                    if (value)
                        pRenderer.material.shader = stealthyShader;
                    else
                        pRenderer.material.shader = normalShader;
                }

                mStealthy = value;
            }
        }

        /// <summary>
        /// Frame-rate part of movement. While immobilized it only switches walking to idle.
        /// Otherwise it changes the animation when the stopped state and the walk animation
        /// disagree: stopped while walking goes idle, and moving while not walking starts walking
        /// and faces forward.
        /// </summary>
        protected virtual void UpdateScouting()
        {
            if (immobilized) {
                if (IsPlayingWalkAnim()) {
                    PlayIdleAnim();
                }
                return;
            }

            mTestMove.Step(ref localPosition);
            bool stopped = (mTestMove.fixedStepStopped && mTestMove.stepStopped);
            if (stopped == IsPlayingWalkAnim()) {
                if (stopped) {
                    ScoutingGoIdle();
                } else {
                    ScoutingGoWalking();
                }
            }
        }

        protected virtual void ScoutingGoIdle() {
            PlayIdleAnim();
        }

        protected virtual void ScoutingGoWalking() {
            PlayWalkAnim();
            TurnForward();
        }

        /// <summary>
        /// Area search around a hit point, using the skill's affect radius and the looser side
        /// rules of the bAffected branch.
        /// </summary>
        private Targets FindTargetsAffected(ref Vector3 localPos, Skill pSkill) {
            return FindTargets(ref localPos, pSkill, true);
        }

        private Targets FindTargets(ref Vector3 localPos, Skill pSkill, int iCondition, int iValue) {
            return FindTargets(ref localPos, pSkill, false, iCondition, iValue);
        }

        /// <summary>
        /// Builds a skill's target set from localPos. Tile skills get a floor point. Other skills
        /// scan every character plus both bases, filter by class, spirit, colour and side, test
        /// range, and track the nearest and farthest hits. Single-target skills then narrow the set
        /// to one.
        /// </summary>
        public Targets FindTargets(ref Vector3 localPos, Skill pSkill, bool bAffected = false, int iCondition = 0, int iValue = 0) {
            Targets targets = new Targets(this);
            // So result will restore in skill's targets even if can't attack
            // but never mind, caller should test whether character can attack
            if (!canAttack) {
                return targets;
            }

            // Tile skills aim range tiles forward, toward negative x for enemies, clamped to the
            // move range. Example: a tileWidth of 80 and range 2 put a friend's point 160 units to
            // its right.
            if (!bAffected && pSkill.data.targetType == TargetType.Tile)
            {
                float fDistance = Fight.tileWidth * pSkill.range;
                if (chrType == ChrType.Enemy)
                    fDistance = -fDistance;

                Vector3 v3Shift = new Vector3(fDistance, 0, 0);
                Vector3 v3TilePos = localPos + v3Shift;
                v3TilePos.x = Mathf.Clamp(v3TilePos.x, Fight.moveRange[0], Fight.moveRange[1]);

                targets.floorPosition = v3TilePos;
                return targets;
            }

            Vector2 v2MyTilePos = Fight.PosToTileVector(localPos);

            List<Character> enemies = mFight.characters;

            int iCount = enemies.Count;
            // Two extra iterations visit Fight.friendBase and Fight.enemyBase. A null base or a
            // base on the own side is skipped, and bases bypass the targetable and class filters.
            iCount += 2;

            for (int i = 0; i < iCount; i++)
            {
                Character enemy;
                bool isBase = false;

                if (i >= enemies.Count)
                {
                    if (i == enemies.Count)
                    {
                        enemy = Fight.friendBase;
                    }
                    else if (i == enemies.Count + 1)
                    {
                        enemy = Fight.enemyBase;
                    }
                    else
                    {
                        enemy = null;
                    }

                    if (enemy == null)
                    {
                        continue;
                    }

                    if (chrType == enemy.chrType)
                    {
                        continue;
                    }

                    isBase = true;
                }
                else
                {
                    enemy = enemies[i];
                    if (!enemy.targetable)
                    {
                        continue;
                    }

                    // A filter value of zero accepts any class, spirit type or colour.
                    if (pSkill.data.target1 != 0 && pSkill.data.target1 != enemy.chrData.classType)
                    {
                        continue;
                    }

                    if (pSkill.data.target2 != 0 && pSkill.data.target2 != enemy.chrData.spiritType)
                    {
                        continue;
                    }

                    if (pSkill.data.target3 != 0 && pSkill.data.target3 != enemy.chrData.color)
                    {
                        continue;
                    }
                }

                bool toAdd = false;

                if (isBase)
                {
                    toAdd = true;
                }
                else
                {
                    if (!bAffected) {
                        switch (pSkill.data.selfFriendEnemyAll) {
                        case TargetType2.Self:
                            if (this == enemy) {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.Friend:
                            if (chrType == enemy.chrType) {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.FriendHero:
                            if (chrType == enemy.chrType && enemy.GetType() == typeof(Hero)) {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.Enemy:
                            // Exclude sneak enemies. But if a sneak enemy is covered by another 
                            // enemy, then it becomes a light enemy and takes damage.
                            if (chrType != enemy.chrType && !enemy.mStealthy) {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.All:
                            toAdd = true;
                            break;
                        }
                    }
                    else
                    {
                        switch (pSkill.data.selfFriendEnemyAll)
                        {
                        case TargetType2.Self:
                        case TargetType2.Friend:
                        case TargetType2.FriendHero:
                            if (chrType == enemy.chrType)
                            {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.Enemy:
                            if (chrType != enemy.chrType)
                            {
                                toAdd = true;
                            }
                            break;

                        case TargetType2.All:
                            toAdd = true;
                            break;
                        }
                    }
                }

                if (toAdd)
                {
                    Vector2 v2EnemyTilePos = Fight.PosToTileVector(enemy.transform.localPosition);
                    v2EnemyTilePos -= v2MyTilePos;
                    // Bases are compared on x only, so the row they sit in never puts them out of
                    // range.
                    if (i >= enemies.Count)
                        v2EnemyTilePos.y = 0;

                    RangeType rangeType = !bAffected ? pSkill.data.rangeType : RangeType.Circle;
                    float f = !bAffected ? pSkill.range : pSkill.affect;
                    // Melee range scales the row offset by range / (meleeRange + 0.5). Example:
                    // range 3 with a meleeRange of 1 doubles y, so a target one row away measures
                    // 2 tiles.
                    if (rangeType == RangeType.Melee)
                    {
                        v2EnemyTilePos.y *= (f / (VariableTable.meleeRange + 0.5f));
                    }

                    bool contain = false;
                    switch (rangeType)
                    {
                    case RangeType.All:
                        contain = true;
                        break;
                    case RangeType.Horizon:
                        if (pSkill.attackRect.Contains(v2EnemyTilePos)) {
                            contain = true;
                        }
                        break;
                    case RangeType.Melee:
                    case RangeType.Circle:
                        {
                            float dis = v2EnemyTilePos.magnitude;
                            if (dis <= f)
                            {
                                contain = true;
                            }
                            break;
                        }
                    }

                    if (contain)
                    {
                        targets.Add(enemy);

                        float dis = v2EnemyTilePos.magnitude;
                        if (targets.farestDistance < dis)
                        {
                            targets.farestDistance = dis;
                            targets.farest = enemy;
                        }
                        if (targets.nearestDistance > dis)
                        {
                            targets.nearestDistance = dis;
                            targets.nearest = enemy;
                        }
                    }
                }
            }

            // Multi-target skills keep every hit. A curved multi-target skill gets this
            // character's position as its floor point and logs an error.
            if (!bAffected)
            {
                if (pSkill.data.singleAll != TargetType3.Single)
                {
                    if (pSkill.data.isCurve)
                    {
                        targets.floorPosition = transform.localPosition;
                        Debug.LogError(string.Format("{0} used {1} whose type is curve and all hit", this, pSkill));
                    }
                }
                else
                {
                    Character targetChr = null;

                    iCount = targets.Count;
                    if (iCount > 0)
                    {
                        // Condition 32, or a MostHp or LeastHp rule, picks by current HP: value 1
                        // or LeastHp picks the lowest, value 2 or MostHp the highest, and ties
                        // keep the earlier entry. With condition 32 and any other value, the first
                        // candidate is kept.
                        if (iCondition == 32 || pSkill.data.farestNearestMostHpLeastHp == TargetType4.MostHp
                            || pSkill.data.farestNearestMostHpLeastHp == TargetType4.LeastHp)
                        {
                            targetChr = targets[0];

                            if (iValue == 1 || pSkill.data.farestNearestMostHpLeastHp == TargetType4.LeastHp)
                            {
                                for (int i = 1; i < iCount; i++)
                                {
                                    Character enemyChr = targets[i];
                                    if (targetChr.hp > enemyChr.hp)
                                    {
                                        targetChr = enemyChr;
                                    }
                                }
                            }
                            else if (iValue == 2 || pSkill.data.farestNearestMostHpLeastHp == TargetType4.MostHp)
                            {
                                for (int i = 1; i < iCount; i++)
                                {
                                    Character enemyChr = targets[i];
                                    if (targetChr.hp < enemyChr.hp)
                                    {
                                        targetChr = enemyChr;
                                    }
                                }
                            }
                        }
                        else if (iCondition == 33)
                        {
                            // Condition 33 picks the first candidate at or below value percent HP;
                            // with none, the set ends up empty.
                            for (int i = 0; i < iCount; i++)
                            {
                                Character enemyChr = targets[i];
                                if (enemyChr.hp * 100 / enemyChr.hpMax <= iValue)
                                {
                                    targetChr = enemyChr;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (pSkill.data.farestNearestMostHpLeastHp == TargetType4.Farest)
                            {
                                targetChr = targets.farest;
                            }
                            else
                            {
                                targetChr = targets.nearest;
                            }

                            // A hero's own chosen targetChr overrides the nearest or farthest pick
                            // whenever it is among the candidates.
                            if (GetType() == typeof(Hero))
                            {
                                Hero hero = (Hero)this;
                                if (targets.Contains(hero.targetChr))
                                {
                                    targetChr = hero.targetChr;
                                }
                            }
                        }
                    }

                    // The set is rebuilt with at most one entry. A curved skill also aims its
                    // floor point at that target.
                    targets.Clear();

                    if (targetChr != null)
                    {
                        targets.Add(targetChr);
                        if (pSkill.data.isCurve)
                        {
                            targets.floorPosition = targetChr.transform.localPosition;
                        }
                    }
                }
            }

            // position is the first target's position, which GoCasting uses to face the target.
            if (targets.Count > 0) {
                targets.position = targets[0].transform.localPosition;
            }

            return targets;
        }

        /// <summary>
        /// Passive skills take effect at once through InitComponent and start their cooldown
        /// without changing state. Active skills store their targets, face the first target, record
        /// the skill and the time, and enter Casting, whose setter calls BeginCasting.
        /// </summary>
        protected virtual void GoCasting(Targets pTargets, Skill pSkill)
        {
            if (!pSkill.isActive)
            {
                pSkill.InitComponent(pTargets);
                pSkill.BeginCooldown();
            }
            else
            {
                skillTargets = pTargets;

                if (pSkill.needTarget && skillTargets.position != null) {
                    FaceToPos(skillTargets.position.Value);
                }

                castingSkill = pSkill;
                lastCastTime = Time.time;

                characterState = State.Casting;
            }
        }

        protected Skill castingSkill;
        private Targets mSkillTargets = null;
        /// <summary>
        /// Swapping target sets moves the beginDying subscriptions from the old set to the new one,
        /// so only the current set is pruned when a target starts dying.
        /// </summary>
        private Targets skillTargets { get { return mSkillTargets; } set {
                if (mSkillTargets != null) {
                    foreach (var target in mSkillTargets) {
                        target.beginDying -= OnTargetDying;
                    }
                }

                mSkillTargets = value;

                if (mSkillTargets != null) {
                    foreach (var target in mSkillTargets) {
                        target.beginDying += OnTargetDying;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the dying character from the current set. The set handed to the skill at the
        /// cast point is this same object.
        /// </summary>
        private void OnTargetDying(Character pChr) {
            mSkillTargets.Remove(pChr);
            pChr.beginDying -= OnTargetDying;
        }

        /// <summary>
        /// Returned by SetNextSkill, which in this class yields only OK or NoTarget.
        /// </summary>
        public enum SkillResult
        {
            OK,
            AlreadyCast,
            NotCooldown,
            NoMana,
            NoTarget,
        }

        public SkillBuffs buffs;
        /// <summary>
        /// basicSkill and meleeSkill are the same object when the basic skill is a melee cast. Any
        /// of these stays null if its id is not in SkillTable.
        /// </summary>
        public Skill meleeSkill;
        public Skill basicSkill;
        public Skill skill1;
        public Skill skill2;
        public Skill weaponSkill;
        public Skill tryCastCircleSkill;

        /// <summary>
        /// Five fixed slots in the order basic, melee, skill1, skill2, weapon. Loops over the array
        /// skip null entries.
        /// </summary>
        public Skill[] activeSkills { get; private set; }
        public List<Skill> passiveSkills { get; private set; }


        public class HitInfo
        {
            public Skill skill;
            public float? screenY;
            public bool endSfxCreated;
        }

        SkillState mSkillState = SkillState.Finish;

        public SkillState skillState {
            get { return mSkillState; }
        }

        /// <summary>
        /// Casting waits for the cast point. Waiting waits for the skill's cast to unlock and the
        /// attack animation to end. Freeze holds for the end freeze. Finish marks the cast as
        /// complete.
        /// </summary>
        public enum SkillState
        {
            Casting,
            Waiting,
            Freeze,
            Finish,
        }

        /// <summary>
        /// Absolute times (start, cast point and freeze end) and durations in seconds for the
        /// current cast, set by BeginCasting and FixedUpdateCasting.
        /// </summary>
        public float skillStartPoint { get; private set; }
        public float skillCastTime { get; private set; }
        public float skillCastPoint { get; private set; }
        public float skillHitTime { get; private set; }
        public float skillFreezeTime { get; private set; }
        public float skillFreezeEnd { get; private set; }


        void InitCasting() {
            mSkillTargets = new Targets(this);
        }

        /// <summary>
        /// Rolls a critical for friends using the listed cast types, plays the attack animation,
        /// stops movement and computes the cast point. Special skills use the animation's
        /// attackTime and start their own cooldown. Melee and basic attacks scale the time by base
        /// attack speed over total attack speed and share one cooldown.
        /// </summary>
        protected virtual void BeginCasting()
        {
            castingSkill.isCritical = false;
            if (chrType == ChrType.Friend)
            {
                switch (castingSkill.data.castType)
                {
                case CastType.Blink:
                case CastType.Melee:
                case CastType.AllHit:
                case CastType.Instant:
                case CastType.FlyThrough:
                case CastType.Fly:
                case CastType.FlyCurve:
                    // criticalChance is compared as a fraction with NextFloat; for example, a
                    // chance of 0.25 crits when the roll is below 0.25.
                    castingSkill.isCritical = mFight.randomGenerator.NextFloat() < criticalChance;
                    break;
                }
            }

            currentAnim = PlayAttackAnim(castingSkill.isCritical);

            mTestMove.fixedStepStopped = true;
            mTestMove.stepStopped = true;

            mSkillState = SkillState.Casting;

            skillStartPoint = Time.time;
            skillFreezeEnd = 0;

            float speedScale;
            if (castingSkill.data.id != meleeSkill.data.id && castingSkill.data.id != basicSkill.data.id)
            {
                skillCastTime = currentAnim.attackTime;
                skillCastPoint = skillStartPoint + skillCastTime;

                castingSkill.BeginCooldown();
                speedScale = 1;
            }
            else
            {
                // Example: a base attack speed of 1 raised by buffs to 1.25 gives a scale of 0.8.
                // A 0.5 s attackTime then casts at 0.4 s, the cooldown shrinks by the same factor,
                // and the animator plays 1.25 times faster.
                float scale = attackSpeed.bas / attackSpeed;
                skillCastTime = currentAnim.attackTime * scale;
                skillCastPoint = skillStartPoint + skillCastTime;

                float dis = castingSkill.cooldown * scale;
                // Both normal attacks start the same cooldown, so using one also blocks the other.
                meleeSkill.BeginCooldown(dis);
                basicSkill.BeginCooldown(dis);

                speedScale = attackSpeed / attackSpeed.bas;
                if (mFight.debugCharacter) {
                    Debug.Log(string.Format("{0} animator.speed {1}", this, speedScale));
                }
            }

            // The final animator speed also includes the animation's own speed and, when positive,
            // the fight's global skillSpeed. Hit and freeze times are divided by it.
            speedScale *= currentAnim.speed;
            if (mFight.skillSpeed > 0) {
                speedScale *= mFight.skillSpeed;
            }
            animator.speed = speedScale;
            skillHitTime = castingSkill.hitTimeEnabled ? currentAnim.hitTime / speedScale : 0;

            skillFreezeTime = castingSkill.data.skillEndfreeze / speedScale;

            if (debugAnimation)
                Debug.Log(string.Format("{0} time {1} castPoint {2}", this, Time.time, skillCastPoint));
        }

        /// <summary>
        /// Nothing advances while an attack animation is still waiting to start.
        /// </summary>
        private void FixedUpdateCasting()
        {
            if (attackAnimState == CharacterAnimState.Waiting)
                return;

            switch (mSkillState)
            {
            // At the cast point the stored targets, already pruned of any that began dying, are
            // handed to the skill.
            case SkillState.Casting:
                if (Time.time < skillCastPoint)
                    return;

                if (mFight.debugSkill)
                    Debug.Log(string.Format("{0}\tprepared {1}\tfor {{{2}}}", this, castingSkill, StringUtils.StringJoin("\t", mSkillTargets)), this);

                castingSkill.InitComponent(skillTargets);

                mSkillState = SkillState.Waiting;
                break;

            case SkillState.Waiting:
                // Holds until the skill's cast releases its lock and the attack animation has
                // finished, then starts the end freeze.
                if (castingSkill.cast.stateLocked)
                {
                    return;
                }

                if (attackAnimState != CharacterAnimState.Null)
                    return;

                skillFreezeEnd = Time.time + skillFreezeTime;
                if (debugAnimation)
                    Debug.Log(string.Format("{0} time {1} freezeEnd {2}", this, Time.time, skillFreezeEnd));

                mSkillState = SkillState.Freeze;
                break;

            // After the freeze, SetStopTime applies pauses and dodge targets. A chained next skill
            // of skillType 9 is queued as nextSkill for a later scouting tick, while other types
            // chain on hit in ReceiveEffect. Subclasses then get AfterSkill, and the state returns
            // to Scouting.
            case SkillState.Freeze:
                if (Time.time < skillFreezeEnd)
                    return;

                SetStopTime();

                // 处理下一个技能，放在结束后检测
                Skill s = castingSkill.next;
                if (s != null) {
                    if (s.data.skillType == 9) {
                        SetNextSkill(s, true, false);
                    }
                }

                mSkillState = SkillState.Finish;
                AfterSkill();

                characterState = State.Scouting;
                break;
            }
        }

        protected virtual void AfterSkill() {}

        /// <summary>
        /// Turns a pending nextStopTime into an absolute stopTime, extending an existing one.
        /// Example: a stopTime of 10.0 and a nextStopTime of 2 give 12.0; with no stopTime the
        /// result is now plus 2.
        /// </summary>
        private void SetStopTime() {
            if (nextStopTime != null)
            {
                if (stopTime != null)
                {
                    stopTime += nextStopTime;
                }
                else
                {
                    stopTime = Time.time + nextStopTime;
                }

                nextStopTime = null;
            }

            // Dodgers pick a random different row. A roll at or above the current row is shifted
            // up by one, so the current row is skipped. Example: with current row 2, a roll of 1
            // stays 1 and a roll of 2 becomes 3.
            if (chrData.move == CardTable.Move.Dodge || chrData.move == CardTable.Move.PlayerDodge)
            {
                Vector2 v2TilePos = Fight.PosToTileVector(transform.localPosition);
                int iRand = mFight.randomGenerator.NextInt(Fight.numTileY - 1);
                if (iRand >= Mathf.RoundToInt(v2TilePos.y))
                    iRand++;
                Vector2 v2DodgePos = Fight.TileToPos(0, iRand);
                v2DodgePos.x = transform.localPosition.x;
                nextDodgePos = v2DodgePos;
            }

            // Every mover except Siege pauses at least EnemyStopTime, and a longer pending stop is
            // kept. Example: a stop with 0.5 s left becomes 1.5 s.
            if (chrData.move != CardTable.Move.Siege)
            {
                float fStopTime = 0f;
                if (stopTime != null && stopTime.Value > Time.time)
                {
                    fStopTime = (float)(stopTime - Time.time);
                }
                if (fStopTime < EnemyStopTime)
                {
                    stopTime = Time.time + (float)EnemyStopTime;
                }
            }
        }


        /// <summary>
        /// Added as the last passive skill id; set by subclasses, and 0 means none.
        /// </summary>
        public int circleSkillId { get; protected set; }

        /// <summary>
        /// Creates the buff container and the skills. The basic skill's cooldown is the table's
        /// attack interval. If the basic skill is not a melee cast, a separate melee skill is built
        /// from MeleeSkill with condition 11, value 3 and the same cooldown.
        /// </summary>
        protected virtual void InitSkills()
        {
            buffs = new SkillBuffs(this);

            basicSkill = InitSkill(chrData.basicSkill, true, chrData.condition11, chrData.value11);
            if (basicSkill != null) {
                basicSkill.cooldown = chrData.attackSpeed;
            }

            if (basicSkill != null && basicSkill.data.castType == CastType.Melee) {
                meleeSkill = basicSkill;
            } else {
                meleeSkill = InitSkill(MeleeSkill, true, 11, 3);
                if (meleeSkill != null) {
                    meleeSkill.cooldown = chrData.attackSpeed;
                }
            }

            skill1 = InitSkill(chrData.skill1, true, chrData.condition21, chrData.value21);
            skill2 = InitSkill(chrData.skill2, true, chrData.condition31, chrData.value31);
            if (realWeapon && weaponData != null)
            {
                weaponSkill = InitSkill(weaponData.skill1, true);
                if (weaponSkill != null)
                {
                    weaponSkill.chrData = weaponData;
                }
            }

            activeSkills = new Skill[5]{ basicSkill, meleeSkill, skill1, skill2, weaponSkill };

            // Passive ids come from five card slots, the weapon's passive (only with realWeapon
            // and weaponData), and circleSkillId. Ids of zero or less are skipped, but an id
            // missing from SkillTable adds a null entry, which the update loops skip.
            int[] passiveIDs = new int[7]{
                chrData.passiveSkill1, chrData.passiveSkill2, chrData.passiveSkill3, chrData.passiveSkill4, chrData.passiveSkill5,  
                realWeapon && weaponData != null ? weaponData.passiveSkill1 : 0, circleSkillId 
            };

            passiveSkills = new List<Skill>(passiveIDs.Length);
            for (int i = 0; i < passiveIDs.Length; i++)
            {
                int id = passiveIDs[i];
                if (id > 0)
                {
                    Skill skill = InitSkill(id, false);
                    passiveSkills.Add(skill);
                }
            }
        }

        private Skill InitSkill(int iSkillId, bool isActive)
        {
            return InitSkill(iSkillId, isActive, 0, 0);
        }

        /// <summary>
        /// Active skills take the condition and value passed in, while passive ones read
        /// passCondition and passValue from the skill row. When the card's conditionSkill is
        /// positive, every created skill starts its cooldown at once. Returns null for an unknown
        /// id.
        /// </summary>
        private Skill InitSkill(int iSkillId, bool isActive, int iCondition, int iValue)
        {
            SkillTable.Item skillData = SkillTable.Instance.GetData(iSkillId);
            Skill pSkill = null;
            if (skillData != null)
            {
                pSkill = new Skill(this, skillData);
                pSkill.isActive = isActive;
                if (isActive)
                {
                    pSkill.condition = iCondition;
                    pSkill.value = iValue;
                }
                else
                {
                    pSkill = new Skill(this, skillData);
                    pSkill.condition = skillData.passCondition;
                    pSkill.value = skillData.passValue;
                }
            }

            if (pSkill != null && chrData.conditionSkill > 0)
            {
                pSkill.BeginCooldown();
            }

            return pSkill;
        }

        /// <summary>
        /// Queues a skill for FixedUpdateNextSkill, which checks targets again when it runs. A
        /// skill that needs targets is refused with NoTarget if none are found from the current
        /// position now.
        /// </summary>
        public virtual SkillResult SetNextSkill(Skill pSkill, bool showMessage, bool useFullscreenAnimation = true) {
            if (pSkill.needTarget) { // Need target
                Vector3 v3Pos = transform.localPosition;
                Targets pTargets = FindTargets(ref v3Pos, pSkill);

                if (!Targets.Any(pTargets)) {
                    return SkillResult.NoTarget;
                }
            }

            nextSkill = pSkill;
            return SkillResult.OK;
        }

        public Skill nextSkill { get; protected set; }

        /// <summary>
        /// Applies a skill at a floor point to everyone its owner's area search finds there, going
        /// straight to HitBySkillSingle.
        /// </summary>
        public void HitTile(Skill pSkill, Vector3 v3Pos)
        {
            Targets hitEnemies = pSkill.owner.FindTargetsAffected(ref v3Pos, pSkill);

            if (Targets.HasCount(hitEnemies))
            {
                int iCount = hitEnemies.Count;
                for (int i = 0; i < iCount; i++)
                {
                    Character pEnemyChr = hitEnemies[i];
                    pEnemyChr.HitBySkillSingle(pSkill);
                }
            }
        }

        /// <summary>
        /// Area skills search again around this character's position using the owner's rules, and
        /// hit each character found, which may or may not include this one. Without an owner, or
        /// with no area, only this character is hit.
        /// </summary>
        public void HitBySkill(Skill pSkill, HitInfo pInfo)
        {
            if (pSkill.affect > 0) // 需要测试攻击范围内是否还有目标
            {
                if (pSkill.owner == null)
                {
                    HitBySkillSingle(pSkill, null);
                }
                else
                {
                    Vector3 v3Pos = transform.localPosition;
                    Targets pTargets = pSkill.owner.FindTargetsAffected(ref v3Pos, pSkill);
                    if (Targets.HasCount(pTargets))
                    {
                        int iCount = pTargets.Count;
                        for (int i = 0; i < iCount; i++)
                        {
                            Character pEnemyChr = pTargets[i];
                            pEnemyChr.HitBySkillSingle(pSkill);
                        }
                    }
                }
            }
            else
            {
                HitBySkillSingle(pSkill, null);
            }
        }

        /// <summary>
        /// Timed buffs and auras are added to buffs before the effect applies.
        /// </summary>
        protected virtual void HitBySkillSingle(Skill pSkill, Skill pPrevious = null) {
            if ((pSkill.data.isBuff && pSkill.data.effectDuration > 0) || pSkill.data.isAura) {
                buffs.Add(pSkill);
            }

            ReceiveEffect(pSkill, pPrevious);
        }

        /// <summary>
        /// Ignored while dying, phased out or knocked back, and stopped by any Immune buff whose
        /// effect command flags this skill. Only top-level hits, with pPrevious null, reset
        /// lastHitTime and record damage. That damage is the HP drop across the whole chain of
        /// skills.
        /// </summary>
        public void ReceiveEffect(Skill pSkill, Skill pPrevious = null) {
            if (characterState == State.Dying)
                return;

            if (isPhasedOut || isKnockedBack) {
                if (debug) {
                    Debug.Log(string.Format("{0}\t{1}\thas no effect because {2}\t is phased off or knocked back", pSkill.owner, pSkill, this));
                }
                return;
            }
            
            int dmgOldHp = 0;
            if (pPrevious == null)
            {
                lastHitTime = Time.time;
                lastDamage = 0;
                dmgOldHp = hp;
            }

            int iImmuneIndex = 0;
            while (true)
            {
                SkillBuff pBuff = buffs.Get(EffectType.Immune, ref iImmuneIndex);
                if (pBuff == null)
                {
                    break;
                }

                // The Immune buff's effectCmd minus 200 gives the index into the hitting skill's
                // immuneFlags.
                if (pSkill.data.immuneFlags[(int)pBuff.skill.data.effectCmd - 200])
                {
                    if (mFight.debugSkill)
                    {
                        Debug.Log(string.Format("{0}\t{1}\tis immunized by {2}\t{3}", pSkill.owner, pSkill, this, pBuff));
                    }

                    return;
                }

                iImmuneIndex++;
            }

            Singleton<SfxManager>.Instance.CreateSfx(this, pSkill.data.hitSfx, SfxOption.AddComp);
            if (SfxManager.error) {
                Debug.LogError(string.Format("{0}: Can't load hitSfx '{1}' in '{2}'", this, pSkill.data.hitSfx, pSkill));
            }

            UpdateHp(pSkill);

            // Chained skills other than skillType 9 land on the same target at once; type 9 is
            // queued after casting instead.
            if (pSkill.next != null && pSkill.next.data.skillType != 9)
            {
                HitBySkillSingle(pSkill.next, pSkill);
            }

            if (pPrevious == null)
            {
                // Clamped at zero, so a net heal records no damage. Example: hp going from 100 to
                // 70 records 30.
                lastDamage = dmgOldHp - hp;
                if (lastDamage < 0)
                {
                    lastDamage = 0;
                }
            }
        }

        /// <summary>
        /// Computes a signed HP change, positive for heals and negative for damage. The base amount
        /// is attack plus effect value, with a friend's attack scaled by teamAttackScale. Then come
        /// the sign or a percent of hpMax, the critical multiplier, defence reduction, the subclass
        /// hook and the optional damage cap. Leech for the owner and visual and audio feedback
        /// follow.
        /// </summary>
        void UpdateHp(Skill pSkill) {
            int dmg;
            switch (pSkill.data.effectType)
            {
            case EffectType.DD: // 固定值扣hp
            case EffectType.DH: // 固定值加血
            case EffectType.DDP: // 比例值扣hp
            case EffectType.DHP: // 比例值加血
            case EffectType.DDxAtt:
            case EffectType.DHxAtt:
                // A skill without an owner adds no attack, only its effect value.
                int att = pSkill.owner != null ? pSkill.owner.attackPower : 0;
                if (pSkill.owner != null && pSkill.owner.chrType == ChrType.Friend) {
                    att = (int)(att * mFight.teamAttackScale);
                }
                if (pSkill.data.intervalRun) {
                    // Skills flagged intervalRun scale attack plus value by dotBasicDamage
                    // instead.
                    dmg = (int)((att + pSkill.data.effectValue) * VariableTable.dotBasicDamage);
                } else if (pSkill.data.effectType == EffectType.DDxAtt || pSkill.data.effectType == EffectType.DHxAtt) {
                    // xAtt effects add effectValue percent of attack. Example: attack 200 and
                    // value 50 give 300.
                    dmg = (int)(att + pSkill.data.effectValue * att * 0.01f);
                } else {
                    dmg = att + pSkill.data.effectValue;
                }
                break;

            case EffectType.BuffAction:
            case EffectType.BuffActionP:
            case EffectType.DebuffAction:
            case EffectType.DebuffActionP:
                dmg = pSkill.data.effectValue;
                break;

            default:
                return;
            }

            // This local holds hpMax for the percentage effects. Example: DDP with no owner and
            // value 10 on an hpMax of 500 gives -50.
            int hp = hpMax;
            switch (pSkill.data.effectType)
            {
            case EffectType.DD: // 固定值扣hp
            case EffectType.DDxAtt:
            case EffectType.DebuffAction: // 固定值减少的MP

                dmg = -dmg;
                break;

            case EffectType.DHP: // 比例值加血
            case EffectType.BuffActionP:
                dmg = (int)(dmg * hp * 0.01f);
                break;

            case EffectType.DDP: // 比例值扣hp
            case EffectType.DebuffActionP: // 比例值减少的MP
                dmg = (int)(-dmg * hp * 0.01f);
                break;
            }

            bool isCritical = pSkill.isCritical;
            if (isCritical)
            {
                if (pSkill.owner != null) {
                    // A critical multiplies by one plus the owner's critical damage. Example: -100
                    // with 0.5 gives -150.
                    dmg = (int)(dmg * (1 + pSkill.owner.criticalDamage));
                } else {
                    dmg = (int)(dmg * (1 + VariableTable.fightCriticalDamage));
                }
            }

            // Elements use mdef.
            if (pSkill.data.elements == MonsterAttr.Normal) {
                // Defence divides and element reduction multiplies the signed value, so heals are
                // scaled the same way. Example: def 10 with defDmgReduce 0.05 and a 20% reduction
                // turns -150 into -150 / 1.5 * 0.8 = -80.
                dmg = (int)(dmg / (1 + def * VariableTable.defDmgReduce) * (1 - dmgReduce[0] * 0.01f));
            }
            else {
                dmg = (int)(dmg / (1 + mdef * VariableTable.mdefDmgReduce) * (1 - dmgReduce[(int)pSkill.data.elements] * 0.01f));
            }

            dmg = BeforeHpChange(dmg);

            // With damageLimit set, any damage larger than 1 becomes exactly 1.
            if (mFight.damageLimit && dmg < -1)
            {
                dmg = -1;
            }

            int oldHp = this.hp;
            this.hp += dmg;
            // delta is measured after the hp setter's clamp, so an overheal counts only up to
            // hpMax.
            int delta = this.hp - oldHp;

            if (mFight.debugSkill)
            {
                string msg = string.Format("{0}'s\t{1}\thit {2} ", pSkill.owner, pSkill, this);
                string msgEx = string.Empty;

                msgEx = string.Format("(HP: {0} => {1})", oldHp, this.hp);
                Debug.Log(msg + msgEx);
            }

            // 汲取
            int leech = 0;
            // When the owner has a Leech buff and this hit lowered HP, the owner heals effectValue
            // percent of the loss, truncated. Example: a loss of 80 at 25% heals 20. Skills with
            // breakAfterHit use up the buff.
            if (pSkill.owner != null)
            {
                SkillBuff leechBuff = pSkill.owner.buffs.Get(EffectType.Leech);
                if (leechBuff != null && delta < 0)
                {
                    float f = -delta * leechBuff.skill.data.effectValue * 0.01f;
                    leech = (int)f;

                    oldHp = pSkill.owner.hp;
                    pSkill.owner.hp += leech;

                    if (pSkill.data.breakAfterHit)
                    {
                        pSkill.owner.buffs.Remove(leechBuff);
                    }

                    if (mFight.debugSkill && leech > 0)
                    {
                        Debug.Log(string.Format("{0} leeches {1} (HP: {2} => {3})",
                            pSkill.owner, leech, oldHp, pSkill.owner.hp));
                    }

                    if (leech != 0) {
                        Singleton<SfxManager>.Instance.PopNumber(pSkill.owner, leech, false, pSkill.data.elements);
                    }
                }
            }

            if (dmg != 0) {
                Singleton<SfxManager>.Instance.PopNumber(this, dmg, isCritical, pSkill.data.elements);
            }

            if (isCritical)
            {
                PlayCriticalSfxAnim();
                Singleton<SfxManager>.Instance.CreateSfx(this, "hit_crit_melee_all", SfxOption.AddComp);
            }

            // HP at or below zero enters Dying through the state setter. Otherwise a heal or
            // damage colour flash starts, and a leech also flashes the heal colour here.
            if (this.hp <= 0)
            {
                Audio.PlayOneShot(mFight.acDeath);

                characterState = State.Dying;
            }
            else
            {
                if (delta > 0)
                {
                    BeginSfx(sfxHeal);
                }
                else if (delta < 0)
                {
                    BeginSfx(sfxDamage);

                    Audio.PlayOneShot(mFight.acHurt);
                }

                if (leech > 0)
                {
                    BeginSfx(sfxHeal);
                }
            }

            return;
        }

        /// <summary>
        /// Set by top-level hits in ReceiveEffect and read by conditions 41 and 42 to act once per
        /// hit.
        /// </summary>
        private float lastHitTime = 0;
        private int lastDamage = 0;
        /// <summary>
        /// Subclass hook that can change the signed HP change just before the damage cap and the HP
        /// update.
        /// </summary>
        protected virtual int BeforeHpChange(int iValue)
        {
            return iValue;
        }

        /// <summary>
        /// Applies a stat buff, debuff or aura by adding to the buff layer of the chosen attribute.
        /// Percentage types take a percent of the base layer only. Example: BuffP 20 on a base
        /// attack of 150 adds 30. Other effect types and commands return without changes.
        /// </summary>
        public void UpdateAttr(Skill pSkill) {
            switch (pSkill.data.effectType)
            {
            case EffectType.Buff:
            case EffectType.BuffP:
            case EffectType.Debuff:
            case EffectType.DebuffP:
            case EffectType.AuraP:
            case EffectType.AuraN:
                break;

            default:
                return;
            }

            IntAttribute pIntAttr = null;
            FloatAttribute pFloatAttr = null;
            switch (pSkill.data.effectCmd)
            {
            case EffectAttr.Command: 
                pIntAttr = command;
                break;
            case EffectAttr.HPMax:
                pIntAttr = mHpMax;
                break;
            case EffectAttr.AttackPower:
                pIntAttr = attackPower;
                break;
            case EffectAttr.CriticalChance:
                pFloatAttr = criticalChance;
                break;
            case EffectAttr.CriticalDamage:
                pFloatAttr = criticalDamage;
                break;
            case EffectAttr.AttackSpeed:
                pFloatAttr = attackSpeed;
                break;
            case EffectAttr.Movement:
                pIntAttr = movement;
                break;
            case EffectAttr.Def:
                // Def and MDef with a non-Normal element write element reduction slots instead:
                // Def writes slot 0, and MDef writes the slot of the skill's element.
                if (pSkill.data.elements == MonsterAttr.Normal) {
                    pIntAttr = def;
                } else {
                    pIntAttr = dmgReduce[0];
                }
                break;
            case EffectAttr.MDef:
                if (pSkill.data.elements == MonsterAttr.Normal) {
                    pIntAttr = mdef;
                } else {
                    pIntAttr = dmgReduce[(int)pSkill.data.elements];
                }
                break;

            default:
                return;
            }

            float v = 0;
            if (pIntAttr != null)
            {
                v = pIntAttr.bas;
            }
            else
            {
                v = pFloatAttr.bas;
            }

            float f = pSkill.data.effectValue;
            switch (pSkill.data.effectType)
            {
            case EffectType.Debuff:
            case EffectType.AuraN:
                f = -f;
                break;

            case EffectType.BuffP:
                f = f * v * 0.01f;
                break;

            case EffectType.DebuffP:
                f = -f * v * 0.01f;
                break;
            }

            switch (pSkill.data.effectCmd)
            {
            case EffectAttr.HPMax:
                // Raising or lowering max HP moves current hp by the same truncated amount, and
                // the hp setter then clamps it to the new maximum.
                mHpMax.buff += (int)f;
                hp += (int)f;
                break;

            default:
                if (pIntAttr != null)
                    pIntAttr.buff += (int)f;
                else
                    pFloatAttr.buff += f;

                break;
            }
        }

        public bool realWeapon = false;
        public CardTable.Item weaponData;

        private Animator criticalSfxAnimator;
        private float lastCriticalSfxAnimTime = 0;
        /// <summary>
        /// The critical flash animator sits on modelParent and stays disabled until a critical hit
        /// enables it.
        /// </summary>
        protected virtual void InitSfx()
        {
            criticalSfxAnimator = modelParent.GetComponent<Animator>();
            criticalSfxAnimator.enabled = false;
        }

        /// <summary>
        /// Colour flash that blends from sfxBeginColor to the heal or damage colour over
        /// sfxDuration seconds. An sfxBeginTime of -1 means no flash is running.
        /// </summary>
        private float sfxBeginTime = -1;
        private float sfxDuration = 0.5f;
        private Color sfxBeginColor = new Color(0.5f, 0.5f, 0.5f, 1);
        private Color sfxEndColor;
        private Color sfxHeal = new Color(0.5f, 1f, 0.5f, 1);
        private Color sfxDamage = new Color(1f, 0.5f, 0.5f, 1);

        /// <summary>
        /// Restarts the flash, first restoring the begin colour if a flash was already running.
        /// </summary>
        private void BeginSfx(Color vColor)
        {
            if (sfxBeginTime > -1)
            {
                EndSfx();
            }

            sfxBeginTime = Time.time;
            sfxEndColor = vColor;
        }

        /// <summary>
        /// Restarts timing like BeginSfx but keeps the previous end colour.
        /// </summary>
        private void BeginSfxDying()
        {
            if (sfxBeginTime > -1)
            {
                EndSfx();
            }

            sfxBeginTime = Time.time;
        }

        /// <summary>
        /// Restores sfxBeginColor on the materials of all children and marks the flash as idle.
        /// </summary>
        private void EndSfx()
        {
            Utils.SetMaterialColorInChildren(gameObject, sfxBeginColor);
            sfxBeginTime = -1;
        }

        /// <summary>
        /// Does nothing while the critical animation is already running. Otherwise it enables the
        /// animator and replays its current state from time 0.
        /// </summary>
        private void PlayCriticalSfxAnim() {
            if (criticalSfxAnimator == null || criticalSfxAnimator.enabled) {
                return;
            }

            AnimatorStateInfo state = criticalSfxAnimator.GetCurrentAnimatorStateInfo(0);

            criticalSfxAnimator.enabled = true;
            criticalSfxAnimator.Play(state.nameHash, 0, 0);
            lastCriticalSfxAnimTime = state.normalizedTime;
        }

        /// <summary>
        /// Turns off the critical animator once its state passes normalized time 1. It destroys
        /// this object once the death state has played through, and otherwise advances the colour
        /// flash. Example: 0.25 s into a 0.5 s flash, the colour is halfway between grey and the
        /// target colour.
        /// </summary>
        void UpdateSfx()
        {
            if (criticalSfxAnimator.enabled) {
                AnimatorStateInfo state = criticalSfxAnimator.GetCurrentAnimatorStateInfo(0);
                if (lastCriticalSfxAnimTime != state.normalizedTime) {
                    if (lastCriticalSfxAnimTime > 0) {
                        lastCriticalSfxAnimTime = 0;
                    }
                    if (state.normalizedTime > 1) {
                        criticalSfxAnimator.enabled = false;
                        lastCriticalSfxAnimTime = 0;
                    }
                }
            }

            if (deathAnim != null && deathAnim.state == CharacterAnimState.Playing) {
                AnimatorStateInfo state = chrAnimator.GetCurrentStateInfo(0);
                if (deathAnim.stateId == state.nameHash && state.normalizedTime > 1.0f) {
                    // Returning right after Destroy skips the flash update for the dying object.
                    Destroy(gameObject);
                    return;
                }
            }

            if (sfxBeginTime <= -1)
            {
                return;
            }

            float now = Time.time;
            float passed = now - sfxBeginTime;
            if (passed >= sfxDuration)
            {
                EndSfx();
            }
            else
            {
                float f = passed / sfxDuration;
                Color vColor = Color.Lerp(sfxBeginColor, sfxEndColor, f);
                Utils.SetMaterialColorInChildren(gameObject, vColor);
            }
        }
    }
}
