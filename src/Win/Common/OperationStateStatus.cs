namespace ZENLEREX.Win.Common
{
    /// <summary>
    /// 单据窗口的操作状态：新增、修改、查看
    /// </summary>
    public enum OperationStateStatus
    {
        AddNew,
        Modify,
        View
    }
}
