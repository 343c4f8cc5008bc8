/*
 * Course list entry that shows a name and a picture fetched from a URL. On click, it passes its
 * numeric id to the callback given to InitOrder.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

public class SelectedCourseItem : MonoBehaviour {
    /// <summary>
    /// 头像
    /// </summary>
    private RawImage headImage;
    private Text textName;
    JsonData courseData;
    string Alljson;
    UIManager _uIManager;
    /// <summary>
    /// Set from the id in InitOrder and passed to the click callback.
    /// </summary>
    public int CourseOpenId;
    UnityAction<int> CourseAction;
    private string imgurl;

    private void Awake()
    {
        headImage = transform.Find("headIamge").GetComponent<RawImage>();
        textName = transform.Find("name").GetComponent<Text>();
        // The lambda reads CourseAction at click time, so InitOrder must run before the button is
        // pressed.
        transform.GetComponent<Button>().onClick.AddListener(()=>CourseAction(CourseOpenId));
    }

    /// <summary>
    /// 保存数据
    /// </summary>
    /// <param name="json"></param>
    public void SetData(JsonData json) {
        courseData = json;
    }
    /// <summary>
    /// 初始化课程
    /// </summary>
    /// <param name="showContent">点击回调</param>
    /// <param name="id">编号</param>
    /// <param name="headPath">图片地址</param>
    /// <param name="name">名称</param>
    /// <param name="isShow">是否完成显示</param>
    public void InitOrder(UnityAction<int> showContent ,string id,string headPath, string name, bool isShow = true) {
        // id must parse as an int. A value such as "12a" throws here before the image load starts.
        CourseOpenId = int.Parse(id);
        imgurl = headPath;
        StartCoroutine(LoadTexture(imgurl));
        textName.text = name;
        CourseAction = showContent;
    }
    /// <summary>
    /// A null URL leaves the current texture in place. Otherwise the image is downloaded into a
    /// readable texture with a 15-second timeout.
    /// </summary>
    IEnumerator LoadTexture(string imgUrl)
    {
        if (imgUrl==null)
        {
            yield break;
        }
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        // Network errors and HTTP error responses take the else branch.
        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            headImage.texture = imgHandlerTexture.texture;
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
}
