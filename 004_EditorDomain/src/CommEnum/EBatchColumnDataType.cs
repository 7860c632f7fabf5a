/*
 * Four batch column value kinds, numbered 0 to 3 in order.
 */
namespace Editor.Domain.CommEnum
{
    public enum EBatchColumnDataType
    {
        String,
        Int,
        Double,
        Enum
    }
}
