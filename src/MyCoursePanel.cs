/*
 * Shows the user's course lists. On each entry it hands the old rows back to their pools and then
 * posts two token-based requests: one for joined courses and one for selected courses. Each reply
 * fills its own container from its own pool, and every row gets a click handler that fetches the
 * course by id and opens the course introduction panel. The three bottom buttons push the
 * training, order and user-info panels.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// 挂在在我的课程界面
/// </summary>
public class MyCoursePanel : BasePanel
{

    private Button Btn_EducationAndTraining;//教育与培训按钮
    private Button Btn_TheOrder;//我的订单按钮
    private Button Btn_My;//基本信息按钮

    private Transform myCourseListPos;//列表位置
    private SmallPool myCoursePool;//已购课程对象池

    private SmallPool SelectCoursePool;//选中课程对象池
    private const string url = "app/course/join_list";
    private const string url2 = "app/course/select_list";

    private Transform MyCoursePos;//列表位置
    private Transform selectCoursePos;//选中课程列表位置

    private string isJoin;
    private void Awake()
    {
        //获取教育与培训按钮组价并添加事件
        Btn_EducationAndTraining = transform.Find("Btn_List/Btn_EducationAndTraining").GetComponent<Button>();
        Btn_EducationAndTraining.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);
        });


        //获取我的订单按钮组件并添加事件
        Btn_TheOrder = transform.Find("Btn_List/Btn_TheOrder").GetComponent<Button>();
        Btn_TheOrder.onClick.AddListener(() =>
        {
            uiMng.PushPanel(UIPanelType.Order);
        });

        //获取我的按钮组件并添加事件
        Btn_My = transform.Find("Btn_List/Btn_My").GetComponent<Button>();
        Btn_My.onClick.AddListener(() =>
        {
            // The user-info panel receives the stored user data serialized back into a JSON
            // string.
            uiMng.PushPanel(UIPanelType.UserInfo, facade.UserJsonData.ToJson());
        });

        myCoursePool = transform.Find("PoolPos").GetComponent<SmallPool>();
        //获取刷新课程列表组件
        myCourseListPos = transform.Find("ScrollList/ScrollView_All/Viewport/Content");

        MyCoursePos = transform.Find("MyCourseScrollList/ScrollView_All/Viewport/Content");
        SelectCoursePool = transform.Find("SelectCoursePos").GetComponent<SmallPool>();
        // This resolves the same path as myCourseListPos, the content of ScrollList; joined-course
        // rows go under MyCoursePos in MyCourseScrollList instead.
        selectCoursePos = transform.Find("ScrollList/ScrollView_All/Viewport/Content");
    }

    /// <summary>
    /// 重写父类BasePanel中OnEnter方法
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();//必须要调用父类中的OnEnter方法
        // Rows from the previous visit go back to the pool that created them before the new
        // requests are sent.
        ClearListItem(MyCoursePos);
        ClearSelectionCourseList(selectCoursePos);
        // The two requests are independent, and each callback touches only its own container and
        // pool, so the order of the replies does not matter.
        SelectedCourse();//选中的课程信息
        GetALLCourse();//获取课程状态
    }

    /// <summary>
    /// 请求已购课程列表
    /// </summary>
    private void GetALLCourse()
    {
        //加HTTP请求的时候，所有的参数都要放在Form表单中给服务器传过去
        WWWForm form = new WWWForm();
        form.AddField("token", facade.playerManager.Token);
        form.AddField("type", "2");
        facade.SendPost(url, form, AllCourseCallBack);
    }

    /// <summary>
    /// 获取课程状态的回调
    /// </summary>
    /// <param name="callback"></param>
    private void AllCourseCallBack(string callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);
        Debug.Log("获取课程状态：" + jsonData["message"].ToString());
        Debug.Log(jsonData.ToJson());

        // IsSuccess judges the raw reply text; on failure only the server message is logged and no
        // row is taken from the pool.
        if (IsSuccess(callback))
        {
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                // Each data entry takes a pooled row, moves it under MyCoursePos and activates it;
                // its CourseItem is enabled, given the entry's JSON and wired to ShowMyCourse.
                GameObject obj = myCoursePool.GetObject();
                obj.transform.SetParent(MyCoursePos);
                obj.SetActive(true);

                CourseItem courseItem = obj.GetComponent<CourseItem>();
                courseItem.enabled = true;
                courseItem.SetData(jsonData["data"][i]);
                courseItem.InitOrder(ShowMyCourse, true);

                // SetParent appends the row as the last child, so entry i is moved to position i
                // to keep the display in the server's order, even when other children are still in
                // the container.
                obj.transform.SetSiblingIndex(i);
            }
        }
        else
        {
            Debug.Log(jsonData["message"].ToString());
        }
    }

    /// <summary>
    /// 请求选中的课程信息
    /// </summary>
    private void SelectedCourse()
    {
        //加HTTP请求的时候，所有的参数都要放在Form表单中给服务器传过去
        WWWForm form = new WWWForm();
        form.AddField("token", facade.playerManager.Token);
        form.AddField("type", "2");
        facade.SendPost(url2, form, AllSelectCourse);
    }

    private void AllSelectCourse(string callback)
    {
        JsonData jsonData = JsonMapper.ToObject(callback);
        Debug.Log("获取课程状态：" + jsonData.ToJson());
        // A failed reply returns before any row is taken from SelectCoursePool.
        if (!IsSuccess(callback)) return;
        string id, pic_url, name;

        // Unlike joined rows, a selected row receives only the id, pic_url and name strings of its
        // entry, with ShowSelectCourse as its click handler.
        for (int i = 0; i < jsonData["data"].Count; i++)
        {
            Debug.Log("单条数据为——————" + jsonData["data"][i]["pic_url"].ToJson());

            GameObject obj = SelectCoursePool.GetObject();
            obj.transform.SetParent(selectCoursePos);
            obj.SetActive(true);

            SelectedCourseItem selectedItem = obj.GetComponent<SelectedCourseItem>();
            selectedItem.enabled = true;
            id = jsonData["data"][i]["id"].ToString();
            pic_url = jsonData["data"][i]["pic_url"].ToString();
            name = jsonData["data"][i]["name"].ToString();
            selectedItem.InitOrder(ShowSelectCourse, id, pic_url, name, true);

            obj.transform.SetSiblingIndex(i);
        }

    }

    /// <summary>
    /// 清空已购课程列表
    /// </summary>
    /// <param name="listPos">传入的列表位置</param>
    private void ClearListItem(Transform listPos)
    {
        // Every child of the given container goes to myCoursePool; OnEnter passes MyCoursePos
        // here.
        for (int i = 0; i < listPos.childCount; i++)
        {
            myCoursePool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 清空选中课程列表
    /// </summary>
    /// <param name="listPos"></param>
    private void ClearSelectionCourseList(Transform listPos)
    {
        // This works like ClearListItem, but it returns rows to SelectCoursePool.
        for (int i = 0; i < listPos.childCount; i++)
        {
            SelectCoursePool.RecycleObject(listPos.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// 点击已购课程打开
    /// </summary>
    /// <param name="id"></param>
    private void ShowMyCourse(int id)
    {
        // The panel is pushed only from inside the GetCourselByID callback, and it receives the
        // returned course text.
        facade.GetCourselByID(id, (string Courseldata) =>
        {
            uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, Courseldata);
        });

    }

    /// <summary>
    /// 点击选中课程打开
    /// </summary>
    /// <param name="id"></param>
    private void ShowSelectCourse(int id)
    {
        // Same steps as ShowMyCourse, so both row types open the same introduction panel.
        facade.GetCourselByID(id, (string Courseldata) =>
        {
            uiMng.PushPanel(UIPanelType.CourseIntroductionPanel, Courseldata);
        });
    }
}
