/*
 * Tree search sort keys; Name, at 0, is the only one.
 */
namespace Editor.Domain.Common
{
    public enum TreeViewSearchSortType
    {
        Name
    }
}
