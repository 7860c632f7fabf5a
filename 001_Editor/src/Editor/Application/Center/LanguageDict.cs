// The product's language resources for the keyword screen (LanguageDict.*), which the code base does not hold: each
// text is its own resource name, as the hidden-string class hands back its number. Only the names CenterKeywordHelper uses.
namespace Editor.Application.Center
{
    /// <summary>
    /// 关键词页的语言资源（文字为资源名）
    /// </summary>
    public static class LanguageDict
    {
        public static class Boss
        {
            public const string Amount = nameof(Amount);
            public const string Compete_EffectPCCost = nameof(Compete_EffectPCCost);
            public const string CreateTime = nameof(CreateTime);
            public const string Date = nameof(Date);
            public const string GroupName = nameof(GroupName);
            public const string Impression_pc = nameof(Impression_pc);
            public const string Keyword = nameof(Keyword);
            public const string Keyword_Bid = nameof(Keyword_Bid);
            public const string Keyword_Bid_PC = nameof(Keyword_Bid_PC);
            public const string Keyword_MobileURL = nameof(Keyword_MobileURL);
            public const string Keyword_Status = nameof(Keyword_Status);
            public const string Keyword_Status_Mobile = nameof(Keyword_Status_Mobile);
            public const string Keyword_TransPause = nameof(Keyword_TransPause);
            public const string Keyword_URL = nameof(Keyword_URL);
            public const string Keyword_URL_PC = nameof(Keyword_URL_PC);
            public const string Match_Type = nameof(Match_Type);
            public const string Name = nameof(Name);
            public const string PCClck = nameof(PCClck);
            public const string PCClicks = nameof(PCClicks);
            public const string PCCost = nameof(PCCost);
            public const string PCImp = nameof(PCImp);
            public const string PCStatus = nameof(PCStatus);
            public const string Rang_mo = nameof(Rang_mo);
            public const string Rang_mo_Filter = nameof(Rang_mo_Filter);
            public const string Rang_mo_Header = nameof(Rang_mo_Header);
            public const string Rang_mo_Value = nameof(Rang_mo_Value);
            public const string Rang_pc_mold = nameof(Rang_pc_mold);
            public const string Rank = nameof(Rank);
            public const string Rank_pc = nameof(Rank_pc);
            public const string Rank_pc_Filter = nameof(Rank_pc_Filter);
            public const string Rank_pc_Header = nameof(Rank_pc_Header);
            public const string Rank_pc_Value = nameof(Rank_pc_Value);
            public const string Suspend_trans = nameof(Suspend_trans);
        }

        public static class Common
        {
            public const string Down = nameof(Down);
            public const string DownFilter = nameof(DownFilter);
            public const string Num = nameof(Num);
            public const string Quality = nameof(Quality);
            public const string QualityFilter = nameof(QualityFilter);
            public const string Tabs = nameof(Tabs);
            public const string TabsFilter = nameof(TabsFilter);
            public const string Tag = nameof(Tag);
            public const string Tipps = nameof(Tipps);
            public const string Up = nameof(Up);
            public const string UpFilter = nameof(UpFilter);
        }

        public static class Confirm
        {
            public const string Title_Num = nameof(Title_Num);
        }

        public static class Filter
        {
            public const string Between = nameof(Between);
            public const string EnumDes = nameof(EnumDes);
            public const string Like = nameof(Like);
            public const string NotLike = nameof(NotLike);
            public const string TipAddMore = nameof(TipAddMore);
        }

        public static class Local
        {
            public const string On = nameof(On);
        }

        public static class Operation
        {
            public const string ContractUnit = nameof(ContractUnit);
            public const string KeywordRepeatDeleteConfirm = nameof(KeywordRepeatDeleteConfirm);
            public const string LookingRank_Failed = nameof(LookingRank_Failed);
            public const string QueryPrice_Failed = nameof(QueryPrice_Failed);
            public const string UnitPrice = nameof(UnitPrice);
        }

        public static class Similar
        {
            public const string AverageUnitPrice = nameof(AverageUnitPrice);
            public const string AvgPos = nameof(AvgPos);
            public const string AvgPos_Mobile = nameof(AvgPos_Mobile);
            public const string InvalidHighSearch = nameof(InvalidHighSearch);
            public const string KeywordLinkUrl = nameof(KeywordLinkUrl);
            public const string KeywordStatus = nameof(KeywordStatus);
            public const string QualityScore_Mobile = nameof(QualityScore_Mobile);
            public const string QualityScore_MobileFilter = nameof(QualityScore_MobileFilter);
            public const string RCPC = nameof(RCPC);
            public const string RCTR = nameof(RCTR);
            public const string RCTRFilter = nameof(RCTRFilter);
            public const string RClick = nameof(RClick);
            public const string RClickFilter = nameof(RClickFilter);
            public const string RCost = nameof(RCost);
            public const string RImpression = nameof(RImpression);
            public const string RImpressionFilter = nameof(RImpressionFilter);
        }
    }
}
