/*
 * Shows the soldier icons of one hero card in a fixed set of slot objects. Start gives each slot a
 * texture, a box collider, a click listener and a click sound. Reposition fills the slots in order
 * from the card's soldier list and stores each soldier item in its slot's listener parameter. It
 * hides the slots that have no soldier. A click reads that parameter back and opens a message
 * dialog with the soldier's name and memo. Reposition depends on the UITexture and UIEventListener
 * that Start adds to every slot.
 */
using Renmeto.UnityEngine;
using UnityEngine;

namespace CardDefense
{
    /// <summary>
    /// 简要的士兵列表
    /// </summary>
    public class SimpleSoldierListView : AMonoBase
    {
        public GameObject[] SoldierObjects;
        public int? IntervalCell {get;set;}
        private ICard _HeroCharacterCard;

        public ICard HeroCharacterCard
        {
            get
            {
                return _HeroCharacterCard;
            }
            set
            {
                if (value != _HeroCharacterCard)
                {
                    // A new card only marks RepositionNow; the slots are refilled on the next
                    // Reposition, not here.
                    RepositionNow = true;
                }
                _HeroCharacterCard = value;
            }
        }

        void Start()
        {
            if (SoldierObjects != null)
            {
                foreach (var go in SoldierObjects)
                {
                    UITexture texture = go.AddMissingComponent<UITexture>();
                    // The texture resizes its collider, so the clickable area follows the icon
                    // size.
                    texture.autoResizeBoxCollider = true;
                    go.AddMissingComponent<BoxCollider>();
                    // onClick is assigned rather than added to, so this handler replaces any
                    // earlier click handler on the slot.
                    go.AddMissingComponent<UIEventListener>().onClick = EventClickSoldierIcon;
                    go.AddMissingComponent<UIPlaySound>();
                }
            }
        }
        public void EventClickSoldierIcon(GameObject go)
        {
            if (go != null)
            {
                UIEventListener listener = go.GetComponent<UIEventListener>();
                if (listener != null && listener.parameter != null)
                {
                    // Slots whose parameter is null or is not a card item, such as cleared slots,
                    // open nothing.
                    if (listener.parameter is CardTable.Item)
                    {
                        CardTable.Item item = (CardTable.Item)listener.parameter;
                        // Each click creates a new dialog, and the dialog closes itself when its
                        // own button is clicked.
                        var window = UIDialogueWindow.Create(DialogueWindowTable.FrameType.Message, 1);
                        window.AddEventClick(UIDialogueWindow.EventUsage.Self, self => self.Close());
                        window.TitleText = item.name;
                        window.MessageText = item.memo;
                        window.UseMaskScene = true;
                    }
                }
            }
        }

        public override void Reposition()
        {
            if (HeroCharacterCard != null && SoldierObjects != null)
            {
                CardTable.Item card = HeroCharacterCard.GetCardItem();
                var soldiers = card.soldiers;
                for (int i = 0; i < SoldierObjects.Length; i++)
                {
                    var go = SoldierObjects[i];
                    UITexture texture = go.GetComponent<UITexture>();
                    UIEventListener listener = go.GetComponent<UIEventListener>();
                    // Slot i shows soldier i. For example, 2 soldiers and 4 slots show slots 0 and
                    // 1 and hide slots 2 and 3.
                    if (soldiers != null && soldiers.Length > i)
                    {
                        var soldier = soldiers[i];
                        string texturePath = "Textures/Icons/" + soldier.smallFile;
                        // The parameter is what EventClickSoldierIcon reads back to fill in the
                        // dialog text.
                        listener.parameter = soldier;
                        NGUITools.SetActive(go, true);
                        // Resources.Load returns null when there is no asset at that path. The
                        // same path is then tried through FileLoader.
                        texture.mainTexture = Resources.Load<Texture>(texturePath);
                        if (texture.mainTexture == null)
                        {
                            texture.mainTexture = FileLoader.Load<Texture>(texturePath);
                        }
                    }
                    else
                    {
                        NGUITools.SetActive(go, false);
                        // A hidden slot drops its texture and parameter, so it holds no reference
                        // to a soldier from an earlier card.
                        texture.mainTexture = null;
                        listener.parameter = null;
                    }
                }
            }
        }
        public override void Clear()
        {
            base.Clear();
        }

    }
}
