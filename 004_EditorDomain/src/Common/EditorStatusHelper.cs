using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 本地编辑后的修改标记
    /// </summary>
    public static class EditorStatusHelper
    {
        /// <summary>
        /// 修改设置后的标记：新增、删除的行保持原标记，其余为修改
        /// </summary>
        public static ETagType SetSettingEditStatus(ETagType aTag)
        {
            return aTag == ETagType.Add || aTag == ETagType.Delete ? aTag : ETagType.Update;
        }
    }
}
