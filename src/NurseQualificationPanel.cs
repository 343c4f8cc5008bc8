/*
 * Collects a nurse qualification application: name, age and address, a gender picked with two
 * buttons, a category and an institution from dropdowns, and three photos taken through
 * Tools.TakeLeafletPhoto. Each entry resets the text fields, the gender and the dropdowns, and
 * requests the institution list. That reply rebuilds the institution dropdown and SendID so that
 * option k maps to SendID[k - 1]. Submitting checks the fields in a fixed order and stops at the
 * first gap with a message; otherwise it posts everything with the photos as Base64 text, and a
 * reply code of "0" moves on to the order panel.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class NurseQualificationPanel : BasePanel
{
    private Button btn_Return;
    private Button btn_Boy;
    private Button btn_Girl;
    private Button btn_TiJiao;

    private Image boyImg;
    private Image girlImg;

    private string userName;
    private string userAge;
    private string userGender;
    private string userAddress;
    private string nurseCategory;
    private string nurseMechanism;
    internal PlayerManager playerManager;

    private InputField InputField_Name;
    private InputField InputField_Age;
    private InputField InputField_Address;

    private Dropdown Dropdown_Category;
    private Dropdown Dropdown_Mechanism;

    private string Gender;
    private string url = "app/attend/nursing_list";
    private string attendActionUrl = "app/attend/attend_action";
    private string baseInfoUrl = "app/attend/base_info";


    //前台护理机构的名字
    private List<string> nurseName = new List<string>();
    /// <summary>
    /// Runs parallel to nurseName, with null in the two leading rows so that the positions line up.
    /// </summary>
    private List<string> nurseID = new List<string>();
    /// <summary>
    /// Holds only the real institution ids, in server order; the submission indexes this list.
    /// </summary>
    private List<string> SendID = new List<string>();


    /// <summary>
    /// Photo textures from the three add buttons; each one stays null until a photo is taken, and a
    /// null one blocks submission with its own message.
    /// </summary>
    private Texture2D IDTexture;
    private Texture2D _IDTexture;
    private Texture2D ZJTexture;
    private RawImage IDImge;
    private RawImage _IDImg;
    private RawImage ZJImg;
    private Button btn_ID;
    private Button btn_id;
    private Button btn_ZJ;

    /// <summary>
    /// Each CanvasGroup sits on an add button. Alpha 0 hides the button once its photo is shown,
    /// and OnEnter sets it back to 1.
    /// </summary>
    private CanvasGroup canvasGroupID;
    private CanvasGroup canvasGroup_ID;
    private CanvasGroup canvasGroupZJ;

    private string _id;
    private void Awake()
    {
        //下拉菜单选择
        Dropdown_Category = transform.Find("Password/Scroll View/Viewport/Content/Dropdown—Category").GetComponent<Dropdown>();
        Dropdown_Mechanism = transform.Find("Password/Scroll View/Viewport/Content/Dropdown—Mechanism").GetComponent<Dropdown>();

        //返回按钮组件
        btn_Return = transform.Find("Button").GetComponent<Button>();
        btn_Return.onClick.AddListener(() => { uiMng.PushPanel(UIPanelType.Order); });

        //性别选择
        btn_Boy = transform.Find("Password/Scroll View/Viewport/Content/GameObject/btn_Boy").GetComponent<Button>();
        btn_Girl = transform.Find("Password/Scroll View/Viewport/Content/GameObject/btn_Girl").GetComponent<Button>();
        boyImg = transform.Find("Password/Scroll View/Viewport/Content/GameObject/btn_Boy/Image").GetComponent<Image>();
        girlImg = transform.Find("Password/Scroll View/Viewport/Content/GameObject/btn_Girl/Image").GetComponent<Image>();
        // The gender exists only as which marker image is active; each button shows its own marker
        // and hides the other, so at most one is on.
        btn_Boy.onClick.AddListener(() =>
        {
            boyImg.gameObject.SetActive(true);
            girlImg.gameObject.SetActive(false);

        });
        btn_Girl.onClick.AddListener(() =>
        {
            boyImg.gameObject.SetActive(false);
            girlImg.gameObject.SetActive(true);
        });


        InputField_Name = transform.Find("Password/Scroll View/Viewport/Content/InputField_Name").GetComponent<InputField>();
        InputField_Age = transform.Find("Password/Scroll View/Viewport/Content/InputField_Age").GetComponent<InputField>();
        InputField_Address = transform.Find("Password/Scroll View/Viewport/Content/InputField_Address").GetComponent<InputField>();

        IDImge = transform.Find("Password/Scroll View/Viewport/Content/IDcard/RawImage").GetComponent<RawImage>();
        _IDImg = transform.Find("Password/Scroll View/Viewport/Content/_IDcard/RawImage").GetComponent<RawImage>();
        ZJImg = transform.Find("Password/Scroll View/Viewport/Content/NurseZiGeZheng/RawImage").GetComponent<RawImage>();

        btn_ID = transform.Find("Password/Scroll View/Viewport/Content/IDcard/btn_Add").GetComponent<Button>();
        btn_id = transform.Find("Password/Scroll View/Viewport/Content/_IDcard/btn_Add").GetComponent<Button>();
        btn_ZJ = transform.Find("Password/Scroll View/Viewport/Content/NurseZiGeZheng/btn_Add").GetComponent<Button>();

        btn_ID.onClick.AddListener(ShouIDTexture);
        btn_id.onClick.AddListener(Shou_IDTexture);
        btn_ZJ.onClick.AddListener(ShouZJTexture);


        canvasGroupID = btn_ID.GetComponent<CanvasGroup>();
        canvasGroup_ID = btn_id.GetComponent<CanvasGroup>();
        canvasGroupZJ = btn_ZJ.GetComponent<CanvasGroup>();

        //提交组件获取与事件添加
        btn_TiJiao = transform.Find("Btn_Login").GetComponent<Button>();
        btn_TiJiao.onClick.AddListener(BtnSubmission);
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The add buttons become visible again, and both dropdowns go back to index 0, the
        // placeholder that the submission refuses.
        canvasGroupID.alpha = 1;
        canvasGroup_ID.alpha = 1;
        canvasGroupZJ.alpha = 1;
        InputField_Age.text = null;
        InputField_Name.text = null;
        girlImg.gameObject.SetActive(false);
        boyImg.gameObject.SetActive(false);
        InputField_Address.text = null;
        Dropdown_Category.value = 0;
        Dropdown_Mechanism.value = 0;
        // The institution list is requested anew on every entry, so its options follow the latest
        // server reply.
        ReNurseOptions();
    }

    private void GetID(string callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);

        if (jsonData["data"]["id"] != null)
        {
            _id = jsonData["reg_id"].ToString();
            Debug.Log("当前手机的id" + _id);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Start runs once per component, so the category dropdown loses its authored option at
        // index 1 only once; later options shift down by one, and the duid sent is the index after
        // that removal.
        Dropdown_Category.options.RemoveAt(1);
    }

    private string GenderReturn()
    {
        // The boy marker is checked first; the result is stored in Gender and returned as "1",
        // "2", or null when neither marker is shown.
        if (boyImg.gameObject.activeSelf)
        {

            return Gender = "1";
        }
        else if (girlImg.gameObject.activeSelf)
        {
            return Gender = "2";
        }
        else
        {
            return Gender = null;
        }
    }
    /// <summary>
    /// 点击提交资格认证信息
    /// </summary>
    private void BtnSubmission()
    {
        Debug.Log(Dropdown_Category.value.ToString() + "发送护理员类别");

        //获取按钮上的内容
        userName = InputField_Name.text;
        Debug.Log(userName + "_____填写的名字");
        // The checks run in this order, and the first missing value shows its message and ends the
        // submission: name, age, gender, address, category, institution, then the three photos.
        if (userName == "")
        {
            uiMng.ShowMessage("请填写名字！");
            return;
        }
        userAge = InputField_Age.text;
        if (userAge == "")
        {
            uiMng.ShowMessage("请填写年龄！");
            return;
        }
        userGender = GenderReturn();
        if (userGender == null)
        {
            uiMng.ShowMessage("请选择性别！");
            return;
        }
        userAddress = InputField_Address.text;
        if (userAddress == "")
        {
            uiMng.ShowMessage("请填写地址！");
            return;
        }
        nurseCategory = Dropdown_Category.value.ToString();
        // Index 0 is the placeholder in both dropdowns, so it counts as no choice.
        if (nurseCategory == "0")
        {
            uiMng.ShowMessage("请选择护理类别！");
            return;
        }

        nurseMechanism = Dropdown_Mechanism.value.ToString();
        if (nurseMechanism == "0")
        {
            uiMng.ShowMessage("请选择护理机构");
            return;
        }

        string idTexture = string.Empty;
        string _idTexture = string.Empty;
        string zjTexture = string.Empty;



        // Each photo that is present becomes Base64 text for the form; an absent one leaves an
        // empty string, and the checks below then stop the submission.
        if (IDTexture != null)
        {
            idTexture = Tools.TextureToBase64(IDTexture);
        }
        if (_IDTexture != null)
        {
            _idTexture = Tools.TextureToBase64(_IDTexture);
        }
        if (ZJTexture != null)
        {
            zjTexture = Tools.TextureToBase64(ZJTexture);
        }
        if (IDTexture == null)
        {
            uiMng.ShowMessage("请上传身份证正面照片");
            return;
        }
        if (_IDTexture == null)
        {
            uiMng.ShowMessage("请上传身份证反面照片");
            return;
        }
        if (ZJTexture == null)
        {
            uiMng.ShowMessage("请上传资格照片");
            return;
        }

        if (userName != "" && userAge != "" && userGender != null && userAddress != "" && nurseCategory != "选择类型" && nurseMechanism != "选择护理机构" && IDTexture != null && _IDTexture != null && ZJTexture != null)
        {
            string _SendId = string.Empty;
            if (nurseMechanism != "0")
            {
                // Option k (1 or more) is server entry k - 1. For example, option 2 sends
                // SendID[1], the second id from the list reply.
                _SendId = SendID[int.Parse(nurseMechanism) - 1];
                Debug.Log("发送到服务器的护理站ID_____" + _SendId);
                WWWForm attendActionForm = new WWWForm();
                // The id field is read from the PlayerPrefs key "kuID"; this local hides the _id
                // field, which is not sent.
                string _id = PlayerPrefs.GetString("kuID");
                attendActionForm.AddField("id", _id);
                attendActionForm.AddField("name", userName);
                attendActionForm.AddField("age", userAge);
                attendActionForm.AddField("sex", userGender);
                attendActionForm.AddField("address", userAddress);
                Debug.Log("__A" + nurseCategory + "___B__________" + _SendId);
                // duid carries the category dropdown index as text, and nid carries the
                // institution id; the reply goes to ReturnIsOK.
                attendActionForm.AddField("duid", nurseCategory);
                attendActionForm.AddField("nid", _SendId);
                attendActionForm.AddField("identityid", idTexture);
                attendActionForm.AddField("identityid_side", _idTexture);
                attendActionForm.AddField("kangfushi_certificate", zjTexture);
                facade.SendPost(attendActionUrl, attendActionForm, ReturnIsOK);
            }
        }
    }


    /// <summary>
    /// 展示身份证正反面和资格认证图片
    /// </summary>

    private void ShouIDTexture()
    {
        // Only a non-null photo updates the preview, shows the RawImage and hides the add button
        // through its CanvasGroup; the two handlers below do the same for their own fields.
        IDTexture = Tools.TakeLeafletPhoto(-1);
        if (IDTexture != null)
        {
            IDImge.texture = IDTexture;
            IDImge.gameObject.SetActive(true);
            canvasGroupID.alpha = 0;
        }
    }

    private void Shou_IDTexture()
    {
        _IDTexture = Tools.TakeLeafletPhoto(-1);
        if (_IDTexture != null)
        {
            _IDImg.texture = _IDTexture;
            _IDImg.gameObject.SetActive(true);
            canvasGroup_ID.alpha = 0;
        }
    }
    private void ShouZJTexture()
    {
        ZJTexture = Tools.TakeLeafletPhoto(-1);
        if (ZJTexture != null)
        {
            ZJImg.texture = ZJTexture;
            ZJImg.gameObject.SetActive(true);
            canvasGroupZJ.alpha = 0;
        }
    }

    /// <summary>
    /// Only code "0" hides the loading indicator and opens the order panel; any other code leaves
    /// the form as it is.
    /// </summary>
    private void ReturnIsOK(string callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);
        string code = jsonData["code"].ToString();
        if (code == "0")
        {
            uiMng.HideLoading();
            uiMng.PushPanel(UIPanelType.Order);
        }
        
    }

    /// <summary>
    /// 向服务器发送请求，刷新护理机构选项
    /// </summary>
    private void ReNurseOptions()
    {
        // The list request carries no fields; NurseOptions handles the reply.
        WWWForm form = new WWWForm();
        facade.SendPost(url, form, NurseOptions);
    }

    private void NurseOptions(string callback)
    {
        // All three lists are emptied first, so a repeated entry rebuilds them instead of
        // appending to them.
        nurseName.Clear();
        nurseID.Clear();
        SendID.Clear();
        JsonData jsonData = JsonMapper.ToObject(callback);
        string code = jsonData["code"].ToString();
        // Two leading rows: the placeholder and a blank row. The blank row is removed later,
        // so option k of 1 or more is server entry k - 1. A refused list leaves the placeholder alone.
        nurseName.Add("请选择护理机构");
        nurseName.Add("");
        nurseID.Add(null);
        nurseID.Add(null);
        // The loading indicator is hidden whatever the reply code is.
        uiMng.HideLoading();
        if (code == "0")
        {
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                nurseName.Add(jsonData["data"][i]["name"].ToString());
                nurseID.Add(jsonData["data"][i]["id"].ToString());
            }
        }
        UpdateDropdownView(nurseName);
    }

    private void UpdateDropdownView(List<string> showNames)
    {
        Dropdown_Mechanism.options.Clear();

        foreach (string showName in showNames)
        {
            Dropdown.OptionData optionData = new Dropdown.OptionData();
            optionData.text = showName;
            Dropdown_Mechanism.options.Add(optionData);
        }

        // Example: names [placeholder, "", A, B] become the options [placeholder, A, B], so the
        // server names start at index 1.
        Dropdown_Mechanism.options.RemoveAt(1);
        // Editing the options list does not redraw the caption, so the caption is set to the
        // placeholder text by hand.
        Dropdown_Mechanism.captionText.text = showNames[0];

        //装发送的ID
        for (int i = 0; i < nurseID.Count; i++)
        {
            // Skipping the null rows makes SendID[j] the id of server entry j, which matches
            // dropdown option j + 1.
            if (nurseID[i] != null)
            {
                Debug.Log("____________存储发送ID" + nurseID[i]);
                SendID.Add(nurseID[i]);
            }
        }
    }
}
