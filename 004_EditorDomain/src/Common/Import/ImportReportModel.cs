using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 一行导入的报告：数据类型、是否出错及错误信息
    /// </summary>
    public class ImportReportModel
    {
        public EDataType DataType { get; set; }

        public bool isError { get; set; }

        public ImportErrorModel ErrorData { get; set; }
    }
}
