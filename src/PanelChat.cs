/*
 * Shows a chat panel that polls a ChatCollection for new messages and lets the player send text.
 * OnRequest fetches the backlog and calls _Init from its callback, which builds the rows and turns
 * on polling. Time is counted in tenths of a second through Time.fixedTime*10. A threshold of 30
 * therefore gives both a 3-second send cooldown and a 3-second poll interval. The _canGet flag is
 * cleared while a request is in flight, so polls and sends never overlap, and newistTextId marks
 * the last message already shown.
 */
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;
using AlbeRex;

[Renmeto.UnityEngine.Prefab("Game/Chat/Chat")]
public class PanelChat : BaseGamePanel<PanelChat>, IGamePanel
{
    private ExampleScrollViewBox scrollViewBox;
    private UIScrollBar ContentScrollBar;
    private UIScrollView scrollview;
    private UIInput talkInput;

    private float orginTime;
    private float updateTime;

    /// <summary>
    /// The coroutine ends at once. The UI is built later, whenever the GetChats callback runs, and
    /// the fetched texts are kept in textList for _Init.
    /// </summary>
    protected override System.Collections.IEnumerator OnRequest()
    {
        chatCollection = CardDefense.DataCollectionFactory.Instance.GetDataCollection<CardDefense.ChatCollection>();
        chatCollection.GetChats(newistTextId, list=> {
            if(list!=null){
                for(int i=0;i<list.Count;i++){
                    textList.Add(list[i].text);
                }
                if(list.Count>0)
                    newistTextId = list[list.Count-1].Id;
            }
            _Init();
        });
        yield break;
    }

    protected override void RealInit()
    {
        
    }

    private void _Init()
    {
        scrollViewBox = transform.Find("Content/ScrollViewBox").GetComponent<ExampleScrollViewBox>();
        ContentScrollBar = transform.Find("Content/ScrollBar").GetComponent<UIScrollBar>();
        talkInput = transform.Find("Content/Input").GetComponent<UIInput>();
        var sendButton = transform.Find("Content/BtnSend").GetComponent<UIButton>();
        sendButton.AddClickEvent(SendText);
        var closeButton = transform.Find("CloseButton").GetComponent<UIButton>();
        closeButton.AddClickEvent(()=>{
            Player.Instance.Show();
            PanelChat.Quit();
        });
        // Shows three fixed system lines, taken from the dialogue table entries 1019, 1020 and
        // 1021.
        int id = 1019;
        CardDefense.DialogueWindowTable.Init();
        for(int i=0;i<3;i++){     
            var data = CardDefense.DialogueWindowTable.Instance.GetData(id+i);
            CreateTextObject(string.Format("System : {0}", data.message));
        }
        if(textList!=null&&textList.Count>0){
            for(int i=0;i<textList.Count;i++){
                CreateTextObject(textList[i]);
            }
        }
        scrollViewBox.Refresh(true);
        scrollview = transform.Find("Content/ScrollViewBox/ScrollView").GetComponent<UIScrollView>();
        var bound = scrollview.bounds;
        // Moves the scrollbar to 1.0 only when the content has some height.
        if (bound.max.y > bound.min.y)
        {
            // vertical up
            ContentScrollBar.value = 1.0f;
        }
        // Starts the poll timer, so the first poll comes about 3 seconds after setup.
        updateTime = Time.fixedTime*10;
        _canGet = true;
    }

    System.Collections.Generic.List<string> textList = new System.Collections.Generic.List<string>();
    System.Collections.Generic.List<string> chatList = new System.Collections.Generic.List<string>();

    bool _canSend = true;
    bool _canGet = false;

    CardDefense.ChatCollection chatCollection;
    long newistTextId = 0;

    private void SendText()
    {
        // During the cooldown the text is not sent; a local system line is added instead and the
        // input is cleared.
        if(!_canSend)
        {
            var chatnameasset = Resources.Load("Game/Chat/RoomName");
            var chatnameGo = (GameObject)GameObject.Instantiate(chatnameasset);
            UILabel nameLabel= chatnameGo.transform.FindChild("ContentTxt").GetComponent<UILabel>();
            nameLabel.text = "System : You can't send text in 3 secend.";
            scrollViewBox.AddElement(chatnameGo.transform);
            talkInput.value = string.Empty;
            scrollViewBox.Refresh(true);
            ContentScrollBar.value = 1.0f;
            return;
        }

        var text = talkInput.value;
        // Empty input does nothing and does not start the cooldown.
        if(!text.Equals(string.Empty))
        {
            text = CardDefense.ChatForBitTable.Instance.MaskNoUseName(text);
            // Polling is paused while the send is pending. The callback replaces the whole list
            // with the returned messages and then turns polling back on.
            _canGet = false;
            chatCollection.AddChat(0,text, list=> {
                if(list!=null){
                    scrollViewBox.Clear();
                    for(int i=0;i<list.Count;i++){
                        CreateTextObject(list[i].text);
                    }
                    if(list.Count>0)
                        newistTextId = list[list.Count-1].Id;
                }          
                scrollViewBox.Refresh(true);
                var bound = scrollview.bounds;
                var downV = bound.min;
                var upV = bound.max;
                talkInput.value = string.Empty;
                if (upV.y > downV.y)
                {
                    // vertical up
                    ContentScrollBar.value = 1.0f;
                }              
                _canGet = true;
            });
            // The cooldown starts when the request is issued, not when its reply arrives.
            orginTime = Time.fixedTime*10;
            _canSend = false;
        }
    }

    private void CreateTextObject(string text)
    {
        var asset = Resources.Load("Game/Chat/RoomName");
        var Go = (GameObject)GameObject.Instantiate(asset);
        UILabel textLabel= Go.transform.FindChild("ContentTxt").GetComponent<UILabel>();
        textLabel.text = text;
        scrollViewBox.AddElement(Go.transform);

        // Sizes a collider to each row and to its label, and puts a UIDragScrollView on the label,
        // so dragging over the text scrolls the view.
        var widget = Go.GetComponent<UIWidget>();
        widget.autoResizeBoxCollider = true;
        var boxCollider = NGUITools.AddMissingComponent<BoxCollider>(Go);
        boxCollider.Resized(widget);
        boxCollider.center = widget.localCenter;

        NGUITools.AddMissingComponent<UIEventListener>(textLabel.gameObject);
        NGUITools.AddMissingComponent<UIDragScrollView>(textLabel.gameObject);
        var boxCollider2 = NGUITools.AddMissingComponent<BoxCollider>(textLabel.gameObject);
        var widget2 = NGUITools.AddMissingComponent<UIWidget>(textLabel.gameObject);
        widget2.autoResizeBoxCollider = true;
        boxCollider2.Resized(widget2);
        boxCollider2.center = widget2.localCenter;
    }

    protected override void OnKeepUpdate()
    {
        if(!_canSend)
        {
            var curTime = Time.fixedTime*10;
            // For example, a send at fixedTime 12.0 s stores 120. At 15.1 s curTime is 151, and
            // 151 - 120 = 31 > 30, so sending is allowed again.
            if((curTime - orginTime) > (30))
            {
                _canSend = true;
                orginTime = 0;
            }
        }

        var ttime = Time.fixedTime*10;
        if(_canGet && (ttime - updateTime)>(30))
        {
            _canGet = false;
            chatCollection.GetChats(newistTextId, list=> 
            {
                if(list!=null&&list.Count>0)
                {
                    // A reply whose last Id equals newistTextId is treated as having nothing new,
                    // so no rows are added.
                    if(newistTextId != list[list.Count-1].Id)
                    {
                        for (int i=0;i<list.Count;i++)
                        {
                            CreateTextObject(list[i].text);
                        }

                        // Keeps at most 70 rows by removing the oldest. For example, 85 rows give
                        // maxI = 15, which removes indices 0 to 14. The rows are gathered first
                        // because removing them one by one would shift the indices.
                        if(scrollViewBox.GetElementCount()>70)
                        {
                            var deleteList = new System.Collections.Generic.List<Transform>();
                            var maxI = scrollViewBox.GetElementCount() - 70;
                            for(var deleteI = 0;deleteI<maxI;deleteI++)
                            {
                                var element = scrollViewBox.GetElement(deleteI);
                                deleteList.Add(element);
                            }
                            for(var deleteI = 0;deleteI<deleteList.Count;deleteI++)
                            {
                                scrollViewBox.RemoveElement(deleteList[deleteI]);
                            }
                            deleteList.Clear();
                        }

                        scrollViewBox.Refresh(true);
                        var bound = scrollview.bounds;
                        var downV = bound.min;
                        var upV = bound.max;
                        if (upV.y > downV.y)
                        {
                            // vertical up
                            ContentScrollBar.value = 1.0f;
                        }
                        newistTextId = list[list.Count-1].Id;
                    }
                }
                // The timer is reset when the reply arrives, so the next poll comes 3 seconds
                // after the response rather than after the request.
                updateTime = Time.fixedTime*10;
                _canGet = true;
            });
        }
    }
}
