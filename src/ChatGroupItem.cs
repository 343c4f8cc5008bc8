/*
 * Shows one contact in the list and opens that contact's chat when tapped. SetDialogPanel must
 * come first, because the click handler, ShowHead and LoadHead all go through the panel. SetItem
 * fills the texts, and when it gets an accid it shows the head image. ShowHead uses the panel's
 * cached texture, or asks for the image address and starts LoadHead on the panel; LoadHead caches
 * the download under that accid.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 联系人列表的一项：头像、名字、最新消息，点击打开聊天
/// </summary>
public class ChatGroupItem : MonoBehaviour
{
    private RawImage img_Head;
    private Text txt_Name;
    private Text txt_Content;
    private DialoguePanel dialoguePanel;
    private string userName;
    private string userAccid;

    private void Awake()
    {
        img_Head = transform.Find("Img_Head").GetComponent<RawImage>();
        txt_Name = transform.Find("Txt_Name").GetComponent<Text>();
        txt_Content = transform.Find("Txt_Content").GetComponent<Text>();
        // The listener reads userAccid and userName when tapped, so it follows the latest SetItem.
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            dialoguePanel.ShowChatListPanel(userAccid, userName);
        });
    }

    public void SetDialogPanel(DialoguePanel panel)
    {
        dialoguePanel = panel;
    }

    public void SetItem(string name, string content, string accid = null)
    {
        userName = name;
        txt_Name.text = name;
        txt_Content.text = content;
        // When accid is null, the earlier accid and head image are left as they were.
        if (accid != null)
        {
            userAccid = accid;
            ShowHead();
        }
    }

    /// <summary>
    /// 头像先从面板的字典取，没有再按accid请求地址并下载
    /// </summary>
    private void ShowHead()
    {
        // The accid is copied so that the callback and LoadHead keep the one this request was made
        // for.
        string accid = userAccid;
        if (dialoguePanel.IsHaveHeadInDic(accid))
        {
            img_Head.texture = dialoguePanel.GetHeadTextureInDic(accid);
            return;
        }
        dialoguePanel.GetHeadUrlByAccid(accid, (data) =>
        {
            JsonData js = JsonMapper.ToObject(data);
            // Nothing is shown unless code is "0" and data is present.
            if (js["code"].ToString() != "0" || js["data"] == null)
            {
                return;
            }
            // The coroutine runs on the panel, which keeps running it while this item is inactive.
            dialoguePanel.StartCoroutine(LoadHead(accid, js["data"]["pic_url"].ToString()));
        });
    }

    IEnumerator LoadHead(string accid, string imgUrl)
    {
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            dialoguePanel.AddTexture2DToDic(accid, imgHandlerTexture.texture);
            // The texture is cached either way, but it is shown only if the item still stands for
            // the same contact, since a reused item may have been given another accid meanwhile.
            if (accid == userAccid)
            {
                img_Head.texture = imgHandlerTexture.texture;
            }
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
}
