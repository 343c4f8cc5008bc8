/*
 * Collects the phone number a verification SMS is sent to. The get-code button is enabled only
 * while the field holds exactly 11 characters. A click stores the number in uiMng.TempPhoneNumber
 * and asks the facade to send a code. A successful reply stores data.code in uiMng.TempCode, then
 * swaps this panel for the code-entry panel.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

public class ChangePhonePanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private InputField IF_PhoneNumber;

    private Button btn_Back;
    private Button btn_GetCode;
    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();

        IF_PhoneNumber = transform.Find("ContentBG/InputField_PhoneNumber").GetComponent<InputField>();
        IF_PhoneNumber.onValueChanged.AddListener((string phone) =>
        {
            btn_GetCode.interactable = phone.ToCharArray().Length == 11;
        });
        btn_GetCode = transform.Find("ContentBG/Btn_GetCode").GetComponent<Button>();
        btn_GetCode.onClick.AddListener(OnGetCodeClick);

        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }
    public override void OnEnter()
    {
        base.OnEnter();
        IF_PhoneNumber.text = string.Empty;
        IF_PhoneNumber.Select();
        btn_GetCode.interactable = false;
    }
    private void OnBackClick()
    {
        uiMng.PopPanel();
    }
    private void OnGetCodeClick()
    {
        string phone = IF_PhoneNumber.text;
        uiMng.TempPhoneNumber = phone;
        // This message appears as soon as the button is pressed, before the request has returned.
        uiMng.ShowMessage("发送验证码成功");

        // On failure, IsSuccess with its defaults shows the server message and the panel stays
        // open. Popping before pushing means the code panel's Back button skips this panel.
        facade.UserSendSMSCode(phone,"",data=> {
            Debug.Log(data);
            JsonData json_req = JsonMapper.ToObject(data);
            if (!IsSuccess(data))
            {
                return;
            }
            
            string code = json_req["data"]["code"].ToString();
            uiMng.TempCode = code;
            uiMng.PopPanel();
            uiMng.PushPanel(UIPanelType.ChangePhoneCode);
        },true);
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
    }
}
