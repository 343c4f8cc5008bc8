using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// 这个是课程小章节item 类 每一章节是不一样的 ，章节内部排序是有规律的
/// 但是跨章节就无序了 这个UI 时参考课表的UI 在那个基础上删减，修改功能
/// </summary>
public class SmallSectionItem : BasePanel
{
    private Text _Name;
    JsonData courseData;
    private RawImage CoureseImage;
    string Alljson;
    UIManager _uIManager;
    /// <summary>
    /// 开课ID
    /// </summary>
    public int smallItemID;
    private UnityAction<int> action;
    /// <summary>
    /// 视频或者PDF的网络地址
    /// </summary>
    public  string videoorpdfPath;
    /// <summary>
    /// 判断视频类型
    /// </summary>
    string videotype;
    /// <summary>
    /// 判断视频或文件下载的URL
    /// </summary>
    string videopath;
    /// <summary>
    /// 传输JSON字符串
    /// </summary>
    string strJSON;
    private void Awake()
    {
        _Name = transform.Find("name").GetComponent<Text>();
        CoureseImage= transform.Find("Image").GetComponent<RawImage>();
        // The click uses _uIManager, Alljson and strJSON, so SetData must run before the item is
        // clickable.
        transform.GetComponent<Button>().onClick.AddListener(() => PlayVideoPlayPage());
    }
    /// <summary>
    /// 调用UIManager 进入播放内容界面--本地內存播放视频
    /// </summary>
    void PlayVideoPlayPage() {
            // Resolves the local file for the download path stored by InitOrder.
            GameFacade.Instance.GetPlayFilePath(videopath);//获取下载后的本地视频路径
            // The play panel receives the chapter JSON and title string saved by SetData.
            _uIManager.PushPanel(UIPanelType.PlayVideosPanel, Alljson,strJSON,null);
    }
    /// <summary>
    /// 保存章节数据
    /// </summary>
    /// <param name="json"></param>
    public void SetData(JsonData json, UIManager uIManager,string AllJson,string strTitle) {
        courseData = json;
        _uIManager = uIManager;
        Alljson = AllJson;//在传一个章节Json 用于赋值备用
        strJSON = strTitle;
    }
    /// <summary>
    /// 初始化小章节
    /// </summary>
    /// <param name="id">编号</param>
    /// <param name="type">类型</param>
    /// <param name="jumppath">下载地址</param>
    /// <param name="name">名称</param>
    public void InitOrder(string id, string type, string jumppath, string name) {
        videotype = type;
        // Type "1" shows the PDF icon and "2" the video icon. Any other type keeps whatever
        // texture the RawImage already had.
        if (videotype == "1")//PDF
        {
            CoureseImage.texture = (Texture2D)Resources.Load("PDF");
        }
        if (videotype == "2")//视频
        {
            CoureseImage.texture = (Texture2D)Resources.Load("video");
        }
        //给视频下载 路径赋值
        videopath = jumppath;
        // int.Parse throws on a non-numeric id, after the icon and download path have already been
        // set.
        smallItemID = int.Parse(id);
        _Name.text = name;
    }
}
