/*
 * Shows the scrollable guide pages and resets them to the first page each time the panel is
 * entered. The skip button shrinks the panel away, pops it and records the "Frist" preference as
 * "false", then checks for a locally stored user. ShowJumpBtn and HideJumpBtn let other code show
 * or hide that button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeadPanel : BasePanel
{
    Button btn_JumpLead;
    LeadView leadview;
    void Awake()
    {
        btn_JumpLead = transform.Find("Btn_JumpLead").GetComponent<Button>();
        btn_JumpLead.onClick.AddListener(EnterAPP);
        leadview = transform.Find("ScrollView").GetComponent<LeadView>();
    }
    public override void OnEnter()
    {
        base.OnEnter();
        leadview.PageTo(0);
        facade.SetAndroidBarHideContent();
    }
    /// <summary>
    ///进入程序
    /// </summary>
    public void EnterAPP()
    {
        transform.DOScale(0, 0.2f).OnComplete(() =>
        {
            uiMng.PopPanel();
            PlayerPrefs.SetString("Frist", "false");//设置首次加载完成，下次进入APP不显示引导界面
            //获取存储本地的账号密码数据方法
            facade.CheckLocalUser();
        });
    }
    public void ShowJumpBtn()
    {
        btn_JumpLead.gameObject.SetActive(true);
    }
    public void HideJumpBtn()
    {
        btn_JumpLead.gameObject.SetActive(false);
    }
}
