using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 行的重复状态（存于 RepeatStatus 列）
    /// </summary>
    public enum ERepeatStatus
    {
        [AttachBinderData("不重复")]
        Normal = 0
    }
}
