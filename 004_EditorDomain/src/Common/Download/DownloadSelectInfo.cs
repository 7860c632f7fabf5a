using System.Collections.Generic;

namespace Editor.Domain.Common.Download
{
    /// <summary>
    /// 下载选择信息
    /// </summary>
    public class DownloadSelectInfo
    {
        /// <summary>
        /// 下载内容
        /// </summary>
        public DownloadType Type { get; set; }

        /// <summary>
        /// 是否下载整个账户
        /// </summary>
        public bool IsAllAccount { get; set; }

        /// <summary>
        /// 所选计划的ID（非整户下载时）
        /// </summary>
        public List<long> PlanIDs { get; set; }

        /// <summary>
        /// 是否下载凤舞扩展（1 是，0 否）
        /// </summary>
        public int IsDownloadFengWu { get; set; }

        /// <summary>
        /// 是否清除本地其他数据
        /// </summary>
        public bool ClearOther { get; set; }
    }
}
