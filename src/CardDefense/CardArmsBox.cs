/*
 * Displays one card as a framed icon over a rarity background. Bind accepts an owned-card wrapper
 * or a table item and shows every part. It loads the small icon at once, or, when the loader does
 * not have the file yet, through an asynchronous request. That request's callback checks Parameter
 * so a late reply cannot overwrite a newer card. Clear hides the parts and drops the bound card,
 * and Destroy clears and then removes the game object at most once.
 */
using CardDefense;
using UnityEngine;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.NGUI.Extensions;

namespace CardDefense
{
    [RequireComponent(typeof(UIWidget))]
    public class CardArmsBox : MonoBehaviour 
    {
        /// <summary>
        /// Filled with the rarity padded to two digits, so rarity 3 gives CardArmsBg03.
        /// </summary>
        public const string BGFormat = "CardArmsBg{0}";

        public UISprite Frame;
        public UISprite BG;
        public UITexture Icon;
        /// <summary>
        /// Holds the last object passed to Bind, or null after Clear; pending icon callbacks
        /// compare against it.
        /// </summary>
        public object Parameter;

        int _depth;
        bool IsDestroy;

        void Start()
        {
        }

        public int depth
        {
            get
            {
                return _depth;
            }
            set
            {
                // The value goes to NGUIUtil.AdjustDepth for this game object first and is then
                // cached; the getter only returns the cache.
                NGUIUtil.AdjustDepth(this.gameObject, value);
                _depth = value;
            }
        }

        public void Bind(object card)
        {
            if(card != null)
            {
                CardTable.Item item = null;
                // An owned card is unwrapped to its table item; a table item is used directly.
                if(card is OwnCardData)
                {
                    item = ((OwnCardData)card).CardItem;
                }
                else if(card is CardTable.Item)
                {
                    item = (CardTable.Item)card;
                }
                ActiveAll(true);
                if(this.Icon != null)
                {
                    string filename = item.GetSmallIconFileName();


                    // Without a loader singleton, or when the loader already has the file, the
                    // texture is loaded right away in the else branch.
                    if(!MonoSingleton<FileLoader>.IsNull() && 
                       !FileLoader.HasFile(filename))
                    {
                        // Recorded before the request so the callback can tell whether the box was
                        // rebound or cleared in the meantime.
                        this.Parameter = card;
                        FileLoader.CheckAndRequest(filename, (www) =>{
                            // Ignore the reply if Bind or Clear has replaced the card since the
                            // request was made.
                            if(this.Parameter != card)
                            {
                                return;
                            }
                            this.Icon.Display(LoadTexture(filename), false);
                        },LoadType.FromCache);
                    }
                    else
                    {
                        this.Icon.Display(LoadTexture(filename), false);
                    }
                }
                if(BG != null)
                {
                    BG.Display(string.Format(BGFormat,item.rarity.ToString().PadLeft(2,'0')), false);
                }
            }
            // Also runs for a null card, which clears Parameter but leaves the parts' visibility
            // as it was.
            this.Parameter = card;
        }

        Texture LoadTexture(string file)
        {
            // Resources is tried first; the loader is only asked when Resources has no texture
            // under that path.
            Texture tex = Resources.Load<Texture>(file);
            if(tex == null)
            {
                tex = FileLoader.Load<Texture>(file); 
            }
            return tex;
        }

        public void Clear()
        {
            this.Parameter = null;
            this.ActiveAll(false);
        }

        public void Destroy()
        {
            try
            {
                // The flag makes repeated calls clear and destroy the object only once.
                if(!this.IsDestroy)
                {
                    this.Clear();
                    NGUITools.Destroy(this.gameObject);
                    this.IsDestroy = true;
                }
            }
            catch(UnityException err)
            {
                Debug.LogException(err);
                // Reset so a later call can try again after a failed destroy.
                this.IsDestroy = false;
            }
           
        }

        private void ActiveAll(bool active)
        {
            this.ActiveFrame(active);
            this.ActiveBG(active);
            this.ActiveIcon(active);
        }
        private void ActiveFrame(bool active)
        {
            if(this.Frame != null)
            {
                NGUITools.SetActive(this.Frame.gameObject, active);
            }
        }

        private void ActiveBG(bool active)
        {
            if(this.BG != null)
            {
                NGUITools.SetActive(this.BG.gameObject, active);
            }
        }

        private void ActiveIcon(bool active)
        {
            if(this.Icon != null)
            {
                NGUITools.SetActive(this.Icon.gameObject, active);
            }
        }
    }
}
