/*
 * Keeps a list of item GameObjects under this transform and makes it match the Items target. Init
 * adopts existing children into ItemList and, when there are any, takes their count as Items.
 * Start calls Init once and raises RepositionNow, and Update runs Reposition whenever that flag is
 * set. Reposition fills missing slots with clones of CloneModule, numbers each item's UIItem from
 * 1, drops list entries beyond Items and destroys children not in the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Renmeto.UnityEngine.Extensions;
using System.Linq;

/// <summary>
/// UIコンポーネント
///   複数アイテム登録を含むObjectはこれを
/// </summary>
public class UIGroup : MonoBehaviour
{

    public GameObject   CloneModule;                     //アイテム一つ分のプレファブを　複製する用
    public Int32        Items;                           //アイテム個数
    public List<GameObject> ItemList;

    public bool         RepositionNow = false;

    private Boolean     _IsInitialized  = false;
    public int ItemCount
    {
        get { return ItemList != null ? ItemList.Count : 0; }
    }

    /// <summary>
    /// 初回Create時の初期化が終わっていたか
    /// </summary>
    public Boolean IsInitialized
    {
        get { return _IsInitialized; }
    }

    private void Awake()
    {
        if (ItemList == null)
        {
            ItemList    = new List<GameObject>();
        }
    }

	void Start()
	{
        if (!_IsInitialized)
        {
            Init();
        }

        RepositionNow   = true;
    }

	// Updateは１フレームごとに１回呼ばれる
	private void Update()
	{
		if(RepositionNow == true)
		{
			Reposition();
		}
	}

	// オブジェクトがDestroyされたときの処理
	private void OnDestroy()
	{
		GameObject.Destroy(gameObject);
	}

    public void Init()
    {
        if (ItemList == null)
        {
            ItemList    = new List<GameObject>();
        }

        if (ItemList.Count > 0)
        {
            // Drops entries whose objects were destroyed before adopting children, so the list
            // holds only live objects and no duplicates.
            ItemList.RemoveAll(item => { return item == null; });
        }

        transform.ForEachChild(__child =>
        {
            if (!ItemList.Contains(__child.gameObject))
            {
                ItemList.Add(__child.gameObject);
            }
        });

        if (transform.childCount > 0)
        {
            // Items is overwritten only when there are children; with none, the inspector value
            // stays the target for Reposition.
            Items       = ItemList.Count;
        }
        _IsInitialized  = true;
    }


	// リポジトリ処理
	public void Reposition()
	{
		if(this.ItemList!=null)
		{
            if (ItemList.Count > 0)
            {
                ItemList.RemoveAll(item => { return item == null; });
            }

            // 不足分を追加する
			for(int i=0; i<Items; ++i)		//Itemsはアイテムの目的の個数
			{
				// ElementAtOrDefault gives null past the end, so each index from the current count
				// up to Items gets a new clone inserted at that index.
				GameObject clone    = ItemList.ElementAtOrDefault(i);
				
				if (clone == null)		// 作成済みでない場合
				{
				    // cloneModuleからインスタンス化する
				    if(this.CloneModule==null)
				    {
                        Debug.LogError(String.Format("lose item '{0}' and clone module is null", i));
                        continue;
				    }
                    clone = (GameObject)GameObject.Instantiate(this.CloneModule);
					
					// 複製した名前を置き換え
					clone.name = this.CloneModule.name;
					
					//複製したクローンをリストに追加する
					ItemList.Insert(i, clone);
				}
				
				// idを与える
				UIItem it			= clone.GetComponent<UIItem>();
				if (it == null)
				{
					it				= clone.AddComponent<UIItem>();
				}
                // Ids are 1-based list positions and are renumbered on every reposition.
                it.ItemId   = i + 1;
			
				// 親設定
                if (clone.transform.parent != this.transform)
				{
					clone.transform.AppendTo(transform);
				}
			}
			
			// 不要分を削除する
			int sub					= ItemList.Count - Items;
			if (sub > 0)
			{
				ItemList.RemoveRange(Items, sub);
            }
						
            //包含的子游戏对象中
            gameObject.ForEachChild(__child=>
            {
                if(!ItemList.Contains(__child))     //清除不包含的游戏对象
                {
                    __child.Destroy();
                }
            });
		}
				
		// Cleared last, so Update does not reposition again until the flag is set once more.
		RepositionNow = false;
	}

    /// <summary>
    /// 全てのUIItemに対して繰り返し処理を行う
    /// </summary>
    /// <param name="action"></param>
    public void ForeachItem(Action<UIItem> action)
    {
        if (ItemList != null && action != null)
        {
            ItemList.ForEach(item =>
            {
                // The component may be absent, in which case action receives null.
                action(item.GetComponent<UIItem>());
            });
        }
    }

    public void ForeachItem<IType>(Action<IType> action)    where IType : MonoBehaviour
    {
        if (ItemList != null && action != null)
        {
            ItemList.ForEach(item =>
            {
                action(item.GetComponent<IType>());
            });
        }
    }

    public void ForeachItem(Action<UIItem, GameObject> action)
    {
        if (ItemList != null && action != null)
        {
            ItemList.ForEach(item =>
            {
                action(item.GetComponent<UIItem>(), item);
            });
        }
    }
}
