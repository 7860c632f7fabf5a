/*
 * Writable, process-wide upload and download tuning values; Upload starts null, so every reader
 * must handle null until something assigns it.
 */
using Editor.Domain.Setting;

namespace Editor.Domain.Config
{
    /// <summary>
    /// 上传配置
    /// </summary>
    public class OnlineConfig
    {
        public static int UploadTryTime = 3;		     // 上传重试次数
        public static int UploadQueueCount = 100;        // 每批上传数量
        public static int IsGroupBatchAdd = 1;   // 是否开启批量新建单元
        public static int IsGroupBatchUpdate = 1;   // 是否开启批量更新单元

        public static int FengWuDownloadTryCount = 3;    // 下载蜂巢：失败重试次数
        public static int FengWuDownloadThreadCount = 5; // 下载蜂巢：线程数

        public static UploadSetting Upload = null;       // 云配置-上传
    }
}
