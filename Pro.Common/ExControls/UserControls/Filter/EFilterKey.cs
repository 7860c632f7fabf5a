namespace Pro.ExControls.UserControls.Filter
{
    /// <summary>
    /// 计划表头筛选弹出框的标题键（按列的值类型分：文字、枚举、整数、时间、小数、金额、数量……、编辑状态）
    /// </summary>
    public enum EFilterKey
    {
        Unknown,
        Enum1,
        EnumUnknown,
        Uint1,
        Int1,
        Time1,
        Float1,
        Decimal1,
        yuan1,
        fen1,
        liang1,
        count1,
        price1,
        Carrier,
        EditState
    }
}
