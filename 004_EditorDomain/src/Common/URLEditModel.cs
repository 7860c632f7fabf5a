using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// URL 批量编辑：编辑的列、方式与内容
    /// </summary>
    public class URLEditModel
    {
        /// <summary>
        /// 编辑的 URL 列（列名）
        /// </summary>
        public List<string> Coloums { get; set; }

        /// <summary>
        /// 跳过空 URL
        /// </summary>
        public bool IsSkipNull { get; set; }

        /// <summary>
        /// 编辑方式
        /// </summary>
        public EURLEditOpt URLOpt { get; set; }

        /// <summary>
        /// 新的 URL，或追加的内容
        /// </summary>
        public string URL { get; set; }
    }
}
