/*
 * Shows the service agreement. Tapping the text in the scroll content, or the back button, pops
 * this panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ProtocolPanel : BasePanel
{
    private void Awake()
    {
        //滑动到底部autotext关闭
        transform.Find("ContentBG/ScrollView/Viewport/Content/Text").GetComponent<Button>().onClick.AddListener(() => { uiMng.PopPanel(); });
        //返回即关闭
        transform.Find("TitleBG/Btn_Back").GetComponent<Button>().onClick.AddListener(() => { uiMng.PopPanel(); });
    }
}
