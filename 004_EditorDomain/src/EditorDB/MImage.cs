using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 图片库中的图片（表 JW_Image 的一行）
    /// </summary>
    public class MImage
    {
        public long ID { get; set; }

        /// <summary>
        /// 0 色块，1 图片
        /// </summary>
        public short Type { get; set; }

        public EOnlineStatus OnlineStatus { get; set; }

        public DateTime UpdateTIme { get; set; }
    }
}
