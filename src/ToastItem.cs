/*
 * Shows one notice: Awake finds the content and time Text children, and SetContent fills them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一条通知
/// </summary>
public class ToastItem : MonoBehaviour
{
    private Text txt_Content;
    private Text txt_Time;

    private void Awake()
    {
        txt_Content = transform.Find("Txt_Content").GetComponent<Text>();
        txt_Time = transform.Find("Txt_Time").GetComponent<Text>();
    }

    public void SetContent(string content, string time)
    {
        txt_Content.text = content;
        txt_Time.text = time;
    }
}
