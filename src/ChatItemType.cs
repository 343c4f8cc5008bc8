/// <summary>
/// 聊天条目在左（对方）还是在右（自己）
/// </summary>
public enum ChatItemType
{
    Left,
    Right,
}
