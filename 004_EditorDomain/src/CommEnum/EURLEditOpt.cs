/*
 * URL edit operations, numbered 0 to 3: URL, Append, Parameter and Delete.
 */
namespace Editor.Domain.CommEnum
{
    public enum EURLEditOpt
    {
        URL,
        Append,
        Parameter,
        Delete
    }
}
