/*
 * Import write modes: InsertUpdate is 0, Insert is 1 and Update is 2.
 */
namespace Editor.Domain.Common.Import
{
    public enum ImportOperat
    {
        InsertUpdate,
        Insert,
        Update
    }
}
