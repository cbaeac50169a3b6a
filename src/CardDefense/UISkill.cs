/*
 * Skill button that shows each frame whether its skill can be cast. For a Hero owner the cost
 * label turns red when the team energy bar cannot pay. A running cooldown drives the alpha mask
 * offset. The collider, which receives presses, is on only when neither blocks the cast.
 * UISkillActive forwards those presses to FightInput.
 */
using UnityEngine;

namespace CardDefense {
public class UISkill : MonoBehaviour {
    UIButton button;
    UILabel costLabel;
    UISprite maskSprite;
    UIAlphaMaskWithTexture cooldownSprite;
    UISprite colorSprite;
    public Skill skill;
    protected CardTable.Item chrData;

    static readonly string[] MpColorNames = new string[]{null,
        "ghostfirepot_fire_r_a",
        "ghostfirepot_fire_bl_a",
        "ghostfirepot_fire_g_a",
        "ghostfirepot_fire_b_a",
        "ghostfirepot_fire_w_a"
    };

    protected void Awake() {
        button = GetComponent<UIButton>();
        costLabel = transform.FindChild( "Label" ).GetComponent<UILabel>();
        cooldownSprite = transform.FindChild( "Cooldown" ).GetComponent<UIAlphaMaskWithTexture>();
        colorSprite = transform.Find("ghostfirepot_skill").GetComponent<UISprite>();
    }

    /// <summary>
    /// A null skill also clears chrData and hides the label, cooldown and color sprites while
    /// disabling the button.
    /// </summary>
    public virtual void SetSkill( Skill pSkill ) {
        skill = pSkill;
        bool isActive;
        if( skill != null ) {
            isActive = true;
        }
        else {
            chrData = null;
            isActive = false;
        }

        SetActive( isActive );
    }

    public void SetActive( bool act ) {
        button.isEnabled = act;
        costLabel.gameObject.SetActive( act );
        if( maskSprite != null ) {
            maskSprite.gameObject.SetActive( act );
        }
        cooldownSprite.gameObject.SetActive( act );
        colorSprite.gameObject.SetActive( act );
    }

    void Update() {
        if( skill == null ) {
            return;
        }

        // check casting condition
        bool ourOfCost = true;

        // Exact type comparison, so owners whose type derives from Hero skip the cost check.
        if( skill.owner != null && skill.owner.GetType() == typeof( Hero ) ) {
            // check mp
            Hero hero = (Hero)skill.owner;
            if( skill.CheckCost(hero.team.energyBar) ) {
                costLabel.color = Color.white;
            }
            else {
                ourOfCost = false;
                costLabel.color = Color.red;
            }
                
        }

        float cd = skill.currentCooldown;
        if( cd > 0f ) {
            ourOfCost = false;

            // Fraction of cooldown left: 2 seconds left of 8 gives an offset y of 0.25, falling
            // toward 0 as the cooldown runs out.
            float p = cd / skill.cooldownDuration;
            Vector2 offset = cooldownSprite.alphaMaskOffset;
            offset.y = p;
            cooldownSprite.alphaMaskOffset = offset;
        }

        collider.enabled = ourOfCost;

        // sync with masked sprite
        if( maskSprite != null )
            maskSprite.gameObject.SetActive( ! ourOfCost );
    }
}

public class UISkillActive : UISkill {
    void OnPress( bool isDown ) {
        Singleton<FightInput>.Instance.OnPressSkill( isDown, skill );
    }
}
}
