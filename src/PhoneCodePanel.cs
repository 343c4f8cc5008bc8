/*
 * Handles the SMS code step of phone login. It shows the number held in uiMng.TempPhoneNumber,
 * copies each typed character into the boxes under CodeText, and, once four characters are
 * entered, compares them with uiMng.TempCode. A match logs in through facade.UserLogin without a
 * password. On success the token, id and nid are stored and the Dialogue and UserInfo panels are
 * pushed. A countdown started on entry and stopped on exit allows the code to be resent.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// 获取验证码界面
/// </summary>
public class PhoneCodePanel : BasePanel
{
    //两个UI边界
    private RectTransform titleTra;
    private RectTransform contentTra;

    //电话号码文本
    private Text txt_PhoneNumber;
    //倒计时
    private Text txt_Time;
    //再次输入验证码按钮
    private Button btn_ShowCodeInput;
    //输入验证码框
    private InputField IF_PhoneCode;
    //返回按钮
    private Button btn_Back;

    private Transform codeTextPos;

    private void Awake()
    {
        //获取上下UI面板
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        //获取验证码UI列表
        codeTextPos = transform.Find("ContentBG/CodeText");
        //电话号码
        txt_PhoneNumber = transform.Find("ContentBG/Txt_PhoneNumber").GetComponent<Text>();
        //验证码倒计时文本
        txt_Time = transform.Find("ContentBG/Txt_Time").GetComponent<Text>();

        //添加再次输入验证码按钮监听事件
        btn_ShowCodeInput = transform.Find("ContentBG/Btn_ShowCodeInput").GetComponent<Button>();
        // Resets the field and the boxes, then gives the field focus so typing can start again.
        btn_ShowCodeInput.onClick.AddListener(() =>
        {
            RefreshPage();
            IF_PhoneCode.Select();
        });
        //添加输入验证码框的监听事件
        IF_PhoneCode = transform.Find("ContentBG/InputField_PhoneCode").GetComponent<InputField>();
        IF_PhoneCode.onValueChanged.AddListener(InitCodeText);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }
    //进入界面
    public override void OnEnter()
    {
        base.OnEnter();
        //初始化电话号码和光标
        txt_PhoneNumber.text = uiMng.TempPhoneNumber;
        IF_PhoneCode.Select();
        //开始倒计时，倒计时结束后可重新发送验证码
        uiMng.StartCodeTime(txt_Time, () => {
            facade.UserSendSMSCode(uiMng.TempPhoneNumber, null, (data =>
            {
                Debug.Log(data);
                JsonData js = JsonMapper.ToObject(data);//下面为服务器对应返回的状态码进行对应的操作
                if (IsSuccess(data, true))
                {
                    string code = js["data"]["code"].ToString();
                    uiMng.TempCode = code;
                    uiMng.ShowMessage("获取验证码成功");
                    uiMng.PushPanel(UIPanelType.PhoneCode);
                }
            }), true);
        });
    }
    //退出界面
    public override void OnExit()
    {
        base.OnExit();
        //幽灵指针问题,退出到上一界面的时候关闭倒计时
        uiMng.StopCodeTime();
    }
    //进入登陆请求
    private void LoginDone()
    {
        // The entered code is compared with the value stored when it was sent, so no request is
        // made when the two differ.
        if (IF_PhoneCode.text != uiMng.TempCode)
        {
            uiMng.ShowMessage("验证码错误");
            return;
        }
        //服务器未区分注册和登录，通过手机验证码直接登录或注册
        facade.UserLogin(uiMng.TempPhoneNumber, null, LoginCallBack, facade.GetRegId());
    }

    private void LoginCallBack(string data)
    {
        print("登陆回调");

        // An empty reply shows a warning whose confirmation quits the application.
        if (string.IsNullOrEmpty(data))
        {
            uiMng.ShowWarnContent("请联系管理员进行注册", () =>
            {
                Debug.Log("退出");
                Application.Quit();
            });
            return;
        }
        JsonData js = JsonMapper.ToObject(data);//下面为服务器对应返回的状态码进行对应的操作
        if (IsSuccess(data, true))
        {
            // This panel is popped before the ids are stored and the next panels are pushed. The
            // kuID value saved here is later read by the order panel for its status request.
            uiMng.PopPanel();
            string token = js["data"]["token"].ToString();
            facade.SetUserToken(token);
            string userId = js["data"]["id"].ToString();
            PlayerPrefs.SetString("kuID", userId);
            facade.SetUserUserData(new UserData() { PhoneNumber = uiMng.TempPhoneNumber, MessageID = 0, RegId = facade.GetRegId() });
            facade.SetUserID(userId);
            facade.SetUserNid(js["data"]["nid"].ToString());
            uiMng.PushPanel(UIPanelType.Dialogue);
            uiMng.PushPanel(UIPanelType.UserInfo, data);
        }
    }
    //点击返回上一界面
    private void OnBackClick()
    {
        uiMng.PopPanel();
    }

    //生成输入后显示到验证码格子里的文字
    private void InitCodeText(string con)
    {
        char[] cha = con.ToCharArray();
        int n = cha.Length;//获取到输入的长度
        // Example: the input 37 with four boxes puts 3 and 7 in boxes 0 and 1, and the second loop
        // empties boxes 2 and 3. Characters beyond the number of boxes are not shown.
        for (int i = 0; i < n && i < codeTextPos.childCount; i++)
        {
            codeTextPos.GetChild(i).GetComponent<Text>().text = cha[i].ToString();
        }
        for (int i = n; i < codeTextPos.childCount; i++)
        {
            codeTextPos.GetChild(i).GetComponent<Text>().text = string.Empty;
        }
        //如果等于四个数字，则进入登录界面
        if (n == 4)
        {
            LoginDone();//如果输入到四位则直接请求登陆
        }
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        //验证码框清空
        IF_PhoneCode.text = string.Empty;
        //验证码框文本清空
        int childCount = codeTextPos.childCount;//再次显示的验证码框文本清空
        // Empties every box directly, in addition to the field text.
        for (int i = 0; i < childCount; i++)
        {
            codeTextPos.GetComponentsInChildren<Text>()[i].text = string.Empty;
        }
    }

}
