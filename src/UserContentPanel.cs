/*
 * Shows the signed-in user's profile: phone, nursing category, order-taking certification status
 * and head photo. Entering the panel posts the id stored under the kuID preference to attend_info,
 * and ReturnIsOK turns the reply into the category label, the certification text and the
 * visibility of the certification button and status badge. RefreshPage fills the station text and
 * the phone from json and the facade. Taking a photo shows it at once, then a coroutine uploads it
 * as Base64 to photo_img; the loading indicator is hidden only when the upload reply has code "0".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;

public class UserContentPanel : BasePanel
{
    private RectTransform titleTra;
    private RectTransform contentTra;
    private Transform textbgpos;
    private Text txt_Phone;
    private Text txt_Duty;
    private Text txt_Stats;
    private Text txt_Presentation;
    private Image img_starValue;
    private ImgItem idImg;
    private ImgItem nurseImg;
    private ImgItem kangfushiImg;
    private ImgItem nursingImg;
    private Button btn_UploadImg;
    private RawImage headImage;
    private Texture2D HeadTexture;
    private Text huliText;
    private Button btn_Return;
    private Button btn_RZ; string url = "app/attend/attend_action";
    /// <summary>
    /// These relative endpoint paths are passed to facade.SendPost together with a form carrying
    /// the user id.
    /// </summary>
    private string photoImgUrl = "app/attend/photo_img";
    private string attendInfoUrl = "app/attend/attend_info";
    private Text RZinfo;

    private GameObject Img_Stats;
    private Text textStats;

    /// <summary>
    /// 生命周期
    /// </summary>
    private void Awake()
    {
        Img_Stats = transform.Find("ContentBG/TextContentBG/Img_Stats").gameObject;
        textStats = transform.Find("ContentBG/TextContentBG/Img_Stats/Text").GetComponent<Text>();
        RZinfo = transform.Find("ContentBG/TextContentBG/Img_Attestation/Text").GetComponent<Text>();
        huliText = transform.Find("ContentBG/TextContentBG/Img_Duty/Text").GetComponent<Text>();
       


        btn_Return = transform.Find("TitleBG/Btn_Back").GetComponent<Button>();
        // Back pushes the UserInfo panel rather than popping this one.
        btn_Return.onClick.AddListener(()=> {
            uiMng.PushPanel(UIPanelType.UserInfo);
            facade.UserJsonData.ToJson();
        });
        btn_UploadImg = transform.Find("ContentBG/TextureBG/btn_UploadImg").GetComponent<Button>();
        headImage = transform.Find("ContentBG/TextureBG/RawImage").GetComponent<RawImage>();
        btn_UploadImg.onClick.AddListener(UpDownImg);
        titleTra = transform.Find("TitleBG").GetComponent<RectTransform>();
        contentTra = transform.Find("ContentBG").GetComponent<RectTransform>();
        btn_RZ = transform.Find("ContentBG/TextContentBG/Img_Attestation/GoRZ").GetComponent<Button>();
        btn_RZ.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.NurseQualificationPanel);
        });

        textbgpos = contentTra.Find("TextContentBG/");

        textbgpos.Find("Btn_ChangePhone").GetComponent<Button>().onClick.AddListener(() => {

            uiMng.PushPanel(UIPanelType.ChangePhone);

        });

        txt_Phone = textbgpos.Find("Img_Phone/Text").GetComponent<Text>();

        txt_Duty = textbgpos.Find("Img_Duty/Text").GetComponent<Text>();

        txt_Stats = textbgpos.Find("Img_Stats/Text").GetComponent<Text>();

        txt_Presentation = textbgpos.Find("Txt_Presentation").GetComponent<Text>();

        img_starValue = textbgpos.Find("Start/Value").GetComponent<Image>();
        
    }

    /// <summary>
    /// 进入面板执行
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        HuLiText();
    }

    /// <summary>
    /// 刷新页面
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
        Debug.Log("__________________bbbbbbbbbbbbb"+ json.ToJson());
        string userName = json["name"].ToString();

        // A null nursing_name leaves textStats showing its previous text.
        if (json["nursing_name"] != null)
        {
            textStats.text = json["nursing_name"].ToString();
        }


        btn_UploadImg.gameObject.SetActive(true);
        // The phone number comes from the facade's stored user data, not from this panel's json.
        txt_Phone.text = "电话 ：" + facade.GetUserUserData().PhoneNumber;
    }
    private void UpDownImg()
    {
        HeadTexture = Tools.TakeLeafletPhoto(-1);

        // A null photo leaves the upload button visible and nothing is uploaded.
        if (HeadTexture != null)
        {
            btn_UploadImg.gameObject.SetActive(false);

            headImage.texture = HeadTexture;

            headImage.gameObject.SetActive(true);

            // The upload runs in a coroutine, so the preview assignment above completes before any
            // encoding or sending.
            StartCoroutine(LoadTexture());
        }

    }


    IEnumerator LoadTexture()
    {
        // HeadTexture is read after this wait rather than captured at the start. A photo taken
        // within the 0.1 s is the one sent, and a null HeadTexture sends an empty pic_url.
        yield return new WaitForSeconds(0.1f);
        
        string headBase64 = string.Empty;

        string id = PlayerPrefs.GetString("kuID");

        if (HeadTexture != null)
        {
            headBase64 = Tools.TextureToBase64(HeadTexture);
            if (headBase64 != null)
            {
                Debug.Log("开始上传头像" + headBase64);
            }
        }
       
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("pic_url", headBase64);
        facade.SendPost(photoImgUrl, form, HideLoading);
    }
    private void HideLoading(string callback)
    {
        JsonData data = JsonMapper.ToObject(callback);

        // Any code other than "0" leaves the loading indicator as it is.
        if (data["code"].ToString() == "0")
        {
            uiMng.HideLoading();
        }
    }
    void HuLiText()
    {
        string id = PlayerPrefs.GetString("kuID");
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        facade.SendPost(attendInfoUrl, form, ReturnIsOK);
    }
    void ReturnIsOK(string callback)
    {
        JsonData data = JsonMapper.ToObject(callback);
        if (data != null)
        {
            uiMng.HideLoading();

            // The duid codes 0 to 4 each map to a category label. Any other value leaves huliText
            // unchanged.
            if (data["data"]["duid"].ToString() == "0")
            {
                huliText.text = "护理类别 : 未认证";
            }
            if (data["data"]["duid"].ToString() == "1")
            {
                
                huliText.text = "护理类别 : 护士";
               
            }
            if (data["data"]["duid"].ToString() == "2")
            {
                huliText.text = "护理类别 : 医疗照护护理员";
            }
            if (data["data"]["duid"].ToString() == "3")
            {
                huliText.text = "护理类别 : 养老护理员";
            }
            if (data["data"]["duid"].ToString() == "4")
            {
                huliText.text = "护理类别 : 康复师";
            }
            // The button is shown before the status checks, so a status that matches none of them
            // keeps it visible and leaves Img_Stats as it was.
            btn_RZ.gameObject.SetActive(true);
            RZinfo.text = "接单认证 ：" + data["data"]["status_text"].ToString();

            // Only 审核中 hides the certification button. 审核中 and 已认证 both show Img_Stats, and 未认证
            // hides it.
            if (data["data"]["status_text"].ToString() == "审核中")
            {
                btn_RZ.gameObject.SetActive(false);
                Img_Stats.SetActive(true);
            }
            if (data["data"]["status_text"].ToString() == "未认证")
            {
                btn_RZ.gameObject.SetActive(true);
                Img_Stats.SetActive(false);
            }
            if (data["data"]["status_text"].ToString() == "已认证")
            {
                btn_RZ.gameObject.SetActive(true);
                Debug.Log("执行了吗");
                Img_Stats.SetActive(true);
            }
        }
    }
}
