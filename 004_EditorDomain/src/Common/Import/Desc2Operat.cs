/*
 * Import handling choice: Reserve is 0 and Ignore is 1.
 */
namespace Editor.Domain.Common.Import
{
    public enum Desc2Operat
    {
        Reserve,
        Ignore
    }
}
