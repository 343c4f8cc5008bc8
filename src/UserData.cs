/*
 * Plain serializable record of the saved login, last notice id and RegId.
 */
using System;

/// <summary>
/// 本地保存的用户数据
/// </summary>
[Serializable]
public class UserData
{
    public string PhoneNumber;
    public string Password;
    public int MessageID;//最后一条通知的id
    public string RegId;
}
