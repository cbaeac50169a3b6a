/*
 * Floor tile widget that forwards press and drag events to the FightInput singleton and reports
 * whether characters may be placed on it. Show tweens the sprite between hoverColor and the color
 * captured in Start, so Start must have run first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense {
[System.Serializable]
public class UIFloorTile : MonoBehaviour {
    FightInput fightInput;
    UISprite mSprite;
    Color mColor;

    public Color hoverColor = new Color( 1f, 1f, 1f, 0.8f );
    public int[] offset = new int[2];
    public Character soldier;
    public List<Character> linkedChrs = new List<Character>();
    public HashSet<Character> linkedIdleHeroes = new HashSet<Character>();

    public int idleChrs {
        get { return linkedIdleHeroes.Count; }
    }

    public bool droppable {
        // Placement needs both no linked idle heroes and no soldier on the tile.
        get { return linkedIdleHeroes.Count == 0 && soldier == null; }
    }

    public bool canStay {
        // Only tiles whose first offset element is below Fight.numHeroStayTileX let a hero stay.
        get { return offset[0] < Fight.numHeroStayTileX; }
    }

    void Start() {
        fightInput = Singleton<FightInput>.Instance;
        mSprite = GetComponent<UISprite>();
        mColor = mSprite.color;
    }

    void OnPress( bool isDown ) {
        fightInput.OnPressFloor( isDown, this );
    }

    void OnDragOver( GameObject pDragged ) {
        fightInput.OnDragOverFloor( this );
    }

    void OnDragOut( GameObject pDragged ) {
        fightInput.OnDragOutFloor( this );
    }

    public void Hover( bool isOver ) {
    }

    public void OnHoverFinished() {
    }

    public void Show( bool bShow ) {
        mSprite.enabled = true;
        // Hiding fades back over 0.1 seconds to the color read from the sprite in Start.
        TweenColor.Begin( gameObject, 0.1f, bShow ? hoverColor : mColor );
    }
}
}
