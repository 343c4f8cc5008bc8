/*
 * Each time the page is entered, it opens facade.GetFilepath through Application.OpenURL; Back
 * closes the page.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 播放小节选中的视频或PDF：交给系统打开
/// </summary>
public class PlayVideosPanel : BasePanel
{
    private void Awake()
    {
        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() => { uiMng.PopPanel(); });
    }

    public override void OnEnter()
    {
        base.OnEnter();
        Application.OpenURL(facade.GetFilepath);
    }
}
