/*
 * Middle step of password recovery: shows the phone number and checks the SMS code the user types.
 * Each edit spreads the typed characters over the child Text boxes under CodeText. As soon as four
 * characters are in, the input is compared with the code stored on the UI manager, and a match
 * replaces this panel with the new-password panel. On entry a code timer is started whose callback
 * requests a fresh code. Leaving stops the timer, and pausing clears the input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;

public class ForgetCodePanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;
    private Text txt_PhoneNumber;
    private Text txt_Time;
    private Button btn_ShowCodeInput;
    private InputField IF_ForgetCode;
    private Button btn_Back;

    private Transform codeTextPos;

    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        codeTextPos = transform.Find("ContentBG/CodeText");
        txt_PhoneNumber = transform.Find("ContentBG/Txt_PhoneNumber").GetComponent<Text>();
        txt_Time = transform.Find("ContentBG/Txt_Time").GetComponent<Text>();
        btn_ShowCodeInput = transform.Find("ContentBG/Btn_ShowCodeInput").GetComponent<Button>();
        btn_ShowCodeInput.onClick.AddListener(delegate
        {
            RefreshPage();
            IF_ForgetCode.Select();
        });
        IF_ForgetCode = transform.Find("ContentBG/InputField_ForgetCode").GetComponent<InputField>();
        IF_ForgetCode.onValueChanged.AddListener(InitCodeText);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        txt_PhoneNumber.text = uiMng.TempPhoneNumber;
        // The delegate asks for a new SMS code for the same number. On success it stores the
        // returned code and pushes this panel type again.
        uiMng.StartCodeTime(txt_Time, delegate
        {
            facade.UserSendSMSCode(uiMng.TempPhoneNumber, null, (data) =>
            {
                Debug.Log(data);
                var _data = JsonMapper.ToObject(data);
                if (IsSuccess(data))
                {
                    var _code = _data["data"]["code"].ToString();
                    uiMng.TempCode = _code;
                    uiMng.PushPanel(UIPanelType.ForgetCode);
                }
            }, false);
        });
        IF_ForgetCode.Select();
    }

    public override void OnPause()
    {
        base.OnPause();
        RefreshPage();
    }

    public override void OnExit()
    {
        base.OnExit();
        uiMng.StopCodeTime();
    }

    void OnBackClick()
    {
        uiMng.PopPanel();
    }

    void OnNextClick()
    {
        // A wrong code does nothing here, so the user must edit the input to try again.
        if (IF_ForgetCode.text == uiMng.TempCode)
        {
            uiMng.PopPanel();
            uiMng.PushPanel(UIPanelType.ForgetAgain);
        }
    }

    void InitCodeText(string con)
    {
        char[] _con = con.ToCharArray();
        int len = _con.Length;
        // Characters beyond the number of boxes are not shown. For example, with four boxes and
        // input "12", boxes 0 and 1 get 1 and 2, and the next loop clears boxes 2 and 3.
        for (int i = 0; i < len && i < codeTextPos.childCount; i++)
        {
            var child = codeTextPos.GetChild(i).GetComponent<Text>();
            child.text = _con[i].ToString();
        }
        for (int i = len; i < codeTextPos.childCount; i++)
        {
            codeTextPos.GetChild(i).GetComponent<Text>().text = string.Empty;
        }
        // Only exactly four characters trigger the check, so longer input never does.
        if (len == 4)
        {
            OnNextClick();
        }
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
        // Setting the text fires onValueChanged, which runs InitCodeText with an empty string.
        IF_ForgetCode.text = string.Empty;
        int childCount = codeTextPos.childCount;
        for (int i = 0; i < childCount; i++)
        {
            codeTextPos.GetComponentsInChildren<Text>()[i].text = string.Empty;
        }
    }
}
