namespace Editor.Domain.Common
{
    /// <summary>
    /// 公共资源文本：上传时修改列的名称、无地域标记与默认投放时段
    /// </summary>
    public static class ResourceCommon
    {
        /// <summary>
        /// 不限地域（地域列为空）
        /// </summary>
        public const string STR_NonCharacter = "";

        /// <summary>
        /// 默认投放时段：每周七天，每天 0-24 点
        /// </summary>
        public const string STR_J_000_24 = @"[{""week"":1,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":2,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":3,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":4,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":5,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":6,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]},{""week"":7,""hour"":[1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1]}]";

        public const string STR_ModfColumn_Status = "状态";
        public const string STR_ModfColumn_Name = "名称";
        public const string STR_ModfColumn_Budget = "预算";
        public const string STR_ModfColumn_StartDate = "开始日期";
        public const string STR_ModfColumn_EndDate = "结束日期";
        public const string STR_ModfColumn_Region = "推广地域";
        public const string STR_ModfColumn_Schedule = "推广时段";
        public const string STR_ModfColumn_PriceRatio = "移动出价比例";
        public const string STR_ModfColumn_SearchIntention = "搜索意图定位";
        public const string STR_ModfColumn_Precise = "精确匹配扩展";
        public const string STR_ModfColumn_Negative = "否定关键词";
        public const string STR_ModfColumn_Exact_Negative = "精确否定关键词";
        public const string STR_ModfColumn_Negative_Split = ",";
        public const string STR_ModfColumn_Price = "出价";
        public const string STR_ModfColumn_MatchType = "匹配方式";
        public const string STR_ModfColumn_VisitUrl = "访问URL";
        public const string STR_ModfColumn_ShowUrl = "显示URL";
        public const string STR_ModfColumn_MobileVisitUrl = "移动访问URL";
        public const string STR_ModfColumn_MobileShowUrl = "移动显示URL";
        public const string STR_ModfColumn_Title = "标题";
        public const string STR_ModfColumn_Desc1 = "描述1";
        public const string STR_ModfColumn_Desc2 = "描述2";
        public const string STR_ModfColumn_Sublink = "子链";
        public const string STR_ModfColumn_SublinkDesc = "子链URL";
    }
}
