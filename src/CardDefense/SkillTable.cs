/*
 * Loads skill definitions from db_skills and derives flags from their coded fields. After loading,
 * the constructor calls Setup on every row. Setup splits castType, targetType and effectType into
 * simpler booleans and enums, replaces an out-of-range immune command and fills immuneFlags.
 * Item.Load then loads a skill's assets for a stage: the fight texture, effect prefabs or
 * SfxManager entries, extra start effects taken from AnimationTable, and the skill sound. Unload
 * releases the texture. SetValue lets the enum columns be read from plain numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Reflection;


namespace CardDefense
{
	public class SkillTable : DataTable<SkillTable, SkillTable.Item>
	{
		public class Item : DataItem
		{
			public string name;
			public int skillType;
			public CastType castType;
			public string startSfx;
			public string startSfx2;
			public string startSfx3;
			public string castAni;    // 캐릭터 정보로 가서 AI랑 주소 연결함.
			public float attackTime;
			public float hitTime;
			public float animationSpeed;
			public string inprocessSfx;
			public int castPath;    //이펙트별 방향 설정 2Part_Dummy
			public float sfxSpeed;   //이펙트 속도
			public string endSfx;
			public string hitSfx;
			public string skillSound;
			public TargetType targetType;
			public string fightFile;
			public int passCondition;   //조건(mana, energy, skillkey), ifAbnormalState를 배열을 쓰는 것으로 대체
			public int passValue;   //조건 값
			public float skillEndfreeze;    //발사 후 캐릭터 딜레이
			public int skillMana;
			public RangeType rangeType;
			public float range;
			public float cdTime;
			public int target1;
			public int target2;
			public int target3;
			public EffectType effectType;
			public EffectAttr effectCmd;
			public int effectValue;
			public int effectDuration;
			public string effectSfx;
			public School elements;
			public float affect;   //폭댐지 비율로 사용
			public int skillNum;    //몇 펀째 스킬인지(null이면 장비아이템별 스킬, 1이상이면 영웅이 가질 수 있는 스킬)
			public string description;
			// extra rows built dynamically for easy
			// switch-case statement.
			
			public bool isBullet;
			public bool isCurve;
			public bool isThrough;      // through 그림이랑 회피 등에 사용 어렵...

			//	찝찝하면 바꿔도 된다.
			public TargetType2 selfFriendEnemyAll;
			public TargetType3 singleAll;
			public TargetType4 farestNearestMostHpLeastHp;

			public bool permanent;
			public bool breakAfterHit;
			public bool isBuff;
			public bool isAura;
			public bool intervalRun;
			/// <summary>
			/// Filled by Setup with eight slots, set from the element and the effect type as
			/// computed there.
			/// </summary>
			public bool[] immuneFlags;
            
			/// <summary>
			/// Assets filled by Load and kept out of serialization.
			/// </summary>
			[NonSerialized]
			public Res res;

			/// <summary>
			/// Start effects from the cast animation's random and critical variants. The list is
			/// built on the first Load and reused by later calls.
			/// </summary>
			List<string> startSfxs;

			public Item()
			{
			}

			public override string ToString()
			{
				return name;
			}

			public struct Res
			{
				public Texture fightTex;
				public AudioClip skillSound;
			}


			public void Setup()
			{
				// Each listed cast type sets all three motion flags. An unlisted value leaves them
				// as they were.
				switch (castType)
				{
				case CastType.Bullet:
					isBullet = true;
					isCurve = false;
					isThrough = false;
					break;
				case CastType.Fly:
					isBullet = false;
					isCurve = false;
					isThrough = false;
					break;
				case CastType.BulletThrough:
					isBullet = true;
					isCurve = false;
					isThrough = true;
					break;
				case CastType.FlyThrough:
					isBullet = false;
					isCurve = false;
					isThrough = true;
					break;
				case CastType.BulletCurve:
					isBullet = true;
					isCurve = true;
					isThrough = false;
					break;
				case CastType.FlyCurve:
					isBullet = false;
					isCurve = true;
					isThrough = false;
					break;
				}

				// Splits the combined target code into a side, single or all, and a selection
				// rule. Tile, AllFriends, AllEnemies and All leave farestNearestMostHpLeastHp
				// untouched.
				switch (targetType)
				{
				case TargetType.Self:
					selfFriendEnemyAll = TargetType2.Self;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Null;
					break;
				case TargetType.FriendHero:
					selfFriendEnemyAll = TargetType2.FriendHero;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Farest;
					break;
				case TargetType.FriendHeroNearest:
					selfFriendEnemyAll = TargetType2.FriendHero;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Nearest;
					break;
				case TargetType.FriendHeroMostHp:
					selfFriendEnemyAll = TargetType2.FriendHero;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.MostHp;
					break;
				case TargetType.FriendHeroLeastHp:
					selfFriendEnemyAll = TargetType2.FriendHero;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.LeastHp;
					break;
				case TargetType.Friend:
					selfFriendEnemyAll = TargetType2.Friend;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Farest;
					break;
				case TargetType.FriendNearest:
					selfFriendEnemyAll = TargetType2.Friend;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Nearest;
					break;
				case TargetType.FriendMostHp:
					selfFriendEnemyAll = TargetType2.Friend;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.MostHp;
					break;
				case TargetType.FriendLeastHp:
					selfFriendEnemyAll = TargetType2.Friend;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.LeastHp;
					break;
				case TargetType.EnemyHero:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Farest;
					break;
				case TargetType.EnemyHeroNearest:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Nearest;
					break;
				case TargetType.EnemyHeroMostHp:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.MostHp;
					break;
				case TargetType.EnemyHeroLeastHp:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.LeastHp;
					break;
				case TargetType.Enemy:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Farest;
					break;
				case TargetType.EnemyNearest:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.Nearest;
					break;
				case TargetType.EnemyMostHp:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.MostHp;
					break;
				case TargetType.EnemyLeastHp:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.Single;
					farestNearestMostHpLeastHp = TargetType4.LeastHp;
					break;
				case TargetType.Tile:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.All;
					break;
				case TargetType.AllFriends:
					selfFriendEnemyAll = TargetType2.Friend;
					singleAll = TargetType3.All;
					break;
				case TargetType.AllEnemies:
					selfFriendEnemyAll = TargetType2.Enemy;
					singleAll = TargetType3.All;
					break;
				case TargetType.All:
					selfFriendEnemyAll = TargetType2.All;
					singleAll = TargetType3.All;
					break;
				}

				// interval effects
				switch (effectType)
				{
				// Buff-style action effects get both isBuff and intervalRun, auras get only
				// isAura, and the other listed effects get only isBuff. Setup only ever sets these
				// three to true.
				case EffectType.DebuffAction:
				case EffectType.DebuffActionP:
				case EffectType.BuffAction:
				case EffectType.BuffActionP:
					isBuff = true;
					intervalRun = true;
					break;
				case EffectType.AuraP:
				case EffectType.AuraN:
					isAura = true;
					break;
				case EffectType.Debuff:
				case EffectType.DebuffP:
				case EffectType.Stun:
				case EffectType.PhaseOut:
				case EffectType.KnockBack:
				case EffectType.Buff:
				case EffectType.BuffP:
				case EffectType.Immune:
				case EffectType.Leech:
				case EffectType.Invisible:
					isBuff = true;
					break;
				}

				// An effectDuration of -1 marks the effect permanent.
				if (effectDuration == -1)
					permanent = true;

				// A leech with zero duration is treated as permanent and is also flagged to stop
				// after its hit.
				if (effectType == EffectType.Leech && effectDuration == 0)
				{
					// instant leech effect
					permanent = true;
					breakAfterHit = true;
				}

				if (effectType == EffectType.Immune)
				{
					// Immune effects need an effectCmd numbered 200 to 299. Any other value is
					// logged and replaced with PhysicalImmunity.
					if ((int)effectCmd < 200 || (int)effectCmd >= 300)
					{
						Debug.LogError(string.Format("{0}: invalid effectCmd '{1}'. Reassign to PhysicalImmunity", this, effectCmd));
						effectCmd = EffectAttr.PhysicalImmunity;
					}
				}
				// A fresh array is made on every Setup call, so flags from an earlier call are not
				// kept.
				immuneFlags = new bool[8];

				// Element 0 sets slot 0. Any other element sets slot element + 2 and slot 1, so
				// element 3 sets slots 5 and 1. Slot 7 is the last one, so element 5 is the
				// highest that fits.
				if ((int)elements == 0)
					immuneFlags[(int)elements] = true;
				else
				{
					immuneFlags[(int)elements + 2] = true;
					immuneFlags[1] = true;
				}

				// Effect types numbered 300 to 399 also set slot 2.
				if (300 <= (int)effectType && (int)effectType < 400)
					immuneFlags[2] = true;
			}

			public void Load(int iStage, bool useFightFile)
			{
				// checking data sanity
				{
					// bad data discovered, fixing
					if (inprocessSfx.StartsWith("ghostfirepot_fire_", StringComparison.Ordinal))
					{
						// i0 is the first underscore after the prefix and i1 is the last one, so
						// equal values mean exactly one follows. In "ghostfirepot_fire_1_1" both
						// are 19 and the value is cut to "ghostfirepot_fire_1". A value with two
						// or more underscores after the prefix is left unchanged.
						int i0 = inprocessSfx.IndexOf("_", "ghostfirepot_fire_".Length, StringComparison.Ordinal);
						int i1 = inprocessSfx.LastIndexOf("_", StringComparison.Ordinal);
						if (i0 == i1)
						{
							// ghostfirepot_fire_1_1
							string inprocessSfx2 = inprocessSfx.Substring(0, i1);
							Debug.LogError(string.Format("{0}: inprocessSfx '{1}' should be '{2}'", this, inprocessSfx, inprocessSfx2));
							inprocessSfx = inprocessSfx2;
						}
					}
				}

				// The fight texture is loaded only on request, into res.fightTex.
				if (useFightFile)
					Load(iStage, "fightFile", ref res.fightTex, fightFile);


				// If castAni has no entry in either AnimationTable dictionary, nothing is added
				// and the list stays empty.
				if (startSfxs == null)
				{
					startSfxs = new List<string>();

					List<AnimationTable.Item> animList;
					if (AnimationTable.Instance.randomDic.TryGetValue(castAni, out animList))
					{
						foreach (var item in animList)
							startSfxs.Add(item.sfxStart);
					}

					AnimationTable.Item anim;
					if (AnimationTable.Instance.criticalDic.TryGetValue(castAni, out anim))
						startSfxs.Add(anim.sfxStart);
				}

				if (iStage == 0)
				{
					// Stage 0 goes through the generic Load with a local scratch GameObject
					// reference that every call reuses, so this method keeps none of the loaded
					// objects.
					GameObject res0 = null;

					// bypass type only prefab
					Load(iStage, "startSfx", ref res0, startSfx);
					Load(iStage, "startSfx2", ref res0, startSfx2);
					Load(iStage, "startSfx3", ref res0, startSfx3);
					Load(iStage, "inprocessSfx", ref res0, inprocessSfx);
					Load(iStage, "endSfx", ref res0, endSfx);
					Load(iStage, "hitSfx", ref res0, hitSfx);
					Load(iStage, "effectSfx", ref res0, effectSfx);
					
					for (int i = 0; i < startSfxs.Count; ++i)
					{
						string sfx = startSfxs[i];
						// The extra start effects get the keys startSfx0, startSfx1 and so on, in
						// list order.
						Load(iStage, "startSfx" + i, ref res0, sfx);
					}


				}
				else
				{
					// Other stages pass every effect name to SfxManager instead, and only when
					// that singleton exists.
					if (Singleton<SfxManager>.IsNull() == false)
					{
						SfxManager.Instance.Load(startSfx);
						SfxManager.Instance.Load(startSfx2);
						SfxManager.Instance.Load(startSfx3);
						SfxManager.Instance.Load(inprocessSfx);
						SfxManager.Instance.Load(endSfx);
						SfxManager.Instance.Load(hitSfx);
						SfxManager.Instance.Load(effectSfx);

						for (int i = 0; i < startSfxs.Count; ++i)
						{
							string sfx = startSfxs[i];
							SfxManager.Instance.Load(sfx);
						}
					}
				}

				// A non-blank skillSound is loaded under the Audios/ path prefix into
				// res.skillSound.
				if (!Utils.IsBlank(skillSound))
					Load(iStage, "skillSound", ref res.skillSound, "Audios/" + skillSound);
			}

			public void Unload()
			{
				// Only the texture is unloaded through Resources. The audio clip reference is just
				// cleared.
				if (res.fightTex != null)
				{
					Resources.UnloadAsset(res.fightTex);
					res.fightTex = null;
				}
				res.skillSound = null;
			}
		}

		public SkillTable()
		{
			Load("db_skills");

			// Setup has to follow Load because it reads the parsed castType, targetType,
			// effectType, effectDuration and elements.
			foreach (KeyValuePair<int, Item> kv in mDict)
				kv.Value.Setup();
		}

		protected override bool SetValue(Item pItem, FieldInfo pField, string strValue)
		{
			// The base parser is tried first, and only fields it rejects fall through to the enum
			// handling below.
			if (base.SetValue(pItem, pField, strValue))
				return true;

			Type fieldType = pField.FieldType;
			if (fieldType == typeof(CastType)
				|| fieldType == typeof(RangeType)
				|| fieldType == typeof(TargetType)
				|| fieldType == typeof(EffectType)
				|| fieldType == typeof(EffectAttr)
				|| fieldType == typeof(School))
			{
				// These enum columns hold numbers in the data. int.Parse throws on text that is
				// not a number.
				pField.SetValue(pItem, int.Parse(strValue));
				return true;
			}

			return false;
		}
	}
}
