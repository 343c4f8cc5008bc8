/*
 * Shows one text message: Awake finds the content and time Text children, and SetContent fills
 * them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一条文字聊天，type 由布局设定（左：对方，右：自己）
/// </summary>
public class ChatItem : MonoBehaviour
{
    public ChatItemType type;
    private Text txt_Content;
    private Text txt_Time;

    private void Awake()
    {
        txt_Content = transform.Find("Txt_Content").GetComponent<Text>();
        txt_Time = transform.Find("Txt_Time").GetComponent<Text>();
    }

    public void SetContent(DialoguePanel panel, string content, string time)
    {
        txt_Content.text = content;
        txt_Time.text = time;
    }
}
