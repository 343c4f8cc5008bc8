/*
 * Builds the education and training home panel by finding its buttons, toggles and scroll views
 * through fixed child paths in Awake and wiring each one to an action. Most buttons push another
 * panel through uiMng, two buttons open external web pages, and the personal-center button passes
 * the user's JSON as text. A newbie guide overlay is wired only when GameFacade reports a first
 * open. Its two buttons hide it, and then either jump to the caregiver training panel or write a
 * PlayerPrefs entry. Each of the four scroll views reports its scroll changes to RectValueChanged,
 * along with its own ChooseType and content transform.
 */
using System;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EducationAndTrainingPanel : BasePanel
{
    private Button btn_nurseTraining;       //护士培训
    private Button btn_caregiversTraining;      //护理员培训
    private Button btn_onlineTest;              //在线考试
    private Button btn_myCredits;               //我的学分
    private Button btn_myCourse;                //我的课程
    private Button btn_order;                   //订单
    private Button btn_personalCenter;          //个人中心
    private Toggle tog_collection;
    private Toggle tog_recommend;
    private Toggle tog_information;
    private Toggle tog_video;
    private Button btn_sign;    //签到责
    private InputField input_Search;    //搜搜信息

    /// <summary>
    /// Gates the load block in RectValueChanged; it starts true and is not changed in this class.
    /// </summary>
    private bool isSend = true;

    private GameObject panel_collection;
    private GameObject panel_recommend;
    private GameObject panel_information;
    private GameObject panel_video;

    private Transform collectionListPos;
    private Transform recommendListPos;
    private Transform informationListPos;
    private Transform videoListPos;

    private SmallPool orderPool;

    private ScrollRect collectionRect;
    private ScrollRect recommendRect;
    private ScrollRect informarionRect;
    private ScrollRect videoRect;
    /// <summary>
    /// Set by RectValueChanged on an overscroll, so later scroll events skip the load block while
    /// it stays true.
    /// </summary>
    private bool isLoadingPage;

    private GameObject NewbieGuide;
    private Button But_target;
    private Button But_jump;

    private Button btn_School;
    private Button btn_ObleDex;

    private void Awake()
    {

        // Every Find below uses a fixed hierarchy name. If the prefab renames a child, Find
        // returns null, GetComponent throws, and Awake stops before the remaining listeners are
        // wired.
        btn_School = transform.Find("Scroll View/Viewport/Content/Image").GetComponent<Button>();
        btn_ObleDex= transform.Find("Scroll View/Viewport/Content/Image (1)").GetComponent<Button>();
        // The lambdas read school and obledex when clicked. Field initializers run before Awake,
        // so both strings are already set.
        btn_School.onClick.AddListener(() => {
            Application.OpenURL(school);
        });
        btn_ObleDex.onClick.AddListener(() => {
            Application.OpenURL(obledex);
        });

        NewbieGuide = transform.Find("NewbieGuide").gameObject;
        But_target = transform.Find("NewbieGuide/But_target").GetComponent<Button>();
        But_jump = transform.Find("NewbieGuide/But_jump").GetComponent<Button>();
        // Unity's bool conversion on GameFacade.Instance skips FirstOpen when no instance exists.
        // In that case the overlay is hidden and its buttons get no listeners.
        if (GameFacade.Instance && GameFacade.Instance.FirstOpen())
        {
            But_target.onClick.AddListener(() => {
                NewbieGuide.SetActive(false);
                uiMng.PushPanel(UIPanelType.HuLiYuanTrainingPanel);
            });
            But_jump.onClick.AddListener(() => {
                NewbieGuide.SetActive(false);
                // The jump button stores key "1" with value "1" in PlayerPrefs; the target button
                // leaves PlayerPrefs untouched and instead opens the caregiver panel.
                PlayerPrefs.SetString("1", "1");
            });
        }
        else
        {
            NewbieGuide.SetActive(false);
        }
        // The sign-in button and the credits button both open MyIntegraPanel.
        btn_sign = transform.Find("Search/Btn_Sign in").GetComponent<Button>();
        btn_sign.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.MyIntegraPanel);
        });
        btn_nurseTraining = transform.Find("ListChoose/bg/Button_NurseTraining").GetComponent<Button>();
        btn_caregiversTraining = transform.Find("ListChoose/bg/Button_huliyuanTraining").GetComponent<Button>();
        btn_onlineTest = transform.Find("ListChoose/bg/Button_OnlineTestTraining").GetComponent<Button>();
        btn_myCredits = transform.Find("ListChoose/bg/Button_MyCredits").GetComponent<Button>();
        btn_nurseTraining.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.NurseTrainingPanel);
        });
        btn_caregiversTraining.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.HuLiYuanTrainingPanel);
        });
        btn_onlineTest.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.MyTestPanel);
        });
        btn_myCredits.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.MyIntegraPanel);
        });

        btn_myCourse = transform.Find("Btn_List/Btn_MyCourse").GetComponent<Button>();
        btn_order = transform.Find("Btn_List/Btn_TheOrder").GetComponent<Button>();
        btn_personalCenter = transform.Find("Btn_List/Btn_My").GetComponent<Button>();

        btn_myCourse.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.MyCoursePanel);
        });
        btn_order.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.Order);
        });
        btn_personalCenter.onClick.AddListener(() =>
        {
            // The user data is turned into a JSON string at click time, so the pushed panel gets
            // the state as it is at that moment.
            uiMng.PushPanel(UIPanelType.UserInfo, facade.UserJsonData.ToJson());
        });


        tog_collection = transform.Find("ToggleGroup/bg/Tog_collection").GetComponent<Toggle>();
        tog_collection.onValueChanged.AddListener(OnTogCollectionChanged);
        tog_recommend = transform.Find("ToggleGroup/bg/Tog_recommended").GetComponent<Toggle>();
        tog_recommend.onValueChanged.AddListener(OnTogRecommendChanged);
        tog_information = transform.Find("ToggleGroup/bg/Tog_information").GetComponent<Toggle>();
        tog_information.onValueChanged.AddListener(OnTogInformationChanged);
        tog_video = transform.Find("ToggleGroup/bg/Tog_video").GetComponent<Toggle>();
        tog_video.onValueChanged.AddListener(OnTogVideoChanged);

        panel_collection = transform.Find("ScrollList/ScrollView_Collection").gameObject;
        panel_recommend = transform.Find("ScrollList/ScrollView_Recommed").gameObject;
        panel_information = transform.Find("ScrollList/ScrollView_Information").gameObject;
        panel_video = transform.Find("ScrollList/ScrollView_Video").gameObject;

        // These content transforms are the parents that list rows live under, and each is handed
        // to RectValueChanged as pos.
        collectionListPos = panel_collection.transform.Find("Viewport/Content");
        recommendListPos = panel_recommend.transform.Find("Viewport/Content");
        informationListPos = panel_information.transform.Find("Viewport/Content");
        videoListPos = panel_video.transform.Find("Viewport/Content");

        collectionRect = panel_collection.GetComponent<ScrollRect>();
        // The Vector2 from the event is ignored; RectValueChanged reads the position from the
        // ScrollRect itself.
        collectionRect.onValueChanged.AddListener(v =>
        {
            RectValueChanged(collectionRect, ChooseType.collection, collectionListPos);
        });
        recommendRect = panel_recommend.GetComponent<ScrollRect>();
        recommendRect.onValueChanged.AddListener(v =>
        {
            RectValueChanged(recommendRect, ChooseType.recommed, recommendListPos);
        });
        informarionRect = panel_information.GetComponent<ScrollRect>();
        informarionRect.onValueChanged.AddListener(v =>
        {
            RectValueChanged(informarionRect, ChooseType.information, informationListPos);
        });
        videoRect = panel_video.GetComponent<ScrollRect>();
        videoRect.onValueChanged.AddListener(v =>
        {
            RectValueChanged(videoRect, ChooseType.video, videoListPos);
        });
    }

    /// <summary>
    /// verticalNormalizedPosition drops below 0 only when the content is dragged past its bottom
    /// end. For example, an overscroll to -0.05 with no load running snaps the list back to 0.
    /// isLoadingPage is set before the snap, so scroll events that follow it skip this block.
    /// </summary>
    private void RectValueChanged(ScrollRect rect, ChooseType type, Transform pos)
    {
        if (rect.verticalNormalizedPosition < 0 && !isLoadingPage && isSend)
        {
            isLoadingPage = true;
            rect.verticalNormalizedPosition = 0;
            // Every case is empty, so a bottom pull only clamps the list and sets isLoadingPage.
            switch (type)
            {
                case ChooseType.Default:
                    break;
                case ChooseType.collection:
                    break;
                case ChooseType.recommed:
                    break;
                case ChooseType.information:
                    break;
                case ChooseType.video:
                    break;
                default:
                    break;
            }
        }

    }


    private void OnTogCollectionChanged(bool isOn)
    {

    }

    private void OnTogRecommendChanged(bool isOn)
    {

    }

    private void OnTogInformationChanged(bool isOn)
    {

    }

    private void OnTogVideoChanged(bool isOn)
    {

    }

   /// <summary>
   /// The URL opened by the first image button in the scroll content; obledex below is used by the
   /// second.
   /// </summary>
   String school = "http://www.college.example/";
    String obledex = "http://www.hospital.example/Web100/News/20200129/460.htm";
}
