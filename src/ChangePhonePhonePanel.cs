/*
 * Final step of a phone change. The user enters the new number, Done is enabled only at exactly 11
 * characters, and Done sends the number through facade.UserUpdatePhone. A successful reply pushes
 * the PhoneLogin panel, and a failed one leaves the user here with the server message shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class ChangePhonePhonePanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private InputField IF_NewPhone;

    private Button btn_Back;
    private Button btn_Done;

    void Awake()
    {
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();

        IF_NewPhone = transform.Find("ContentBG/InputField_NewPhone").GetComponent<InputField>();
        IF_NewPhone.onValueChanged.AddListener(CheckPhone);

        btn_Done = transform.Find("ContentBG/Btn_Done").GetComponent<Button>();
        btn_Done.onClick.AddListener(OnDoneClick);
        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        IF_NewPhone.Select();
    }

    /// <summary>
    /// The field's current text is read instead of the callback argument. Both hold the same value
    /// when the event fires.
    /// </summary>
    private void CheckPhone(string newphone)
    {
        var phone = IF_NewPhone.text;
        btn_Done.interactable = phone.ToCharArray().Length == 11;
    }
    private void OnDoneClick()
    {
        var phone = IF_NewPhone.text;
        facade.UserUpdatePhone(phone, null, data => {
            if(!IsSuccess(data))
            {
                return;
            }
            uiMng.PushPanel(UIPanelType.PhoneLogin);
        });
    }
    private void OnBackClick()
    {
        uiMng.PopPanel();
    }

    /// <summary>
    /// This runs inside base.OnEnter, so the field is empty and Done is disabled each time the
    /// panel is entered, before it takes focus.
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        IF_NewPhone.text = string.Empty;
        btn_Done.interactable = false;
    }
}
