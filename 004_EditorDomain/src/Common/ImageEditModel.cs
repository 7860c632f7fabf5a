using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 图片编辑
    /// </summary>
    public class ImageEditModel
    {
        /// <summary>
        /// 编辑的图片列（列名）
        /// </summary>
        public List<string> Coloums { get; set; }

        /// <summary>
        /// 图片文件路径
        /// </summary>
        public string ImagePath { get; set; }
    }
}
