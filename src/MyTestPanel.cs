/*
 * Shows the header of one course taken from the panel's jsonStr. On every entry it copies the id,
 * picture path, name, author and creation time into the header, then starts a coroutine that
 * downloads the picture into the header RawImage. The introduction and courseware toggles push
 * their panels with the same jsonStr, and the return button goes back to the education and
 * training panel. The id kept in _id is what the join request sends; the join reply's code is only
 * logged.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MyTestPanel : BasePanel
{
    private Button btu_return;

    private Toggle Tog_introduction;//简介
    private Toggle Tog_courseware;//课件
    private Toggle Tog_discuss;//已购

    private RawImage HeadImage;//标题图片
    private Text Theme;//标题
    private Text Themename;//作者
    private Text Time;//时间

    private string headIamgePath;

    /// <summary>
    /// Set from data.id on entry and sent as the id field of the join form.
    /// </summary>
    public string _id;

    private const string url = "app/course/join_action";

    private void Awake()
    {
        btu_return = transform.Find("HeadImage/Button").GetComponent<Button>();
        btu_return.onClick.AddListener(() => { uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel); });
        //TOGGLE
        Tog_introduction = transform.Find("ToggleGroup/bg/Tog_introduction").GetComponent<Toggle>();
        Tog_courseware = transform.Find("ToggleGroup/bg/Tog_courseware").GetComponent<Toggle>();
        Tog_discuss = transform.Find("ToggleGroup/bg/Tog_discuss").GetComponent<Toggle>();
        // onValueChanged fires both for the toggle turned on and for the one turned off, so the
        // handlers below act only on the on call.
        Tog_introduction.onValueChanged.AddListener(OnTogIntroductionChanged);
        Tog_courseware.onValueChanged.AddListener(OnTogcoursewareChanged);


        HeadImage = transform.Find("HeadImage").GetComponent<RawImage>();
        Theme = transform.Find("title/theme").GetComponent<Text>();
        Themename = transform.Find("title/author").GetComponent<Text>();
        Time = transform.Find("title/time").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // The header is refilled synchronously from jsonStr each time the panel is entered; no
        // request is sent here.
        AllCourseCallBack();
    }

    private void AllCourseCallBack()
    {
        // jsonStr, when set, is an object holding a "data" object with the course fields read below;
        // before any course was opened it is null and the header stays empty.
        if (jsonStr == null) return;
        JsonData jsonData = JsonMapper.ToObject(jsonStr);

        if (jsonData["data"]["id"] != null)
        {
            _id = jsonData["data"]["id"].ToString();
        }
        if (jsonData["data"]["pic_url"] != null)
        {
            headIamgePath = jsonData["data"]["pic_url"].ToString();
        }
        // headIamgePath is a field, so when pic_url is absent the path from an earlier course is
        // loaded again; only a path that was never set makes LoadTexture stop at once.
        StartCoroutine(LoadTexture(headIamgePath));

        if (jsonData["data"]["name"] != null)
        {
            Theme.text = jsonData["data"]["name"].ToString();
        }

        if (jsonData["data"]["author"] != null)
        {
            Themename.text = jsonData["data"]["author"].ToString();
        }

        if (jsonData["data"]["create_time"] != null)
        {
            Time.text = jsonData["data"]["create_time"].ToString();
        }
    }



    /// <summary>
    /// 请求加入课程
    /// </summary>
    private void GetALLCourse()
    {

        //加HTTP请求的时候，所有的参数都要放在Form表单中给服务器传过去
        WWWForm form = new WWWForm();
        form.AddField("token", facade.playerManager.Token);
        form.AddField("id", _id);
        facade.SendPost(url, form, JoinMyCourse);
    }

    private void JoinMyCourse(string callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);
        if (jsonData["code"] != null)
        {
            Debug.Log("返回状态" + jsonData["code"]);
        }
    }

    /// <summary>
    /// 图片加载
    /// </summary>
    /// <param name="imgUrl"></param>
    /// <returns></returns>
    private IEnumerator LoadTexture(string imgUrl)
    {
        if (imgUrl == null)
            yield break;

        //图片
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        // Passing true keeps the downloaded texture readable from scripts.
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        // The timeout is in seconds; a download running longer than 15 seconds ends with an error,
        // and the current header texture stays.
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        // A network error or an HTTP error status takes the else branch.
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            HeadImage.texture = imgHandlerTexture.texture;
        }
        else
        {
            //这是打印下载错误时的原因
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
    /// <summary>
    /// 切换课程简介tog选项打开课程简介界面
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogIntroductionChanged(bool isOn)
    {
        // Off calls, and entries without course data, are ignored, so switching toggles pushes
        // only the newly selected panel.
        if (!isOn || jsonStr == null) return;
        uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, jsonStr);
    }

    /// <summary>
    /// 切换课件tog选项
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogcoursewareChanged(bool isOn)
    {
        // Same guard as the introduction toggle, but it opens the courseware panel.
        if (!isOn || jsonStr == null) return;
        uiMng.PushPanel(UIPanelType.KeJianIntroductiuonPanel, jsonStr);
    }

    /// <summary>
    /// 切换研讨tog选项
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogTalkChanged(bool isOn)
    {
        uiMng.PushPanel(UIPanelType.MyTestPanel);
    }
}
