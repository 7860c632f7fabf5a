using Pro.Common;

namespace Report.Model.CommEnum
{
    /// <summary>
    /// 报告行的标记
    /// </summary>
    public enum ELabelID
    {
        /// <summary>
        /// 未标记（找不到计划、单元名称时的名称）
        /// </summary>
        [AttachBinderData("未标记")]
        UnLabled
    }
}
