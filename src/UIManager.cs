/*
 * Loads each UI panel prefab once under the scene canvas and caches it, then keeps a stack whose
 * top panel is the one in front: pushing pauses the old top, and popping resumes the new one. The
 * message, loading and picture panels are entered once in OnInit. They hand themselves back
 * through InjectMsgPanel, InitLoadingPanel and InitTexturePanel, so the Show and Hide helpers work
 * through those stored references. Updata runs every frame and also drives a single resend
 * countdown on a Text, which StartCodeTime turns into a button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 面板管理：加载面板、面板栈、提示/加载/图片/确认框、验证码倒计时
/// </summary>
public class UIManager : BaseManager
{
    private Transform canvasTransform;
    /// <summary>
    /// One instance per type, added by GetPanel and never removed, so every later use of a type
    /// reuses the same object.
    /// </summary>
    private Dictionary<UIPanelType, BasePanel> panelDict = new Dictionary<UIPanelType, BasePanel>();
    /// <summary>
    /// Every entry below the top has had OnPause called when something was pushed over it.
    /// </summary>
    private Stack<BasePanel> panelStack = new Stack<BasePanel>();

    private MessagePanel msgPanel;
    private LoadingPanel loadingPanel;
    private TextureContentPanel texturePanel;

    //验证码倒计时
    private Text codeText;
    private UnityAction codeAction;
    private float codeTime;
    private bool isCodeTime;

    public string TempPhoneNumber { get; set; }
    public string TempPassword { get; set; }
    public string TempCode { get; set; }

    /// <summary>
    /// 画布高度
    /// </summary>
    public float TotalHeight
    {
        get { return CanvasTransform.GetComponent<RectTransform>().sizeDelta.y; }
    }
    /// <summary>
    /// 状态栏高度，隐藏时为0
    /// </summary>
    public float BarHeight
    {
        get { return facade.states == ApplicationChrome.States.Hidden ? 0f : 72f; }
    }

    private Transform CanvasTransform
    {
        get
        {
            if (canvasTransform == null)
            {
                // The canvas is looked up by object name. Unity's null check also treats a
                // destroyed canvas as null, so the lookup runs again after the scene changes.
                canvasTransform = GameObject.Find("Canvas").transform;
            }
            return canvasTransform;
        }
    }

    public UIManager(GameFacade facade) : base(facade)
    {
    }

    /// <summary>
    /// 提示、加载、图片面板进入后自己注册，不入栈
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        // The texture panel's reference is set during its own OnEnter, so these calls must run
        // before texturePanel is used below; otherwise that field would still be null.
        GetPanel(UIPanelType.Message).OnEnter();
        GetPanel(UIPanelType.Loading).OnEnter();
        GetPanel(UIPanelType.TextureContent).OnEnter();
        HideLoading();
        texturePanel.gameObject.SetActive(false);
    }

    public override void Updata()
    {
        base.Updata();
        if (!isCodeTime)
        {
            return;
        }
        codeTime -= Time.deltaTime;
        if (codeTime > 0)
        {
            // The number is rounded up, so 59.2 s left shows 60 and 0.3 s shows 1; the text never
            // reads 0 while counting.
            codeText.text = (int)System.Math.Ceiling(codeTime) + "秒后重新发送";
        }
        else
        {
            isCodeTime = false;
            codeText.text = "重新发送";
            // StartCodeTime has already made sure the text carries a Button, so this lookup finds
            // it.
            codeText.GetComponent<Button>().interactable = true;
        }
    }

    #region 面板栈
    /// <summary>
    /// Optional data reaches the panel before OnEnter, so it is in place when the panel shows.
    /// GetPanel returns the cached instance, so pushing a type already on the stack pushes the same
    /// object a second time.
    /// </summary>
    public void PushPanel(UIPanelType panelType, string json = null, string title = null, string newPlayer = null)
    {
        if (panelStack.Count > 0)
        {
            panelStack.Peek().OnPause();
        }
        BasePanel panel = GetPanel(panelType);
        if (json != null)
        {
            panel.SetJsonData(json);
        }
        if (title != null)
        {
            panel.SetTitleData(title);
        }
        if (newPlayer != null)
        {
            panel.SetnewPlayerData(newPlayer);
        }
        panel.OnEnter();
        panelStack.Push(panel);
    }

    public void PopPanel()
    {
        if (panelStack.Count <= 0)
        {
            return;
        }
        // The top panel exits first, then the one beneath it, if there is one, is resumed.
        panelStack.Pop().OnExit();
        if (panelStack.Count <= 0)
        {
            return;
        }
        panelStack.Peek().OnResume();
    }

    /// <summary>
    /// 栈里最多剩一个面板
    /// </summary>
    public bool GetLastPanelType()
    {
        return panelStack.Count <= 1;
    }

    /// <summary>
    /// 每种面板只从 Resources/UIPanel 加载一次，生成在 Canvas 下
    /// </summary>
    private BasePanel GetPanel(UIPanelType panelType)
    {
        BasePanel panel;
        if (!panelDict.TryGetValue(panelType, out panel))
        {
            GameObject prefab = Resources.Load("UIPanel/" + panelType.ToString()) as GameObject;
            GameObject instPanel = GameObject.Instantiate(prefab, CanvasTransform);
            panel = instPanel.GetComponent<BasePanel>();
            // These are set before the panel is returned, so the panel's own handlers can call
            // back into the manager and the facade.
            panel.UIMng = this;
            panel.Facade = facade;
            panelDict.Add(panelType, panel);
        }
        return panel;
    }
    #endregion

    #region 提示、加载、图片、确认框
    public void InjectMsgPanel(MessagePanel msgPanel)
    {
        this.msgPanel = msgPanel;
    }
    public void InitLoadingPanel(LoadingPanel loadingPanel)
    {
        this.loadingPanel = loadingPanel;
    }
    public void InitTexturePanel(TextureContentPanel texturePanel)
    {
        this.texturePanel = texturePanel;
    }

    public void ShowMessage(string msg)
    {
        if (msgPanel == null)
        {
            // Until the message panel has registered itself, the text only goes to the log.
            Debug.Log("无法显示提示信息：" + msg);
            return;
        }
        msgPanel.ShowMessage(msg);
    }

    public void ShowLoading()
    {
        if (loadingPanel != null)
        {
            loadingPanel.Show();
        }
    }
    public void HideLoading()
    {
        if (loadingPanel != null)
        {
            loadingPanel.Hide();
        }
    }

    public void ShowTextureContent(Texture2D texture)
    {
        if (texturePanel != null)
        {
            texturePanel.SetTexture(texture);
        }
    }

    /// <summary>
    /// 确认框：确定执行action并关闭，取消只关闭
    /// </summary>
    public void ShowWarnContent(string msg, UnityAction action = null)
    {
        WarnPanel warnPanel = (WarnPanel)GetPanel(UIPanelType.Warn);
        warnPanel.SetContent(msg, action);
        PushPanel(UIPanelType.Warn);
    }
    #endregion

    #region 验证码倒计时
    /// <summary>
    /// 文本倒数60秒，到0后点击文本执行action并重新倒数
    /// </summary>
    public void StartCodeTime(Text text, UnityAction action)
    {
        codeText = text;
        codeAction = action;
        //文本上没有按钮时加一个，倒计时结束后点击文本重新发送
        Button btn = text.GetComponent<Button>();
        if (btn == null)
        {
            btn = text.gameObject.AddComponent<Button>();
        }
        // Clearing first keeps a single listener; each click restarts the countdown through this
        // method, which would otherwise add another.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(OnCodeTextClick);
        btn.interactable = false;
        codeTime = 60;
        isCodeTime = true;
        codeText.text = "60秒后重新发送";
    }

    public void StopCodeTime()
    {
        // This only halts Updata: the text keeps its last number and the button stays disabled.
        isCodeTime = false;
    }

    private void OnCodeTextClick()
    {
        if (codeAction != null)
        {
            codeAction();
        }
        // Restarts a full 60-second countdown with the same text and action.
        StartCodeTime(codeText, codeAction);
    }
    #endregion
}
