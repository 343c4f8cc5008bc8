/*
 * Drives one collapsible chapter row in a course list: the header shows the chapter name, and its
 * down button toggles a scroll list of the chapter's course rows. Awake caches the child elements
 * by path and records the collapsed height. SetData must run before InitOrder, which reads the
 * stored JSON to set the chapter id and title. Opening sums the heights of the active rows under
 * the content and grows this row by that amount. Closing restores the recorded height and hides
 * the viewport.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using UnityEngine.EventSystems;
public class BigSectioItem : MonoBehaviour
{
    private Text nameTitle;
    /// <summary>
    /// 章节名字
    /// </summary>
    private Text sectionName;
    private Button openVideo;
    private Button playVideo;
    /// <summary>
    /// 章节序列号
    /// </summary>
    public int bigItemID;
    private JsonData courseData;
    public Transform smallSectionPos;
    private RectTransform rectTransform;
    /// <summary>
    ///     初始高度
    /// </summary>
    private float Initheight;
    /// <summary>
    /// 是否打开课程
    /// </summary>
    private bool IsOpencourse;
    /// <summary>
    /// 课程列表高度
    /// </summary>
    private RectTransform ScrollListHeight;
    /// <summary>
    /// 课程列表
    /// </summary>
    private ScrollRect CourseScroll;
    /// <summary>
    /// 课程高度
    /// </summary>
    private float CourseHeight;

    /// <summary>
    /// 课程列表的视口
    /// </summary>
    private RectTransform Viewport;

    /// <summary>
    /// 课程列表的视口 透明度
    /// </summary>
    private CanvasGroup Viewportgrop;
    UIManager _uIManager;
    SmallPool smallPool;

    private void Awake()
    {
        rectTransform = this.transform.GetComponent<RectTransform>();
        // Read once here, before any expansion. OpenSmallList restores exactly this value on
        // collapse.
        Initheight = rectTransform.rect.height;
        nameTitle = this.transform.Find("Name").GetComponent<Text>();
        openVideo = this.transform.Find("btn_down").GetComponent<Button>();
        openVideo.onClick.AddListener(OpenSmallList);
        smallSectionPos = this.transform.Find("ScrollList/ScrollView_All/Viewport/Content");
        ScrollListHeight = this.transform.Find("ScrollList").GetComponent<RectTransform>();
        CourseScroll = this.transform.Find("ScrollList/ScrollView_All").GetComponent<ScrollRect>();
        Viewport = this.transform.Find("ScrollList/ScrollView_All/Viewport").GetComponent<RectTransform>();
        Viewportgrop = Viewport.GetComponent<CanvasGroup>();
        // The viewport starts invisible, and only its alpha changes, so the course rows stay in
        // the hierarchy and keep their layout while collapsed.
        Viewportgrop.alpha = 0;
        // The viewport height is the screen height divided by 2.11; for example, 1920 px gives
        // about 910.
        Viewport.sizeDelta = new Vector2(Viewport.rect.width, Screen.height / 2.11f);
    }
    /// <summary>
    /// 设置章节数据
    /// </summary>
    /// <param name="json"></param>
    public void SetData(JsonData json, UIManager uIManager, SmallPool Pool)
    {
        courseData = json;
        _uIManager = uIManager;
        smallPool = Pool;
    }
    /// <summary>
    /// 打开章视频和课程
    /// </summary>
    private void OpenSmallList()
    {
        // Each click flips the state, so the same button both expands and collapses.
        IsOpencourse = !IsOpencourse;
        if (IsOpencourse)
        {
            Viewportgrop.alpha = 1;
            RefreshScrollHeight();
            // Example: with a collapsed height of 120 and two active rows of 200 each, the scroll
            // list becomes 400 tall and this row becomes 520.
            rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, ScrollListHeight.rect.height + rectTransform.rect.height);

            Viewport.sizeDelta = new Vector2(Viewport.rect.width, Screen.height / 2.11f);

        }
        else
        {
            Viewportgrop.alpha = 0;
            // RefreshScrollHeight adds onto CourseHeight, so clearing it here keeps the next
            // expansion from stacking on the old total.
            CourseHeight = 0;
            rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, this.Initheight);
            Viewport.sizeDelta = new Vector2(Viewport.rect.width, 0);

        }
    }

    public void InitOrder()
    {
        if (courseData["id"] != null)
            bigItemID = int.Parse(courseData["id"].ToString());
        if (courseData["name"] != null)
            nameTitle.text = "   " + courseData["name"].ToString();

    }
    private void RefreshScrollHeight()
    {
        // Inactive rows are skipped, so hidden courses take no space in the summed height.
        for (int i = 0; i < CourseScroll.content.transform.childCount; i++)
        {
            if (CourseScroll.content.transform.GetChild(i).gameObject.activeSelf)
            {
                CourseHeight += CourseScroll.content.transform.GetChild(i).GetComponent<RectTransform>().rect.height;
            }
        }
        ScrollListHeight.sizeDelta = new Vector2(0, CourseHeight);
        // The content gets a fixed width of 1080 along with the summed height.
        smallSectionPos.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, CourseHeight);
    }

}
