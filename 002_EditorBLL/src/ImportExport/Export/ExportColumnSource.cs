/*
 * Holds fifteen shared lookup tables, one per exported entity kind, each mapping a string key to
 * an ExportColumnItem. As static fields they are created once per application domain when the type
 * is first used, and every caller shares them.
 */
namespace Editor.BLL.ImportExport.Export
{
    using System.Collections.Generic;

    public partial class ExportColumnSource
    {
        /// <summary>
        /// Every table starts empty here. Readonly fixes only the field reference, so entries can
        /// still be added, replaced or removed. Keys use the default string comparer, which is
        /// ordinal and case-sensitive, so "Name" and "name" would be separate entries.
        /// </summary>
        public static readonly Dictionary<string, ExportColumnItem> AccountColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> GroupColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> GuidesColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> IdeaColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> KeywordColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> LinksColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> ListsColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> MobileShortSublinksColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> PCShortSublinksColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> PhoneColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> PlanColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> ReportColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> ShortGuidesColumn = new Dictionary<string, ExportColumnItem>();
        public static readonly Dictionary<string, ExportColumnItem> SublinkColumn = new Dictionary<string, ExportColumnItem>();
        /// <summary>
        /// A Dictionary supports many readers at once only while no thread is adding or removing
        /// entries.
        /// </summary>
        public static readonly Dictionary<string, ExportColumnItem> WindowsColumn = new Dictionary<string, ExportColumnItem>();
    }
}
