/*
 * Plain mutable holder that pairs a column string with an EDataType value and a title.
 */
using Editor.Domain.CommEnum;

namespace Editor.BLL.ImportExport.Export
{
    public class ExportColumnItem
    {
        public string Column { get; set; }
        public EDataType DataType { get; set; }
        public string Title { get; set; }
    }
}
