namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入错误：行号、列名、数据与说明
    /// </summary>
    public class ImportErrorModel
    {
        public int Line { get; set; }

        public string Column { get; set; }

        public string Data { get; set; }

        public string Desc { get; set; }
    }
}
