using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 复制/剪切后粘贴的数据
    /// </summary>
    public class CopyCutPasteModel
    {
        /// <summary>
        /// 复制或剪切的源行 UUID
        /// </summary>
        public List<long> Indexs { get; set; }

        /// <summary>
        /// 复制或剪切（剪切在粘贴后删除源行）
        /// </summary>
        public CopyCutPasteType EditType { get; set; }
    }
}
