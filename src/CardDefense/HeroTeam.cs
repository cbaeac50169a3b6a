/*
 * Manages one side's heroes in a fight. It builds a prepared-data list from the saved formation or
 * takes one handed in, loads and unloads each card's resources, creates Hero objects on the tile
 * grid and sends them to start tiles. The expected order is Prepare, Load, then CreateHeroes;
 * Unload empties the prepared list. enteringHeroCount tracks heroes still walking in, and Fight is
 * notified when it reaches zero. FixedUpdate pushes nearby idle heroes apart, and
 * IsActiveSkillTime with NextHero rotates active-skill use among heroes on an interval that
 * depends on enemy count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
    public class HeroTeam
    {
        public Character.ChrType chrType;
        protected List<HeroPreparedData> mHeroPreparedDatas = new List<HeroPreparedData>();
        protected List<Hero> mHeroes = new List<Hero>();

        private FormationCollection formationCollection { get { return DataCollectionFactory.Instance.GetDataCollection<FormationCollection>(); } }
        public List<HeroPreparedData> heroPreparedDatas { get { return mHeroPreparedDatas; } }
        public List<Hero> heroes { get { return mHeroes; } }

        /// <summary>
        /// CreateHeroes adds the heroes it sends walking; HeroFinishEntering takes one away each
        /// time a hero arrives.
        /// </summary>
        public int enteringHeroCount;
        public EnergyBar energyBar;
        /// <summary>
        /// Time.fixedTime of the last separation pass.
        /// </summary>
        private float lastTime;

        /// <summary>
        /// Position in heroes of the hero whose turn it is to use an active skill; it wraps to 0
        /// past the end.
        /// </summary>
        int heroIndexUsingActiveSkills;
        float lastUsedTime;
        /// <summary>
        /// Minimum gap between active skills, set by NextHero; it starts at 0, so the first check
        /// does not wait.
        /// </summary>
        float skillInterval;
        private PlayerModel playerData { get { return global::Player.Instance.Data; } }

        public void FixedUpdate()
        {
            KeepDistance();
        }

        /// <summary>
        /// Fills the prepared list from the saved formation, one entry per card with a card item in
        /// formation order, with pos counting up from 0. Nothing is added when the player is not awake.
        /// </summary>
        public void Prepare(LongBattleService longBattle)
        {
            if (!global::Player.IsAwake)
            {
                return;
            }
            int iPos = 0;
            IEnumerator<OwnCardData> e;
            if (longBattle == null)
            {
                e = formationCollection.SelectBattleTeamList().GetEnumerator();
            }
            else
            {
                // Any non-null service selects the LongBattle formation group instead of the
                // battle team.
                e = formationCollection.GetTeamList(FormationGroup.LongBattle).GetEnumerator();
            }
            while (e.MoveNext())
            {
                OwnCardData ownData = e.Current;
                OwnCardData ownEquip = ownData.Equip(CharacterEquip.Weapon);
                CardTable.Item item = ownData.CardItem;
                // A missing card item is logged and the card is left out of the team.
                if (item == null)
                {
                    Debug.LogError(string.Format("{0} - own card '{1}' missing card item '{2}'", ToString(), ownData.Id, ownData.CardId));
                    continue;
                }
                bool realWeapon;
                CardTable.Item weaponItem;
                if (ownEquip != null)
                {
                    realWeapon = true;
                    weaponItem = ownEquip.CardItem;
                }
                else
                {
                    realWeapon = false;
                    // With no equipped weapon, the card's default weapon card is looked up and
                    // marked as not real.
                    weaponItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(item.weaponCardid);
                }
                // hp stays null, so CreateHeroes keeps each hero's own starting hp.
                int? hp = null;
                HeroPreparedData hpd = new HeroPreparedData();
                mHeroPreparedDatas.Add(hpd);
                // pos only counts cards that are kept, so a skipped card leaves no gap in the
                // numbering.
                hpd.pos = iPos++;
                hpd.chrData = item;
                hpd.realWeapon = realWeapon;
                hpd.weaponData = weaponItem;
                hpd.hp = hp;
            }
        }

        public void Prepare(List<HeroPreparedData> heroPreparedDatas)
        {
            // Empty input is logged and the current list is kept.
            if (heroPreparedDatas.Count == 0)
            {
                Debug.LogError("heroPreparedDatas.Count == 0");
                return;
            }

            // The caller's list object itself is stored, so the Clear in Unload also empties the
            // caller's list.
            mHeroPreparedDatas = heroPreparedDatas;
        }

        public void Load(int iStage, bool useFightFile)
        {
            for (int i = 0; i < mHeroPreparedDatas.Count; i++)
            {
                HeroPreparedData hpd = mHeroPreparedDatas[i];
                Load(iStage, hpd, useFightFile);
            }
        }

        void Load(int iStage, HeroPreparedData pdata, bool useFightFile)
        {
            CardTable.Item chrData = pdata.chrData;
            CardTable.Item weaponData = pdata.weaponData;
            chrData.Load(iStage, useFightFile, weaponData);
            // The chat texture is written into this prepared entry's res.
            chrData.LoadChatFile(iStage, ref pdata.res.chatTex);

            // Null soldier slots are skipped.
            for (int j = 0; j < chrData.soldiers.Length; j++)
            {
                CardTable.Item soldierData = chrData.soldiers[j];
                if (soldierData != null)
                    soldierData.Load(iStage);
            }
        }

        public void Unload()
        {
            for (int i = 0; i < mHeroPreparedDatas.Count; i++)
            {
                HeroPreparedData hpd = mHeroPreparedDatas[i];
                CardTable.Item chrData = hpd.chrData;
                chrData.Unload();

                for (int j = 0; j < chrData.soldiers.Length; j++)
                {
                    CardTable.Item soldierData = chrData.soldiers[j];
                    if (soldierData != null)
                        soldierData.Unload();
                }

                CardTable.Item weaponData = hpd.weaponData;
                if (weaponData != null)
                {
                    weaponData.Unload();
                }

                hpd.Unload();
            }
            // After clearing, Load and CreateHeroes find nothing until Prepare runs again.
            mHeroPreparedDatas.Clear();
        }

        public void CreateHeroes(bool bContinue)
        {
            mHeroes.Clear();

            // Indexed [y, x]; marks start tiles claimed during this call only.
            bool[,] tileOccupied = new bool[4, 4];
            // sequence to check start tiles
            int[] ys = { 1, 2, 0, 3 };

            for (int i = 0; i < mHeroPreparedDatas.Count; i++)
            {
                HeroPreparedData hpd = mHeroPreparedDatas[i];

                // The spawn column is pos / numTileY and the row is pos % numTileY. With numTileY
                // 4, pos 5 gives x 1, y 1. Enemy columns are mirrored to numTileX - x.
                int x = hpd.pos / Fight.numTileY;
                if (chrType == Character.ChrType.Enemy) x = Fight.numTileX - x;
                int y = hpd.pos % Fight.numTileY;

                Hero hero = CreateHero(hpd, x, y);
                hero.preparedData = hpd;
                if (hpd.hp != null)
                {
                    hero.hp = hpd.hp.Value;
                }
                if (bContinue)
                {
                    hero.CooldownSkills();
                }

                // try to move hero to tileBattleReady

                TilePos startPosition;
                // An explicit moveTo wins; otherwise card 1000001 goes to tile (2, 3), and every
                // other card is placed by its class.
                if (hpd.moveTo != TilePos.Null)
                {
                    startPosition = hpd.moveTo;
                }
                else if (hpd.chrData.id == 1000001)
                {
                    startPosition.x = 2; startPosition.y = 3;
                }
                else
                {
                    // Both counters restart for each hero, so the loop steps through the ys order
                    // until it finds a free tile. Classes 1-2 try column 3 first and classes 3-5
                    // column 2, and each falls back to the other column once its numTileY rows are
                    // tried.
                    int warriorIndex = 0;
                    int magicIndex = 0;
                    do
                    {
                        // Takes the tens digit of classType: 23 gives 2 and 135 gives 3.
                        int classType = (hpd.chrData.classType / 10 % 10);
                        switch (classType)
                        {
                            case 1:
                            case 2:
                                if (warriorIndex < Fight.numTileY)
                                {
                                    startPosition.x = 3;
                                    startPosition.y = ys[warriorIndex++];
                                }
                                else
                                {
                                    startPosition.x = 2;
                                    startPosition.y = ys[magicIndex++];
                                }
                                break;
                            case 3:
                            case 4:
                            case 5:
                                if (magicIndex < Fight.numTileY)
                                {
                                    startPosition.x = 2;
                                    startPosition.y = ys[magicIndex++];
                                }
                                else
                                {
                                    startPosition.x = 3;
                                    startPosition.y = ys[warriorIndex++];
                                }
                                break;
                            default:
                                Debug.LogError(string.Format("{0}: invalid classType {1}", this, hpd.chrData.classType));
                                // An unknown class leaves the hero where it stands, so it is not
                                // counted as entering.
                                enteringHeroCount--;
                                goto NextHero;
                        }
                    } while (tileOccupied[startPosition.y, startPosition.x]);
                }
                // The tile is marked before the pvp shift, so occupancy is kept in unshifted
                // columns.
                tileOccupied[startPosition.y, startPosition.x] = true;

                // In pvp, friends move one column left and enemies are mirrored, so start column 3
                // becomes numTileX - 4 and column 2 becomes numTileX - 3.
                if (Fight.pvp)
                {
                    if (chrType == Character.ChrType.Friend)
                    {
                        startPosition.x--;
                    }
                    else
                    {
                        startPosition.x = Fight.numTileX - 1 - startPosition.x;
                    }
                }

                // A hero already on its start tile does not move and is not counted as entering.
                if (x == startPosition.x && y == startPosition.y)
                {
                    enteringHeroCount--;
                    continue;
                }

                UIFloorTile ft = Fight.Instance.GetFloorTile(startPosition);
                // If no floor tile exists, the hero stays put but is still counted as entering.
                if (ft != null)
                {
                    hero.MoveTo(ft);
                }
            NextHero: ;
            }

            // The count is added to, not reset. Every hero skipped above has already taken one
            // away, so the net gain is the number of heroes sent walking.
            enteringHeroCount += mHeroes.Count;
        }

        Hero CreateHero(HeroPreparedData heroPreparedData, int posX, int posY)
        {
            return CreateHero(heroPreparedData, Fight.TileToPos(posX, posY));
        }

        public Hero CreateHero(HeroPreparedData heroPreparedData, Vector3 pos)
        {
            // Each hero is registered in mHeroes and subscribed to beginDying, so it leaves the
            // list when it starts to die.
            Hero hero = Fight.Instance.characters.Create<Hero>(pos);
            mHeroes.Add(hero);
            hero.team = this;

            CardTable.Item cd = heroPreparedData.chrData;
            hero.preparedData = heroPreparedData;
            hero.realWeapon = heroPreparedData.realWeapon;
            hero.weaponData = heroPreparedData.weaponData;
            hero.Init(cd, chrType, heroPreparedData.circleSkillId);
            hero.beginDying += OnHeroBeginDying;

            return hero;
        }

        protected void OnHeroBeginDying(Character pChr)
        {
            Hero hero = (Hero)pChr;
            // Once removed, a dying hero no longer takes part in separation or skill rotation.
            mHeroes.Remove(hero);
            if (Fight.Instance.debugCharacter) Utils.DebugLogFormat(hero + " removed from Heroes.");

            pChr.beginDying -= OnHeroBeginDying;
        }

        public void HeroFinishEntering()
        {
            enteringHeroCount--;
            // Fight is notified only when the count hits exactly zero; further decrements go
            // negative without another call.
            if (enteringHeroCount == 0)
            {
                Fight.Instance.CheckHeroEntering();
            }
        }

        void KeepDistance()
        {
            Fight fight = Fight.Instance;

            // Runs only while scene input is enabled and at most once per keepDistanceDeltaTime.
            // deltaTime is the real elapsed fixed time, so a longer gap gives a bigger push.
            if (!fight.sceneInputEnabled) return;

            if (Time.fixedTime - lastTime < fight.keepDistanceDeltaTime) return;

            float deltaTime = Time.fixedTime - lastTime;
            lastTime = Time.fixedTime;

            for (int i = 0; i < mHeroes.Count - 1; i++)
            {
                Hero heroA = mHeroes[i];
                // A hero takes part only when Idle, Casting, or Scouting without its walk
                // animation playing.
                if ((heroA.characterState != Character.State.Idle)
                    && (heroA.characterState != Character.State.Casting)
                    && (heroA.characterState != Character.State.Scouting || heroA.IsPlayingWalkAnim()))
                    continue;

                float? dist = null;
                Hero heroNear = null;
                Vector2 v2Dir = Vector2.zero;

                // Only heroes after index i are searched, so each pair is looked at once, from its
                // earlier member. Two heroes on the same spot give m = 0 and are pushed apart along
                // the x axis.
                for (int j = i + 1; j < mHeroes.Count; j++)
                {
                    Hero heroB = mHeroes[j];

                    if ((heroB.characterState != Character.State.Idle)
                        && (heroB.characterState != Character.State.Casting)
                        && (heroB.characterState != Character.State.Scouting || heroB.IsPlayingWalkAnim()))
                        continue;

                    Vector3 v3A = heroA.transform.localPosition;
                    Vector3 v3B = heroB.transform.localPosition;
                    Vector2 v2B2A = v3B - v3A;

                    float m = v2B2A.magnitude;
                    // Keeps the nearest eligible later hero; on equal distance the earlier one is
                    // kept.
                    if (dist != null && dist.Value <= m) continue;
                    dist = m;
                    heroNear = heroB;
                    v2Dir = m > 0f ? v2B2A / m : Vector2.right;
                }

                if (dist != null)
                {
                    if (dist.Value < fight.keepDistance)
                    {
                        // help each other
                        Vector2 v2 = v2Dir * fight.keepDistanceSpeed * deltaTime;
                        // Both heroes move the full amount in opposite directions, with A moving
                        // away from B. At keepDistanceSpeed 100 and deltaTime 0.1 each moves 10,
                        // so the gap grows by 20. The added vectors have z 0, so depth is
                        // unchanged.
                        heroA.transform.localPosition -= new Vector3(v2.x, v2.y);
                        heroNear.transform.localPosition += new Vector3(v2.x, v2.y);
                    }
                }
            }
        }

        public bool IsActiveSkillTime(Hero hero)
        {
            if (Time.fixedTime - lastUsedTime < skillInterval) return false;
            // The index wraps to 0 after the last hero; if the list is empty, the second check
            // returns false.
            if (heroIndexUsingActiveSkills >= heroes.Count) heroIndexUsingActiveSkills = 0;
            if (heroIndexUsingActiveSkills >= heroes.Count) return false;
            Hero aboutToUseSkillHero = heroes[heroIndexUsingActiveSkills];
            // Only the hero at the rotation index gets true; NextHero then passes the turn on.
            return aboutToUseSkillHero == hero;
        }

        public void NextHero()
        {
            // Passes the turn to the next hero and starts the wait. If there are more than
            // aiEnemyNumber enemy characters, aiSkillUsetime1 is used; otherwise aiSkillUsetime2.
            heroIndexUsingActiveSkills++;
            lastUsedTime = Time.fixedTime;

            int enemyCount = 0;
            Characters chars = Fight.Instance.characters;
            for (int i = 0, cnt = chars.Count; i < cnt; i++)
            {
                Character chr = chars[i];
                if (chr.chrType == Character.ChrType.Enemy)enemyCount++;
            }

            if (enemyCount > VariableTable.aiEnemyNumber)
            {
                skillInterval = VariableTable.aiSkillUsetime1;
            }
            else
            {
                skillInterval = VariableTable.aiSkillUsetime2;
            }
        }
    }
}
