/*
 * Upload data kinds with explicit values 0 to 29. Values 0 to 6 match EDataType member for member,
 * but after that the two differ: here 7 is mobile sublink and 10 is phone, while EDataType uses 7
 * for phone. A direct cast between the two enums only holds up to 6.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EUploadDataType
    {
        [AttachBinderData("无")]
        NONE = 0,
        [AttachBinderData("账户")]
        Account = 1,
        [AttachBinderData("推广计划")]
        Plan = 2,
        [AttachBinderData("推广组")]
        Group = 3,
        [AttachBinderData("创意")]
        Idea = 4,
        [AttachBinderData("关键词")]
        Keyword = 5,
        [AttachBinderData("子链")]
        Sublink = 6,
        [AttachBinderData("移动子链")]
        MobileSublink = 7,
        /// <summary>
        /// Image (8) and MobileImage (9) are not the gallery picture. That picture is PicHouse (11)
        /// here but Image (9) in EDataType.
        /// </summary>
        [AttachBinderData("比翼图片")]
        Image = 8,
        [AttachBinderData("移动比翼图片")]
        MobileImage = 9,
        [AttachBinderData("电话直呼")]
        Phone = 10,
        [AttachBinderData("图库图片")]
        PicHouse= 11,
        [AttachBinderData("凤舞橱窗")]
        Windows= 12,
        [AttachBinderData("凤舞导航")]
        Guides= 13,
        /// <summary>
        /// Lists is 14 and Links is 15, the reverse of their order in EDataType and ESeniorIdea.
        /// </summary>
        [AttachBinderData("凤舞列表")]
        Lists= 14,
        [AttachBinderData("凤舞长子链")]
        Links= 15,
        [AttachBinderData("凤舞短子链")]
        PCShortSublinks= 16,
        [AttachBinderData("凤舞移动短子链")]
        MobileShortSublinks= 17,
        [AttachBinderData("凤舞短导航")]
        ShortGuides= 18,
        // 以下成员是 CsvLogHelper 的分支所用的另一种数据分类，本编辑器不产生
        AdGroup = 19,
        Ad = 20,
        AdPlan = 21,
        AdKeyword = 22,
        AdCreative = 23,
        ProductionManagement = 24,
        Combination = 25,
        ComponentFont = 26,
        ElementTuple = 27,
        Promp = 28,
        Team = 29
    }
}
