/*
 * Base class for stacked UI panels. The UI manager drives OnEnter, OnPause, OnResume and OnExit as
 * a panel is pushed, covered, uncovered or popped, and these methods show or hide the panel
 * through its CanvasGroup. Server replies come in as JSON strings. IsSuccess reads their "code"
 * and "message" fields and can show the message to the user. The three Set...Data methods call it
 * first, then cache the raw reply and its "data" node. The UIMng and Facade setters must be
 * assigned before OnEnter runs, because every lifecycle path uses them.
 */
using LitJson;
using UnityEngine;

public class BasePanel : MonoBehaviour
{
    private CanvasGroup group;
    protected UIManager uiMng;
    protected GameFacade facade;

    /// <summary>
    /// Three independent slots, each pairing a raw reply with its parsed "data" node: jsonStr/json,
    /// jsonTitle/json1 and JsonNewPlaye/json2.
    /// </summary>
    protected string jsonStr;
    protected string jsonTitle;
    protected string JsonNewPlaye;
    protected JsonData json;
    protected JsonData json1;
    protected JsonData json2;

    public UIManager UIMng
    {
        set { uiMng = value; }
    }
    public GameFacade Facade
    {
        set { facade = value; }
    }

    /// <summary>
    /// RefreshPage runs before the object is activated. The CanvasGroup is looked up lazily on
    /// first entry, because SetGroupTrue uses it without a null check.
    /// </summary>
    public virtual void OnEnter()
    {
        facade.HideLoading();
        RefreshPage();
        gameObject.SetActive(true);
        if (group == null)
        {
            group = transform.GetComponent<CanvasGroup>();
        }
        SetGroupTrue();
    }

    /// <summary>
    /// The panel is hidden by zero alpha and disabled raycasts rather than deactivation, so its
    /// object and field values stay as they are.
    /// </summary>
    public virtual void OnPause()
    {
        SetGroupFalse();
    }

    public virtual void OnResume()
    {
        SetGroupTrue();
    }

    public virtual void OnExit()
    {
        Debug.Log(gameObject.name + "页面出栈");
        SetGroupFalse();
    }

    protected virtual void RefreshPage()
    {
    }

    /// <summary>
    /// An empty or null reply returns false without parsing. "message" is read before "code" is
    /// checked. Code "1" returns true and code "2" returns false. Any other code also returns true
    /// and shows nothing. For example, {"code":"2","message":"m"} logs m as an error, shows it by
    /// default and yields false.
    /// </summary>
    protected bool IsSuccess(string requestData, bool isShowMessage = true, bool isShowWarn = false)
    {
        facade.HideLoading();
        Debug.Log("<color=red>PageRequestData:</color>" + requestData);
        if (string.IsNullOrEmpty(requestData))
        {
            return false;
        }
        JsonData result = JsonMapper.ToObject(requestData);
        Debug.Log("返回网络的信息++++++" + result["message"].ToString());
        if (result["code"].ToString() == "1")
        {
            string message = result["message"].ToString();
            Debug.Log(message);
            if (isShowMessage)
            {
                uiMng.ShowMessage(message);
            }
            if (isShowWarn)
            {
                uiMng.ShowWarnContent("获取数据为空", null);
            }
            return true;
        }
        if (result["code"].ToString() == "2")
        {
            string message = result["message"].ToString();
            Debug.LogError(message);
            if (isShowMessage)
            {
                uiMng.ShowMessage(message);
            }
            if (isShowWarn)
            {
                uiMng.ShowWarnContent(message, null);
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// The reply is parsed twice: once inside IsSuccess and once here to pull out "data". The
    /// fields change only when the call returns true.
    /// </summary>
    public bool SetJsonData(string jsondata, bool isShowMessage = true)
    {
        if (jsondata != null && IsSuccess(jsondata, isShowMessage, false))
        {
            jsonStr = jsondata;
            json = JsonMapper.ToObject(jsondata)["data"];
            Debug.Log(name + "数据赋值为：" + json.ToJson());
            return true;
        }
        return false;
    }

    public bool SetTitleData(string jsondata, bool isShowMessage = true)
    {
        if (jsondata != null && IsSuccess(jsondata, isShowMessage, false))
        {
            jsonTitle = jsondata;
            json1 = JsonMapper.ToObject(jsondata)["data"];
            Debug.Log(name + "数据赋值为：" + json1.ToJson());
            return true;
        }
        return false;
    }

    public bool SetnewPlayerData(string jsondata, bool isShowMessage = true)
    {
        if (jsondata != null && IsSuccess(jsondata, isShowMessage, false))
        {
            JsonNewPlaye = jsondata;
            json2 = JsonMapper.ToObject(jsondata)["data"];
            Debug.Log(name + "数据赋值为：" + json2.ToJson());
            return true;
        }
        return false;
    }

    /// <summary>
    /// This tolerates a missing group by logging the object name, so it can run before the first
    /// OnEnter has fetched the CanvasGroup.
    /// </summary>
    protected void SetGroupFalse()
    {
        if (group == null)
        {
            Debug.Log(transform.name);
            return;
        }
        group.alpha = 0f;
        group.blocksRaycasts = false;
    }

    protected void SetGroupTrue()
    {
        group.alpha = 1f;
        group.blocksRaycasts = true;
        // Moving the panel to the last sibling draws it above the other panels under the same
        // parent.
        transform.SetAsLastSibling();
    }
}
