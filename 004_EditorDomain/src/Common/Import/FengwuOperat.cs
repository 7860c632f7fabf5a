/*
 * Import choice: Add is 0 and Replace is 1.
 */
namespace Editor.Domain.Common.Import
{
    public enum FengwuOperat
    {
        Add,
        Replace
    }
}
