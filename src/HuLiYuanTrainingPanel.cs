/*
 * Lists caregiver training courses, rebuilding the list from pooled rows each time the panel is
 * entered. OnEnter first returns existing rows to the pool, then posts a course_list request with
 * the player token and type "2". The callback takes one row from SmallPool per entry in
 * data.datalist, parents it under the scroll content and gives it the entry JSON plus
 * ShowOrderContent. ShowOrderContent fetches a course by id and pushes the introduction panel.
 * Awake must run before OnEnter because it finds the pool and the content transform that both
 * steps use.
 */
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class HuLiYuanTrainingPanel : BasePanel
{
    //返回按钮
    private Button btn_return;
    //请求接口
    private const string url = "app/course/course_list";
    //课程池子
    private SmallPool myCoursePool;

    //所有课程列表位置
    private Transform allCoursePos;
    //刷新请求状态

    private bool isSend = true;

    //新手引导
    private GameObject NewbieGuide;
    //新手引导1
    private Button But_target;
    //新手引导2
    private Button But_jump;


    /// <summary>
    /// Rows are cleared before the request goes out, so a second visit does not add the new rows
    /// after the old ones. The new rows arrive later through AllCourseCallBack.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        ClearListItem(allCoursePos);
        GetALLCourse();
    }

    private void Awake()
    {
        NewbieGuide = transform.Find("NewbieGuideImage").gameObject;
        But_target = transform.Find("NewbieGuideImage/But_target").GetComponent<Button>();
        But_jump = transform.Find("NewbieGuideImage/Image/But_jump").GetComponent<Button>();
        // When FirstOpen is false the overlay is hidden and its two buttons are never wired.
        if (GameFacade.Instance.FirstOpen())
        {
            But_target.onClick.AddListener(() =>
            {
                Debug.Log("获取目标");
                NewbieGuide.SetActive(false);
                // The target button loads course 2 through the facade and pushes the introduction
                // panel with the data it returns.
                facade.GetCourselByID(2, (Courseldata) =>
                {
                    uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, Courseldata);
                });
            });
            But_jump.onClick.AddListener(() =>
            {
                NewbieGuide.SetActive(false);
                PlayerPrefs.SetString("1", "1");
            });
        }
        else
        {
            NewbieGuide.SetActive(false);
        }
        btn_return = transform.Find("title/Return").GetComponent<Button>();
        btn_return.onClick.AddListener(() =>
        {
            // Return pushes the education panel rather than popping this one.
            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);
        });
        myCoursePool = transform.Find("myCoursePool").GetComponent<SmallPool>();
        allCoursePos = transform.Find("ScrollList/ScrollView_All/Viewport/Content");
    }

    private void GetALLCourse()
    {
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("token", facade.playerManager.Token);
        wwwForm.AddField("type", "2");
        facade.SendPost(url, wwwForm, this.AllCourseCallBack);
    }

    private void AllCourseCallBack(String callback)
    {
        // The response is parsed before IsSuccess so the message can be logged in both branches;
        // IsSuccess itself is given the raw string.
        JsonData jsonData = JsonMapper.ToObject(callback);
        Debug.Log($@"获取课程状态：{jsonData["message"]}");
        Debug.Log(jsonData.ToJson());
        if (IsSuccess(callback, true, false))
        {

            Debug.Log("返回的CODE__________" + jsonData["code"]);
            // One row per datalist entry. SetData must come before InitOrder, because InitOrder
            // reads the JSON stored by SetData. SetSiblingIndex(i) puts the rows in response order
            // under the content.
            for (int i = 0; i < jsonData["data"]["datalist"].Count; i++)
            {
                GameObject item = myCoursePool.GetObject();
                item.transform.SetParent(allCoursePos);
                item.SetActive(true);
                MyCourseItem courseItem = item.GetComponent<MyCourseItem>();
                courseItem.enabled = true;
                courseItem.SetData(jsonData["data"]["datalist"][i]);
                courseItem.InitOrder(ShowOrderContent);
                item.transform.SetSiblingIndex(i);
            }
        }
        else
        {
            Debug.Log(jsonData["message"]);
        }
    }

    /// <summary>
    /// Row click handler: receives the course id from a MyCourseItem and opens that course's
    /// introduction once the facade returns its data.
    /// </summary>
    private void ShowOrderContent(int id)
    {
        facade.GetCourselByID(id, (Courseldata) =>
            {
                uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, Courseldata);
            });
    }

    /// <summary>
    /// 清空所有存在list中item
    /// </summary>
    /// <param name="listPos"></param>
    private void ClearListItem(Transform listPos)
    {
        // Walks the content's children by index and hands each one to RecycleObject.
        for (int i = 0; i < listPos.childCount; i++)
        {
            myCoursePool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }
}
