/*
 * Export file formats: CSV is 0 and JBK is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EExportFileType
    {
        [AttachBinderData("CSV格式")]
        CSV,
        [AttachBinderData("JBK格式")]
        JBK
    }
}
