/*
 * Batch edit selection mode: Select is 0 and Contain is 1.
 */
namespace Editor.Domain.CommEnum
{
    public enum EBatchEditSelectType
    {
        /// <summary>
        /// 选择
        /// </summary>
        Select,
        Contain,
    }
}
