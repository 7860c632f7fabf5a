using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入行的一个单元格：列名、标题、数据与数据类型
    /// </summary>
    public class ImportDataModel
    {
        public string Column { get; set; }

        public string Title { get; set; }

        public string Data { get; set; }

        public EDataType DataType { get; set; }
    }
}
