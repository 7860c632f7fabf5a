using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 在线状态
    /// </summary>
    public enum EOnlineStatus
    {
        #region 账户状态

        /// <summary>
        /// 没有值
        /// </summary>
        [AttachBinderData("-")]
        None = 9999,

        /// <summary>
        /// 登录授权过期
        /// </summary>
        [AttachBinderData("登录授权过期")]
        TokenExpire = 10000,

        /// <summary>
        /// 配额不足
        /// </summary>
        [AttachBinderData("配额不足")]
        NotEnoughQuota = 10001,

        /// <summary>
        /// 已审核
        /// </summary>
        [AttachBinderData("已审核")]
        Audit = 1,

        /// <summary>
        /// 未审核
        /// </summary>
        [AttachBinderData("未审核账户")]
        NotAudit = 0,

        /// <summary>
        /// 未填写资料
        /// </summary>
        [AttachBinderData("未填写信息")]
        EmptyInformation = -1,

        /// <summary>
        /// 资金不足
        /// </summary>
        [AttachBinderData("余额不足")]
        OutBalance = 2,

        /// <summary>
        /// 资料审核不通过
        /// </summary>
        [AttachBinderData("被拒绝")]
        Reject = -3,

        /// <summary>
        /// 未充值
        /// </summary>
        [AttachBinderData("未充值")]
        NotRecharge = -2,

        /// <summary>
        /// 账户关闭
        /// </summary>
        [AttachBinderData("账户关闭")]
        Close = -4,

        /// <summary>
        /// 待分配审核
        /// </summary>
        [AttachBinderData("待分配审核")]
        Wait = -5,

        /// <summary>
        /// 账户被删除
        /// </summary>
        [AttachBinderData("账户被删除")]
        Delete = -6,

        /// <summary>
        /// 待销售确认
        /// </summary>
        [AttachBinderData("待销售确认")]
        NotConfirmation = -7,

        #endregion 账户状态

        #region 推广计划状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Plan_Effective = 200,

        /// <summary>
        /// 暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Plan_PlanPause = 201,

        /// <summary>
        /// 账户预算不足
        /// </summary>
        [AttachBinderData("搜索推广预算不足")]
        Plan_AccountBudgetNotEnough = 202,

        /// <summary>
        /// 推广计划预算不足
        /// </summary>
        [AttachBinderData("推广计划预算不足")]
        Plan_PlanBudgetNotEnough = 203,

        /// <summary>
        /// 超出日期
        /// </summary>
        [AttachBinderData("非投放日期")]
        Plan_NotinDate = 204,

        /// <summary>
        /// 超出时间段
        /// </summary>
        [AttachBinderData("非投放时段")]
        Plan_NotinSchedule = 205,

        #endregion 推广计划状态

        #region 推广组状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Group_Effective = 300,

        /// <summary>
        /// 推广组暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Group_GroupPause = 301,

        /// <summary>
        /// 推广计划暂停
        /// </summary>
        [AttachBinderData("推广计划暂停")]
        Group_PlanPause = 302,

        #endregion 推广组状态

        #region 关键词状态

        /// <summary>
        /// 关键词有效
        /// </summary>
        [AttachBinderData("有效")]
        Keyword_Effective = 400,

        /// <summary>
        /// 暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Keyword_Pause = 401,

        /// <summary>
        /// 待审核
        /// </summary>
        [AttachBinderData("待审核")]
        Keyword_Pending = 402,

        /// <summary>
        /// 审核中
        /// </summary>
        [AttachBinderData("审核中")]
        Keyword_Auditing = 403,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        Keyword_Reject = 404,

        /// <summary>
        /// 搜索无效
        /// </summary>
        [AttachBinderData("搜索无效")]
        Keyword_Searchinvalid = 405,

        #endregion 关键词状态

        #region 移动关键词状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        KeywordMobile_Pass = 450,

        /// <summary>
        /// 审核不通过
        /// </summary>
        [AttachBinderData("审核拒绝")]
        KeywordMobile_Reject = 451,

        /// <summary>
        /// 无效
        /// </summary>
        [AttachBinderData("移动搜索无效")]
        KeywordMobile_InEffective = 452,

        /// <summary>
        /// Mobile material is empty, so there is no mobile content for the keyword to be judged on.
        /// </summary>
        [AttachBinderData("移动物料为空")]
        KeywordMobile_Empty = 453,

        #endregion 移动关键词状态

        #region 创意状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Idea_Effective = 500,

        /// <summary>
        /// 暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Idea_Pause = 501,

        /// <summary>
        /// 待审核
        /// </summary>
        [AttachBinderData("待审核")]
        Idea_Pending = 502,

        /// <summary>
        /// 修改待审核
        /// </summary>
        [AttachBinderData("修改待审核")]
        Idea_EditPending = 503,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        Idea_Reject = 504,

        #endregion 创意状态

        #region 移动创意状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        IdeaMobile_Pass = 550,

        /// <summary>
        /// 审核不通过
        /// </summary>
        [AttachBinderData("审核拒绝")]
        IdeaMobile_Reject = 551,

        /// <summary>
        /// 移动待审核
        /// </summary>
        [AttachBinderData("移动待审核")]
        IdeaMobile_Pending = 552,

        /// <summary>
        /// No mobile URL has been filled in for the creative.
        /// </summary>
        [AttachBinderData("移动url未填写")]
        IdeaMobile_NoMobileUrl = 553,

        /// <summary>
        /// Mobile change is awaiting review; kept apart from IdeaMobile_Pending (552), which is a
        /// first review.
        /// </summary>
        [AttachBinderData("移动修改待审核")]
        IdeaMobile_UpdatePending = 554,

        #endregion 移动创意状态

        #region 子链状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Sublink_Effective = 600,

        /// <summary>
        /// 暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Sublink_Pause = 601,

        /// <summary>
        /// 待审核
        /// </summary>
        [AttachBinderData("待审核")]
        Sublink_Pending = 602,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        Sublink_Reject = 603,

        /// <summary>
        /// 修改待审核
        /// </summary>
        [AttachBinderData("修改待审核")]
        Sublink_EditPending = 604,

        /// <summary>
        /// 计划层级比翼广告未开启
        /// </summary>
        [AttachBinderData("计划层级比翼广告未开启")]
        Sublink_NotStart = 605,

        #endregion 子链状态

        #region 电话直呼

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Phone_Effective = 700,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        Phone_Reject = 701,

        /// <summary>
        /// 待审核
        /// </summary>
        [AttachBinderData("待审核")]
        Phone_Waiting = 702,

        /// <summary>
        /// 修改待审核
        /// </summary>
        [AttachBinderData("修改待审核")]
        Phone_InEffective = 703,

        /// <summary>
        /// 暂停投放
        /// </summary>
        [AttachBinderData("暂停投放")]
        Phone_Pause = 704,

        /// <summary>
        /// 计划层级比翼广告未开启
        /// </summary>
        [AttachBinderData("计划层级比翼广告未开启")]
        Phone_NotStart = 705,

        #endregion 电话直呼

        #region 凤舞状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        FengWu_Effective = 800,

        /// <summary>
        /// 暂停
        /// </summary>
        [AttachBinderData("暂停")]
        FengWu_Pause = 801,

        /// <summary>
        /// 审核中
        /// </summary>
        [AttachBinderData("审核中")]
        FengWu_Pending = 802,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        FengWu_Reject = 803,

        /// <summary>
        /// 重新提交审核中
        /// </summary>
        [AttachBinderData("重新提交审核中")]
        FengWu_Repending = 804,

        /// <summary>
        /// 非投放状态
        /// </summary>
        [AttachBinderData("非投放状态")]
        FengWu_NotDelivering = 805,

        /// <summary>
        /// 待投放
        /// </summary>
        [AttachBinderData("待投放")]
        FengWu_Waiting = 806,

        /// <summary>
        /// 计划未投放
        /// </summary>
        [AttachBinderData("计划未投放")]
        FengWu_PlanNotDelivering = 807,

        #endregion 凤舞状态

        #region 图库状态

        /// <summary>
        /// 有效
        /// </summary>
        [AttachBinderData("有效")]
        Image_Effective = 900,

        /// <summary>
        /// 暂停
        /// </summary>
        [AttachBinderData("暂停")]
        Image_Pause = 901,

        /// <summary>
        /// 待审核
        /// </summary>
        [AttachBinderData("待审核")]
        Image_Pending = 902,

        /// <summary>
        /// 审核拒绝
        /// </summary>
        [AttachBinderData("审核拒绝")]
        Image_Reject = 903

        #endregion 图库状态
    }
}
