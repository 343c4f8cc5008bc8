/// <summary>
/// 订单查询类型，数值作为 status 发送
/// </summary>
public enum QueryOrderType
{
    Default = 0,
    allorder = 1,
    working = 2,
    overorder = 3,
}
