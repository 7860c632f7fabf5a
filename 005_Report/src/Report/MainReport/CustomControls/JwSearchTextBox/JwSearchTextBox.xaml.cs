namespace Report.MainReport.CustomControls.JwSearchTextBox
{
    /// <summary>
    /// 搜索框样式
    /// </summary>
    public enum ESearchStyle
    {
        /// <summary>
        /// 默认(左边有区域条件选择)
        /// </summary>
        Default,

        /// <summary>
        /// 无边框搜索框
        /// </summary>
        NoBorder
    }

}
