/*
 * Collects user feedback: a type chosen from a dropdown, up to 80 characters of text, an optional
 * phone number and an optional photo. Entering the panel fills the dropdown from the json array.
 * Submitting checks that the text is not empty, converts any photo to Base64 and sends everything
 * through the facade, then closes the panel on success. RefreshPage clears the photo and both
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SuggestionPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;

    private Button btn_Submit;
    private Dropdown suggestionDown;
    private InputField input_Phone;
    private InputField input_Content;
    private Text txt_InputContentLenght;

    private RawImage phoneImage;
    private Texture2D loadTexture;
    private GameObject addImageObj;

    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        addImageObj = transform.Find("ContentBG/TextureList/Btn_Add/Image").gameObject;

        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        input_Phone = transform.Find("ContentBG/InputField_Phone").GetComponent<InputField>();
        input_Content = transform.Find("ContentBG/InputField_Content").GetComponent<InputField>();
        txt_InputContentLenght = input_Content.transform.Find("InputLength").GetComponent<Text>();
        phoneImage = transform.Find("ContentBG/TextureList/Btn_Add/RawImage").GetComponent<RawImage>();
        input_Content.onValueChanged.AddListener(value =>
        {

            // The length is counted in UTF-16 code units, so a character outside the basic plane
            // counts as two.
            int cLength = value.ToCharArray().Length;
            txt_InputContentLenght.text = "已输入" + cLength + "/80字";

            // Assigning the cut text raises onValueChanged again. Typing 85 characters first shows
            // 85/80; Remove(80, 5) then keeps the first 80, and the second call shows 80/80.
            if (cLength>80)
            {
                input_Content.text = value.Remove(80, cLength - 80);
            }
            
        });
        suggestionDown = transform.Find("ContentBG/Dropdown").GetComponent<Dropdown>();

        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() =>
        {
            uiMng.PopPanel();
        });

        transform.Find("ContentBG/TextureList/Btn_Add").GetComponent<Button>().onClick.AddListener(()=> {

            ShowPhoneTexture();

        });

        transform.Find("ContentBG/Btn_Submit").GetComponent<Button>().onClick.AddListener(OnSubmintClick);
    }
    /// <summary>
    /// 进入面板的时候执行
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        InitDropDownList();
    }

    /// <summary>
    /// 初始化下拉列表
    /// </summary>
    private void InitDropDownList()
    {
        suggestionDown.ClearOptions();

        List<string> opitonData = new List<string>();

        // One option is added per element of json, taken from its type field in array order, so
        // each dropdown index matches the element's position.
        for (int i = 0; i < json.Count; i++)
        {
            opitonData.Add(json[i]["type"].ToString());
        }

        suggestionDown.AddOptions(opitonData);

    }

    /// <summary>
    /// 点击提交按钮时
    /// </summary>
    private void OnSubmintClick()
    {
        if (string.IsNullOrEmpty(input_Content.text))
        {
            facade.ShowMessage("内容不能为空！！！");
            return;
        }

        string phone = input_Phone.text;

        string photoBase64 = string.Empty;

        if (string.IsNullOrEmpty(phone))
        {
            phone = null;
        }
        if (loadTexture!=null)
        {
             photoBase64 = Tools.TextureToBase64(loadTexture);
        }
        // The dropdown's zero-based index is sent one-based, so the first option goes out as "1".
        // An empty phone is sent as null, while a missing photo is sent as an empty string.
        facade.UserSendSugget((suggestionDown.value + 1).ToString(), input_Content.text, (res=> {

            // If IsSuccess is false, the panel stays open and keeps its input.
            if (IsSuccess(res))
            {
                uiMng.PopPanel();
                uiMng.ShowWarnContent("提交成功");
            }
           
        }), phone, photoBase64);
    }
    /// <summary>
    /// 显示拍照的图片
    /// </summary>
    private void ShowPhoneTexture()
    {
        Texture2D photo = Tools.TakeLeafletPhoto(-1);

        // A null result leaves the earlier photo, its preview and the add icon unchanged.
        if (photo != null)
        {
            loadTexture = photo;
            phoneImage.texture = loadTexture;

            phoneImage.gameObject.SetActive(true);

            addImageObj.SetActive(false);
        }
    }
    /// <summary>
    /// 刷新该面板
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();

        // Resets the photo, its preview and the text fields each time the panel refreshes.
        loadTexture = null;

        phoneImage.gameObject.SetActive(false);

        addImageObj.SetActive(true);

        input_Content.text = string.Empty;

        input_Phone.text = string.Empty;
    }
}
