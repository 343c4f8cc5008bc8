/*
 * First step of password recovery: the user enters a phone number and requests an SMS code. The
 * request button is enabled only while the input is exactly 11 characters long. On a successful
 * reply the returned code is stored on the UI manager next to the phone number. This panel is then
 * replaced by the code entry panel, which checks against them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

public class ForgetPasswordPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;
    InputField IF_ForgetPhoneNumber;
    Button btn_Back;
    Button btn_GetForegtCode;

    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        IF_ForgetPhoneNumber = transform.Find("ContentBG/InputField_ForgetPhoneNumber").GetComponent<InputField>();
        IF_ForgetPhoneNumber.onValueChanged.AddListener(delegate (string phone)
        {
            // The check counts characters, not digits, so any 11-character text enables the
            // button.
            btn_GetForegtCode.interactable = phone.ToCharArray().Length == 11;
        });
        btn_GetForegtCode = transform.Find("ContentBG/Btn_GetForgetCode").GetComponent<Button>();
        btn_GetForegtCode.onClick.AddListener(OnGetForgetCodeClick);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        IF_ForgetPhoneNumber.text = string.Empty;
        IF_ForgetPhoneNumber.Select();
        btn_GetForegtCode.interactable = false;
    }

    void OnBackClick()
    {
        uiMng.PopPanel();
    }

    void OnGetForgetCodeClick()
    {
        var phone = IF_ForgetPhoneNumber.text;
        // The number is stored before the request so that the code panel and the new-password
        // panel can read it.
        uiMng.TempPhoneNumber = phone;
        uiMng.ShowMessage("发送验证码成功");
        facade.UserSendSMSCode(phone, "", (data) =>
        {
            Debug.Log(data);
            var _data = JsonMapper.ToObject(data);
            if (IsSuccess(data))
            {
                var _code = _data["data"]["code"].ToString();
                uiMng.TempCode = _code;
                uiMng.PopPanel();
                uiMng.PushPanel(UIPanelType.ForgetCode);
            }
        }, false);
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
    }
}
