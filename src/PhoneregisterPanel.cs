/*
 * Registration page. Register passes the typed phone number and password, with facade.GetRegId(),
 * to facade.UserRegistered. On success, the callback shows the server's message and closes the
 * page. Back closes the page without registering.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 注册界面
/// </summary>
public class PhoneregisterPanel : BasePanel
{
    private InputField IF_PhoneNumber;
    private InputField IF_Password;
    private Button btn_Register;
    private Button btn_Back;

    private void Awake()
    {
        IF_PhoneNumber = transform.Find("ContentBG/InputField_PhoneNumber").GetComponent<InputField>();
        IF_Password = transform.Find("ContentBG/InputField_Password").GetComponent<InputField>();
        btn_Register = transform.Find("ContentBG/Btn_Register").GetComponent<Button>();
        btn_Register.onClick.AddListener(OnRegisterClick);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(() => { uiMng.PopPanel(); });
    }

    private void OnRegisterClick()
    {
        facade.UserRegistered(IF_PhoneNumber.text, IF_Password.text, RegisterCallBack, facade.GetRegId());
    }

    private void RegisterCallBack(string data)
    {
        // Nothing happens here unless IsSuccess accepts the reply.
        if (IsSuccess(data, true))
        {
            string message = JsonMapper.ToObject(data)["message"].ToString();
            // An empty message from the server is replaced by a fixed success text.
            uiMng.ShowMessage(string.IsNullOrEmpty(message) ? "注册成功" : message);
            uiMng.PopPanel();
        }
    }

    /// <summary>
    /// 清空输入框
    /// </summary>
    protected override void RefreshPage()
    {
        // The base refresh runs before the fields are cleared.
        base.RefreshPage();
        IF_PhoneNumber.text = string.Empty;
        IF_Password.text = string.Empty;
    }
}
