/*
 * Runs a timed lineup screen where the player picks one magic circle layout and places prepared
 * heroes onto a 4 by 4 grid, one hero per press, in slot order. Awake wires icons, grid cells and
 * circle entries to their UI children. Init binds the heroes and restores the saved choice, or
 * else falls back to the first circle. SetCircle repaints the grid and clears placements. Go,
 * reached by button or when the countdown hits zero, copies each hero's cell and skill into its
 * prepared data, saves, raises go and destroys the panel.
 */
namespace CardDefense
{
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class PanelMagicCircle : MonoBehaviour
    {
        public delegate void Event();
        public event Event go;

        UILabel countdown;
        UIButton goBtn;
        UIButton resetBtn;

        /// <summary>
        /// The current account, fetched in Load; Save writes the choice back only when this was
        /// loaded.
        /// </summary>
        AccountsProto.Pack loginPack;

        class HeroItem
        {
            public Transform transform;
            public UICardIcon icon;

            /// <summary>
            /// Both values are copied from the cell this hero is placed on, and ResetHeroes clears
            /// them.
            /// </summary>
            public int circleSkillId;
            public TilePos moveTo = TilePos.Null;
        }
        List<HeroItem> heroItems = new List<HeroItem>();
        List<HeroPreparedData> heroPreparedDatas;

        class Cell
        {
            public Transform transform;
            /// <summary>
            /// Six color variants as children named 0 to 5; SetCircle shows the one named by the
            /// layout's color number.
            /// </summary>
            public GameObject[] colors = new GameObject[ 6 ];
            public GameObject currentColor;
            public GameObject info;
            public UILabel txt;
            public UILabel num;
            public GameObject icon;
            public TilePos pos;
            public int circleSkillId;
        }
        Dictionary<string, Cell> gridDict = new Dictionary<string, Cell>();

        class Circle
        {
            public Transform transform;
            public UILabel title;
            public UILabel txt1;
            public UILabel txt2;
            public UISprite typepic01;
            public GameObject choose;
            public CircleTable.Item data;
        }
        Dictionary<string, Circle> circleDict = new Dictionary<string, Circle>();

        float startTime;
        /// <summary>
        /// Index of the next hero to place. Placements go in slot order, and ResetHeroes sets this
        /// back to 0.
        /// </summary>
        int heroIndex;
        
    	void Awake()
        {
            if ( !DataTable<CircleTable, CircleTable.Item>.IsAwake ) DataTable<CircleTable, CircleTable.Item>.Init();

            countdown = Utils.FindR( transform, "Countdown" ).GetComponent<UILabel>();

            goBtn = Utils.FindR( transform, "GoBtn" ).GetComponent<UIButton>();
            // The timer path also calls Go. Reset re-selects the first circle and so clears all
            // placements.
            goBtn.onClick.Add( new EventDelegate( () => { Go(); } ) );

            resetBtn = Utils.FindR( transform, "ResetBtn" ).GetComponent<UIButton>();
            resetBtn.onClick.Add( new EventDelegate( () => { SetFirstCircle(); } ) );

            Transform stateIconRoot = transform.Find( "CharacterIcon" );
            for ( int i = 0; i < stateIconRoot.childCount; i++ )
            {
                HeroItem heroItem = new HeroItem();
                heroItem.transform = stateIconRoot.GetChild( i );
                heroItems.Add( heroItem );
                heroItem.icon = heroItem.transform.GetComponent<UICardIcon>();
                NGUITools.AddMissingComponent<BoxCollider>( heroItem.transform.gameObject );
                UIEventListener.Get( heroItem.transform.gameObject ).onPress += delegate ( GameObject sender, bool pressed )
                {
                    Debug.Log( string.Format( "HeroItemOnPress {0} {1}", sender.name, pressed ), sender );
                };
            }

            Transform gridRoot = transform.Find( "Placement" );
            for ( int y = 0; y < 4; y++ )
            {
                for ( int x = 0; x < 4; x++ )
                {
                    Cell cell = new Cell();
                    // Cells are named column then zero-padded row, both one-based, so x 0, y 2 is
                    // found as 1_03. The same name keys gridDict for press lookup.
                    cell.transform = Utils.FindR( gridRoot, string.Format( "{0}_{1:00}", x + 1, y + 1 ) );
                    cell.pos = new TilePos( x, y );
                    gridDict[ cell.transform.name ] = cell;

                    for ( int i = 0; i < 6; i++ ) cell.colors[ i ] = Utils.FindR( cell.transform, i.ToString() ).gameObject;
                    cell.info = Utils.FindR( cell.transform, "info" ).gameObject;
                    cell.txt = Utils.FindR( cell.info, "txt" ).GetComponent<UILabel>();
                    cell.num = Utils.FindR( cell.info, "num" ).GetComponent<UILabel>();

                    BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>( cell.transform.gameObject );
                    UIWidget widget = cell.transform.GetComponentInChildren<UIWidget>();
                    // The collider is sized to the first child widget so the whole cell area takes
                    // presses.
                    collider.size = new Vector3( widget.width, widget.height, 0 );

                    UIEventListener.Get( cell.transform.gameObject ).onPress += CellOnPress;
                }
            }

            Transform typeRoot = transform.Find( "Type" );
            int typeIndex = 1;
            foreach ( KeyValuePair<int, CircleTable.Item> kv in DataTable<CircleTable, CircleTable.Item>.Instance )
            {
                CircleTable.Item cItem = kv.Value;

                Circle circle = new Circle();
                // Circle slots are Type01, Type02 and so on, in table order. Once a slot is
                // missing the loop stops, so table entries past the last slot get no circle.
                circle.transform = Utils.FindR( typeRoot, string.Format( "Type{0:00}", typeIndex++ ) );
                if ( circle.transform == null ) break;

                circle.data = cItem;
                circleDict[ circle.transform.name ] = circle;
                circle.title = Utils.FindR( circle.transform, "Title" ).GetComponent<UILabel>();
                circle.txt1 = Utils.FindR( circle.transform, "Txt1" ).GetComponent<UILabel>();
                circle.txt2 = Utils.FindR( circle.transform, "Txt2" ).GetComponent<UILabel>();
                circle.typepic01 = circle.transform.Find( "Typepic01" ).GetComponent<UISprite>();
                circle.title.text = cItem.name;

                if ( !string.IsNullOrEmpty( cItem.memo ) )
                {
                    // The first memo line fills Txt1 and the second fills Txt2; further lines are
                    // ignored.
                    string[] texts = cItem.memo.Split( '\n' );
                    if ( texts.Length > 0 ) circle.txt1.text = texts[ 0 ];
                    if ( texts.Length > 1 ) circle.txt2.text = texts[ 1 ];
                }

                circle.typepic01.spriteName = cItem.picture;
                circle.choose = circle.transform.Find( "Choose" ).gameObject;

                BoxCollider collider = NGUITools.AddMissingComponent<BoxCollider>( circle.transform.gameObject );
                UIWidget widget = circle.transform.GetComponent<UIWidget>();
                collider.size = new Vector3( widget.width, widget.height, 0 );

                UIEventListener.Get( circle.transform.gameObject ).onPress += CircleOnPress;
            }
        }

        void Start()
        {
            startTime = Time.time;
        }

        void Update()
        {
            // Seconds left are rounded up; for example, with circleSec 30 this is 1 after 29.2 s
            // and reaches 0 at 30 s, which calls Go. The label is clamped so it never shows a
            // negative value.
            int c = Mathf.CeilToInt( VariableTable.circleSec - ( Time.time - startTime ) );
            countdown.text = Mathf.Clamp( c, 0, VariableTable.circleSec ).ToString();

            if ( c <= 0 ) Go();
        }

        public static PanelMagicCircle Create()
        {
            // Init must follow Create: the UI is wired in Awake, but no circle is selected until
            // Init runs.
            GameObject taskPrefab = Resources.Load<GameObject>( "Game/Lineup/Lineup" );
            GameObject t = ( GameObject ) GameObject.Instantiate( taskPrefab );
            PanelMagicCircle p = t.AddMissingComponent<PanelMagicCircle>();

            // UI
            Utils.AddChild( Utils.GetUIRoot().gameObject, t );

            return p;
        }

        public void Init( List<HeroPreparedData> heroPreparedDatas )
        {
            this.heroPreparedDatas = heroPreparedDatas;

            for ( int i = 0; i < heroItems.Count; i++ )
            {
                HeroItem heroItem = heroItems[ i ];

                // Icon slots past the end of the list are bound empty.
                HeroPreparedData heroPreparedData = i >= heroPreparedDatas.Count ? null : heroPreparedDatas[ i ];
                if ( heroPreparedData == null )
                {
                    heroItem.icon.Bind( null );
                }
                else
                {
                    heroItem.icon.Bind( heroPreparedData.chrData );
                }
            }

            // A restored save has already selected a circle and placed heroes, so only a failed
            // load falls back to the first circle.
            bool loadResult = Load();
            if ( !loadResult ) SetFirstCircle();
        }

        void SetFirstCircle()
        {
            // Selects whichever circle the dictionary yields first, then stops.
            foreach ( Circle circle in circleDict.Values )
            {
                SetCircle( circle );
                break;
            }
        }

        void Go()
        {
            // Both lists use the same index, so there must be at least as many icon slots as
            // prepared heroes. Unplaced heroes pass TilePos.Null and skill id 0.
            for ( int i = 0; i < heroPreparedDatas.Count; i++ )
            {
                HeroPreparedData heroPreparedData = heroPreparedDatas[ i ];
                HeroItem heroItem = heroItems[ i ];

                heroPreparedData.moveTo = heroItem.moveTo;
                heroPreparedData.circleSkillId = heroItem.circleSkillId;
            }

            Save();

            if ( go != null ) go();

            GameObject.Destroy( gameObject );
        }

        void ResetHeroes()
        {
            heroIndex = 0;

            for ( int i = 0; i < heroItems.Count; i++ )
            {
                HeroItem heroItem = heroItems[ i ];
                if ( heroItem.icon != null ) heroItem.icon.prompt = UICardIcon.Prompt.None;
                heroItem.moveTo = TilePos.Null;
                heroItem.circleSkillId = 0;
            }
        }

        void CellOnPress( GameObject sender, bool pressed )
        {
            // Acts only on the press-down edge; the sender's name finds its cell.
            if ( !pressed ) return;

            Cell cell;
            if ( !gridDict.TryGetValue( sender.name, out cell ) ) return;

            CellOnPress( cell );
        }

        void CellOnPress( Cell cell )
        {
            // The press is ignored when every slot is placed, when the next slot has no bound
            // hero, or when the cell already holds an icon. In the second case heroIndex does not
            // advance, so no later hero can be placed either.
            if ( heroIndex >= heroItems.Count ) return;

            HeroItem heroItem = heroItems[ heroIndex ];
            if ( !heroItem.icon.HasParameter ) return;
            if ( cell.icon != null ) return;

            // Clones the hero's icon into the cell and fades it in from 0.1 alpha over 0.1 s. It
            // is drawn one depth above the cell's active color, which SetCircle must have set.
            Transform t = ( Transform ) GameObject.Instantiate( heroItem.transform, Vector3.zero, Quaternion.identity );
            Utils.AddChild( cell.transform, t );
            cell.icon = t.gameObject;

            TweenAlpha ta = TweenAlpha.Begin( t.gameObject, 0.1f, 1 );
            ta.from = 0.1f;

            UICardIcon ci = t.GetComponent<UICardIcon>();
            ci.Bind( heroItem.icon.Parameter );
            ci.depth = cell.currentColor.GetComponent<UIWidget>().depth + 1;

            // Marks the slot as placed; ResetHeroes clears this prompt.
            heroItem.icon.prompt = UICardIcon.Prompt.Choosing;
            heroItem.moveTo = cell.pos;
            heroItem.circleSkillId = cell.circleSkillId;
            heroIndex++;
        }

        void CircleOnPress( GameObject sender, bool pressed )
        {
            if ( !pressed ) return;

            Circle choice;
            if ( !circleDict.TryGetValue( sender.name, out choice ) ) return;

            SetCircle( choice );
        }

        void SetCircle( Circle circle )
        {
            foreach ( KeyValuePair<string, Circle> kv in circleDict )
            {
                Circle item = kv.Value;
                // Only the chosen circle's marker stays active, and Save later finds the choice by
                // this marker.
                item.choose.SetActive( item.transform.name == circle.transform.name );
            }

            CircleTable.Item data = circle.data;

            // Changing the layout invalidates earlier placements, so heroes are reset here and
            // their cloned icons are destroyed below.
            ResetHeroes();

            foreach ( KeyValuePair<string, Cell> kv in gridDict )
            {
                Cell cell = kv.Value;

                int x = cell.pos.x;
                int y = cell.pos.y;

                // Layout tables are indexed row first, so the cell at x 1, y 3 reads colors[3, 1].
                // Color 0 hides the cell's info text.
                int color = data.colors[ y, x ];
                for ( int i = 0; i < cell.colors.Length; i++ )
                {
                    GameObject go = cell.colors[ i ];
                    if ( go.name.Equals( color.ToString() ) )
                    {
                        go.SetActive( true );
                        cell.currentColor = go;
                    }
                    else
                    {
                        go.SetActive( false );
                    }
                }

                if ( color == 0 )
                {
                    cell.info.SetActive( false );
                }
                else
                {
                    cell.info.SetActive( true );

                    string memo = data.memos[ y, x ];
                    if ( !string.IsNullOrEmpty( memo ) )
                    {
                        string[] texts = memo.Split( '\n' );
                        if ( texts.Length > 0 ) cell.txt.text = texts[ 0 ];
                        if ( texts.Length > 1 ) cell.num.text = texts[ 1 ];
                    }
                }

                if ( cell.icon != null )
                {
                    GameObject.Destroy( cell.icon );
                    cell.icon = null;
                }

                // Every cell takes its skill id from the layout, colored or not, and CellOnPress
                // hands that id to the hero placed there.
                cell.circleSkillId = data.skills[ y, x ];
            }
        }

        void Save()
        {
            // Nothing is saved unless Load fetched an account and the fight's tutorial is passed,
            // the same conditions Load checks.
            if ( loginPack == null ) return;
            if ( Fight.IsNull() || !Fight.Instance.IsTutorialPassed() ) return;

            // The format is the circle id followed by one x_y entry per bound hero, in slot order.
            // For example, circle 3 with heroes at (1,2) and (0,0) saves 3,1_2,0_0.
            List<string> parts = new List<string>();

            foreach ( KeyValuePair<string, Circle> kv in circleDict )
            {
                Circle circle = kv.Value;
                if ( circle.choose.activeSelf )
                {
                    parts.Add( circle.data.id.ToString() );
                    break;
                }
            }

            for ( int i = 0; i < heroItems.Count; i++ )
            {
                HeroItem heroItem = heroItems[ i ];
                if ( heroItem.icon.Parameter != null ) parts.Add( string.Format( "{0}_{1}", heroItem.moveTo.x, heroItem.moveTo.y ) );
            }

            loginPack.MagicCircle = string.Join( ",", parts.ToArray() );

            Accounts.SetCurrentAccount( loginPack );
        }

        bool Load()
        {
            if ( loginPack == null ) loginPack = Accounts.GetCurrentAccount();
            if ( loginPack == null ) return false;
            if ( Fight.IsNull() || !Fight.Instance.IsTutorialPassed() ) return false;
            if ( string.IsNullOrEmpty( loginPack.MagicCircle ) ) return false;

            string[] parts = loginPack.MagicCircle.Split( ',' );
            if ( parts.Length == 0 ) return false;

            // Selecting the first circle clears earlier placements before the saved layout is
            // applied.
            SetFirstCircle();

            int id;
            if ( int.TryParse( parts[ 0 ], out id ) )
            {
                // If the saved circle id matches no circle, the first circle stays selected.
                foreach ( KeyValuePair<string, Circle> kv in circleDict )
                {
                    Circle circle = kv.Value;
                    if ( circle.data.id == id )
                    {
                        SetCircle( circle );
                        break;
                    }
                }
            }

            // Each saved position replays a cell press, so heroes are placed in saved order. An
            // unparseable or unmatched entry places nobody, which shifts later positions to
            // earlier hero slots.
            for ( int i = 1; i < parts.Length; i++ )
            {
                string[] pos = parts[ i ].Split( '_' );

                int x;
                if ( !int.TryParse( pos[ 0 ], out x ) ) continue;

                int y;
                if ( !int.TryParse( pos[ 1 ], out y ) ) continue;

                foreach ( KeyValuePair<string, Cell> kv in gridDict )
                {
                    Cell cell = kv.Value;
                    if ( cell.pos.x == x && cell.pos.y == y )
                    {
                        CellOnPress( cell );
                        break;
                    }
                }
            }

            // Returns true once a saved string was read, even if no position was restored.
            return true;
        }
    }
}
