/*
 * Posts forms either through UniRx ObservableWWW, whose callback runs when the response arrives,
 * or through the Post coroutine, which leaves the body and callback in fields for Updata to
 * deliver on a later frame. On the UniRx path, a failure hides the loading indicator and shows a
 * retry message.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using UniRx;

/// <summary>
/// Sends form posts to the base address (setting NURSE_API, else the default below); url arguments
/// are paths relative to it.
/// </summary>
public class NetManager : BaseManager
{
    /// <summary>
    /// 接收返回的请求体
    /// </summary>    
    UnityWebRequest m_webRequest;
    /// <summary>
    /// 访问的网络页面.
    /// </summary>
    static string IP { get { return Environment.GetEnvironmentVariable("NURSE_API") ?? "https://api.nursecare.example/xh/p/"; } }
    /// <summary>
    /// Ajax数据请求返回
    /// </summary>
    UnityAction<string> CallBack;
    /// <summary>
    /// Response body queued by Post; cleared together with CallBack once Updata delivers it.
    /// </summary>
    string resquestData;

    public NetManager(GameFacade facade) : base(facade)
    {
    }
    public override void OnInit()
    {
        base.OnInit();
    }
    /// <summary>
    /// Delivers at most one queued response per frame; a second Post that finishes before this runs
    /// overwrites the first body and callback.
    /// </summary>
    public override void Updata()
    {
        base.Updata();
        if (CallBack != null)
        {
            CallBack(resquestData);
            CallBack = null;
            resquestData = null;
        }
    }



    /// <summary>
    /// 发送Post请求
    /// </summary>
    /// <param name="url"></param>URL
    /// <param name="wwwContent"></param>请求体
    /// <param name="ResponseCallBack"></param>返回的结果
    public void SendPost(string url, WWWForm wwwContent, UnityAction<string> ResponseCallBack = null)
    {
        Debug.Log(IP + url);
        // Timeout turns a response slower than 15 seconds into an error for the handler below.
        // AddTo disposes the subscription when the facade's GameObject is destroyed, so no
        // callback fires after that.
        ObservableWWW.PostWWW(IP + url, wwwContent)
            .Timeout(TimeSpan.FromSeconds(15))//设置超时
            .Subscribe((WWW response) =>
            {
                Debug.Log("访问了：" + response.url + "得到消息：" + response.text);
                if (ResponseCallBack != null)
                {
                    string unicode = get_uft8(response.text);
                    ResponseCallBack(unicode);
                }
            }, (Exception e) =>
            {
                Debug.Log(e.Message);
                facade.HideLoading();
                facade.ShowMessage("网络连接失败，请重试");
            })
            .AddTo(facade);
    }

    public void MySendPost(string url, WWWForm wwwContent, UnityAction<string> ResponseCallBack)
    {
       new UnityWebRequest(url).SendWebRequest();

    }

    public void SendPostUseRequest(string url, WWWForm wwwContent, UnityAction<string> ResponseCallBack = null)
    {
    }


    /// <summary>
    /// 执行请求
    /// </summary>
    /// <param name="url"></param>URL
    /// <param name="wwwContent"></param>请求体
    /// <param name="ResponseCallBack"></param>回调
    /// <returns></returns>

    public IEnumerator Post(string url, WWWForm wwwContent, UnityAction<string> ResponseCallBack = null)
    {
        // Only network errors are logged; any other completion, including an HTTP error status, is
        // queued for Updata.
        m_webRequest = UnityWebRequest.Post(IP + url, wwwContent);
        m_webRequest.timeout = 15; //设置超时
        yield return m_webRequest.SendWebRequest();
        if (m_webRequest.isNetworkError)
        {
            Debug.Log("UnityWebRequest Error:" + m_webRequest.error);
        }
        else
        {
            resquestData = get_uft8(m_webRequest.downloadHandler.text);
            CallBack = ResponseCallBack;
        }
    }

    #region 转换
    /// <summary>
    /// Encodes the string to UTF-8 bytes and decodes those bytes back into a string.
    /// </summary>
    private string get_uft8(string unicodeString)
    {
        UTF8Encoding utf8 = new UTF8Encoding();
        Byte[] vs = utf8.GetBytes(unicodeString);
        return utf8.GetString(vs);
    }

    #endregion

}
