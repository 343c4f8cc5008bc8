/*
 * List of contacts, marked Serializable so BinaryFormatter can write it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 本地保存的联系人列表
/// </summary>
[Serializable]
public class ChatItemList
{
    public List<ChatItemData> ChatList;
}
