/*
 * Animates one team member's EXP bar on the victory screen and reports back with its slot index
 * when done. Create finds the child widgets and hides the object. Processing fills the labels,
 * clones the card item, and asks CardExpTable for the levels gained and the EXP left over, then
 * starts ExpAnim. ExpAnim chains tweens through their callbacks: it fills the bar once per gained
 * level, levelling the clone each time, then tweens to the final fraction. FinishAnim jumps to the
 * end instead, and Finished writes the gains to the OwnCardData and raises OnFinished.
 */
using System;
using AlbeRex;
using UnityEngine;
using CardDefense;

/// <summary>
/// UI victory exp info.
/// </summary>
public class UIVictoryExpInfo : MonoBehaviour 
{
    private UISprite exp_bar;
    private UILabel exp_number;
    private UILabel lv;
    private UICardIcon icon;
    private UISpriteAnimation LvUpAnim;
    private GameObject LevelUp;
    private Animator LevelAnim;
    private CardTable.Item character;
    private OwnCardData characterData;
    /// <summary>
    /// Levels already animated, counted on top of _orginLevel.
    /// </summary>
    private int currentLevel;
    private int finishLevel;
    private float finishBar;
    /// <summary>
    /// EXP carried into the final level, as returned by TryGetCurrentExpAndGainingLevels.
    /// </summary>
    private int lastExp;
    private int finishIndex;
    private int _maxLevel;
    private int _addLevel;
    private int _orginLevel;

    /// <summary>
    /// Once set, the next ExpAnim call returns at once, which stops the chain of level-up tweens.
    /// </summary>
    private bool finishSkip;

    private AudioClip acLevelUp;

    public delegate void VictoryExpEvent(int index);
    public event VictoryExpEvent OnFinished;

    void Start()
    {
       
    }

    public void Create()
    {
        icon = transform.Find("Icon").GetComponent<UICardIcon>();
        exp_bar = transform.Find("ExpBar").GetComponent<UISprite>();
        exp_number = transform.Find("Exp").GetComponent<UILabel>();
        lv = transform.Find("LV").GetComponent<UILabel>();
        LvUpAnim = transform.Find("IceBullet2").GetComponent<UISpriteAnimation>();
        LevelUp = transform.Find("level_up").gameObject;
        LevelAnim = LevelUp.GetComponent<Animator>();

        exp_bar.fillAmount = 0f;

        gameObject.SetActive(false);

        acLevelUp = Utils.ResouceAudioLoad("levelup");
    }

    void ExpAnim(UISprite barSp, float next_add, CardTable.Item cardItem, int Number = 0, bool first = false)
    {
        // EXP needed for the level currently on screen. It is computed before the skip check.
        var currentExpTable = CardExpTable.Instance.GetTargetExp(currentLevel+_orginLevel, character.rarity);
        if (finishSkip)
            return;

        // Runs once per gained level, until currentLevel reaches _addLevel.
        if (_addLevel > 0 && _addLevel > currentLevel)
        {
            // next_add holds the running total. For example, 50 owned plus 200 gained is 250, and
            // a level needing 100 leaves 150.
            next_add -= currentExpTable;
            cardItem.exp = Convert.ToInt32(next_add);

            // The tween's time argument is 1.5 times the unfilled part of the bar, so a bar at 0.4
            // passes 0.9.
            float speed = (1f - barSp.fillAmount) * 1.5f;
            PlayTween.BarAnim(barSp.gameObject, speed, barSp.fillAmount, 1f, delegate()
            {
                barSp.fillAmount = 0f;

                // Levels up the clone only. The real OwnCardData is updated in Finished.
                Singleton<CardLevelUp>.Instance.LevelUp(cardItem, 1);

                LvUpAnim.gameObject.SetActive(true);
                LevelUp.gameObject.SetActive(true);
                Audio.PlayOneShot(acLevelUp);

                currentLevel+=1;

                lv.text = string.Format("{0}/{1}", currentLevel+_orginLevel, cardItem.lvMax);

                ExpAnim(barSp, next_add, cardItem, Number);
            });

        }
        else if(!first)
        {
            // Final fill fraction: for example, 30 left over against 120 needed gives 0.25.
            float nextBar = (Convert.ToSingle(lastExp) / Convert.ToSingle(currentExpTable));

            cardItem.exp = Convert.ToInt32(next_add);
          
            PlayTween.BarAnim(barSp.gameObject, 1.5f, barSp.fillAmount, nextBar, delegate()
            {
                Finished(Number);
            });

      
        }
        else
        {
            // The first call only re-enters with first false, so the level-up branch or the final
            // tween then runs.
            ExpAnim(exp_bar, next_add, cardItem, Number);
        }
    }

    /// <summary>
    /// Keeps cardData for Finished to write back to. Calling the item overload directly leaves
    /// characterData unchanged.
    /// </summary>
    public void Processing(OwnCardData cardData, int addExp, int index, bool leader = false)
    {
        characterData = cardData;
        CardTable.Item cardItem = characterData.CardItem;

        Processing(cardItem, addExp, index, leader);
    }

    public void Processing(CardTable.Item item, int addExp, int index, bool leader = false)
    {

        icon.Bind(item);
        icon.ActiveComposition(UICardIcon.Composition.Lv, false);
        icon.ActiveComposition(UICardIcon.Composition.Cost, false);
        icon.ActiveComposition(UICardIcon.Composition.Battle, false);
        lv.text = string.Format("{0}/{1}", item.lv, item.lvMax);

        exp_number.text = "+" + addExp;

      
        // The animation levels this clone, so the item passed in is not changed here.
        character = item.CloneItem();

        _orginLevel = character.lv;

        int itemExp = character.exp;
        float myTotalExp = addExp + itemExp;

        int current_lv_max = CardExpTable.Instance.GetTargetExp(item);

        // The starting fill is the current EXP over the EXP needed for the item's current level.
        exp_bar.fillAmount = Convert.ToSingle(itemExp) / Convert.ToSingle(current_lv_max);
        
        // On failure, a warning is logged only when either output is negative, and processing goes
        // on with those values.
        if (!CardExpTable.Instance.TryGetCurrentExpAndGainingLevels(character, addExp, out lastExp, out finishLevel))
        {
            if (lastExp < 0 || finishLevel < 0)
            {
                Debug.LogWarning(string.Format("Item Exp Add Error : item Id - {0}, lastExp - {1}, finishLevel - {2}",
                    item.id, lastExp, finishLevel));
            }
        }

        finishIndex = index;
        _maxLevel = character.lvMax;
        _addLevel = finishLevel;


        ExpAnim(exp_bar, myTotalExp, character, index, true);
    }

    public void FinishAnim()
    {
        if (finishSkip)
        {
            return;
        }

        finishSkip = true;
        lv.text = string.Format("{0}/{1}", _orginLevel + finishLevel, _maxLevel);
        int current_lv_max = CardExpTable.Instance.GetTargetExp(_orginLevel + finishLevel, character.rarity);
        finishBar = Convert.ToSingle(lastExp) / Convert.ToSingle(current_lv_max);
        

        // Both branches tween to finishBar. With a level gain, the bar is first emptied so it
        // refills from zero.
        if (finishLevel > 0)
        {
            exp_bar.fillAmount = 0;
            PlayTween.BarAnim(exp_bar.gameObject, 0.1f, exp_bar.fillAmount, finishBar, delegate()
            {
                Finished(finishIndex);
            });
        }
        else
        {
            PlayTween.BarAnim(exp_bar.gameObject,
                0.1f, exp_bar.fillAmount, finishBar, delegate()
                {
                    Finished(finishIndex);
                });
        }
    }

    public void Finished(int index)
    {
        // With no subscriber, neither the card data nor the panel is updated.
        if (OnFinished != null)
        {
            if (characterData != null)
            {
                // Gained levels and leftover EXP are applied to both the CardItem and the
                // OwnCardData.
                characterData.CardItem.lv += finishLevel;
                characterData.Lv += finishLevel;
                characterData.CardItem.exp = lastExp;
                characterData.Exp = lastExp;
            }
            OnFinished(index);
        }
    }

    void Update()
    {

        // Once the sprite animation stops, it is hidden, re-parented to this slot and reset for
        // the next level-up.
        if (LvUpAnim != null && !LvUpAnim.isPlaying && LvUpAnim.gameObject.activeSelf)
        {
            LvUpAnim.gameObject.SetActive(false);
            LvUpAnim.transform.parent = transform;
            LvUpAnim.Reset();
        }

        if (LevelAnim != null && LevelUp.gameObject.activeSelf)
        {
			// A normalized time of 1 or more means one pass has completed. The state is rewound so
			// the next activation plays from the start.
			if (LevelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                LevelUp.gameObject.SetActive(false);
                LevelAnim.Play("Base Layer.ui_level_up", 0, 0);
            }
        }
    }
    
}
