/*
 * Shows one course's header and its tree of sections. The course JSON comes from jsonStr, which is
 * not declared in this class. OnEnter recycles the big-section rows, fills the title, author, time
 * and cover from jsonStr, and keeps the course id. It then posts section_list with the token and
 * that id. The response builds one big-section row per data entry and, under each, one
 * small-section row per entry in its video array, using two separate pools. AllCourseCallBack must
 * run before GetAllCourseList, because the request sends the _IDcourse it sets.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class KeJianIntroductiuonPanel : BasePanel
{
    private Toggle Tog_introduction;        //课程简介选项信息
    private Toggle Tog_test;        //课程测试选项信息
    private Toggle Tog_discuss;     //课程交流选项信息
    private Button btn_return;
    private Text Nametext;
    private Text author;
    private Text create_time;
    private RawImage headImage;

    /// <summary>
    /// Only replaced when pic_url is non-null. A null pic_url requests the cover kept from an
    /// earlier entry; on the first entry it stays null and LoadTexture returns at once.
    /// </summary>
    private string headIamgePath;

    private const string url = "app/course/section_list";
    //  课程池子
    private SmallPool BigCoursePool;
    private SmallPool samllCoursePool;
    //所有课程列表位置
    private Transform bigCoursePos;
    /// <summary>
    /// Course id as text, sent as the form's id field. A null data.id keeps the value from the
    /// previous entry.
    /// </summary>
    private string _IDcourse;
    private void Awake()
    {
        btn_return = transform.Find("HeadIamge/Button").GetComponent<Button>();
        btn_return.onClick.AddListener(() =>
        {
            // Return hands the same course JSON back to MyCoursePanel.
            uiMng.PushPanel(UIPanelType.MyCoursePanel, jsonStr);
        });

        Tog_introduction = transform.Find("ToggleGroup/bg/Tog_introduction").GetComponent<Toggle>();
        Tog_test = transform.Find("ToggleGroup/bg/Tog_test").GetComponent<Toggle>();
        Tog_discuss = transform.Find("ToggleGroup/bg/Tog_discuss").GetComponent<Toggle>();

        Tog_introduction.onValueChanged.AddListener(OnTogIntroductionChanged);
        Tog_test.onValueChanged.AddListener(OnTogTestChanged);
        //课程信息
        headImage = transform.Find("HeadIamge").GetComponent<RawImage>();
        Nametext = transform.Find("title/name").GetComponent<Text>();
        Debug.Log(Nametext);
        author = transform.Find("title/author").GetComponent<Text>();
        create_time = transform.Find("title/create_time").GetComponent<Text>();

        BigCoursePool = transform.Find("bigsectionPool").GetComponent<SmallPool>();
        samllCoursePool = transform.Find("smallsectionPool").GetComponent<SmallPool>();

        bigCoursePos = transform.Find("ScrollList/ScrollView_All/Viewport/Content");

    }

    public override void OnEnter()
    {
        base.OnEnter();
        // Only big rows are recycled here. The small rows under a reused big row are cleared when
        // that row is filled again in AllCourseList.
        ClearBigListItem(bigCoursePos);
        AllCourseCallBack();
        GetAllCourseList();

    }
    private void AllCourseCallBack()
    {
        Debug.Log("__________________________" + jsonStr);
        JsonData jsonData = JsonMapper.ToObject(jsonStr);
        if (jsonData["data"]["pic_url"] != null)
        {
            headIamgePath = jsonData["data"]["pic_url"].ToString();
        }
        StartCoroutine(LoadTexture(headIamgePath));

        if (jsonData["data"]["name"] != null)
        {
            Nametext.text = jsonData["data"]["name"].ToString();
        }
        if (jsonData["data"]["author"] != null)
        {
            author.text = jsonData["data"]["author"].ToString();
        }
        if (jsonData["data"]["create_time"] != null)
        {
            create_time.text = jsonData["data"]["create_time"].ToString();
        }
        if (jsonData["data"]["id"] != null)
        {
            _IDcourse= jsonData["data"]["id"].ToString();
        }
    }

    IEnumerator LoadTexture(string imgUrl)
    {
        if (imgUrl == null)
        {
            yield break;
        }
        // DownloadHandlerTexture(true) keeps the texture readable. The request gives up after 15
        // seconds and reports that through error.
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        // A network error or an HTTP error status leaves the cover as it was.
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            headImage.texture = imgHandlerTexture.texture;
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
    private void GetAllCourseList()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", facade.playerManager.Token);
        wwwForm.AddField("id", _IDcourse);
        facade.SendPost(url, wwwForm, AllCourseList);

    }

    private void AllCourseList(String callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);
        Debug.Log(jsonData.ToJson() + "拿到的课程列表");
        if (IsSuccess(callback, true, false))
        {
            // data is an array of big sections, and each one carries its own video array of small
            // sections.
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                GameObject bigitem = BigCoursePool.GetObject();
                bigitem.transform.SetParent(bigCoursePos);
                bigitem.SetActive(true);
                BigSectioItem bigSectionItem = bigitem.GetComponent<BigSectioItem>();
                bigSectionItem.enabled = true;
                // The big row also gets the small-section pool along with its entry and the UI
                // manager.
                bigSectionItem.SetData(jsonData["data"][i], uiMng, samllCoursePool);      //传入大节数据，界面管理器
                bigSectionItem.InitOrder();
                bigitem.transform.SetSiblingIndex(i);

                // A pooled big row may still hold small rows from its last use, so those go back
                // to the small pool before new rows are added under smallSectionPos.
                ClearSmallListItem(bigSectionItem.smallSectionPos);   //每一次创建都要进行一次清除
                for (int j = 0; j < jsonData["data"][i]["video"].Count; j++)
                {
                    GameObject smallitem = samllCoursePool.GetObject();
                    smallitem.transform.SetParent(bigSectionItem.smallSectionPos);
                    smallitem.SetActive(true);
                    SmallSectionItem smallSectionItem = smallitem.GetComponent<SmallSectionItem>();
                    smallSectionItem.enabled = true;
                    // Each small row gets its own entry, the raw section_list response and the
                    // course JSON.
                    smallSectionItem.SetData(jsonData["data"][i]["video"][j],uiMng, callback, jsonStr);       //传入小节数据

                    // id, type, jump_data and name of the small section are read as strings and
                    // passed together to InitOrder.
                    string _id = jsonData["data"][i]["video"][j]["id"].ToString();     //小节ID
                    string _type = jsonData["data"][i]["video"][j]["type"].ToString();     //类型
                    string _jump_data = jsonData["data"][i]["video"][j]["jump_data"].ToString();     //访问链接
                    string _name = jsonData["data"][i]["video"][j]["name"].ToString();      //名称
                    smallSectionItem.InitOrder(_id, _type, _jump_data, _name);      //传入小节的ID
                    smallSectionItem.transform.SetSiblingIndex(j);
                }
            }

        }
        else
        {
            Debug.Log(jsonData["message"]);
        }
    }

    /// <summary>
    /// These toggle handlers fire on both on and off; only the toggle switched on pushes its panel.
    /// </summary>
    private void OnTogIntroductionChanged(bool isOn)
    {
        if (!isOn) return;
        uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, jsonStr);
    }
    private void OnTogTestChanged(bool isOn)
    {
        if (!isOn) return;
        Debug.Log("传到的数据为"+jsonStr);
        uiMng.PushPanel(UIPanelType.MyTestPanel,jsonStr);
    }
    private void OnTogTalkChanged(bool isOn)
    {
        uiMng.PushPanel(UIPanelType.MyTestPanel);
    }

    /// <summary>
    /// Fetches a course by id through the facade, then pushes the introduction panel with the
    /// returned data.
    /// </summary>
    private void ShowOrderContent(int id)
    {
        facade.GetCourselByID(id, (Courseldata) =>
        {
            uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, Courseldata);
        });
    }
    /// <summary>
    /// 清空所有存在bigsection中item
    /// </summary>
    /// <param name="listPos"></param>
    private void ClearBigListItem(Transform listPos)
    {
        for (int i = 0; i < listPos.childCount; i++)
        {
            BigCoursePool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 清空所有存在smallsection中item
    /// </summary>
    /// <param name="listPos"></param>
    private void ClearSmallListItem(Transform listPos)
    {
        // Empties one big row's small-section container into the small pool, walking its children
        // by index.
        for (int i = 0; i < listPos.childCount; i++)
        {
            samllCoursePool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }
}
