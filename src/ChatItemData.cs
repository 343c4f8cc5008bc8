using System;

/// <summary>
/// 一个联系人
/// </summary>
[Serializable]
public class ChatItemData
{
    public string ACCID;
    public string Name;
}
