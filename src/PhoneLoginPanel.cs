/*
 * Drives the login screen, which has a phone code view and a password view. SetPhoneOrPassword
 * shows exactly one of them and clears all inputs on each switch. The phone view sends an SMS
 * code, stores it in uiMng.TempCode and pushes the PhoneCode panel, where the code is checked. The
 * password view sends the number and password to facade.UserLogin. On success it stores the user
 * data, token, id and nid, requests the first order page and opens the main panels with that data.
 * An agreement overlay named Panel covers the screen until it is accepted, and refusing it quits
 * the application.
 */
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// 登陆界面(按手机登录、按密码登录)
/// </summary>
public class PhoneLoginPanel : BasePanel
{
    //控制电话登录和密码登录界面的显示(按钮点击进行控制)
    private GameObject Obj_Phone;
    private GameObject Obj_Password;
    //输入框:按手机/密码登录界面的电话号码输入框对应
    private InputField IF_Phone_PhoneNumber;
    private InputField IF_Password_PhoneNumber;
    //密码登录界面的密码输入框
    private InputField If_Password_Password;

    //切换按密码登录界面(手机登录界面的按钮)
    private Button btn_ChangePasswordLogin;
    //获取短信验证码(手机登录界面)
    private Button btn_GetPhoneCode;
    //点击登录按钮(密码登录界面)
    private Button btn_Login;
    //切换按手机登录界面(密码登录界面的按钮)
    private Button btn_ChangePhoneLogin;
    //找回密码(密码登录界面的按钮)
    private Button btn_ForgetPassword;
    //注册账号(密码登录界面的按钮)
    private Button Btn_RegisteredAccountNumber;
    //展示密码的开关
    private Toggle tog_showPassword;
    //密码开关控制
    private Image togPasswordBg;
    private Image togPasswordMark;

    private Button Btn_agreement; //点击查看用户协议的按钮
    private Button Btn_No; //点击不同意用户协议的按钮
    private Button Btn_Yes; //点击同意用户协议的按钮
    private GameObject plane;

    private void Awake()
    {
        //按手机号登录界面
        Obj_Phone = transform.Find("Phone").gameObject;
        //密码登录界面
        Obj_Password = transform.Find("Password").gameObject;
        //按手机登录界面的电话号码输入框
        IF_Phone_PhoneNumber = transform.Find("Phone/InputField_PhoneNumber").GetComponent<InputField>();
        //监听输入事件
        IF_Phone_PhoneNumber.onValueChanged.AddListener((phone=>{
            // The code button is clickable only when the text is exactly 11 characters long. Any
            // other length, including an empty field, disables it.
            btn_GetPhoneCode.interactable= phone.ToCharArray().Length ==11;//判断是否为空
       }));
        //按密码号登录界面的电话号码输入框
        IF_Password_PhoneNumber = transform.Find("Password/InputField_PhoneNumber").GetComponent<InputField>();
        IF_Password_PhoneNumber.onValueChanged.AddListener((phone=>{
            // Same length rule for the login button of the password view.
            btn_Login.interactable= phone.ToCharArray().Length ==11;//判断是否为空
       }));
        //密码登录界面中的密码输入框
        If_Password_Password = transform.Find("Password/InputField_Password").GetComponent<InputField>();

        //注册账号
        Btn_RegisteredAccountNumber= transform.Find("Password/Btn_RegisteredAccountNumber").GetComponent<Button>();
        Btn_RegisteredAccountNumber.onClick.AddListener(() =>
        { uiMng.PushPanel(UIPanelType.PhoneregisterPanel); });//跳转到注册界面按钮
        //切换密码登录界面
        btn_ChangePasswordLogin = transform.Find("Phone/Btn_ChangePasswordLogin").GetComponent<Button>();
        //按密码登录按钮点击监听
        btn_ChangePasswordLogin.onClick.AddListener(OnChangePasswordLoginClick);
        //切换手机登录界面
        btn_ChangePhoneLogin = transform.Find("Password/Btn_ChangePhoneLogin").GetComponent<Button>();
        btn_ChangePhoneLogin.onClick.AddListener(OnChangePhoneLoginClick);
        //获取手机验证码
        btn_GetPhoneCode = transform.Find("Phone/Btn_GetPhoneCode").GetComponent<Button>();
        //点击获取手机验证码监听
        btn_GetPhoneCode.onClick.AddListener(OnGetPhoneCodeClick);
        //按密码登录界面的登录按钮
        btn_Login = transform.Find("Password/Btn_Login").GetComponent<Button>();
        //点击登录按钮监听
        btn_Login.onClick.AddListener(OnLoginClick);
        //忘记密码按钮
        btn_ForgetPassword = transform.Find("Password/Btn_ForgetPassword").GetComponent<Button>();
        //忘记密码按钮点击监听
        btn_ForgetPassword.onClick.AddListener(OnForgetPasswordClick);

        //控制密码是否可见
        tog_showPassword = transform.Find("Password/Toggle_ShowPassword").GetComponent<Toggle>();
        togPasswordBg = transform.Find("Password/Toggle_ShowPassword/Background").GetComponent<Image>();
        togPasswordMark = transform.Find("Password/Toggle_ShowPassword/Checkmark").GetComponent<Image>();

        // Set before the listener is attached, so this initial value does not call
        // CheckShowPasswordToggle.
        tog_showPassword.isOn = false;
        //值变化时切换密码显示
        tog_showPassword.onValueChanged.AddListener(CheckShowPasswordToggle);

        //服务协议 页面
       transform.Find("Btn_Protocol").GetComponent<Button>().onClick.AddListener(() => { uiMng.PushPanel(UIPanelType.Protocol); });

        plane= transform.Find("Panel").gameObject;
        Btn_agreement= transform.Find("Panel/Image/Text (1)/Btn_agreement").GetComponent<Button>();//查看用户协议按钮
        Btn_agreement.onClick.AddListener(() => { uiMng.PushPanel(UIPanelType.Protocol); });
        Btn_No= transform.Find("Panel/Image/Btn_No").GetComponent<Button>();//拒绝协议按钮
        // Refusing the agreement quits the application. Accepting only hides the overlay, and
        // nothing in this panel makes it active again.
        Btn_No.onClick.AddListener(() => { Application.Quit(); });
        Btn_Yes= transform.Find("Panel/Image/Btn_Yes").GetComponent<Button>();//同意用户协议按钮
        Btn_Yes.onClick.AddListener(() => { plane.SetActive(false); });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        //进入界面显示的是按账号密码登录
        SetPhoneOrPassword(false);
    }

    /// <summary>
    /// Both view switches go through SetPhoneOrPassword, so every switch also clears all inputs.
    /// </summary>
    private void OnChangePasswordLoginClick()
    {
        SetPhoneOrPassword(false);
    }
    //到按手机登录界面
    private void OnChangePhoneLoginClick()
    {
        SetPhoneOrPassword(true);
    }
    //按手机登录点击获取验证码(第一步：先发送验证码)
    private void OnGetPhoneCodeClick()
    {
        //获取界面的电话号码输入框中输入的电话号码
        string phone = IF_Phone_PhoneNumber.text;
        //设电话号码为全局变量
        uiMng.TempPhoneNumber = phone;
        //发送短信:因为上一界面会拿验证码，需要验证数据:1102-->注册上限、1103-->验证码错误、1104-->发送超时
        facade.UserSendSMSCode(phone, null, SendSMSCode, true);
    }

    /// <summary>
    /// Reply handler for the code request. Only a successful reply changes anything: its code is
    /// kept in uiMng.TempCode for PhoneCodePanel to compare against, and that panel is pushed.
    /// </summary>
    private void SendSMSCode(string data)
    {
        Debug.Log(data);
        JsonData js = JsonMapper.ToObject(data);//下面为服务器对应返回的状态码进行对应的操作
        if (IsSuccess(data, true))//如果返回发送验证码成功
        {
            string code = js["data"]["code"].ToString();
            uiMng.TempCode = code;
            uiMng.ShowMessage("获取验证码成功");
            uiMng.PushPanel(UIPanelType.PhoneCode);//==》进入获取验证码界面
        }
    }

    //密码登录按密码登录
    private void OnLoginClick()
    {
        //获取输入框中输入的电话号码
        string phone = IF_Password_PhoneNumber.text;
        //设为全局变量
        uiMng.TempPhoneNumber = phone;
        //获取密码输入框中的密码
        string pass = If_Password_Password.text;
        //设置密码为全局变量
        uiMng.TempPassword = pass;
        //判断密码是否为空
        if (string.IsNullOrEmpty(pass))
        {
            // An empty password stops here without a request. The number needs no check here
            // because the login button is only enabled for an 11-character number.
            uiMng.ShowMessage("密码不能为空！！");
            return;
        }
        //传入电话号码和密码
        facade.UserLogin(phone, pass, LoginCallBack, facade.GetRegId());//传入regid
    }

    /// <summary>
    /// On success, the id is stored both in PlayerPrefs under kuID and through facade.SetUserID.
    /// The saved UserData carries the number and password that OnLoginClick kept in uiMng.
    /// </summary>
    private void LoginCallBack(string data)
    {
        Debug.Log("<color=green>登录请求已返回</color>");
        JsonData js = JsonMapper.ToObject(data);//下面为服务器对应返回的状态码进行对应的操作
        if (IsSuccess(data, true))//如果登陆成功(1001)
        {
            //服务器直接返回userId
            string userId = js["data"]["id"].ToString();
            PlayerPrefs.SetString("kuID", userId);
            //存储用户的UserData对象到UserModel，方便作为上一次登录信息自动调用
            UserData userData = new UserData()
            {
                PhoneNumber = uiMng.TempPhoneNumber,
                Password = uiMng.TempPassword,
                MessageID = 0,
                RegId = facade.GetRegId()
            };
            Debug.Log("存储ID:" + userData.RegId);
            facade.SetUserUserData(userData);

            //再获取token(用户凭证)
            string token = js["data"]["token"].ToString();
            facade.SetUserToken(token);
            facade.SetUserID(js["data"]["id"].ToString());
            facade.SetUserNid(js["data"]["nid"].ToString());
            //登录成功后
            facade.UserGetOrder(QueryOrderType.Default, null,
                (jsondata =>
                {
                    // The panels change only after the order reply arrives. This panel is popped,
                    // then Dialogue, Order and EducationAndTraining are pushed in that order, and
                    // the last two receive the same first-page order data.
                    Debug.Log("---------------------"+jsondata);
                    uiMng.PopPanel();
                    uiMng.PushPanel(UIPanelType.Dialogue);
                    uiMng.PushPanel(UIPanelType.Order,jsondata);
                    Debug.Log("登录的时候给订单界面传"+jsondata);
                    uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel,jsondata);
                }),1);
           
        }
    }

    //忘记密码
    private void OnForgetPasswordClick()
    {
        uiMng.PushPanel(UIPanelType.ForgetPassword);
    }

    private void CheckShowPasswordToggle(bool isOn)
    {
        //密码是否可见,与changePassword方法相似（明文密文切换）
        If_Password_Password.contentType = (isOn) ? InputField.ContentType.Standard : InputField.ContentType.Password;
        // Changing the content type does not redraw the text already in the field, so the label is
        // refreshed here.
        If_Password_Password.ForceLabelUpdate();

        // The background and checkmark images are swapped so that exactly one of them is visible
        // in each state.
        togPasswordBg.enabled = !isOn;
        togPasswordMark.enabled = isOn;
    }

    private void SetPhoneOrPassword(bool isShowPhone)
    {
        // The two views are always set opposite to each other, and RefreshPage runs after every
        // switch.
        Obj_Phone.SetActive(isShowPhone);
        Obj_Password.SetActive(!isShowPhone);
        RefreshPage();
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    protected override void RefreshPage()
    {
        //清空输入框
        IF_Phone_PhoneNumber.text = string.Empty;
        // Both number fields and the password are cleared, so no input carries over between the
        // two views.
        IF_Password_PhoneNumber.text = string.Empty;
        If_Password_Password.text = string.Empty;
        //设置为InputField.ContentType.Password类型 ==>使得输入时不可见
        If_Password_Password.contentType = (InputField.ContentType.Password);
        // Turning the toggle off also runs CheckShowPasswordToggle when it was on, which restores
        // the toggle images.
        tog_showPassword.isOn = false;
        //设置按钮不可点击
        btn_GetPhoneCode.interactable = false;
        // Both buttons start disabled until an 11-character number is typed.
        btn_Login.interactable = false;
    }
}
