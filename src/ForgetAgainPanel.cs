/*
 * Final step of password recovery: the user types a new password twice and submits it for the
 * phone number stored on the UI manager. Both fields run the same check on every edit, so the done
 * button is enabled only while the two entries match and are non-empty. On a successful reply the
 * panel pops itself and opens the phone login panel. RefreshPage clears both fields and disables
 * the button again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ForgetAgainPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;
    private InputField IF_Password;
    private InputField IF_PasswordAgain;
    private Button btn_Back;
    private Button btn_Done;

    private void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        IF_Password = transform.Find("ContentBG/InputField_Password").GetComponent<InputField>();
        // Ending the first entry moves focus to the confirmation field. The lambda reads
        // IF_PasswordAgain only when it runs, after Awake has assigned it.
        IF_Password.onEndEdit.AddListener(delegate { IF_PasswordAgain.Select(); });
        IF_PasswordAgain = transform.Find("ContentBG/InputField_PasswordAgain").GetComponent<InputField>();
        IF_PasswordAgain.onValueChanged.AddListener(CheckPassword);
        IF_Password.onValueChanged.AddListener(CheckPassword);
        btn_Done = transform.Find("ContentBG/Btn_Done").GetComponent<Button>();
        btn_Done.onClick.AddListener(OnDoneClick);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }

    public override void OnEnter()
    {
        base.OnEnter();

        IF_Password.Select();
    }

    void CheckPassword(string password)
    {
        var _password = IF_Password.text;
        // The argument is ignored, and both fields are read directly. For example, "abc" in both
        // fields enables the button, while two empty fields do not.
        btn_Done.interactable = IF_PasswordAgain.text == _password && _password != "";
    }

    void OnDoneClick()
    {
        var _password = IF_PasswordAgain.text;
        Debug.Log(uiMng.TempPhoneNumber);
        // The second entry is sent, which equals the first whenever the button is enabled.
        facade.UserUpdatePhone(uiMng.TempPhoneNumber, _password, data =>
         {
             if (IsSuccess(data))
             {
                 uiMng.ShowMessage("修改密码成功");
                 uiMng.PopPanel();
                 uiMng.PushPanel(UIPanelType.PhoneLogin);
             }
         });
    }

    void OnBackClick()
    {
        uiMng.PopPanel();
    }

    protected override void RefreshPage()
    {
        base.RefreshPage();
        IF_Password.text = string.Empty;
        IF_Password.contentType = InputField.ContentType.Password;
        IF_PasswordAgain.text = string.Empty;
        IF_PasswordAgain.contentType = InputField.ContentType.Password;
        btn_Done.interactable = false;
    }
}
