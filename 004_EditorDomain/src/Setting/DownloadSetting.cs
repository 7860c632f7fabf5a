using System;

namespace Editor.Domain.Setting
{
    /// <summary>
    /// 账户最后一次下载的数据文件
    /// </summary>
    public class DownloadSetting
    {
        public long AccountID { get; set; }

        public DateTime DownloadTime { get; set; }

        public string FilePath { get; set; }
    }
}
