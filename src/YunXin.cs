/*
 * Connects the app to the chat service. The constructor sets up the data path and logs in only if
 * that setup succeeds, but it registers the receive and send listeners either way and routes
 * incoming text to onReceive. CloseChat removes the listeners and the callback; CloseYunXin does
 * the same and then logs out.
 */
using UnityEngine.Events;
using User;

/// <summary>
/// 云信聊天：初始化、登录、收发消息监听
/// </summary>
public class YunXin
{
    public YunXin(string account, string token, UnityAction<string> onReceive)
    {
        if (YunXinUserData.InitApp(YunXinUserData.AppDataPath("")))
        {
            YunXinUserData.LoginApp(account, token);
        }
        MessageRecived.OnReceiveMessageHandleListener();
        MessageSend.OnSendMessageListener();
        MessageRecived.callBack = onReceive;
    }

    public void SendMessgeToSomeOne(string someoneName, string message)
    {
        MessageSend.MessageText(someoneName, message);
    }

    /// <summary>
    /// 发送最后一次选中的图片
    /// </summary>
    public void SendPhotoToSomeOne(string someoneName)
    {
        MessageSend.MessageImg(someoneName, Tools.PhotoPath);
    }

    public void CloseChat()
    {
        MessageRecived.OnReceiveMessageHandleCancel();
        MessageSend.OnSendMessageListenerCancel();
        MessageRecived.callBack = null;
    }

    public void CloseYunXin()
    {
        CloseChat();
        YunXinUserData.DoLogout();
    }
}
