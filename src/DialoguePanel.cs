/*
 * Runs a chat screen with three views: a notification tab, a contact tab listing the latest
 * message per contact, and a single conversation view with paged history, all filled from pooled
 * item objects. StartYunXin loads the contact list saved under persistentDataPath for the current
 * account, registers the incoming-message and open-conversation callbacks, and polls for
 * notifications every 30 seconds. Incoming messages update the saved contact list, the contact tab
 * and, if open, the conversation. panelType records the current view, so the delete button clears
 * notifications, all contacts or the open contact. Work that depends on layout is deferred to the
 * end of the frame through WaitItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.IO;
using LitJson;

/// <summary>
/// Message is the notification tab, Chat the contact tab and ChatList one open conversation;
/// OnDelClick picks what to delete from this value.
/// </summary>
public enum PanelType
{
    Message,
    Chat,
    ChatList,
}

public class DialoguePanel : BasePanel
{

    #region 面板预制体
    private RectTransform titleTra;
    private RectTransform toastviewTra;
    private RectTransform groupviewTra;
    private RectTransform chatlistTra;

    private PanelType panelType;

    private Text txt_TogToast;
    private Text txt_TogChat;
    private Text txt_TitleUserName;

    private Button btn_Dialogue;
    private Button btn_UserInfo;
    private Button btn_Order;

    private Button btn_BackChatOrToast;
    private Button btn_SendMessageToSomeOne;
    private Button btn_SendTextureToSomeOne;
    private Button btn_Del;

    private Toggle tog_ShowToast;
    private Toggle tog_ShowChatGroup;

    private GameObject panel_Toast;
    private GameObject panel_ChatGroup;
    private GameObject panel_BtnList;
    private GameObject title_Dialogue;
    private GameObject title_Chat;
    private GameObject panel_UserInput;
    private GameObject panel_ChatList;

    private Transform toastListPos;
    private Transform chatGroupListPos;
    private Transform chatPanelItemListPos;

    /// <summary>
    /// Each pool supplies one kind of list item; items must go back to the pool of the same kind
    /// and side they came from, which ClearPanelChatItem decides by component and type.
    /// </summary>
    private SmallPool pool_Toast;
    private SmallPool pool_ChatGroup;
    private SmallPool pool_Left;
    private SmallPool pool_Right;

    private SmallPool pool_LeftTexture;
    private SmallPool pool_RightTexture;


    private InputField input_ChatContent;
    private ScrollRect panel_ChatView;
    #endregion

    #region 变量

    /// <summary>
    /// Contacts (ACCID and Name) saved to messageDataPath by SaveData and read back by InitList;
    /// the list of items is created empty so code using it before a file is read sees zero entries.
    /// </summary>
    ChatItemList chatDataList = new ChatItemList() { ChatList = new List<ChatItemData>() };
    /// <summary>
    /// Highest notification mid seen so far; passed to UserGetTitleMessage as the starting point
    /// and written back to the user data by ClearToastList.
    /// </summary>
    private int toastID;
    private string UserAccid = string.Empty;
    private string sendToSomeOneID = string.Empty;
    public string SendToSomeOneID { get => sendToSomeOneID; set => sendToSomeOneID = value; }

    /// <summary>
    /// Maps ACCID to display name; LoaclInitChatGroup needs an entry for every recipient of a
    /// message this user sent, and LoadMessageFromLocal requests one message per key.
    /// </summary>
    private Dictionary<string, string> NameAccidDic;
    /// <summary>
    /// Avatar cache by ACCID; the first texture added for an ACCID is kept and later ones are
    /// ignored.
    /// </summary>
    private Dictionary<string, Texture2D> UserHeadDic = new Dictionary<string, Texture2D>();
    /// <summary>
    /// True while a conversation is open, so ChatCallBack adds incoming messages from that contact
    /// to the view.
    /// </summary>
    private bool isShowChatListPanel = false;

    /// <summary>
    /// 当前聊天消息存储的地址
    /// </summary>
    private string messageDataPath = string.Empty;
    /// <summary>
    /// Set when a page is requested by pulling past the top; PanelCallBack then keeps the scroll
    /// position instead of jumping to the bottom.
    /// </summary>
    private bool isLoaclMoreMessage = false;
    private bool isMessageNull = false;
    private bool isLoadingMessage = false;
    /// <summary>
    /// Time of the oldest message loaded in the open conversation, used as the cursor for the next
    /// page; 0 requests the newest page.
    /// </summary>
    private long last_time = 0;
    /// <summary>
    /// True between OnEnter or OnResume and OnPause or OnExit; while false, ChatCallBack also shows
    /// incoming text as a popup.
    /// </summary>
    private bool isChatPanel = false;

    private Texture2D loadTexture;

    #endregion
    #region 生命周期
    /// <summary>
    /// Finds every child by its hierarchy path, so renaming or moving one in the prefab makes the
    /// matching Find return null and the GetComponent call throw. Listeners are added here once.
    /// </summary>
    void Awake()
    {
        titleTra = transform.Find("bg").GetComponent<RectTransform>();
        toastviewTra = transform.Find("ScrollView_Toast").GetComponent<RectTransform>();
        groupviewTra = transform.Find("ScrollView_ChatGroup").GetComponent<RectTransform>();
        chatlistTra = transform.Find("ChatList").GetComponent<RectTransform>();

        NameAccidDic = new Dictionary<string, string>();

        pool_Toast = transform.Find("ToastPoolPos").GetComponent<SmallPool>();
        pool_ChatGroup = transform.Find("ChatGroupPoolPos").GetComponent<SmallPool>();
        pool_Left = transform.Find("LeftItemPoolPos").GetComponent<SmallPool>();
        pool_Right = transform.Find("RightItemPoolPos").GetComponent<SmallPool>();
        pool_LeftTexture = transform.Find("LeftImgItemPoolPos").GetComponent<SmallPool>();
        pool_RightTexture = transform.Find("RightImgItemPoolPos").GetComponent<SmallPool>();

        btn_Del = transform.Find("bg/Btn_Del").GetComponent<Button>();
        btn_Del.onClick.AddListener(OnDelClick);
        title_Chat = transform.Find("bg/ChatBG").gameObject;
        title_Dialogue = transform.Find("bg/DialogueBG").gameObject;

        panel_Toast = transform.Find("ScrollView_Toast").gameObject;
        panel_ChatGroup = transform.Find("ScrollView_ChatGroup").gameObject;
        panel_BtnList = transform.Find("Btn_List").gameObject;
        panel_UserInput = transform.Find("UserInput").gameObject;
        panel_ChatList = transform.Find("ChatList").gameObject;

        tog_ShowToast = title_Dialogue.transform.Find("Tog_Toast").GetComponent<Toggle>();
        tog_ShowToast.onValueChanged.AddListener(OnTogToastValueChanged);
        tog_ShowChatGroup = title_Dialogue.transform.Find("Tog_ChatGroup").GetComponent<Toggle>();
        tog_ShowChatGroup.onValueChanged.AddListener(OnTogChatValueChanged);

        txt_TogToast = tog_ShowToast.transform.Find("Text").GetComponent<Text>();
        txt_TogChat = tog_ShowChatGroup.transform.Find("Text").GetComponent<Text>();

        txt_TitleUserName = title_Chat.transform.Find("Txt_Name").GetComponent<Text>();

        toastListPos = panel_Toast.transform.Find("Viewport/Content");
        chatGroupListPos = panel_ChatGroup.transform.Find("Viewport/Content");
        chatPanelItemListPos = panel_ChatList.transform.Find("ScrollView/Viewport/Content");
        panel_ChatView = panel_ChatList.transform.Find("ScrollView").GetComponent<ScrollRect>();

        panel_ChatView.onValueChanged.AddListener(OnScrollValueChanged);

        btn_BackChatOrToast = title_Chat.transform.Find("Btn_Back").GetComponent<Button>();
        btn_Dialogue = panel_BtnList.transform.Find("Btn_Dialogue").GetComponent<Button>();
        btn_UserInfo = panel_BtnList.transform.Find("Btn_UserInfo").GetComponent<Button>();
        btn_Order = panel_BtnList.transform.Find("Btn_Order").GetComponent<Button>();

        btn_Dialogue.onClick.AddListener(OnDialogueClick);
        btn_UserInfo.onClick.AddListener(OnUserInfoClick);
        btn_Order.onClick.AddListener(OnOrderClick);

        input_ChatContent = panel_UserInput.transform.Find("InputBg/InputField").GetComponent<InputField>();
        btn_SendMessageToSomeOne = panel_UserInput.transform.Find("InputBg/Btn_Send").GetComponent<Button>();
        btn_SendMessageToSomeOne.onClick.AddListener(SendMessageToSomeOne);
        btn_SendTextureToSomeOne = panel_UserInput.transform.Find("InputBg/Btn_Texture").GetComponent<Button>();
        btn_SendTextureToSomeOne.onClick.AddListener(SendTextureToSomeOne);
        panelType = PanelType.Message;
    }

    void Start()
    {
        StartYunXin();
    }
    /// <summary>
    /// The order matters: toastID is read before ClearToastList writes it back, and UserAccid must
    /// be set before InitList builds the file path from it. CancelInvoke stops a repeat that an
    /// earlier call started, so calling this again on re-login does not poll twice; GetMessage then
    /// runs once now and every 30 seconds after.
    /// </summary>
    public void StartYunXin()
    {
        Debug.Log("开始登陆云信1");
        toastID = facade.GetUserUserData().MessageID;
        ClearToastList();
        UserAccid = uiMng.TempPhoneNumber;
        InitList();
        facade.SetChatDelegate(ShowChatListPanel);
        facade.SetUserYunXin(ChatCallBack);
        panelType = PanelType.Message;
        CancelInvoke("GetMessage");
        GetMessage();
        InvokeRepeating("GetMessage", 30, 30);

    }
    /// <summary>
    /// Adds names to NameAccidDic without clearing it first, so when an ACCID appears more than
    /// once the first name found is kept. With UserAccid "123" the file is persistentDataPath +
    /// "/123.bytes".
    /// </summary>
    void InitList()
    {
        chatDataList = new ChatItemList() { ChatList = new List<ChatItemData>() };
        messageDataPath = Application.persistentDataPath + "/" + UserAccid + ".bytes";

        Debug.Log(messageDataPath);
        if (File.Exists(messageDataPath))
        {
            Debug.Log("存在本地聊天");

            chatDataList = Tools.BinaryDeSerilize<ChatItemList>(messageDataPath);

            foreach (ChatItemData data in chatDataList.ChatList)
            {
                if (!NameAccidDic.ContainsKey(data.ACCID))
                {
                    NameAccidDic.Add(data.ACCID, data.Name);
                }
                Debug.Log(data.ACCID + "--" + data.Name);
            }
            Debug.Log(chatDataList.ChatList.Count);
        }
        else
        {
            chatDataList = new ChatItemList() { ChatList = new List<ChatItemData>() };
        }
    }
    /// <summary>
    /// A pending logout restarts the chat setup before the panel is shown. Each entry opens the
    /// notification tab and rebinds the back button so it returns from a conversation to the
    /// contact tab; the private ShowChatListPanel overload rebinds it to pop the panel.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        if (facade.IsLogout)
        {
            facade.IsLogout = false;
            StartYunXin();
        }
        isChatPanel = true;
        tog_ShowToast.isOn = true;
        SetChatOrDialogue(false);
        btn_BackChatOrToast.onClick.RemoveAllListeners();
        btn_BackChatOrToast.onClick.AddListener(() =>
        {
            SetChatOrDialogue(false);
            SetPanelEnable(panel_ChatGroup);
            tog_ShowChatGroup.isOn = true;
        });
    }
    public override void OnResume()
    {
        base.OnResume();
        isChatPanel = true;
    }
    public override void OnPause()
    {
        base.OnPause();
        isChatPanel = false;
    }
    public override void OnExit()
    {
        base.OnExit();
        isChatPanel = false;
    }
    protected override void RefreshPage()
    {
        base.RefreshPage();
    }
    #endregion

    /// <summary>
    /// Requests notifications from toastID on; when SetJsonData accepts the reply, InstantiateToast
    /// builds the items and returns the new highest mid through its out parameter straight into
    /// toastID.
    /// </summary>
    void GetMessage()
    {
        facade.UserGetTitleMessage((string message) =>
        {
            if (SetJsonData(message, false))
            {
                InstantiateToast(out toastID);
            }
        }, toastID);
    }

    /// <summary>
    /// Opens the user info panel with the current user data as JSON.
    /// </summary>
    void OnUserInfoClick()
    {
        uiMng.PushPanel(UIPanelType.UserInfo, facade.UserJsonData.ToJson());
    }
    /// <summary>
    /// Opens the order panel with the reply to a default order query.
    /// </summary>
    void OnOrderClick()
    {
        facade.UserGetOrder(QueryOrderType.Default, null, (string jsondata) =>
        {
            uiMng.PushPanel(UIPanelType.Order, jsondata);
        },
        1);
    }
    void OnDialogueClick()
    {

    }

    #region tog switch event 

    /// <summary>
    /// Toggles fire for both the newly checked and the unchecked toggle, so the false call is
    /// ignored and only the one that became checked recolours the labels and swaps panels.
    /// </summary>
    void OnTogToastValueChanged(bool isOn)
    {
        if (!isOn) return;
        txt_TogToast.color = Color.white;
        txt_TogChat.color = new Color(1, 0, 0);

        panelType = PanelType.Message;
        SetPanelEnable(panel_Toast);
    }
    /// <summary>
    /// Checking the contact tab refreshes each contact's latest message through
    /// LoadMessageFromLocal, which also sets panelType to Chat.
    /// </summary>
    void OnTogChatValueChanged(bool isOn)
    {
        if (!isOn) return;
        txt_TogToast.color = new Color(1, 0, 0);
        txt_TogChat.color = Color.white;


        LoadMessageFromLocal();
        SetPanelEnable(panel_ChatGroup);
    }
    #endregion
    /// <summary>
    /// Fires on every scroll change. A y above 1 means the view was dragged past its top, which is
    /// the signal to page in older history; isMessageNull stops paging once a request has come back
    /// empty, and isLoadingMessage holds further requests until the asked page has arrived.
    /// </summary>
    void OnScrollValueChanged(Vector2 v2)
    {
        if (v2.y > 1 && !isMessageNull && !isLoadingMessage)
        {
            // Pinning the view to the top and turning inertia off stops the drag from carrying on
            // while the page loads; inertia is turned back on once the request is made.
            panel_ChatView.verticalNormalizedPosition = 1;
            isLoaclMoreMessage = true;
            isLoadingMessage = true;
            panel_ChatView.inertia = false;
            StartCoroutine(WaitItem(() =>
            {

                // Asks for 20 messages older than last_time; PanelCallBack inserts them above the
                // current items.
                User.ChatsRecord.MessageRecord(SendToSomeOneID, 20, PanelCallBack, last_time);
                panel_ChatView.inertia = true;
            }));

        }
    }

    /// <summary>
    /// Each case opens a confirmation first, so nothing is removed until the user accepts.
    /// </summary>
    void OnDelClick()
    {
        switch (panelType)
        {
            case PanelType.Message:
                DelAllToast();
                break;
            case PanelType.Chat:
                DelAllUserMessageLocal();
                break;
            case PanelType.ChatList:
                DelUserLocalMessage();
                break;
            default:
                break;
        }
    }
    #region 通知相关
    /// <summary>
    /// 实例化toast
    /// </summary>
    void InstantiateToast(out int count)
    {
        count = int.Parse(json[0]["mid"].ToString());
        for (int i = 0; i < json.Count; i++)
        {
            string content = json[i]["content"].ToString();
            uiMng.ShowMessage(content);
            string creattime = json[i]["creattime"].ToString();
            int nowID = int.Parse(json[i]["mid"].ToString());
            count = (count < nowID ? nowID : count);
            // content and creattime are declared inside the loop, so each deferred lambda keeps
            // its own values rather than the last entry's.
            StartCoroutine(WaitItem(() =>
            {
                GameObject item = pool_Toast.GetObject();
                item.GetComponent<ToastItem>().SetContent(content, creattime);
                item.transform.SetParent(toastListPos);
                item.transform.SetAsFirstSibling();
                item.SetActive(true);
            }));

        }
    }

    /// <summary>
    /// 设置板块的active属性
    /// </summary>
    /// <param name="enablePanel"></param>
    void SetPanelEnable(GameObject enablePanel = null)
    {
        panel_ChatGroup.SetActive(false);
        panel_Toast.SetActive(false);
        if (enablePanel != null)
        {
            enablePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Switches between the conversation view (title with name, input bar, message list) and the
    /// tab view (tab title, button bar); showing the conversation also hides both tab panels.
    /// </summary>
    void SetChatOrDialogue(bool isShowChat = true)
    {
        title_Chat.SetActive(isShowChat);
        title_Dialogue.SetActive(!isShowChat);

        panel_BtnList.SetActive(!isShowChat);
        panel_UserInput.SetActive(isShowChat);

        if (isShowChat)
        {
            SetPanelEnable(null);
        }
        panel_ChatList.SetActive(isShowChat);
    }

    /// <summary>
    /// 与1人聊天的消息
    /// </summary>
    void ChatCallBack(string chatContent)
    {


        if (string.IsNullOrEmpty(chatContent)) return;

        Debug.Log("收到一条消息：" + chatContent);
        JsonData jso = JsonMapper.ToObject(chatContent);
        int type = int.Parse(jso["msg_type"].ToString());

        string nickName = jso["from_nick"].ToString();
        string accid = jso["from_id"].ToString();

        bool isExist = false;
        ChatItemData data = new ChatItemData
        {
            ACCID = accid,
            Name = nickName
        };
        foreach (ChatItemData d in chatDataList.ChatList)
        {
            if (d.ACCID == accid)
            {
                isExist = true;
            }

        }
        if (!isExist)
        {

            chatDataList.ChatList.Add(data);
        }
        if (!NameAccidDic.ContainsKey(accid))
        {
            NameAccidDic.Add(accid, nickName);
        }

        SaveData();

        string MessageContent = string.Empty;
        if (type == 0)
        {
            MessageContent = jso["msg_body"].ToString();
        }
        else if (type == 1)
        {
            MessageContent = "图片";
        }


        Debug.Log(nickName + "发送消息：" + MessageContent + ",ID为：" + accid + ",消息类型为：" + type);

        Transform item = chatGroupListPos.Find(accid);
        if (item == null)
        {
            GameObject chatGrouItem = pool_ChatGroup.GetObject();
            chatGrouItem.name = accid;
            chatGrouItem.GetComponent<ChatGroupItem>().SetDialogPanel(this);
            chatGrouItem.GetComponent<ChatGroupItem>().SetItem(nickName, MessageContent, accid);
            chatGrouItem.transform.SetParent(chatGroupListPos);
            chatGrouItem.SetActive(true);
        }
        else
        {

            item.GetComponent<ChatGroupItem>().SetItem(nickName, MessageContent);
        }
        // Also added to the open conversation with this sender, shown on the left side.
        if (isShowChatListPanel && accid == SendToSomeOneID)
        {
            SetOneToChatListPanel(MessageContent, false);
        }
        if (!isChatPanel)
        {
            uiMng.ShowMessage(MessageContent);
        }
    }
    /// <summary>
    /// Walks the array from its last element to its first, updating one contact tab item per
    /// message.
    /// </summary>
    void ListCallBack(NIM.NIMIMMessage[] message)
    {
        for (int i = message.Length - 1; i >= 0; i--)
        {
            string data = message[i].SerializeWithIndented();
            Debug.Log(data);
            LoaclInitChatGroup(data);
        }
    }
    /// <summary>
    /// Requests only the single latest message for each known contact, which becomes that contact's
    /// preview line in the tab.
    /// </summary>
    void LoadMessageFromLocal()
    {
        panelType = PanelType.Chat;
        isShowChatListPanel = false;
        Debug.Log("读取消息");
        foreach (KeyValuePair<string, string> kv in NameAccidDic)
        {
            Debug.Log(kv.Key);
            User.ChatsRecord.MessageRecord(kv.Key, 1, ListCallBack);
        }
    }
    /// <summary>
    /// The contact shown is the other party: the sender when the message was sent to this user,
    /// otherwise the recipient. The recipient's name comes from NameAccidDic, so the indexer throws
    /// if that ACCID was never added. An existing item gets all three values again, including its
    /// ACCID.
    /// </summary>
    void LoaclInitChatGroup(string chatBoby)
    {
        Debug.Log("本地读取一条消息：" + chatBoby);
        JsonData jso = JsonMapper.ToObject(chatBoby);

        int type = int.Parse(jso["msg_type"].ToString());
        string content = string.Empty;
        string to_acc = jso["to_accid"].ToString();
        string nickName = string.Empty;
        string accid = string.Empty;

        if (to_acc == UserAccid)
        {
            nickName = jso["from_nick"].ToString();
            accid = jso["from_id"].ToString();
        }
        else
        {
            accid = to_acc;
            nickName = NameAccidDic[to_acc];
        }

        if (type == 0)
        {
            content = jso["msg_body"].ToString();
        }
        else if (type == 1)
        {
            content = "图片";
            Debug.Log(jso["msg_attach"]["url"].ToString());
        }





        Transform item = chatGroupListPos.Find(accid);
        if (item == null)
        {
            GameObject chatGrouItem = pool_ChatGroup.GetObject();
            chatGrouItem.name = accid;
            chatGrouItem.GetComponent<ChatGroupItem>().SetDialogPanel(this);
            chatGrouItem.GetComponent<ChatGroupItem>().SetItem(nickName, content, accid);
            chatGrouItem.transform.SetParent(chatGroupListPos);
            chatGrouItem.SetActive(true);
        }
        else
        {


            item.gameObject.GetComponent<ChatGroupItem>().SetItem(nickName, content, accid);
        }

    }

    /// <summary>
    /// isLeft is true when the message was sent by this user (from_id equals TempPhoneNumber), and
    /// such messages use the right-side pools; messages from the other party use the left-side
    /// pools. Type 1 shows the attachment URL, anything else shows msg_body. Each item becomes the
    /// first child, so a later call puts its item above earlier ones.
    /// </summary>
    void LoaclInitChatList(string chatBoby)
    {
        JsonData jso = JsonMapper.ToObject(chatBoby);
        Debug.Log(chatBoby);
        string from_acc = jso["from_id"].ToString();
        int type = int.Parse(jso["msg_type"].ToString());
        string time = Tools.TimeMillToStrTime(jso["time"].ToString());
        bool isLeft = from_acc == uiMng.TempPhoneNumber;

        GameObject item;
        if (type == 1)
        {
            string content = jso["msg_attach"]["url"].ToString();
            if (isLeft)
            {
                item = pool_RightTexture.GetObject();
            }
            else
            {
                item = pool_LeftTexture.GetObject();
            }
            item.GetComponent<ChatImgItem>().SetUrlAndTime(content, time, this);
        }
        else
        {
            string content = jso["msg_body"].ToString();
            if (isLeft)
            {
                item = pool_Right.GetObject();
            }
            else
            {
                item = pool_Left.GetObject();
            }
            item.GetComponent<ChatItem>().SetContent(this, content, time);
        }




        item.transform.SetParent(chatPanelItemListPos);
        item.transform.SetAsFirstSibling();

        item.SetActive(true);
    }


    /// <summary>
    /// Clearing isLoadingMessage first lets the next pull request a page even when this one was
    /// empty. An empty reply sets isMessageNull, which ends paging until ShowChatListPanel resets
    /// it.
    /// </summary>
    void PanelCallBack(NIM.NIMIMMessage[] message)
    {
        isLoadingMessage = false;
        if (message.Length == 0)
        {
            isMessageNull = true;
        }
        for (int i = 0; i <= message.Length - 1; i++)
        {
            string data = message[i].SerializeWithIndented();
            LoaclInitChatList(data);
            // The last element is placed topmost, as each item is put first, and its time becomes
            // the cursor for the next older page.
            if (i == message.Length - 1)
            {
                JsonData jso = JsonMapper.ToObject(data);
                last_time = long.Parse(jso["time"].ToString());
            }
        }
        // Only the first page of a conversation scrolls to the bottom; pages loaded by pulling
        // keep the position set in OnScrollValueChanged.
        if (!isLoaclMoreMessage)
        {
            StartCoroutine(WaitItem(() =>
            {
                // A normalized position of 0 is the bottom; it is set after the frame so the new
                // items are laid out first.
                panel_ChatView.verticalNormalizedPosition = -0.01f;
            }));
        }
    }
    /// <summary>
    /// Opens a conversation. It clears the old items and resets paging: last_time 0 asks for the
    /// newest page, and the flags are cleared so scrolling to the top can page again.
    /// </summary>
    public void ShowChatListPanel(string id, string username)
    {
        panelType = PanelType.ChatList;
        isShowChatListPanel = true;
        ClearPanelChatItem();
        txt_TitleUserName.text = username;
        input_ChatContent.text = string.Empty;

        SendToSomeOneID = id;
        last_time = 0;
        isLoaclMoreMessage = false;
        isMessageNull = false;
        isLoadingMessage = false;
        User.ChatsRecord.MessageRecord(id, 20, PanelCallBack, last_time);
        SetChatOrDialogue();
    }

    /// <summary>
    /// 从列表中打开用户聊天窗口
    /// </summary>
    /// <param name="id">用户id</param>
    /// <param name="userName">用户名</param>
    /// <param name="message">消息</param>
    void ShowChatListPanel(string id, string userName, string message)
    {
        btn_BackChatOrToast.onClick.RemoveAllListeners();
        btn_BackChatOrToast.onClick.AddListener(() =>
        {
            uiMng.PopPanel();
        });
        bool isExist = false;
        ChatItemData data = new ChatItemData
        {
            ACCID = id,
            Name = userName
        };
        foreach (ChatItemData d in chatDataList.ChatList)
        {
            if (d.ACCID == id)
            {
                isExist = true;
            }

        }
        if (!isExist)
        {

            chatDataList.ChatList.Add(data);
        }
        if (!NameAccidDic.ContainsKey(id))
        {
            NameAccidDic.Add(id, userName);
        }

        SaveData();

        Transform item = chatGroupListPos.Find(id);
        if (item == null)
        {
            GameObject chatGrouItem = pool_ChatGroup.GetObject();
            chatGrouItem.name = id;
            chatGrouItem.GetComponent<ChatGroupItem>().SetDialogPanel(this);
            chatGrouItem.GetComponent<ChatGroupItem>().SetItem(userName, message, id);
            chatGrouItem.transform.SetParent(chatGroupListPos);
            chatGrouItem.SetActive(true);
        }
        else
        {

            item.GetComponent<ChatGroupItem>().SetItem(userName, message);
        }
        Debug.Log(id + "----" + userName + "----" + message);
        ShowChatListPanel(id, userName);
    }

    /// <summary>
    /// Returns without sending when the text or the target is empty; the input is cleared and the
    /// message added on the right with the current time right after the send call.
    /// </summary>
    void SendMessageToSomeOne()
    {
        string content = input_ChatContent.text;

        if (string.IsNullOrEmpty(content)) return;
        if (string.IsNullOrEmpty(SendToSomeOneID)) return;
        facade.UserSendMessageToSomeOne(SendToSomeOneID, content);
        input_ChatContent.text = string.Empty;
        SetOneToChatListPanel(content);
    }
    /// <summary>
    /// Nothing is sent when no conversation target is set or when TakeLeafletPhoto returns null; a
    /// loaded picture is added to the view on the right.
    /// </summary>
    void SendTextureToSomeOne()
    {
        Debug.Log("打开相册");

        if (string.IsNullOrEmpty(SendToSomeOneID)) return;

        loadTexture = Tools.TakeLeafletPhoto(-1);
        if (loadTexture != null)
        {
            facade.UserSendTextureToSomeOne(SendToSomeOneID);
            SetTextureToChatListPanel(loadTexture);
        }


    }

    #region 聊天面板
    /// <summary>
    /// The item is added as the last child, so it appears at the bottom, and the view scrolls there
    /// at the end of the frame. The time shown is the current local time, not a server timestamp.
    /// </summary>
    void SetOneToChatListPanel(string content, bool isRight = true)
    {
        GameObject item;
        if (isRight)
        {
            item = pool_Right.GetObject();
        }
        else
        {
            item = pool_Left.GetObject();
        }
        string time = Tools.TimeMillToStrTime();
        item.GetComponent<ChatItem>().SetContent(this, content, time);
        item.transform.SetParent(chatPanelItemListPos);
        StartCoroutine(WaitItem(() =>
       {
           panel_ChatView.verticalNormalizedPosition = -0.01f;
       }));
        item.SetActive(true);
    }
    void SetTextureToChatListPanel(Texture2D showTexture)
    {
        GameObject item;

        item = pool_RightTexture.GetObject();

        string time = Tools.TimeMillToStrTime();
        item.GetComponent<ChatImgItem>().SetTextureAndTime(showTexture, time, this);
        item.transform.SetParent(chatPanelItemListPos);
        StartCoroutine(WaitItem(() =>
        {
            panel_ChatView.verticalNormalizedPosition = -0.01f;
        }));
        item.SetActive(true);
    }
    #endregion

    #endregion

    #region 清消息

    /// <summary>
    /// Returns every item in the conversation view to its pool: text items by ChatItem side, others
    /// by ChatImgItem side. With an id, the contact is also removed from the saved list and
    /// NameAccidDic, the file is written and read back, its tab item is recycled, and the contact
    /// tab is shown again with fresh previews.
    /// </summary>
    void ClearPanelChatItem(string id = null)
    {
        int itemcount = chatPanelItemListPos.childCount;
        for (int i = 0; i < itemcount; i++)
        {

            ChatItem chatitem = chatPanelItemListPos.GetChild(i).GetComponent<ChatItem>();
            if (chatitem != null)
            {
                if (chatitem.type == ChatItemType.Left)
                {
                    pool_Left.RecycleObject(chatPanelItemListPos.GetChild(i).gameObject);
                }
                else
                {
                    pool_Right.RecycleObject(chatPanelItemListPos.GetChild(i).gameObject);
                }

            }
            else
            {
                if (chatPanelItemListPos.GetChild(i).GetComponent<ChatImgItem>().type == ChatItemType.Left)
                {
                    pool_LeftTexture.RecycleObject(chatPanelItemListPos.GetChild(i).gameObject);
                }
                else
                {
                    pool_RightTexture.RecycleObject(chatPanelItemListPos.GetChild(i).gameObject);
                }
            }

        }


        if (id != null)
        {
            int deleteIndex = 0;
            for (int j = 0; j < chatDataList.ChatList.Count; j++)
            {
                if (chatDataList.ChatList[j].ACCID == id)
                {
                    deleteIndex = j;
                    break;
                }
            }
            chatDataList.ChatList.Remove(chatDataList.ChatList[deleteIndex]);
            NameAccidDic.Remove(id);

            SaveData();
            InitList();

            Transform target = chatGroupListPos.Find(id);
            if (target != null)
            {
                pool_ChatGroup.RecycleObject(target.gameObject);
            }

            SetChatOrDialogue(false);

            LoadMessageFromLocal();
            SetPanelEnable(panel_ChatGroup);
        }
    }
    /// <summary>
    /// Besides recycling the items, this stores toastID as the user's MessageID, which StartYunXin
    /// reads back as the polling start.
    /// </summary>
    void ClearToastList()
    {
        for (int i = 0; i < toastListPos.childCount; i++)
        {
            pool_Toast.RecycleObject(toastListPos.GetChild(i).gameObject);
        }

        facade.GetUserUserData().MessageID = toastID;
    }
    /// <summary>
    /// Empties the contact tab, NameAccidDic and the saved list; writing the empty list and reading
    /// it back leaves chatDataList as an empty list rather than null.
    /// </summary>
    void ClearChatGroup()
    {
        for (int i = 0; i < chatGroupListPos.childCount; i++)
        {
            pool_ChatGroup.RecycleObject(chatGroupListPos.GetChild(i).gameObject);
        }
        NameAccidDic.Clear();
        chatDataList.ChatList.Clear();
        SaveData();
        InitList();
    }

    void DelAllToast()
    {
        uiMng.ShowWarnContent("将清空所有消息",
            () =>
            {
                ClearToastList();
            });
    }

    /// <summary>
    /// Local state is cleared only in the callback of DelAllMessage, after the records are deleted.
    /// </summary>
    void DelAllUserMessageLocal()
    {
        uiMng.ShowWarnContent("将清空所有联系人及聊天记录",
            () =>
            {
                User.ChatsRecord.DelAllMessage(() =>
                {
                    ClearChatGroup();
                });

            });
    }

    /// <summary>
    /// Deletes the records of the open conversation's contact; ClearPanelChatItem with that id then
    /// removes the contact and returns to the contact tab.
    /// </summary>
    void DelUserLocalMessage()
    {
        uiMng.ShowWarnContent("将删除当前联系人及聊天记录",
            () =>
            {
                User.ChatsRecord.DelOneUserMessage(SendToSomeOneID, () =>
                {
                    ClearPanelChatItem(SendToSomeOneID);
                });

            });
    }
    #region 数据存储
    /// <summary>
    /// Overwrites the whole file with the current contact list; called after every change to
    /// chatDataList.
    /// </summary>
    void SaveData()
    {
        Tools.BinarySerilize(chatDataList, messageDataPath);
    }


    #endregion


    public void ShowTextureContent(Texture2D showTexture)
    {
        facade.ShowTextureConetnt(showTexture);
    }




    /// <summary>
    /// Runs action after the frame is rendered, when layout has been rebuilt, so scroll positions
    /// and sibling order set inside it apply to the new items. action is called without a null
    /// check.
    /// </summary>
    IEnumerator WaitItem(UnityAction action = null)
    {
        yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// 获取头像地址
    /// </summary>
    /// <param name="accid"></param>
    /// <param name="ResponseCallBack"></param>
    public void GetHeadUrlByAccid(string accid, UnityAction<string> ResponseCallBack = null)
    {
        facade.GetHeadUrlByAccID(accid, ResponseCallBack);
    }
    /// <summary>
    /// 头像信息存储
    /// </summary>
    /// <param name="accid"></param>
    /// <param name="texture"></param>
    public void AddTexture2DToDic(string accid, Texture2D texture)
    {
        if (!UserHeadDic.ContainsKey(accid))
        {
            UserHeadDic.Add(accid, texture);
        }
    }
    /// <summary>
    /// 字典中是否具有该头像
    /// </summary>
    /// <param name="accid"></param>
    /// <returns></returns>
    public bool IsHaveHeadInDic(string accid)
    {
        return UserHeadDic.ContainsKey(accid);
    }
    /// <summary>
    /// 获取字典中的头像信息
    /// </summary>
    /// <param name="accid"></param>
    /// <returns></returns>
    public Texture2D GetHeadTextureInDic(string accid)
    {
        if (IsHaveHeadInDic(accid))
        {
            return UserHeadDic[accid];
        }
        return null;
    }
    #endregion
}
