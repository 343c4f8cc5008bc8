/*
 * Handles the code-entry step of a phone change. It shows the number saved by the previous panel
 * and starts the UI manager's countdown in txt_Time. It mirrors whatever is typed into a single
 * InputField onto one Text per child of CodeText. When four characters have been entered, they are
 * compared with uiMng.TempCode. A match pushes the new-phone panel, and a mismatch leaves the
 * entry as it is. Pausing clears the entry, and exiting stops the countdown.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChangePhoneCodePanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private Text txt_PhoneNumber;
    private Text txt_Time;
    private Button btn_ShowCodeInput;

    private InputField IF_Code;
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
        // Tapping the code boxes clears any partial entry and refocuses the input, so typing
        // restarts from the first box.
        btn_ShowCodeInput.onClick.AddListener(() =>
        {
            RefreshPage();
            IF_Code.Select();
        });
        IF_Code = transform.Find("ContentBG/InputField_Code").GetComponent<InputField>();
        IF_Code.onValueChanged.AddListener(InitCodeText);

        btn_Back = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        btn_Back.onClick.AddListener(OnBackClick);
    }
    public override void OnEnter()
    {
        base.OnEnter();

        txt_PhoneNumber.text = uiMng.TempPhoneNumber;
        uiMng.StartCodeTime(txt_Time, null);
        IF_Code.Select();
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
    private void OnBackClick()
    {
        uiMng.PopPanel();
    }
    private void OnNextClick()
    {
        if (IF_Code.text == uiMng.TempCode)
        {
            uiMng.PushPanel(UIPanelType.ChangePhonePhone);
        }
    }
    /// <summary>
    /// Boxes past the typed length are blanked. For example, "12" with four boxes shows "1", "2",
    /// "", "". Only an exact length of 4 triggers the check, regardless of how many boxes exist.
    /// </summary>
    private void InitCodeText(string con)
    {
        char[] data = con.ToCharArray();
        int dataLength = data.Length;
        for (int i = 0; i < dataLength && i < codeTextPos.childCount; i++)
        {
            codeTextPos.GetChild(i).GetComponent<Text>().text = data[i].ToString();
        }
        for (int i = dataLength; i < codeTextPos.childCount; i++)
        {
            codeTextPos.GetChild(i).GetComponent<Text>().text = string.Empty;
        }
        if (dataLength == 4)
        {
            OnNextClick();
        }
    }
    /// <summary>
    /// This also runs through base.OnEnter, so each entry to the panel starts with an empty input
    /// and blank boxes.
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        IF_Code.text = string.Empty;
        int childCount = codeTextPos.childCount;
        for (int i = 0; i < childCount; i++)
        {
            codeTextPos.GetComponentsInChildren<Text>()[i].text = string.Empty;
        }
    }

}
