/*
 * Displays one course card with its cover, name and author, and reports the card's course id to a
 * callback supplied by the caller when tapped. SetData stores the JSON. InitOrder, which must
 * follow it, reads cid, pic_url, name and author, starts the cover download and keeps the
 * callback. The click listener added in Awake invokes that callback, so InitOrder has to run
 * before the card can be clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Networking;
using UnityEngine.Events;

public class CourseItem : MonoBehaviour
{
    private RawImage headIamge;
    private Text Coursename;
    private Text CourseAuthor;
    private Text CourseTime;
    private Button btn_Course;
    private JsonData courseData;
    private string imgurl;
    private UnityEngine.Events.UnityAction<int> CourseAction;
    public int CourseOpenId;
    private void Awake()
    {
        headIamge = transform.Find("HeadIamge").GetComponent<RawImage>();
        Coursename = transform.Find("Name").GetComponent<Text>();
        CourseAuthor = transform.Find("Author").GetComponent<Text>();
        CourseTime = transform.Find("Time").GetComponent<Text>();
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            Debug.Log(CourseOpenId);
            // CourseOpenId stays 0 if the data had no cid.
            CourseAction.Invoke(CourseOpenId);
        });

    }
    public void SetData(JsonData json)
    {
        courseData = json;
    }
    /// <summary>
    /// 赋值
    /// </summary>
    /// <param name="showContent"></param>
    /// <param name="isShow"></param>
    public void InitOrder(UnityAction<int> showContent, bool isShow = true)
    {
        if (courseData["cid"] != null)
            CourseOpenId = int.Parse(courseData["cid"].ToString());
        if (courseData["pic_url"] != null)
            imgurl = courseData["pic_url"].ToString();
        // A missing pic_url leaves imgurl unset, and if it is null, LoadTexture ends without
        // sending a request.
        StartCoroutine(LoadTexture(imgurl));
        if (courseData["name"] != null)
            Coursename.text = courseData["name"].ToString();
        if (courseData["author"] != null)
            CourseAuthor.text = courseData["author"].ToString();
        CourseAction = showContent;
    }


    IEnumerator LoadTexture(string imgUrl)
    {
        if (null == imgUrl)
        {
            yield break;
        }
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        // After 15 seconds without a reply the request fails, and the error is logged instead of
        // the texture being set.
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();

        if (string.IsNullOrEmpty(imgwebRequest.error))
        {
            headIamge.texture = imgHandlerTexture.texture;
        }
        else
        {
            Debug.Log("UnityWebRequest Error:" + imgwebRequest.error);
        }
    }
}
