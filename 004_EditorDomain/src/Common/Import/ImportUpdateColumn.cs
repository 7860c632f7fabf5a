using System.Collections.Generic;
using Editor.Domain.EditorDB;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入时遇到已有对象要改写的列（键为导入列的列名）。列名由导入列表（ImportColumnSource）登记
    /// </summary>
    public static class ImportUpdateColumn
    {
        /// <summary>
        /// 360 CSV 导入
        /// </summary>
        public static class QH360Column
        {
            public static readonly Dictionary<string, string> PlanColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> GroupColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> KeywordColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> IdeaColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> PhoneColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> SublinkColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> WindowsColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> GuidesColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> LinksColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> ListsColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> PCShortSublinksColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> MobileShortSublinksColumn = new Dictionary<string, string>();
            public static readonly Dictionary<string, string> ShortGuidesColumn = new Dictionary<string, string>();
        }

        /// <summary>
        /// 百度 CSV 导入：改写已有对象时写入文件所带的这些列（名称、关键词、标题是查重所用，不改写）
        /// </summary>
        public static class BaiduColumn
        {
            public static readonly Dictionary<string, string> PlanColumn = Columns(JW_Plan.Pause, JW_Plan.Budget, JW_Plan.PriceRatio, JW_Plan.Regions, JW_Plan.Schedule, JW_Plan.Negative, JW_Plan.ExactNegative, JW_Plan.StartDate, JW_Plan.EndDate);
            public static readonly Dictionary<string, string> GroupColumn = Columns(JW_Group.Pause, JW_Group.Price, JW_Group.Negative, JW_Group.ExactNegative);
            public static readonly Dictionary<string, string> KeywordColumn = Columns(JW_Keyword.Pause, JW_Keyword.Price, JW_Keyword.MatchType, JW_Keyword.VisitUrl, JW_Keyword.MobileVisitUrl);
            public static readonly Dictionary<string, string> IdeaColumn = Columns(JW_Idea.Pause, JW_Idea.Desc1, JW_Idea.Desc2, JW_Idea.VisitUrl, JW_Idea.ShowUrl, JW_Idea.MobileShowUrl, JW_Idea.MobileVisitUrl);
        }

        /// <summary>
        /// 神马 CSV 导入：读的列与百度相同
        /// </summary>
        public static class ShenmaColumn
        {
            public static readonly Dictionary<string, string> PlanColumn = BaiduColumn.PlanColumn;
            public static readonly Dictionary<string, string> GroupColumn = BaiduColumn.GroupColumn;
            public static readonly Dictionary<string, string> KeywordColumn = BaiduColumn.KeywordColumn;
            public static readonly Dictionary<string, string> IdeaColumn = BaiduColumn.IdeaColumn;
        }

        private static Dictionary<string, string> Columns(params string[] aColumns)
        {
            Dictionary<string, string> _Columns = new Dictionary<string, string>();
            foreach (string _Column in aColumns)
            {
                _Columns[_Column] = _Column;
            }
            return _Columns;
        }

        /// <summary>
        /// 搜狗 CSV 导入：各对象导入列的列键（表的列名，ImportColumnSource.SogouColumn 按成员名登记），已有对象按这些列改写
        /// </summary>
        public static class SogouColumn
        {
            public static class PlanColumn
            {
                public const string PlanName = JW_Plan.Name;
                public const string PlanPause = JW_Plan.Pause;
                public const string PlanBudget = JW_Plan.Budget;
                public const string PlanRatio = JW_Plan.PriceRatio;
                public const string PlanRegion = JW_Plan.Regions;
                public const string PlanSchedule = JW_Plan.Schedule;
                public const string PlanNegative = JW_Plan.Negative;
                public const string PlanExactNegative = JW_Plan.ExactNegative;
                public const string PlanStartDate = JW_Plan.StartDate;
                public const string PlanEndDate = JW_Plan.EndDate;
                private static readonly HashSet<string> mColumns = new HashSet<string> { PlanName, PlanPause, PlanBudget, PlanRatio, PlanRegion, PlanSchedule, PlanNegative, PlanExactNegative, PlanStartDate, PlanEndDate };
                public static bool ContainsKey(string aColumn) { return mColumns.Contains(aColumn); }
            }

            public static class GroupColumn
            {
                public const string GroupName = JW_Group.Name;
                public const string GroupPause = JW_Group.Pause;
                public const string GroupPrice = JW_Group.Price;
                public const string GroupNegative = JW_Group.Negative;
                public const string GroupExactNegative = JW_Group.ExactNegative;
                private static readonly HashSet<string> mColumns = new HashSet<string> { GroupName, GroupPause, GroupPrice, GroupNegative, GroupExactNegative };
                public static bool ContainsKey(string aColumn) { return mColumns.Contains(aColumn); }
            }

            public static class KeywordColumn
            {
                public const string KeywordWord = JW_Keyword.Word;
                public const string KeywordPause = JW_Keyword.Pause;
                public const string KeywordPrice = JW_Keyword.Price;
                public const string KeywordMatch = JW_Keyword.MatchType;
                public const string KeywordPCUrl = JW_Keyword.VisitUrl;
                public const string KeywordMobileUrl = JW_Keyword.MobileVisitUrl;
                private static readonly HashSet<string> mColumns = new HashSet<string> { KeywordWord, KeywordPause, KeywordPrice, KeywordMatch, KeywordPCUrl, KeywordMobileUrl };
                public static bool ContainsKey(string aColumn) { return mColumns.Contains(aColumn); }
            }

            public static class IdeaColumn
            {
                public const string IdeaTitle = JW_Idea.Title;
                public const string IdeaPCDesc1 = JW_Idea.Desc1;
                public const string IdeaDesc2 = JW_Idea.Desc2;
                public const string IdeaPause = JW_Idea.Pause;
                public const string IdeaPCUrl = JW_Idea.VisitUrl;
                public const string IdeaShow = JW_Idea.ShowUrl;
                public const string IdeaMobileShow = JW_Idea.MobileShowUrl;
                public const string IdeaMobilePCUrl = JW_Idea.MobileVisitUrl;
                private static readonly HashSet<string> mColumns = new HashSet<string> { IdeaTitle, IdeaPCDesc1, IdeaDesc2, IdeaPause, IdeaPCUrl, IdeaShow, IdeaMobileShow, IdeaMobilePCUrl };
                public static bool ContainsKey(string aColumn) { return mColumns.Contains(aColumn); }
            }
        }
    }
}
