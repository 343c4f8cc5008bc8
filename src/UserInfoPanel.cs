/*
 * Main personal page: shows the user's name, station and service count from json, loads the head
 * image, and routes its buttons to other panels. Entering posts the kuID preference to
 * attend_info, and if the reply carries pic_url, that image is downloaded with UnityWebRequest
 * into the head RawImage. Several handlers first call a facade query and push the target panel
 * with the raw reply string: Suggestion gets the suggestion types, and SearchOrder gets the day's
 * orders. Quitting logs out, sets IsLogout and deletes the saved user data file.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class UserInfoPanel : BasePanel
{
    private Button Btn_EducationAndTraining;
    private Button Btn_MyCourse;
    private Button Btn_TheOrder;
    private Button Btn_My;

    private Text txt_UserName;

    private Text txt_Duty;

    private Text txt_UserStation;

    private Text txt_ServerNumber;

    private Text txt_InviteNumber;

    private Button btn_Invite;
    private Button btn_Suggestion;
    private Button btn_ShowUserInfo;
    private Button btn_SearchOrder;
    private Button btn_ChangePassword;
    private Button btn_Quit;
    private RawImage Img_UserHead;
    private string attendInfoUrl = "app/attend/attend_info";
    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        Img_UserHead = transform.Find("TitleBG/Img_UserHead").GetComponent<RawImage>();
        Btn_EducationAndTraining = transform.Find("Btn_List/Btn_EducationAndTraining").GetComponent<Button>();
        Btn_MyCourse = transform.Find("Btn_List/Btn_MyCourse").GetComponent<Button>();
        Btn_TheOrder = transform.Find("Btn_List/Btn_TheOrder").GetComponent<Button>();

        Btn_EducationAndTraining.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);
        });

        Btn_MyCourse.onClick.AddListener(()=> {

            uiMng.PushPanel(UIPanelType.MyCoursePanel);

        });
        Btn_TheOrder.onClick.AddListener(()=> {

            uiMng.PushPanel(UIPanelType.Order);


        });
        
         
        txt_UserName = transform.FindGet<Text>("TitleBG/Txt_UserName");
        txt_Duty = transform.FindGet<Text>("TitleBG/Txt_Duty");
        txt_UserStation = transform.FindGet<Text>("TitleBG/Txt_UserStation");
        txt_ServerNumber = transform.FindGet<Text>("ContentBG/Btn_UserList/Btn_ShowStats/Number");
        txt_InviteNumber = transform.FindGet<Text>("ContentBG/Btn_UserList/Btn_Invite/InviteNumber");
        btn_Invite = transform.FindGet<Button>("ContentBG/Btn_UserList/Btn_Invite");
        btn_Invite.onClick.AddListener(OnInviteClick);
        btn_Suggestion = transform.FindGet<Button>("ContentBG/Btn_UserList/Btn_Suggestion");
        btn_Suggestion.onClick.AddListener(OnSuggestionClick);
        btn_ShowUserInfo = transform.FindGet<Button>("ContentBG/Btn_UserList/Btn_ShowInfo");
        btn_ShowUserInfo.onClick.AddListener(OnShowUserInfoClick);
        btn_SearchOrder = transform.FindGet<Button>("ContentBG/Btn_UserList/Btn_SearchOrder");
        btn_SearchOrder.onClick.AddListener(OnSearchOrderClick);
        btn_ChangePassword = transform.FindGet<Button>("ContentBG/Btn_UserList/Btn_ChangePassword");
        btn_ChangePassword.onClick.AddListener(OnChangePasswordClick);
        btn_Quit = transform.FindGet<Button>("ContentBG/Btn_Quit");
        btn_Quit.onClick.AddListener(OnQuitClick);
    }

    /// <summary>
    /// 进入面板执行
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        HeadImage();
    }

    /// <summary>
    /// 邀请按钮点击事件
    /// </summary>
    private void OnInviteClick()
    {
    }

    private void OnShowUserInfoClick()
    {
        // This panel's jsonStr is passed along, so the UserContent panel is pushed with the same
        // user data string.
        uiMng.PushPanel(UIPanelType.UserContent, jsonStr);
    }
    /// <summary>
    /// 反馈按钮绑定事件
    /// </summary>
    private void OnSuggestionClick()
    {
        // The reply is passed on unchanged; the Suggestion panel builds its dropdown from each
        // element's type field.
        facade.UserGetSuggestType(suggestType=> 
        {
            uiMng.PushPanel(UIPanelType.Suggestion,suggestType);
        });
    }
    /// <summary>
    /// 搜索订单的事件
    /// </summary>
    private void OnSearchOrderClick()
    {
        // Today's date is sent as year-month-day with a zero-padded month and day. The SearchOrder
        // panel later fills its list from the pushed reply.
        facade.UserSearchOrder(System.DateTime.Now.ToString("yyyy-MM-dd"),((string searchjson) => {
            Debug.Log(searchjson);
           uiMng.PushPanel(UIPanelType.SearchOrder,searchjson);
        }));
    }

    /// <summary>
    /// 修改密码绑定事件
    /// </summary>
    private void OnChangePasswordClick()
    {
        uiMng.PushPanel(UIPanelType.ForgetPassword);
    }

    /// <summary>
    /// 订单列表绑定事件
    /// </summary>
    private void OnOrderClick()
    {
        facade.UserGetOrder(QueryOrderType.Default, null, (jsondata => {
            Debug.Log(jsondata);
            uiMng.PushPanel(UIPanelType.Order,jsondata);
        }));
    }

    /// <summary>
    /// 对话按钮绑定事件
    /// </summary>
    private void OnDialogueClick()
    {
        uiMng.PushPanel(UIPanelType.Dialogue);
    }

    /// <summary>
    /// 退出当前账号
    /// </summary>
    private void OnQuitClick()
    {
        // This panel is popped before the login panel is pushed. File.Delete raises no error if
        // the saved user file is already missing.
        uiMng.PopPanel();
        uiMng.PushPanel(UIPanelType.PhoneLogin);
        facade.YunXunLogout();
        facade.IsLogout = true;
        System.IO.File.Delete(facade.UserDataPath);
    }

    /// <summary>
    /// 刷新该界面的时候执行
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        // The user id is handed to the facade on every refresh, ahead of the label updates.
        facade.SetUserID(json["id"].ToString());
        Debug.Log(json.ToJson() + "_____________________________________________");
        int sex = int.Parse(json["sex"].ToString());

        txt_UserName.text = json["name"].ToString();
        txt_Duty.text = string.Empty;
        // An empty or null nursing_name leaves the station label empty.
        if (json ["nursing_name"] == null || json ["nursing_name"].ToString()=="")
        {
            txt_UserStation.text = null;
        }
        else
        {
            txt_UserStation.text = json["nursing_name"].ToString();
            Debug.Log(json["nursing_name"].ToString());
        }
        
        // The service count gets the 次 suffix, so 12 becomes "12次".
        txt_ServerNumber.text = json["services_num"].ToString() + "次";
    }
    void HeadImage()
    {
        string id = PlayerPrefs.GetString("kuID");
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        facade.SendPost(attendInfoUrl, form, ReturnHeadImage);
    }
    void ReturnHeadImage(string callback)
    {
        JsonData data = JsonMapper.ToObject(callback);
        // A null pic_url leaves the head image and the loading indicator as they are.
        if (data["data"]["pic_url"] != null)
        {
            uiMng.HideLoading();
            string user_Img_Url = data["data"]["pic_url"].ToString();
            StartCoroutine(LoadTexture(user_Img_Url));
            Debug.Log("头像是————————" + user_Img_Url);
        }
    }
    //头像显示
    IEnumerator LoadTexture(string imgUrl)
    {
        if (imgUrl == null)
        {
            yield return null;
        }

        var imgwebRequest = UnityEngine.Networking.UnityWebRequest.Get(imgUrl);
        // Passing true keeps the downloaded texture readable from script.
        var imgHandlerTexture = new UnityEngine.Networking.DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        // The request is given 15 seconds. A timeout or any other error is only logged and keeps
        // the current head texture.
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            Img_UserHead.texture = imgHandlerTexture.texture;
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
}
