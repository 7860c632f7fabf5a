/*
 * Whether a plan is synced locally: Downloaded is 0 and NotDownloaded is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 下载状态
    /// </summary>
    public enum EPlanDownloadStatus
    {
        [AttachBinderData("本地已同步")]
        Downloaded,
        [AttachBinderData("未同步")]
        NotDownloaded,
    }
}
