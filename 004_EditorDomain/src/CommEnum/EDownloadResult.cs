/*
 * Download outcome: Success is 0, Fail is 1 and RollBack is 2.
 */
namespace Editor.Domain.CommEnum
{
    public enum EDownloadResult
    {
        Success,
        Fail,
        RollBack
    }
}
