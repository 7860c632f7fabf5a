using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System.Collections.Generic;

namespace Editor.Application.Center
{
    /// <summary>
    /// 各表格的设置：默认排序、载入的列（空为全部列）、索引列、联合列（上级名称等）与报表列
    /// </summary>
    public static class DataGridConfig
    {
        /// <summary>
        /// 报表列（GetSelectFullCommand 汇总的列）
        /// </summary>
        private static readonly string[] Report = { "RImpression", "RClick", "RCost", "RCpc", "RCtr" };

        /// <summary>
        /// 联合列（GetSelectUnionCommand 加上的上级名称与暂停）
        /// </summary>
        private static readonly string[] PlanUnion = { "PName", "PPause" };

        private static readonly string[] GroupUnion = { "PName", "PPause", "GName", "GPause" };

        private static List<SqlSort> SortBy(string aTable)
        {
            return new List<SqlSort>() { new SqlSort() { TableName = aTable, ColumnName = "UUID", Order = ESqlOrder.Asc } };
        }

        public static class Operation
        {
            public static List<SqlSort> DefaultSort { get { return new List<SqlSort>() { new SqlSort() { TableName = JW_OperationLog.TableName, ColumnName = JW_OperationLog.UUID, Order = ESqlOrder.Desc } }; } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_OperationLog.UUID, JW_OperationLog.TableName);
        }

        public static class Plan
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Plan.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Plan.UUID, JW_Plan.TableName);
            public static List<string> UnionColumns = new List<string>();
            public static List<string> ReportColumns = new List<string>(Report);
        }

        public static class Group
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Group.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Group.UUID, JW_Group.TableName);
            public static List<string> UnionColumns = new List<string>(PlanUnion);
            public static List<string> ReportColumns = new List<string>(Report);
        }

        public static class Idea
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Idea.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Idea.UUID, JW_Idea.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>(Report);
        }

        public static class Keyword
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Keyword.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Keyword.UUID, JW_Keyword.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion) { "PPriceRatio", "GPrice", "MobilePrice" };
            public static List<string> ReportColumns = new List<string>(Report) { "RAvgPosition", "RMobileAvgPosition" };
        }

        public static class Sublink
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Sublink.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Sublink.UUID, JW_Sublink.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>(Report);
        }

        public static class Phone
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Phone.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Phone.UUID, JW_Phone.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();

            /// <summary>
            /// 表头筛选按表头文字找列（CenterPhone.xaml 的表头）：号码列的表头是 "Phone"，标记列 "Tag"；
            /// 在线状态与暂停是表的列名（表格没有这两列）；其余是表格与表都没有的列，不打开筛选
            /// </summary>
            public const string CodeColumn = "Phone";
            public const string OnlineStatusColumn = JW_Phone.OnlineStatus;
            public const string PauseColumn = JW_Phone.Pause;
            public const string sMDColumn = "sMD";
            public const string AliasColumn = "Alias";
            public const string AddTimeColumn = "AddTime";
            public const string BalanceColumn = "Balance";
            public const string UsePCountColumn = "UsePCount";
            public const string UsePActiveColumn = "UsePActive";
            public const string UsePFailureColumn = "UsePFailure";
            public const string UsePWaitColumn = "UsePWait";
            public const string ErrorLogColumn = "ErrorLog";
            public const string TagColumn = "Tag";

            /// <summary>
            /// 标记列的筛选按表的 Tag 列
            /// </summary>
            public const string EditState = JW_Phone.Tag;

            /// <summary>
            /// 组名列（行的 GName）
            /// </summary>
            public const string GroupNameColumns = "GName";
        }

        public static class Windows
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Windows.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Windows.UUID, JW_Windows.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }

        public static class Links
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Links.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Links.UUID, JW_Links.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>(Report);
        }

        public static class Guides
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Guides.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Guides.UUID, JW_Guides.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }

        public static class Lists
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_Lists.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_Lists.UUID, JW_Lists.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }

        public static class PCShortSublinks
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_PCShortSublinks.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_PCShortSublinks.UUID, JW_PCShortSublinks.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }

        public static class MobileShortSublinks
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_MobileShortSublinks.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_MobileShortSublinks.UUID, JW_MobileShortSublinks.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }

        public static class ShortGuides
        {
            public static List<SqlSort> DefaultSort { get { return SortBy(JW_ShortGuides.TableName); } }
            public static List<SqlColumn> GridShowColumns = new List<SqlColumn>();
            public static SqlColumn IndexColumn = new SqlColumn(JW_ShortGuides.UUID, JW_ShortGuides.TableName);
            public static List<string> UnionColumns = new List<string>(GroupUnion);
            public static List<string> ReportColumns = new List<string>();
        }
    }
}
