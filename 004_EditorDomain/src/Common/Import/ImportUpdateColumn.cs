using System.Collections.Generic;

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
    }
}
