using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// How tracking parameters are spelled from names: full pinyin, initials, none, custom, or
    /// system.
    /// </summary>
    public enum ETrackSpellType
    {
        [AttachBinderData("全拼")]
        AllSpell,
        [AttachBinderData("首拼")]
        FirstSpell,
        [AttachBinderData("不拼")]
        NoSpell,
        [AttachBinderData("自定义")]
        Custom,
        [AttachBinderData("无")]
        NONE,
        [AttachBinderData("系统参数")]
        System
    }
}
