namespace Editor.Domain.Error
{
    /// <summary>
    /// 单元下创意的均衡校验结果（错误码即其值；Error 为未定的一般状态）
    /// </summary>
    public enum EValidError
    {
        Error = 0,
        Balance100001 = 100001,
        Balance100002 = 100002,
        Balance100003 = 100003,
        Balance100004 = 100004,
        Balance100005 = 100005
    }

    /// <summary>
    /// 均衡校验所针对的内容：创意、创意均衡、推广URL
    /// </summary>
    public enum EValidParent
    {
        Idea,
        IdeaBalance,
        IdeaPromotionUrl
    }
}
