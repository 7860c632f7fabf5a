/*
 * Download kinds: Data is 0 and Quality is 1.
 */
namespace Editor.Domain.Common.Download
{
    public enum DownloadType
    {
        Data,
        Quality
    }
}
