/*
 * Confirmation box: SetContent fills in the text and callback on the cached panel before it is
 * pushed, and Awake binds both buttons, each of which pops the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 确认框：确定执行回调并关闭，取消直接关闭
/// </summary>
public class WarnPanel : BasePanel
{
    private Text txt_Content;
    private UnityAction sureAction;

    private void Awake()
    {
        txt_Content = transform.Find("Txt_Content").GetComponent<Text>();
        transform.Find("Btn_Sure").GetComponent<Button>().onClick.AddListener(OnSureClick);
        transform.Find("Btn_Cancel").GetComponent<Button>().onClick.AddListener(() => { uiMng.PopPanel(); });
    }

    public void SetContent(string msg, UnityAction action)
    {
        txt_Content.text = msg;
        sureAction = action;
    }

    private void OnSureClick()
    {
        // The callback runs only after the pop, so a panel it pushes lands on top of whatever was
        // beneath this box.
        UnityAction action = sureAction;
        uiMng.PopPanel();
        if (action != null)
        {
            action();
        }
    }
}
