/// <summary>
/// 教育培训列表类型
/// </summary>
public enum ChooseType
{
    Default,
    collection,
    recommed,
    information,
    video,
}
