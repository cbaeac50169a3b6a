/*
 * Toggleable soldier card built on UISkill. Presses and drag starts go to FightInput, and setting
 * a skill also shows that character's fight texture as the background.
 */
using UnityEngine;

namespace CardDefense {
public class UISoldierBox : UISkill {
    UIToggle mBox;
    UIAlphaMaskWithTexture texBackground;

    void OnPress( bool isDown ) {
        Singleton<FightInput>.Instance.OnPressBox( isDown, this );
    }

    void OnDragStart() {
        Singleton<FightInput>.Instance.OnDragStart( this );
    }

    void Awake() {
        // Unity calls this Awake instead of the base one, so base.Awake must be called here to
        // fetch the shared child components.
        base.Awake();
        mBox = GetComponent<UIToggle>();
        // Lets the toggle end up unchecked with nothing else checked.
        mBox.optionCanBeNone = true;
        texBackground = transform.FindChild( "Cooldown" ).GetComponent<UIAlphaMaskWithTexture>();
    }

    public override void SetSkill( Skill pSkill ) {
        base.SetSkill( pSkill );

        // update sprite for background
        if( texBackground != null ) {
            if( pSkill == null ) {
                texBackground.enabled = false;
            }
            else {                    
                texBackground.enabled = true;
                texBackground.mainTexture = pSkill.chrData.fightTex;
            }
        }
    }

    public bool isChecked {
        get { return mBox.value; }
        set { mBox.value = value; }
    }
}
}
