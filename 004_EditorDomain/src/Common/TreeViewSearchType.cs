/*
 * Tree search criteria, numbered 0 to 3: Text, OnlineStatus, Pause and Exist.
 */
namespace Editor.Domain.Common
{
    public enum TreeViewSearchType
    {
        Text,
        OnlineStatus,
        Pause,
        Exist
    }
}
