using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 数据类型---数据库中存储的数据类型
    /// </summary>
    public enum EDataType
    {
        /// <summary>
        /// 无效类型
        /// </summary>
        [AttachBinderData("无效")]
        NONE = 0,
        /// <summary>
        /// 账户类型
        /// </summary>
        [AttachBinderData("账户")]
        Account = 1,
        /// <summary>
        /// 计划类型
        /// </summary>
        [AttachBinderData("推广计划")]
        Plan = 2,
        /// <summary>
        /// 推广组
        /// </summary>
        [AttachBinderData("推广组")]
        Group = 3,
        /// <summary>
        /// 创意
        /// </summary>
        [AttachBinderData("创意")]
        Idea = 4,
        /// <summary>
        /// 关键词
        /// </summary>
        [AttachBinderData("关键词")]
        Keyword = 5,
        /// <summary>
        /// 子链
        /// </summary>
        [AttachBinderData("子链")]
        Sublink = 6,
        /// <summary>
        /// 电话直呼
        /// </summary>
        [AttachBinderData("电话直呼")]
        Phone = 7,
      
        /// <summary>
        /// 图库图片
        /// </summary>
        [AttachBinderData("图库图片")]
        Image = 9,
        /// <summary>
        /// 顶级账户子链-凤舞橱窗
        /// </summary>
        [AttachBinderData("凤舞橱窗")]
        Windows = 10,
        /// <summary>
        /// 顶级账户子链-凤舞导航
        /// </summary>
        [AttachBinderData("凤舞导航")]
        Guides = 11,
        /// <summary>
        /// 顶级账户子链-凤舞长子链
        /// </summary>
        [AttachBinderData("凤舞长子链")]
        Links = 12,
        /// <summary>
        /// 顶级账户子链-凤舞列表
        /// </summary>
        [AttachBinderData("凤舞列表")]
        Lists = 13,
        /// <summary>
        /// 顶级账户子链-凤舞短子链
        /// </summary>
        [AttachBinderData("凤舞短子链")]
        PCShortSublinks = 14,
        /// <summary>
        /// 顶级账户子链-凤舞移动短子链
        /// </summary>
        [AttachBinderData("凤舞移动短子链")]
        MobileShortSublinks = 15,
        /// <summary>
        /// 顶级账户子链-凤舞短导航
        /// </summary>
        [AttachBinderData("凤舞短导航")]
        ShortGuides = 16,
        /// <summary>
        /// 编辑器日志
        /// </summary>
        [AttachBinderData("日志")]
        EditorLog = 17,
        /// <summary>
        /// 导入文件中重复的行（已过滤）
        /// </summary>
        [AttachBinderData("重复")]
        Repeat = 100
    }
}
