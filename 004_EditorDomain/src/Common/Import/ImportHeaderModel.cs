using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入文件的表头列：在文件中的位置、列名、标题与数据类型
    /// </summary>
    public class ImportHeaderModel
    {
        public int Index { get; set; }

        public string Column { get; set; }

        public string Title { get; set; }

        public EDataType DataType { get; set; }
    }
}
