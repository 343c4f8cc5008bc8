/*
 * Runs the order list screen: three tabs (all, unfinished, finished) each own a scroll view whose
 * Content is filled with pooled OrderItem objects built from paged facade.UserGetOrder replies.
 * Each tab keeps its own next-page counter. Switching a tab on clears that list and reloads it
 * from the start, while pulling a list past its bottom requests the next page.
 * InstantiateItemToListPos turns the current reply into items, returns the next page number and
 * clears isSend once the last page arrives, which stops scroll loading until ClearListItem sets it
 * again. Entering the panel also fetches the nurse qualification status and shows or hides the
 * Attestation banner from it.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 订单界面
/// </summary>
public class OrderPanel : BasePanel
{
    //标签文字
    private int allCount = 0;
    private int workingCount = 0;
    private int doneCount = 0;

    //设置界面边界
    private RectTransform searchTra;//查找区
    private RectTransform toggleTra;//切换区
    private RectTransform listTra;//订单列表区

    //界面按钮
    private Button btn_Education;//跳转到教育培训界面
    private Button btn_MyCourse;//跳转到我的课程界面
    private Button btn_UserInfo;//用户信息按钮
    private Button btn_Attestation;//认证按钮

    private Toggle tog_All;//切换查看全部的开关
    private Toggle tog_Working;//切换查看未完成的开关
    private Toggle tog_Done;//切换查看已完成的开关
    private InputField input_Search;//搜索输入栏

    //切换到不同列表界面
    private GameObject panel_All;//全部页面
    private GameObject panel_Working;//未完成页面
    private GameObject panel_Done;//已完成页面

    //设置初始列表父物体位置
    private Transform allListPos;
    private Transform workingListPos;
    private Transform doneListPos;
    private Text text;//订单界面的护士执业资格认证的文字说明
    private GameObject Attestation;
    /// <summary>
    /// Source of the OrderItem objects: InstantiateItemToListPos takes objects out of it, and
    /// ClearListItem hands list children back to it.
    /// </summary>
    private SmallPool orderPool;// 对象池，用于控制缓存池

    //设置列表的滚动视图
    private ScrollRect allRect;
    private ScrollRect workingRect;
    private ScrollRect doneRect;

    /// <summary>
    /// Set when a scroll-triggered request goes out and cleared 0.2 seconds after its reply, so the
    /// many scroll events fired during one request send only one request.
    /// </summary>
    private bool isLoadingPage= false;//判断能否请求新列表内容/

    /// <summary>
    /// Every child is found by a fixed hierarchy path, so renaming or moving a child in the prefab
    /// makes Find return null and the GetComponent call after it throws.
    /// </summary>
    private void Awake()
    {
        Attestation= transform.Find("Attestation").gameObject;
        text= transform.Find("Attestation/Text").GetComponent<Text>();
        btn_Attestation= transform.Find("Attestation/btn_Attestation").GetComponent<Button>();//认证按钮
        //获取边界并且进行适配设置偏移位置
        searchTra = transform.Find("Search").GetComponent<RectTransform>();
        toggleTra = transform.Find("ToggleGroup").GetComponent<RectTransform>();
        listTra = transform.Find("ScrollList").GetComponent<RectTransform>();
        //获取列表界面
        panel_All = transform.Find("ScrollList/ScrollView_All").gameObject;
        panel_Working = transform.Find("ScrollList/ScrollView_Working").gameObject;
        panel_Done = transform.Find("ScrollList/ScrollView_Done").gameObject;
        //获取列表生成位置
        allListPos = panel_All.transform.Find("Viewport/Content");
        workingListPos = panel_Working.transform.Find("Viewport/Content");
        doneListPos = panel_Done.transform.Find("Viewport/Content");

        //设置按钮有点击事件
        btn_Education = transform.Find("Btn_List/Btn_EducationAndTraining").GetComponent<Button>();//教育培训按钮
        btn_Education.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);
        });
        btn_MyCourse = transform.Find("Btn_List/Btn_MyCourse").GetComponent<Button>();//我的课程
        btn_MyCourse.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.MyCoursePanel);
        });
        btn_UserInfo = transform.Find("Btn_List/Btn_My").GetComponent<Button>();//用户信持界面
        btn_UserInfo.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.UserInfo, facade.UserJsonData.ToJson());
        });

        btn_Attestation.onClick.AddListener(() => { uiMng.PushPanel(UIPanelType.NurseQualificationPanel); });//认证按钮到资格界面
        //获取切换界面按钮
        tog_All = transform.Find("ToggleGroup/bg/Tog_All").GetComponent<Toggle>();//跳转到全部订单显示界面
        tog_All.onValueChanged.AddListener(OnTogAllChanged);
        tog_Working = transform.Find("ToggleGroup/bg/Tog_Working").GetComponent<Toggle>();//跳转到未完成订单显示界面
        tog_Working.onValueChanged.AddListener(OnTogWorkingChanged);
        tog_Done = transform.Find("ToggleGroup/bg/Tog_Done").GetComponent<Toggle>();//跳转到已完成订单显示界面
        tog_Done.onValueChanged.AddListener(OnTogDoneChanged);

        orderPool = transform.Find("PoolPos").GetComponent<SmallPool>();

        input_Search = transform.Find("Search/InputField").GetComponent<InputField>();//输入搜索
        input_Search.onEndEdit.AddListener(SearchInputEndEdit);

        allRect = panel_All.GetComponent<ScrollRect>();
        // Each scroll view passes its own rect, query type and Content transform, so one handler
        // serves all three tabs.
        allRect.onValueChanged.AddListener(v => RectValueChanged(allRect, QueryOrderType.allorder, allListPos));//刷洗全部订单显示界面

        workingRect = panel_Working.GetComponent<ScrollRect>();
        workingRect.onValueChanged.AddListener(v => RectValueChanged(workingRect, QueryOrderType.working, workingListPos));//刷新未完成订单显示界面

        doneRect = panel_Done.GetComponent<ScrollRect>();
        doneRect.onValueChanged.AddListener(v => RectValueChanged(doneRect, QueryOrderType.overorder, doneListPos));//刷新已完成订单界面
    }

    /// <summary>
    /// 列表下滑增加内容
    /// </summary>
    /// <param name="rect">什么类型的页面</param>
    /// <param name="type">什么模式的页面</param>
    /// <param name="pos">列表父物体的位置</param>
    private void RectValueChanged(ScrollRect rect, QueryOrderType type, Transform pos)
    {
        //判断消息状态没有重复
        if (rect.verticalNormalizedPosition < 0 && !isLoadingPage&&isSend)
        {

            // This branch runs only when the view is pulled past the bottom (normalized position
            // below 0), no page request is pending and the last page has not been reached yet.
            // Setting the position to 0 then holds the view at its bottom edge while the request
            // runs.
            isLoadingPage = true;
            rect.verticalNormalizedPosition = 0;
            switch (type)
            {
                // The all tab queries with QueryOrderType.Default, while the other two tabs pass
                // their own type. Each call sends the tab's stored next page and replaces that
                // counter with the new next page on a reply with data.
                case QueryOrderType.allorder:
                    facade.UserGetOrder(QueryOrderType.Default, null,
                        (jsondata =>
                        {
                            if (SetJsonData(jsondata, true))
                            {
                                allCount = InstantiateItemToListPos(pos);
                            }
                            // The lock is released after the delay whether or not the reply held
                            // data, so an empty reply does not block later scroll requests.
                            StartCoroutine(Wait(.2f, () => { isLoadingPage = false; }));
                        }), allCount);
                    break;
                case QueryOrderType.working:
                    facade.UserGetOrder(QueryOrderType.working, null,
                        (jsondata =>
                        {
                            if (SetJsonData(jsondata, true))
                            {
                                workingCount = InstantiateItemToListPos(pos);
                            }
                            StartCoroutine(Wait(.2f, () => { isLoadingPage = false; }));
                        }), workingCount);
                    break;
                case QueryOrderType.overorder:
                    facade.UserGetOrder(QueryOrderType.overorder, null,
                        (jsondata =>
                        {
                            if (SetJsonData(jsondata, true))
                            {
                                doneCount = InstantiateItemToListPos(pos);
                            }
                            StartCoroutine(Wait(.2f, () => { isLoadingPage = false; }));
                        }), doneCount);
                    break;
            }
        }
    }
    /// <summary>
    /// Coroutine that waits the given number of seconds in scaled game time and then invokes the
    /// action once.
    /// </summary>
    IEnumerator Wait(float waittingTime,UnityAction action)
    {
        yield return new WaitForSeconds(waittingTime);
        action();
    }

    /// <summary>
    /// Shared by all three tabs: InstantiateItemToListPos sets it false when tp equals cp, and
    /// ClearListItem sets it back to true.
    /// </summary>
    private bool isSend = true;
    /// <summary>
    /// Refreshes the attestation banner and the nurse plan, then rebuilds only the all list. The
    /// other two lists keep their items until their toggles are switched on.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        ReturnRZStatus();//进入界面会返回认证状态
        facade.UserGetNursePlan();
        ClearListItem(allListPos);
        //重新请求第一页，json可能已是后面的页或其他标签的数据
        facade.UserGetOrder(QueryOrderType.Default, null, (jsondata =>
        {
            if (SetJsonData(jsondata, true))
            {
                allCount = InstantiateItemToListPos(allListPos);
                Debug.Log("下一页为" + allCount);
            }
        }), 1);
    }
    /// <summary>
    /// On returning to this panel, the all list is cleared and its counter zeroed before page 1 is
    /// requested. The reply's next page is then added to that zero, which gives the same value as
    /// assigning it.
    /// </summary>
    public override void OnResume()
    {
        base.OnResume();
        ClearListItem(allListPos);
        allCount = 0;
        facade.UserGetOrder(QueryOrderType.Default, null, (jsondata =>
        {
            if (SetJsonData(jsondata, true))
            {
                var nextPage = InstantiateItemToListPos(allListPos);
                allCount = allCount + nextPage;
            }
        }), 1);
    }

    /// <summary>
    /// Relative endpoint posted by ReturnRZStatus. ReturnIsOK reads the data field of its reply.
    /// </summary>
    string attendStatusUrl = "app/attend/attend_status";

    /// <summary>
    /// 刷新
    /// </summary>
    protected override void RefreshPage()
    {
        base.RefreshPage();
    }

    /// <summary>
    /// 输入查询
    /// </summary>
    /// <param name="searchContent"></param>
    private void SearchInputEndEdit(string searchContent)
    {
        // An empty submission, such as ending the edit without typing, sends no request and leaves
        // the field untouched.
        if (string.IsNullOrEmpty(searchContent))
            return;
        Debug.Log("输入查询内容：" + searchContent);
        // Searches always use the Default type and page 1. A successful reply is passed unchanged
        // to the SearchResult panel and is not shown in this list.
        facade.UserGetOrder(QueryOrderType.Default, searchContent,
            (str =>
            {
                if (IsSuccess(str, true, false))
                {
                    uiMng.PushPanel(UIPanelType.SearchResult, str);
                }                
            }), 1);
        // The field is cleared as soon as the request is sent. The callback does not read it; it
        // only uses the reply string.
        input_Search.text = string.Empty;
    }
    /// <summary>
    /// 根据当前数据生成订单列表项
    /// </summary>
    /// <param name="ListPos">列表父物体的位置</param>
    /// <returns>下一页页码</returns>
    public int InstantiateItemToListPos(Transform ListPos)
    {
        Debug.Log("拿到的数据为————————————————————————" + json.ToJson());
        // Reads the panel's json data, which every caller fills with SetJsonData just before this
        // call. An empty object creates no items and returns 0, and that 0 becomes the caller's
        // page counter.
        if (json.Count == 0)
        {
            return 0;
        }
        Debug.Log(json["datalist"].Count + "___---------------");
        // Both tp and cp are read from the page object of the reply, and int.Parse throws if
        // either is not an integer string.
        int tp = int.Parse(json["page"]["tp"].ToString());
        int cp = int.Parse(json["page"]["cp"].ToString());

        for (int i = 0; i < json["datalist"].Count; i++)
        {
            // Each datalist entry takes an object from the pool, fills it and appends it as the
            // last child. Items therefore keep the server order, and later pages land below
            // earlier ones. InitOrder receives ShowOrderContent as the callback that opens the
            // order details.
            GameObject gamObj = orderPool.GetObject();
            OrderItem item = gamObj.GetComponent<OrderItem>();
            item.SetData(json["datalist"][i]);
            item.InitOrder(ShowOrderContent, true);
            gamObj.transform.SetParent(ListPos);
            gamObj.transform.SetAsLastSibling();
            gamObj.SetActive(true);
        }
        // Example: with tp 3 and cp 2, isSend stays true and 3 is returned for the next scroll
        // request. With tp 3 and cp 3, isSend becomes false, the no-more marker is appended and 4
        // is returned, but no request is made while isSend stays false.
        isSend = tp != cp;
        if (tp == cp)
        {
            Debug.Log("生成无更多消息");
            //先回收，再放到列表末尾
            facade.RecycleNoMoreContent();
            facade.GetNoMoreContent(ListPos);
        }
        return cp + 1;
    }

    private void OnUserInfoClick()
    {
        uiMng.PushPanel(UIPanelType.UserInfo, facade.UserJsonData.ToJson());
    }
    private void OnOrderClick()
    {

    }
    private void OnDialogueClick()
    {
        uiMng.PushPanel(UIPanelType.Dialogue);
    }

    /// <summary>
    /// 切换到全部界面时，添加监听
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogAllChanged(bool isOn)
    {
        // Only the toggle being switched on reacts. The toggle switched off in the same group also
        // fires, with false, and returns here.
        if (!isOn)
            return;
        //无更多内容回收
        facade.RecycleNoMoreContent();
        //进入界面清空列表生成下面内容
        ClearListItem(allListPos);
        //请求全部数据列表
        allCount = 0;
        // The counter was just set to 0, so 0 is the page argument. On a reply with data, the
        // counter becomes the next page and any scroll lock left by an earlier request is
        // released.
        facade.UserGetOrder(QueryOrderType.Default, null,
            (jsondata =>
            {
                //json数据不为空
                if (SetJsonData(jsondata, true))
                {
                    allCount = InstantiateItemToListPos(allListPos);
                    isLoadingPage = false;
                }
            }), allCount);
        // The panel is shown at once, before the reply arrives, so the emptied list is visible
        // while the request is pending.
        SetPanelEnable(panel_All);
    }
    /// <summary>
    /// 切换到未完成界面时，添加监听
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogWorkingChanged(bool isOn)
    {
        if (!isOn)
            return;
        //无更多内容回收
        facade.RecycleNoMoreContent();
        //进入界面时情况列表生成下面内容
        ClearListItem(workingListPos);
        //请求工作中列表数据
        workingCount = 0;
        // Same sequence as the all tab, using the working type, counter and Content.
        facade.UserGetOrder(QueryOrderType.working, null,
            (jsondata =>
            {
                //json数据不为空
                if (SetJsonData(jsondata, true))
                {
                    workingCount = InstantiateItemToListPos(workingListPos);
                    isLoadingPage = false;
                }
            }), workingCount);
        SetPanelEnable(panel_Working);
    }
    /// <summary>
    /// 切换到已完成界面时，添加监听
    /// </summary>
    /// <param name="isOn"></param>
    private void OnTogDoneChanged(bool isOn)
    {
        if (!isOn)
            return;
        //无更多内容回收
        facade.RecycleNoMoreContent();
        //进入界面时情况列表生成下面内容
        ClearListItem(doneListPos);
        //请求已接单数据列表
        doneCount = 0;
        // Same sequence as the all tab, using the overorder type and the done counter and Content.
        facade.UserGetOrder(QueryOrderType.overorder, null,
            (jsondata =>
            {
                //json数据不为空
                if (SetJsonData(jsondata, true))
                {
                    doneCount = InstantiateItemToListPos(doneListPos);
                    isLoadingPage = false;
                }
            }), doneCount);
        SetPanelEnable(panel_Done);
    }

    /// <summary>
    /// 修改三个界面是否可见
    /// </summary>
    /// <param name="enablePanel"></param>
    private void SetPanelEnable(GameObject enablePanel)
    {
        // Hiding all three first lets the call work whichever panel was active, and it leaves
        // exactly one of them visible.
        panel_All.SetActive(false);
        panel_Working.SetActive(false);
        panel_Done.SetActive(false);
        enablePanel.SetActive(true);
    }

    //清除界面子物体
    private void ClearListItem(Transform listPos)
    {
        // Set here so that a list reloaded from the start can load more pages by scrolling, even
        // if an earlier list reached its last page.
        isSend = true;
        for (int i = 0; i < listPos.childCount; i++)
        {
            orderPool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }
    //显示订单详情界面
    private void ShowOrderContent(int id)
    {
        // Fetches the full order by its id and pushes the OrderInfo panel with the returned data.
        // The list itself is not changed.
        facade.UserGetOrderByID(id,
            (orderdata =>
            {
                uiMng.PushPanel(UIPanelType.OrderInfo, orderdata);               
            }));
    }
    void ReturnRZStatus()
    {
        // Posts the user id saved under the kuID key at login, with ReturnIsOK as the reply
        // handler.
        WWWForm form = new WWWForm();
        string kuID = PlayerPrefs.GetString("kuID");
        form.AddField("id", kuID);
        facade.SendPost(attendStatusUrl, form, ReturnIsOK);//返回认证状态
    }

    /// <summary>
    /// Parses the reply with LitJson. A reply that is not valid JSON throws here, after the loading
    /// indicator is hidden and before any banner change.
    /// </summary>
    private void ReturnIsOK(string callback)
    {
        uiMng.HideLoading();
        JsonData result = JsonMapper.ToObject(callback);
        // The data value selects the banner state. A value of 1 shows the prompt with a clickable
        // button, 2 shows the pending text and hides the button, and 3 hides the whole banner. Any
        // other value only leaves the button shown.
        if (result["data"] != null)
        {
            // The button is shown first so that state 1 starts with a visible button even after an
            // earlier state 2 reply hid it.
            btn_Attestation.gameObject.SetActive(true);
            //未认证时
            if (result["data"].ToString() == "1")
            {
                uiMng.HideLoading();
                Attestation.SetActive(true);
                text.text = "想要接单需要护理资格认证";
                btn_Attestation.interactable = true;
            }
           //已经提交，审核中
            if (result["data"].ToString() == "2")
            {
                uiMng.HideLoading();
                Attestation.SetActive(true);
                Debug.Log("审核中");
                text.text = "认证信息审核中，请耐心等待";
                btn_Attestation.gameObject.SetActive(false);
            } 
            //已审核
            if (result["data"].ToString() == "3")
            {
                uiMng.HideLoading();
                text.text = "审核通过";
                Attestation.SetActive(false);
            } 
        }
    }
}
