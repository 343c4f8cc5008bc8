/*
 * Wires the header return button to push the education and training panel; the panel has no other
 * logic.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂在我的积分界面组件上
/// </summary>
public class MyIntegraPanel : BasePanel
{
    private Button btn_return;

    private void Awake()
    {
        btn_return = transform.Find("head/Return").GetComponent<Button>();
        btn_return.onClick.AddListener(() => {

            uiMng.PushPanel(UIPanelType.EducationAndTArainingPanel);
        });
    }
}
