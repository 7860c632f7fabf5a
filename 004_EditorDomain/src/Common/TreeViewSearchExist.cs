using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 树查询：是否存在某类子数据（ExistStatus 0/1）
    /// </summary>
    public class TreeViewSearchExist
    {
        public EDataType Type { get; set; }

        public int ExistStatus { get; set; }
    }
}
