/*
 * Displays one course row in a pooled list. SetData stores the entry JSON; InitOrder then fills
 * the cover, name, author, time and joined marker, and stores the click callback. The click
 * listener added in Awake passes CourseOpenId to that callback, reading both values when clicked,
 * so it uses whatever the latest InitOrder set. The cover is downloaded by a coroutine and applied
 * only when the request reports no error.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MyCourseItem : MonoBehaviour
{
    private RawImage headIamge;

    private Text Coursename;

    private Text CourseAuthor;
    private Text CourseTime;

    private Button btn_Course;

    private JsonData courseData;    //课程数据
    private string imgurl;

    private UnityAction<int> action;
    /// <summary>
    /// Parsed from the entry's id; when id is null it keeps its previous value.
    /// </summary>
    public int CourseOpenId;

    private GameObject isJoinObj;
    private void Awake()
    {
        headIamge = transform.Find("HeadIamge").GetComponent<RawImage>();
        Coursename = transform.Find("Name").GetComponent<Text>();
        CourseAuthor= transform.Find("Author").GetComponent<Text>();
        CourseTime = transform.Find("Time").GetComponent<Text>();
        isJoinObj = transform.Find("isJoin").gameObject;
        // The listener goes on the Button of the row's root object and reads CourseOpenId and
        // action at click time.
        gameObject.transform.GetComponent<Button>().onClick.AddListener(() => {
            Debug.Log(CourseOpenId);
            action(CourseOpenId);
        });
    }

    /// <summary>
    /// Only stores the JSON; nothing is shown until InitOrder reads it.
    /// </summary>
    public void SetData(JsonData json)
    {
        courseData = json;
    }
    public void InitOrder(UnityAction<int> showContent, bool isShow = true)
    {
        // The cover download starts first and finishes after the text fields are filled.
        imgurl = courseData["pic_url"].ToString();
        StartCoroutine(LoadTexture(imgurl));

        if (courseData["id"] != null)
        {
            CourseOpenId = int.Parse(courseData["id"].ToString());
        }

        if (courseData["name"] != null)
        {
            Coursename.text = courseData["name"].ToString();
        }

        if (courseData["author"] != null)
        {
            CourseAuthor.text = courseData["author"].ToString();
        }
        if (courseData["create_time"] != null)
        {
            CourseTime.text = courseData["create_time"].ToString();
        }
        // Only status "1" activates the joined marker; this method never deactivates it.
        if (courseData["status"].ToString()=="1")
        {
            isJoinObj.SetActive(true);
        }

        // The callback is stored last. The Awake listener picks it up on the next click.
        action = showContent;
    }
    IEnumerator LoadTexture(string imgUrl)
    {
        if (imgUrl == null)
        {
            yield break;
        }
        UnityWebRequest imgwebRequest = UnityWebRequest.Get(imgUrl);
        DownloadHandlerTexture imgHandlerTexture = new DownloadHandlerTexture(true);
        imgwebRequest.downloadHandler = imgHandlerTexture;
        // The download is cut off after 15 seconds, and the timeout is reported through error.
        imgwebRequest.timeout = 15;
        yield return imgwebRequest.SendWebRequest();
        // As in the section page, a network error or an HTTP error status is logged and leaves
        // the image as it was.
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
