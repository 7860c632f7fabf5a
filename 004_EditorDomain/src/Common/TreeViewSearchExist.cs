using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// "含有"查询条件：是否含有某类子数据
    /// </summary>
    public class TreeViewSearchExist
    {
        /// <summary>
        /// 子数据类型
        /// </summary>
        public EDataType Type { get; set; }

        /// <summary>
        /// 0 不含有，1 含有
        /// </summary>
        public int ExistStatus { get; set; }
    }
}
