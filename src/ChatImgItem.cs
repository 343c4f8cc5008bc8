/*
 * Shows one picture message with its time, and when tapped hands the picture to
 * DialoguePanel.ShowTextureContent. The picture comes either as a ready Texture2D or as a URL
 * downloaded by a coroutine. Both setters store the panel used by the click handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 一条图片聊天，点击全屏显示
/// </summary>
public class ChatImgItem : MonoBehaviour
{
    /// <summary>
    /// Left for the layout to set, as in ChatItem.
    /// </summary>
    public ChatItemType type;
    private RawImage img_Content;
    private Text txt_Time;
    private DialoguePanel dialoguePanel;

    private void Awake()
    {
        img_Content = transform.Find("Img_Content").GetComponent<RawImage>();
        txt_Time = transform.Find("Txt_Time").GetComponent<Text>();
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (img_Content.texture != null)
            {
                // Runs only once a texture is present; before a download finishes, a tap does
                // nothing.
                dialoguePanel.ShowTextureContent((Texture2D)img_Content.texture);
            }
        });
    }

    /// <summary>
    /// 物体此时可能未激活，协程挂在聊天面板上
    /// </summary>
    public void SetUrlAndTime(string url, string time, DialoguePanel panel)
    {
        dialoguePanel = panel;
        // Clearing first keeps a reused item from showing its previous picture while the new one
        // loads.
        img_Content.texture = null;
        txt_Time.text = time;
        panel.StartCoroutine(LoadTexture(url));
    }

    public void SetTextureAndTime(Texture2D texture, string time, DialoguePanel panel)
    {
        dialoguePanel = panel;
        img_Content.texture = texture;
        txt_Time.text = time;
    }

    IEnumerator LoadTexture(string imgUrl)
    {
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        // Gives up after 15 seconds; on any error, the texture stays null and only a log line is
        // written.
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            img_Content.texture = imgHandlerTexture.texture;
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
}
