/*
 * Holds the logged-in session: the user record, id, token and nid set by GameFacade after login,
 * plus an optional YunXin chat client. InitYunXin needs UserData and the token to be set already.
 * The send and logout methods do nothing until the client exists, and OnDestroy closes its chat.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerManager : BaseManager
{
    YunXin yunXin;

    //声明护工类属性，在调用时创建
    private UserData userData;

    private string id;
    private string token;
    private string nid;

    public PlayerManager(GameFacade facade) : base(facade)
    {
    }

    public YunXin YunXin { get { return yunXin; } }

    public UserData UserData { get { return userData; } }


    public string Nid
    {
        get { return nid; }
    }
    public string ID { get { return id; } }
    public string Token { get { return token; } }



    public override void OnInit()
    {
        base.OnInit();

    }

    /// <summary>
    /// 创造护工属性
    /// </summary>
    /// <param name="user"></param>
    public void InitUserDate(UserData userData)
    {
        this.userData = userData;
    }
    /// <summary>
    /// Reads UserData.PhoneNumber, so it throws while UserData is still null; each call replaces
    /// any earlier client.
    /// </summary>
    public void InitYunXin(UnityAction<string> ReceiveAction = null)
    {
        yunXin = new YunXin(this.UserData.PhoneNumber, Token, ReceiveAction);
    }
    public void YunXunLogout()
    {
        if (yunXin != null)
        {
            yunXin.CloseYunXin();
        }
    }
    public void SendMessageSomeOne(string someoneName, string message)
    {
        if (yunXin != null)
        {
            yunXin.SendMessgeToSomeOne(someoneName, message);
        }
    }
    public void SendTextureSomeOne(string someoneName)
    {
        if (yunXin != null)
        {
            yunXin.SendPhotoToSomeOne(someoneName);
        }
    }


    public void SetID(string Id)
    {
        this.id = Id;
    }
    public void SetNid(string nid)
    {
        this.nid = nid;
    }
    public void SetToken(string token)
    {
        this.token = token;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (yunXin != null)
        {
            yunXin.CloseChat();
        }
    }
}
