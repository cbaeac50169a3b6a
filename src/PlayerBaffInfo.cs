/*
 * Shows the player's active baffs as a scrolling list of rows, each with an icon and time left,
 * and removes baffs from the collection once they time out. Awake loads the row prefab, finds the
 * scroll box and fetches the baff collection. Enabling the object runs Show, which hides every
 * row, asks the file loader to cache icons for baffs still running, and rewinds the scroll
 * position. Each frame, Update walks the collection and keeps row i in step with baff i: its
 * visibility, its icon and its time left.
 */
using System;
using CardDefense;
using AlbeRex;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using UnityEngine;

/// <summary>
/// Player baff info.
/// </summary>
[Prefab("Game/Player/PlayerBaffInfo")]
public class PlayerBaffInfo : AMonoSingleton<PlayerBaffInfo>
{
    private ItemBaffAbilityCollection baffAbilityCollection;

    [SerializeField]
    private GameObject itemPrefab;

    /// <summary>
    /// scroll view box of player's baff(s).
    /// </summary>
    public ExampleScrollViewBox scrollViewBox;
    private bool arrangeScrollbox;

    /// <summary>
    /// Requests the resources.
    /// </summary>
    public void RequestResources()
    {
        // Every row is hidden here and shown again in Update only when a live baff is found for
        // it, so no stale row is left from the last time the panel was open.
        scrollViewBox.SetAllElementActive(false);
        int baffCount = baffAbilityCollection.dataCount;
        DateTime now = DateTime.Now;
        for (int i = 0; i < baffCount; i++)
        {
            ItemBaffAbilityData baffAbility = baffAbilityCollection.ElementAt(i);
            // Timed-out baffs get no icon request, because Update drops them from the collection.
            if (baffAbility.IsTimeout(now)) continue;
            ItemBaffTable.Item baffItem = baffAbility.GetBaffItem();
            if (baffItem != null)
            {
                string item = GameConfigDefined.IconDir + baffItem.file1;
                FileLoader.CheckAndRequest(item, LoadType.FromCache);
            }
        }
    }

    void OnEnable()
    {
        Show();
    }

    void OnDisable()
    {
        Hide();
    }

    /// <summary>
    /// Show this instance.
    /// </summary>
    public override void Show()
    {
        NGUITools.SetActive(gameObject, true);
        RequestResources();
        scrollViewBox.ResetPosition();
    }

    void Awake()
    {
        itemPrefab = Resources.Load<GameObject>(GameConfigDefined.GameDir + "Player/PlayerBaffInfoItem");
        scrollViewBox = transform.FindChildComponent<ExampleScrollViewBox>("Box");
        baffAbilityCollection = DataCollectionFactory.Instance.GetDataCollection<ItemBaffAbilityCollection>();
    }

    void Update()
    {
        int count = baffAbilityCollection.dataCount;
        if (count > 0)
        {
            DateTime now = DateTime.Now;
            for (int i = 0; i < count; i++)
            {
                ItemBaffAbilityData baffAbility = baffAbilityCollection.ElementAt(i);

                // set element gameobject
                GameObject element;
                // Row i is reused when the box already has that many rows. Otherwise a new row is
                // created and appended. This code never removes rows, so the box keeps the largest
                // count it has reached.
                if (i < scrollViewBox.GetElementCount())
                {
                    Transform elementTransform = scrollViewBox.GetElement(i);
                    if (elementTransform != null) element = elementTransform.gameObject;
                    else
                    {
                        Debug.LogError(string.Format("{0}::Update - unexpect error 1.", this.ToString()));
                        // A null slot ends this frame's pass, and later rows stay as they were
                        // until the next frame.
                        break;
                    }
                }
                else
                {
                    element = UnityUtil.Create(itemPrefab);
                    scrollViewBox.AddElement(element.transform);
                }

                if (baffAbility.IsTimeout(now))
                {
                    // Removing at i and stepping i back makes the next pass give row i to the baff
                    // that slid into slot i. The list is now one shorter, so the row at the new
                    // count is hidden. Example: with 3 baffs, if baff 1 expires, count becomes 2,
                    // row 2 is hidden, and row 1 then shows the old baff 2.
                    baffAbilityCollection.RemoveAt(i--);
                    count--;
                    Transform elementTransform = scrollViewBox.GetElement(count);
                    if (elementTransform != null)
                    {
                        element = elementTransform.gameObject;
                        NGUITools.SetActive(element, false);
                        scrollViewBox.ResetPosition();
                    }
                }
                else
                {
                    // Showing a row only when it is hidden limits ResetPosition to frames where
                    // the visible set changed.
                    if (!element.activeSelf)
                    {
                        NGUITools.SetActive(element, true);
                        scrollViewBox.ResetPosition();
                    }

                    UITexture texLabel = element.GetComponentInChildren<UITexture>(true);
                    if (texLabel != null)
                    {
                        ItemBaffTable.Item baffItem = baffAbility.GetBaffItem();
                        // A baff with no table item skips the rest of its row for this frame,
                        // including its time label.
                        if (baffItem == null) continue;
                        // The icon is reloaded only when the texture name differs from the item's
                        // file name. A built-in resource is tried first, then the file loader that
                        // RequestResources asked to cache it.
                        if (texLabel.mainTexture == null || texLabel.mainTexture.name != baffItem.file1)
                        {
                            string iconFileName = GameConfigDefined.IconDir + baffItem.file1;
                            var icon = Resources.Load<Texture>(iconFileName);
                            if (icon == null)
                            {
                                icon = FileLoader.Load<Texture>(iconFileName);
                            }
                            texLabel.mainTexture = icon;
                        }
                        // The texture at depth 2 and the label at depth 3 keep the time text drawn
                        // over the icon.
                        texLabel.depth = 2;
                    }

                    UILabel uiLabel = element.GetComponentInChildren<UILabel>(true);
                    if (uiLabel != null)
                    {
                        TimeSpan? timeLeft = baffAbility.GetTimeLeft(now);
                        if (timeLeft == null) continue;
                        string s;
                        // Only one floored unit is shown. For example, 5400 s left gives
                        // TotalHours 1.5 and so "1 h", 90 s gives "1 m", and 45 s gives "45 s".
                        if (timeLeft.Value.TotalHours >= 1)
                            s = Mathf.FloorToInt((float) timeLeft.Value.TotalHours) + " h";
                        else if (timeLeft.Value.TotalMinutes >= 1)
                            s = Mathf.FloorToInt((float) timeLeft.Value.TotalMinutes) + " m";
                        else s = Mathf.FloorToInt((float) timeLeft.Value.TotalSeconds) + " s";

                        // The text is assigned only when it changes, so the label is not touched
                        // every frame.
                        if (uiLabel.text != s) uiLabel.text = s;
                        uiLabel.depth = 3;
                    }
                }
            }
        }
    }
}
