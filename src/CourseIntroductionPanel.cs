/*
 * Shows one course's details and lets the user add it to their own courses. On entry the panel
 * parses the JSON text it holds, fills the title, author, time and description texts, starts a
 * cover image download, and sets the join button from the course status. Clicking join posts the
 * token and course id to the join endpoint, and a reply with code 0 locks the button as joined.
 * The courseware and test toggles open other panels with the same JSON. A guide overlay is shown
 * only when the facade reports a first open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

/// <summary>
/// 课程介绍界面
/// </summary>

public class CourseIntroductionPanel : BasePanel {
	private Toggle Tog_courseware;
	private Toggle Tog_test;
	private Toggle Tog_discuss;
	private Button btn_return;
	private RawImage headImage;
	private Text Nametext;
	private Text author;
	private Text create_time;
	private Text zhujiang_content;
	private Text course_content;
	private string headIamgePath;
	private Button joinCourse;
	public string _id;
	const string url = "app/course/join_action";
	GameObject NewbieGuide;
	Button But_target;
	Button But_jump;
	private void Awake()
	{
		NewbieGuide = transform.Find("NewbieGuide").gameObject;
		But_target = transform.Find("NewbieGuide/But_target").GetComponent<Button>();
		But_jump = transform.Find("NewbieGuide/But_jump").GetComponent<Button>();
		// When this is not a first open, the guide is hidden and its buttons get no listeners. On
		// a first open, the guide stays until either button hides it, and a PlayerPrefs entry is
		// written.
		if (GameFacade.Instance.FirstOpen())
		{
			But_target.onClick.AddListener(delegate ()
			{
				uiMng.PushPanel(UIPanelType.MyCoursePanel);
				NewbieGuide.SetActive(false);
			});
			But_jump.onClick.AddListener(delegate ()
			{
				NewbieGuide.SetActive(false);
			});
			PlayerPrefs.SetString("1", "1");
		}
		else
		{
			NewbieGuide.SetActive(false);
		}

		btn_return = transform.Find("HeadIamge/Button").GetComponent<Button>();
		btn_return.onClick.AddListener(delegate()
		{
			// Returning pushes the my-course panel instead of popping this one.
			uiMng.PushPanel(UIPanelType.MyCoursePanel);
		});
		Tog_courseware = transform.Find("ToggleGroup/bg/Tog_courseware").GetComponent<Toggle>();
		Tog_test = transform.Find("ToggleGroup/bg/Tog_test").GetComponent<Toggle>();
		Tog_discuss = transform.Find("ToggleGroup/bg/Tog_discuss").GetComponent<Toggle>();
		Tog_courseware.onValueChanged.AddListener(OnTogCourseWareChanged);
		Tog_test.onValueChanged.AddListener(OnTogTestChanged);
		headImage = transform.Find("HeadIamge").GetComponent<RawImage>();
		Nametext = transform.Find("title/name").GetComponent<Text>();
		author = transform.Find("title/author").GetComponent<Text>();
		create_time = transform.Find("title/create_time").GetComponent<Text>();
		zhujiang_content = transform.Find("Image/zhujiangIntroduction").GetComponent<Text>();
		course_content = transform.Find("Image/ScrollView_All/Viewport/Content/kechengIntroduction").GetComponent<Text>();
		joinCourse = transform.Find("btn_list/Btn_jon").GetComponent<Button>();
		// The join button sends the join request built in GetALLCourse.
		joinCourse.onClick.AddListener(GetALLCourse);
	}
	public override void OnEnter()
	{
		base.OnEnter();
		AllCourseCallBack();
	}
	void AllCourseCallBack()
	{
		Debug.Log(jsonStr + "______空");
		JsonData data = JsonMapper.ToObject(jsonStr);
		// headIamgePath is a field, so when pic_url is null it keeps the path from an earlier
		// entry. If no path was ever set, it stays null and LoadTexture returns at once.
		if (data["data"]["pic_url"] != null)
			headIamgePath = data["data"]["pic_url"].ToString();
		StartCoroutine(LoadTexture(headIamgePath));
		if (data["data"]["name"] != null)
			Nametext.text = data["data"]["name"].ToString();
		if (data["data"]["author"] != null)
			author.text = data["data"]["author"].ToString();
		if (data["data"]["create_time"] != null)
			create_time.text = data["data"]["create_time"].ToString();
		if (data["data"]["speaker_content"] != null)
			zhujiang_content.text = data["data"]["speaker_content"].ToString();
		if (data["data"]["credit_content"] != null)
			course_content.text = data["data"]["credit_content"].ToString();
		if (data["data"]["id"] != null)
			_id = data["data"]["id"].ToString();
		// Status 1 enables the button with the add label, and status 2 disables it with the joined
		// label. Any other value leaves the label unchanged.
		switch (int.Parse(data["data"]["status"].ToString()))
		{
			case 1:
				joinCourse.interactable = true;
				joinCourse.GetComponentInChildren<Text>().text = "添加到我的课程";
				break;
			case 2:
				joinCourse.interactable = false;
				joinCourse.GetComponentInChildren<Text>().text = "已参加";
				break;
		}
		// This sets interactivity again for every status: only 2 disables the button, so status 3,
		// for example, leaves it clickable.
		joinCourse.interactable = int.Parse(data["data"]["status"].ToString()) != 2;
	}
	private void GetALLCourse()
	{
		WWWForm form = new WWWForm();
		// The request carries the player token and the course id from the last parsed data, so
		// OnEnter must have run first.
		form.AddField("token", facade.playerManager.Token);
		form.AddField("id", _id);
		facade.SendPost(url, form, JoinMyCourse);
	}
	void JoinMyCourse(string callback)
	{
		var data = JsonMapper.ToObject(callback);
		if (data["code"] != null)
		{
			Debug.Log($"返回状态{data["code"]}");
			// Only a code of "0" counts as success. Other codes are logged and leave the button as
			// it was.
			if (data["code"].ToString() == "0")
			{
				facade.HideLoading();
				joinCourse.interactable = false;
				joinCourse.GetComponentInChildren<Text>().text = "已参加";
			}
		}

	}
	IEnumerator LoadTexture(string imgUrl)
	{
		if (null == imgUrl)
		{
			yield break;
		}
		UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
		DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
		imgwebRequest.downloadHandler = imgHandlerTexture;
		// The download gives up after 15 seconds. On any error the previous texture stays and the
		// error is logged.
		imgwebRequest.timeout = 15;
		yield return imgwebRequest.SendWebRequest();

		if (string.IsNullOrEmpty(imgwebRequest.error))
		{
			headImage.texture = imgHandlerTexture.texture;
		}
		else
		{
			Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
		}
	}

	void OnTogCourseWareChanged(bool isOn)
	{
		// Toggles fire when switched on and off; only switching on opens the panel.
		if (!isOn) return;
		uiMng.PushPanel(UIPanelType.KeJianIntroductiuonPanel, jsonStr);
	}
	void OnTogTestChanged(bool isOn)
	{
		if (!isOn) return;
		Debug.Log("介绍传到的数据为" + jsonStr);
		uiMng.PushPanel(UIPanelType.MyTestPanel, jsonStr);
	}
	void OnTogTalkChanged(bool isOn)
	{
		uiMng.PushPanel(UIPanelType.MyTestPanel);
	}
}
