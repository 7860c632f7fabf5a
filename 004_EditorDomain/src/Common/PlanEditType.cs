namespace Editor.Domain.Common
{
    /// <summary>
    /// Plan edit mode: set one value for all, or find and replace; append to, replace all of, or clear a column.
    /// </summary>
    public enum PlanEditType
    {
        Common,
        Replace,
        Append,
        All,
        Clear
    }
}
