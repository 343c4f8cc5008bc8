/*
 * Shows one care-plan line: SetContent writes the name and joins value and total with a slash, so
 * "3" and "5" show as 3/5.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 订单详情里的一项护理计划：名称和 已做/总次数
/// </summary>
public class PlanItem : MonoBehaviour
{
    private Text txt_Name;
    private Text txt_Value;

    private void Awake()
    {
        txt_Name = transform.Find("Txt_Name").GetComponent<Text>();
        txt_Value = transform.Find("Txt_Value").GetComponent<Text>();
    }

    public void SetContent(string npid, string name, string value, string total)
    {
        txt_Name.text = name;
        txt_Value.text = value + "/" + total;
    }
}
