/*
 * Acts as the single scene-wide entry point: the first instance claims the static Instance, and
 * later copies destroy their GameObject. On enable it builds the UI, network and player managers,
 * ticks them every frame and tears them down on destroy, while panels and other code reach them
 * through its forwarding methods. Request helpers build a WWWForm and hand it to NetManager, most
 * of them appending the player's token through SendPostWithTypeID, so login must store the token
 * and id before any token-bearing request. Start either restores a saved user from the settings
 * file and logs in again, or shows the lead panel.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Tween = DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Networking;
using LitJson;

public class GameFacade : MonoBehaviour
{
    /// <summary>
    /// Signature for the chat hook: sender id, user name and message text; one handler is stored at
    /// a time in chatDelegate.
    /// </summary>
    public delegate void ShowChatAndSendMessage(string id, string userName, string message);

    /// <summary>
    /// Cleared in Awake and in DestroyManager; SetChatDelegate with no argument also clears it.
    /// </summary>
    public ShowChatAndSendMessage chatDelegate = null;//聊天秒发送消息

    /// <summary>
    /// Last status bar state passed to ApplicationChrome by the two SetAndroidBar methods.
    /// </summary>
    public ApplicationChrome.States states;//view是否沉浸式

    /// <summary>
    /// Holds the most recent request form; every request method replaces it with a new form before
    /// adding fields, so a later request does not add fields to an earlier one's form.
    /// </summary>
    private WWWForm wwwContent;

    /// 全局静态实例
    private static GameFacade _instance;

    #region 类单例化属性和核心数据
    /// <summary>
    /// Null until the first GameFacade runs Awake.
    /// </summary>
    public static GameFacade Instance { get { return _instance; } }

    /// <summary>
    /// Set in Awake to settings.bytes under Application.persistentDataPath; SetUserUserData and
    /// OnDestroy serialize the user there, and CheckLocalUser reads it back.
    /// </summary>
    private string userDataPath;//个人设置数据本地路径
    public string UserDataPath
    {
        get { return userDataPath; }
        set { userDataPath = value; }
    }

    /// <summary>
    /// Set through SetDateTime.
    /// </summary>
    private string dateTime;//预约时间
    public string DateTime
    { get { return dateTime; } set { dateTime = value; } }

    /// <summary>
    /// Filled by the first UserGetNursePlan response and kept afterwards.
    /// </summary>
    private JsonData planTypeData;
    public JsonData PlanTypeData { get { return planTypeData; } }

    /// <summary>
    /// Replaced with the parsed response of each UserLogin or UserRegistered call before their
    /// callback runs.
    /// </summary>
    private JsonData userJsonData;//用户Request信息
    public JsonData UserJsonData { get { return userJsonData; } }

    /// <summary>
    /// Set in Awake to an opaque dark grey with each channel 50/255, about 0.196.
    /// </summary>
    Color themeColor;
    public Color ThemeColor { get { return themeColor; } set { themeColor = value; } }


    /// <summary>
    /// When true, OnDestroy skips saving the user to the settings file.
    /// </summary>
    bool isLogout;//手机退出
    public bool IsLogout { get { return isLogout; } set { isLogout = value; } }
    #endregion

    #region 所有管理器
    /// <summary>
    /// Created fresh in InitManager on every OnEnable.
    /// </summary>
    private UIManager uiMgr;
    private NetManager netManager;
   internal PlayerManager playerManager;
    private UmengManager umengManager;
    private PushManager pushManager;
    #endregion

  
    /// <summary>
    /// Runs before OnEnable and Start. The first instance becomes the singleton; any later instance
    /// destroys its own GameObject and returns before registering itself. A child named
    /// NoMoreContentItem must exist, because Find returns null otherwise and reading gameObject
    /// from it throws.
    /// </summary>
    private void Awake()
    {
        chatDelegate = null;
        if (_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
        isLogout = false;
        // Both components are looked up on this GameObject, so UmengManager and PushManager must
        // sit beside GameFacade for DicEvent, GetRegId and the login reg_id lookup to work.
        umengManager = GetComponent<UmengManager>();
        pushManager = GetComponent<PushManager>();
        userDataPath = Application.persistentDataPath + "/settings.bytes";
        ThemeColor = new Color(50 / 255f, 50 / 255f, 50 / 255f);
        noMoreContentObj = this.transform.Find("NoMoreContentItem").gameObject;
    }

    /// <summary>
    /// Runs after OnEnable, so uiMgr already exists here. Only the stored string "false" under the
    /// key "Frist" leads to restoring a saved user; a missing key reads as an empty string and
    /// shows the lead panel.
    /// </summary>
    void Start()
    {
        if (PlayerPrefs.GetString("Frist") == "false")
        {
            CheckLocalUser();
        }
        else
        {
            uiMgr.PushPanel(UIPanelType.Lead);
        }
    }

    /// <summary>
    /// Each enable resets the status bar and builds new managers, so disabling and re-enabling the
    /// component discards the id, token and user held by the old PlayerManager.
    /// </summary>
    private void OnEnable()
    {
        SetAndroidBarOverContent();
        InitManager();
    }
    
    /// <summary>
    /// Managers tick before the back key is read.
    /// </summary>
    void Update()
    {
        UpdateManager();
        AndroidKey();
    }

    /// <summary>
    /// The current user is written to the settings file only when one was set and has not logged
    /// out, and before the managers are torn down.
    /// </summary>
    private void OnDestroy()
    {
        if (playerManager.UserData != null && !isLogout)
        {
            Tools.BinarySerilize(GetUserUserData(), UserDataPath);
        }
        DestroyManager();
    }

    #region 开启管理类
    /// <summary>
    /// All three managers are constructed first and then initialised in UI, network, player order.
    /// </summary>
    private void InitManager()
    {
        uiMgr = new UIManager(this);
        netManager = new NetManager(this);
        playerManager = new PlayerManager(this);
        uiMgr.OnInit();
        netManager.OnInit();
        playerManager.OnInit();
    }

    /// <summary>
    /// Torn down in the same order they were built; the chat hook is cleared last.
    /// </summary>
    private void DestroyManager()
    {
        uiMgr.OnDestroy();
        netManager.OnDestroy();
        playerManager.OnDestroy();
        chatDelegate = null;
    }

    /// <summary>
    /// Runs every frame; NetManager.Updata is where a response queued by its Post coroutine is
    /// handed to its callback.
    /// </summary>
    private void UpdateManager()
    {
        uiMgr.Updata();
        netManager.Updata();
        playerManager.Updata();
    }
    #endregion

    #region 开启退出
    //Android物理返回键 
    bool isQuit;
    /// <summary>
    /// Seconds since the exit prompt was shown; isQuit is cleared once this reaches 2.
    /// </summary>
    float quitTime;
    /// <summary>
    /// Handles Escape, which Unity raises for the Android back button. When
    /// uiMgr.GetLastPanelType() returns false, the top panel is popped. When it returns true, the
    /// first press shows a prompt and arms isQuit, and a second press while armed quits. The timer
    /// closes that window: after a press at 0 s, quitTime passes 2 about two seconds later and
    /// isQuit resets, so the next press shows the prompt again instead of quitting.
    /// </summary>
    void AndroidKey()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (uiMgr.GetLastPanelType())
            {
                //显示退出提示
                if (!isQuit)
                {
                    ShowMessage("再次点击返回退出");
                    quitTime = 0;
                    isQuit = true;
                }
                else
                {
                    Debug.Log("退出");
                    Application.Quit();
                }
            }
            else
            {
                uiMgr.PopPanel();
            }
        }
        if (isQuit)
        {
            quitTime += Time.deltaTime;
            if (quitTime >= 2f)
            {
                isQuit = false;
                quitTime = 0;
            }
        }
    }
    #endregion

    /// <summary>
    /// Calling with no argument stores null, which removes the current chat handler.
    /// </summary>
    public void SetChatDelegate(ShowChatAndSendMessage showChat = null)
    {
        chatDelegate = showChat;
    }
    /// <summary>
    /// Reads the push registration id from PushManager and logs it.
    /// </summary>
    public string GetRegId()
    {
        Debug.Log(pushManager.RegId);
        return pushManager.RegId;
    }

    public void ShowLog(string log)
    {
        Debug.Log(log);
    }

    /// <summary>
    /// Writes the user to the settings file first, then hands the same object to PlayerManager.
    /// </summary>
    public void SetUserUserData(UserData userData)
    {
        Tools.BinarySerilize(userData, UserDataPath);
        playerManager.InitUserDate(userData);
    }
    /// <summary>
    /// Returns PlayerManager.UserData, which stays null until SetUserUserData runs.
    /// </summary>
    public UserData GetUserUserData()
    {
        return playerManager.UserData;
    }

    public void SetDateTime(string date)
    {
        this.DateTime = date;
    }
    /// <summary>
    /// The id is sent as id in order queries and as attend_id or aid in the feedback and position
    /// requests.
    /// </summary>
    public void SetUserID(string id)
    {
        playerManager.SetID(id);
    }
    /// <summary>
    /// SendPostWithTypeID appends this token to every form it posts, so it must be set before those
    /// requests.
    /// </summary>
    public void SetUserToken(string token)
    {
        playerManager.SetToken(token);
    }
    /// <summary>
    /// Sent as nid by UserGetTitleMessage.
    /// </summary>
    public void SetUserNid(string nid)
    {
        playerManager.SetNid(nid);
    }

    /// <summary>
    /// PlayerManager builds the chat client from the user's phone number and the current token, so
    /// call this after SetUserUserData and SetUserToken.
    /// </summary>
    public void SetUserYunXin(UnityAction<string> yunXinCallBack)
    {
        playerManager.InitYunXin(yunXinCallBack);
    }

    public void YunXunLogout()
    {
        Debug.Log("云信退出");
        playerManager.YunXunLogout();
    }
    /// <summary>
    /// PlayerManager ignores the call until SetUserYunXin has created the chat client.
    /// </summary>
    public void UserSendMessageToSomeOne(string someoneName, string message)
    {
        playerManager.SendMessageSomeOne(someoneName, message);
    }
    public void UserSendTextureToSomeOne(string someoneName)
    {
        playerManager.SendTextureSomeOne(someoneName);
    }

    #region UI
    //通过Facede操作UIManager的方法
    public void ShowMessage(string msg)
    {
        // uiMgr is null before the first OnEnable, so messages sent earlier are dropped instead of
        // throwing.
        if (uiMgr != null)
        {
            uiMgr.ShowMessage(msg);
        }
    }

    /// <summary>
    /// 显示图片内容
    /// </summary>
    /// <param name="showTexture"></param>
    public void ShowTextureConetnt(Texture2D showTexture)
    {
        // Dropped in the same way while uiMgr is null.
        if (uiMgr != null)
        { uiMgr.ShowTextureContent(showTexture); }
    }

    /// <summary>
    /// Shown by every facade SendPost, and by SendPostWithTypeID unless isShowLoading is false.
    /// </summary>
    public void ShowLoading()
    {
        if (uiMgr != null)
        {
            uiMgr.ShowLoading();
        }
    }
    /// <summary>
    /// NetManager calls this when a request fails; after a successful response, the caller's
    /// callback has to hide the indicator.
    /// </summary>
    public void HideLoading()
    {
        if (uiMgr != null)
        {
            uiMgr.HideLoading();
        }
    }


    /// <summary>
    /// Called from OnEnable and at the start of CheckLocalUser.
    /// </summary>
    public void SetAndroidBarOverContent()
    {
        states = ApplicationChrome.States.TranslucentOverContent;
        ApplicationChrome.statusBarState = states;
    }
    public void SetAndroidBarHideContent()
    {
        states = ApplicationChrome.States.Hidden;
        ApplicationChrome.statusBarState = states;

    }


    /// <summary>
    /// Restores a session from disk. If the settings file exists, its user is deserialized, saved
    /// again through SetUserUserData and logged in with the saved phone, password and reg id. On
    /// code "0", the token, id and nid are stored before UserGetOrder runs, because that request
    /// sends the id and the token. The first page of default orders then opens the dialogue, order
    /// and training panels. Any other code, or a missing file, shows the phone login panel.
    /// </summary>
    public void CheckLocalUser()
    {
        SetAndroidBarOverContent();
        Debug.Log(UserDataPath);
        if (File.Exists(UserDataPath))
        {
                UserData user = Tools.BinaryDeSerilize<UserData>(UserDataPath);
                Debug.Log(user.RegId);
                SetUserUserData(user);
                UserLogin(user.PhoneNumber, user.Password, (data) =>
                {
                    // Set before the code check, so later phone-based requests such as GetUserInfo
                    // use this number whether or not the login succeeded.
                    uiMgr.TempPhoneNumber = user.PhoneNumber;
                    // Only a code of "0" counts as success; the response is parsed here and parsed
                    // again below to read its data.
                    if (JsonMapper.ToObject(data)["code"].ToString() == "0")
                    {
                        JsonData userData = JsonMapper.ToObject(data);

                        string token = userData["data"]["token"].ToString();
                        SetUserToken(token);
                        SetUserID(userData["data"]["id"].ToString());
                        string nid = userData["data"]["nid"].ToString();
                        SetUserNid(nid);

                        UserGetOrder(QueryOrderType.Default, null, (jsondata) =>
                        {
                            // The three panels open only after the order list arrives, and the
                            // last two receive its JSON.
                            uiMgr.PushPanel(UIPanelType.Dialogue);
                            uiMgr.PushPanel(UIPanelType.Order, jsondata);//显示订单信息
                            uiMgr.PushPanel(UIPanelType.EducationAndTArainingPanel, jsondata);

                        },1);

                    }
                    else
                    {
                        uiMgr.PushPanel(UIPanelType.PhoneLogin);
                    }

                }, user.RegId);
        }
        else
        {
            uiMgr.PushPanel(UIPanelType.PhoneLogin);

        }
    }

    #region NoMore
    /// <summary>
    /// A single shared placeholder taken from the NoMoreContentItem child in Awake; because there
    /// is only one, showing it under a new parent moves it away from the previous one.
    /// </summary>
    GameObject noMoreContentObj;//NoMore预设
    /// <summary>
    /// 取出暂无内容
    /// </summary>
    /// <param name="pos"></param>
    public void GetNoMoreContent(Transform pos)
    {
        // Moves the placeholder under pos and shows it.
        noMoreContentObj.transform.SetParent(pos);
        noMoreContentObj.SetActive(true);
    }

    /// <summary>
    /// 回收暂无内容
    /// </summary>
    public void RecycleNoMoreContent()
    {
        // Parks it back under the facade, hidden until the next GetNoMoreContent.
        noMoreContentObj.transform.SetParent(this.transform);
        noMoreContentObj.SetActive(false);
    }
    #endregion

    #endregion
    #region Umeng统计
    public void DicEvent(Dictionary<string, string> dic = null)
    {
        // A null dictionary is passed on to UmengManager unchanged.
        umengManager.DicEvent(dic);
    }
    #endregion

    #region 关于数据处理
    /// <summary>
    /// 用户登陆 type=    1的是输入密码登陆  2是验证码登陆
    /// </summary>
    /// <param name="userInfo"></param>
    public void UserLogin(string aphone, string apwd = null, UnityAction<string> ResponseCallBack = null, string regid = null)
    {
        // An explicit regid wins, then PushManager's id, and reg_id is left out if both are empty.
        // A non-empty password selects type 1 and is sent; a null or empty one selects type 2 with
        // no password. Example: UserLogin(phone, null, cb) with no push id posts only phone and
        // type 2. The parsed response is cached in userJsonData before cb receives the raw text.
        wwwContent = new WWWForm();
        wwwContent.AddField("phone", aphone);
        Debug.Log(pushManager.RegId + "----------");
        Debug.Log(regid + "----------");
        if (!string.IsNullOrEmpty(regid))
        {
            wwwContent.AddField("reg_id", regid);
        }
        else if (!string.IsNullOrEmpty(pushManager.RegId))
        {
            wwwContent.AddField("reg_id", pushManager.RegId);
        }
        if (!string.IsNullOrEmpty(apwd))
        {
            wwwContent.AddField("type", 1);//密码登录
            wwwContent.AddField("password", apwd);
        }
        else
        {
            wwwContent.AddField("type", 2);//验证码登录可能
        }
        SendPost("app/attend/do_login", wwwContent, (userInfo) =>
        {
            userJsonData = JsonMapper.ToObject(userInfo);
            if (ResponseCallBack != null)
            {
                ResponseCallBack(userInfo);
            }
        });

    }
    /// <summary>
    /// 用户注册
    /// </summary>
    /// <param name="aphone"></param> 手机号
    /// <param name="apwd"></param> 密码                  如果有Code就不用
    /// <param name="ResponseCallBack"></param>回调
    public void UserRegistered(string aphone, string apwd = null, UnityAction<string> ResponseCallBack = null, string regid = null)
    {
        // Builds the same form as UserLogin, with the same reg_id and type selection, posts it to
        // the same do_login path, and likewise caches the response in userJsonData.
        wwwContent = new WWWForm();
        wwwContent.AddField("phone", aphone);
        Debug.Log(pushManager.RegId + "----------");
        Debug.Log(regid + "----------");
        if (!string.IsNullOrEmpty(regid))
        {
            wwwContent.AddField("reg_id", regid);
        }
        else if (!string.IsNullOrEmpty(pushManager.RegId))
        {
            wwwContent.AddField("reg_id", pushManager.RegId);
        }
        if (!string.IsNullOrEmpty(apwd))
        {
            wwwContent.AddField("type", 1);
            wwwContent.AddField("password", apwd);
        }
        else
        {
            wwwContent.AddField("type", 2);
        }

        SendPost("app/attend/do_login", wwwContent, (userInfo) =>
        {
            userJsonData = JsonMapper.ToObject(userInfo);

            if (ResponseCallBack != null)
            {
                ResponseCallBack(userInfo);
            }
        });
    }

    /// <summary>
    /// 护工修改密码
    /// </summary>
    /// <param name="anewpwd">新密码</param> 
    /// <param name="apwd">验证码</param>
    /// <param name="ResponseCallBack"></param>
    public void UserUpdatePassword(string anewpwd, string apwd = null, UnityAction<string> ResponseCallBack = null)
    {
        // The phone comes from uiMgr.TempPhoneNumber, set in CheckLocalUser, not from a parameter;
        // apwd is added only when non-null, so an empty string is still sent.
        wwwContent = new WWWForm();
        wwwContent.AddField("aphone", uiMgr.TempPhoneNumber);//phone
        wwwContent.AddField("anewpwd", anewpwd);
        if (apwd != null)
        {
            wwwContent.AddField("apwd", apwd);
        }
        SendPostWithTypeID("attendant/attendant_pwdupdate", wwwContent, ResponseCallBack);
    }
    /// <summary>
    /// 发送短信验证码
    /// </summary>
    /// <param name="aphone"></param>手机号
    /// <param name="templateid">1注册 2设置密码 3修改密码 4登陆</param>修改手机号,登陆，注册，修改密码   
    /// <param name="ResponseCallBack"></param>原样返回
    public void UserSendSMSCode(string aphone, string templateid, UnityAction<string> ResponseCallBack = null, bool islogin = true)
    {
        // A null or empty templateid falls back to "2"; for example, UserSendSMSCode(phone, "")
        // posts sms_type 2. No token is added.
        wwwContent = new WWWForm();
        wwwContent.AddField("phone", aphone);
        wwwContent.AddField("sms_type", string.IsNullOrEmpty(templateid) ? "2" : templateid); //type 1, //1注册 2设置密码 3修改密码 4 登录验证码
        SendPost("xcx/sms/send_sms", wwwContent, ResponseCallBack);
    }

    /// <summary>
    /// 获取护工信息
    /// </summary>
    /// <param name="ResponseCallBack"></param>
    public void GetUserInfo(UnityAction<string> ResponseCallBack = null)
    {
        // Looks the user up by uiMgr.TempPhoneNumber, with the token appended.
        wwwContent = new WWWForm();
        wwwContent.AddField("aphone", uiMgr.TempPhoneNumber);
        SendPostWithTypeID("attendant/attendant_find", wwwContent, ResponseCallBack);
    }
    /// <summary>
    /// 修改护工手机号
    /// </summary>
    /// <param name="anewphone">aphone</param>
    /// <param name="apwd"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserUpdatePhone(string anewphone, string apwd = null, UnityAction<string> ResponseCallBack = null)
    {
        // A non-empty apwd makes this a type 2 request carrying apwd as value; otherwise type 1
        // carries anewphone. Example: (newPhone, "") sends type 1 with newPhone, while (newPhone,
        // "1234") sends type 2 with "1234". The current phone always comes from
        // uiMgr.TempPhoneNumber.
        wwwContent = new WWWForm();
        wwwContent.AddField("phone", uiMgr.TempPhoneNumber);//phone
        if (!string.IsNullOrEmpty(apwd))
        {
            wwwContent.AddField("type", 2);//1手机号/2密码
            wwwContent.AddField("value", apwd);//验证码
        }
        else
        {
            wwwContent.AddField("type", 1);//1手机号/2密码
            wwwContent.AddField("value", anewphone);//手机号
        }
        SendPostWithTypeID("app/attend/replace_data", wwwContent, ResponseCallBack);
    }

    /// <summary>
    /// 获取所有订单信息
    /// </summary>
    /// <param name="aphone"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserGetOrder(QueryOrderType orderType = QueryOrderType.Default, string keyword = null, UnityAction<string> ResponseCallBack = null, int limit = 1)
    {
        // Posts the player id, the enum's integer value as status and limit as page_no. A null
        // keyword is left out, but an empty one is sent. The default arguments request page 1 of
        // QueryOrderType.Default.
        wwwContent = new WWWForm();
        wwwContent.AddField("id", playerManager.ID); //护工ID
        wwwContent.AddField("status", (int)orderType);
        if (keyword != null)
        {
            wwwContent.AddField("keyword", keyword);
        }
        wwwContent.AddField("page_no", limit);
        SendPostWithTypeID("app/order/order_list", wwwContent, ResponseCallBack);
    }

    public void UserGetCollection(ChooseType chooseType = ChooseType.Default, string keyword = null, UnityAction<string> ResponseCallBack = null, int limit = 1)
    {  
    }

    /// <summary>
    /// 通过ID查找订单
    /// </summary>
    /// <param name="aphone"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserGetOrderByID(int orderID, UnityAction<string> ResponseCallBack = null)
    {
        // Fetches one order by its numeric id, with the token appended.
        wwwContent = new WWWForm();
        wwwContent.AddField("id", orderID);
        SendPostWithTypeID("app/order/order_data", wwwContent, ResponseCallBack);
    }
    /// <summary>
    /// This goes through SendPost, which adds no token, so the token is added here by hand.
    /// </summary>
    public void GetCourselByID(int courselID, UnityAction<string> ResponseCallBack = null)
    {
        wwwContent = new WWWForm();
        wwwContent.AddField("id", courselID);
        wwwContent.AddField("token", playerManager.Token);
        SendPost("app/course/course_data", wwwContent, ResponseCallBack);

    }
    /// <summary>
    /// Posts the same fields to the same course_data path as GetCourselByID.
    /// </summary>
    public void KeJianByID(int kejianID, UnityAction<string> ResponseCallBack = null)
    {
        wwwContent = new WWWForm();
        wwwContent.AddField("id", kejianID);
        wwwContent.AddField("token", playerManager.Token);
        SendPost("app/course/course_data", wwwContent, ResponseCallBack);

    }


    /// <summary>
    /// 搜索时间的订单
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserSearchOrder(string dateTime = null, UnityAction<string> ResponseCallBack = null)
    {
        // A null date returns at once: nothing is sent, no loading indicator is shown and the
        // callback never runs.
        if (dateTime == null) { return; }
        wwwContent = new WWWForm();
        wwwContent.AddField("date", dateTime);
        SendPostWithTypeID("app/order/order_record", wwwContent, ResponseCallBack);
    }

    /// <summary>
    /// 获取留言类型
    /// </summary>
    /// <param name="ResponseCallBack"></param>
    public void UserGetSuggestType(UnityAction<string> ResponseCallBack = null)
    {
        // The form carries only the token added by SendPostWithTypeID.
        wwwContent = new WWWForm();
        SendPostWithTypeID("app/feedback/reason_list", wwwContent, ResponseCallBack);
    }
    /// <summary>
    /// 发送留言
    /// </summary>
    /// <param name="suggestType"></param>
    /// <param name="suggestContent"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserSendSugget(string suggestType, string suggestContent, UnityAction<string> ResponseCallBack = null, string uphone = null, string textureBase64 = null)
    {
        // phone, and textureBase64 as pic_url, are included only when non-empty.
        wwwContent = new WWWForm();
        wwwContent.AddField("attend_id", playerManager.ID);
        wwwContent.AddField("content", suggestContent);
        wwwContent.AddField("type", suggestType);

        if (!string.IsNullOrEmpty(uphone))
        {
            wwwContent.AddField("phone", uphone);
        }
        if (!string.IsNullOrEmpty(textureBase64))
        {
            wwwContent.AddField("pic_url", textureBase64);
        }
        SendPostWithTypeID("app/feedback/create_data", wwwContent, ResponseCallBack);
    }

    /// <summary>
    /// Loads without a loading indicator. The first response's data element is cached in
    /// planTypeData, any later response is discarded while a value is cached, and the result is
    /// read through PlanTypeData.
    /// </summary>
    public void UserGetNursePlan(UnityAction<string> ResponseCallBack = null)
    {
        wwwContent = new WWWForm();
        SendPostWithTypeID("nursingplan/plan_sel", wwwContent, (info) =>
         {
             if (planTypeData != null) { return; }
             Debug.Log(info);
             planTypeData = JsonMapper.ToObject(info)["data"];

         }, false);
    }
    /// <summary>
    /// （护工）打卡备忘录
    /// </summary>
    /// <param name="orderID"></param>
    /// <param name="ResponseCallBack"></param>
    public void UserSign(string orderID, UnityAction<string> ResponseCallBack = null, bool isCheckIn = true, string plan = null, string suggest = null)
    {
        // isCheckIn true sends type "1", false sends "2".
        wwwContent = new WWWForm();
        wwwContent.AddField("id", orderID);
        wwwContent.AddField("type", isCheckIn ? "1" : "2");
        SendPostWithTypeID("app/order/order_action", wwwContent, ResponseCallBack);
    }
    /// <summary>
    /// 获取消息通知
    /// </summary>
    /// <param name="ResponseCallBack"></param>
    public void UserGetTitleMessage(UnityAction<string> ResponseCallBack = null, int lastmid = 0)
    {
        // Runs without a loading indicator; lastmid defaults to 0, and nid comes from SetUserNid.
        wwwContent = new WWWForm();
        wwwContent.AddField("lastmid", lastmid);
        wwwContent.AddField("nid", playerManager.Nid);//字符串
        SendPostWithTypeID("message/message", wwwContent, ResponseCallBack, false);
    }
    /// <summary>
    /// 获取引导页图
    /// </summary>
    /// <param name="ResponseCallBack"></param>
    public void UserGetLeadTexture(UnityAction<string> ResponseCallBack = null)
    {
        // Posted with no token or other fields.
        wwwContent = new WWWForm();
        SendPost("shufflingimg/guide", wwwContent, ResponseCallBack);
    }





    /// <summary>
    /// 上传坐标
    /// </summary>
    /// <param name="e"></param>
    /// <param name="n"></param>
    public void SendPosition(string e, string n)
    {
        // Sends both coordinates as one jwd string joined by a comma, so e "120.1" and n "30.2"
        // give "120.1,30.2"; there is no callback and no loading indicator.
        wwwContent = new WWWForm();
        wwwContent.AddField("aid", playerManager.ID);//护工ID
        wwwContent.AddField("jwd", e + "," + n);
        SendPostWithTypeID("attendant/jwd_update", wwwContent, null, false);
    }

    /// <summary>
    /// 通过AccID获取头像
    /// </summary>
    /// <param name="accid"></param>
    /// <param name="ResponseCallBack"></param>
    public void GetHeadUrlByAccID(string accid, UnityAction<string> ResponseCallBack = null)
    {
        // Runs without a loading indicator.
        wwwContent = new WWWForm();
        wwwContent.AddField("accid", accid);
        SendPostWithTypeID("user/getUinfoss", wwwContent, ResponseCallBack, false);
    }


    #endregion

    #region 发送POST请求

    /// <summary>
    /// Always shows the loading indicator and posts the form unchanged; url is a path relative to
    /// NetManager's base address.
    /// </summary>
    public void SendPost(string url, WWWForm wwwFrom, UnityAction<string> ResponseCallBack = null)
    {
        ShowLoading();
        netManager.SendPost(url, wwwFrom, ResponseCallBack);
    }

    /// <summary>
    /// Appends the current PlayerManager token before posting, modifying the caller's form in
    /// place; a token not yet set is sent as whatever PlayerManager holds.
    /// </summary>
    public void SendPostWithTypeID(string url, WWWForm wwwFrom, UnityAction<string> ResponseCallBack = null, bool isShowLoading = true)
    {
        if (isShowLoading)
        {
            ShowLoading();
        }
        wwwFrom.AddField("token", playerManager.Token);
        netManager.SendPost(url, wwwFrom, ResponseCallBack);
    }


    #endregion

    #region  录音文件后续处理   

    /// <summary>
    /// Stores the path in GetFilepath for other code to read.
    /// </summary>
    public void GetPlayFilePath(string filepath)
    {
        GetFilepath = filepath;
    }
    internal string GetFilepath;//录音文件路径


    #endregion

    #region 
    /// <summary>
    /// True while PlayerPrefs has no key "1"; this method never writes that key.
    /// </summary>
    public bool FirstOpen()
    {
        if (PlayerPrefs.HasKey("1")) { return false; }
        return true;
    }

    #endregion
}
