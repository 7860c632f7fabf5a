namespace Editor.Domain.Common
{
    /// <summary>
    /// Plan edit mode: set one value for all, or find and replace.
    /// </summary>
    public enum PlanEditType
    {
        Common,
        Replace
    }
}
