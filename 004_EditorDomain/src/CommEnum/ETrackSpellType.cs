using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 追踪参数的取值方式
    /// </summary>
    public enum ETrackSpellType
    {
        None = 0,
        /// <summary>
        /// 自定义值
        /// </summary>
        [AttachBinderData("自定义")]
        Custom,
        /// <summary>
        /// 系统参数
        /// </summary>
        System,
        /// <summary>
        /// 全拼
        /// </summary>
        [AttachBinderData("全拼")]
        FullSpell,
        /// <summary>
        /// 首字母
        /// </summary>
        [AttachBinderData("首字母")]
        InitialLetters,
        /// <summary>
        /// 原值
        /// </summary>
        [AttachBinderData("原值")]
        OriginalValue,
        /// <summary>
        /// 系统分配ID
        /// </summary>
        [AttachBinderData("系统分配ID")]
        SysAllotID,
        /// <summary>
        /// 动态随机
        /// </summary>
        [AttachBinderData("动态随机")]
        DynamicRandom
    }

}
