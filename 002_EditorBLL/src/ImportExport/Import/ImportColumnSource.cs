/*
 * Builds lookup tables, once, that map an import file's column header to an ImportColumnItem
 * holding the target column, its title and the object type (plan, group, keyword or idea). Baidu
 * and Shenma get the same key set from OtherPlatformColumns through AddColumns. Sogou's table is
 * read by reflection from the constant fields of nested column classes.
 */
namespace Editor.BLL.ImportExport.Import
{
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common.Export;
    using Editor.Domain.EditorDB;
    using Editor.Domain.Common.Import;

    public partial class ImportColumnSource
    {

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> QH360Column;

        /// <summary>
        /// Each call returns a new dictionary, so BaiduColumn and ShenmaColumn hold equal content
        /// but are separate instances.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> BaiduColumn = OtherPlatformColumns();

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> ShenmaColumn = OtherPlatformColumns();

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> SogouColumn = GetSogouColumn();

        public ImportColumnSource()
        {
        }

        /// <summary>
        /// 百度、神马导入的表头（代码中没有这些平台的表头文字）：表头即列键，计划与推广组名称是导出的 PName、GName；
        /// 几种对象都读的列登记给关键词，其次创意、推广组（一行只取其对象类型的列）
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ImportColumnItem> OtherPlatformColumns()
        {
            System.Collections.Generic.Dictionary<string, ImportColumnItem> _Columns = new System.Collections.Generic.Dictionary<string, ImportColumnItem>();
            // Only the plan and group name headers differ from their target column; every entry
            // AddColumns adds uses one string as header, title and column.
            _Columns[ExportColumnConfig._plan_name] = new ImportColumnItem() { Column = JW_Plan.Name, Title = ExportColumnConfig._plan_name, DataType = EDataType.Plan };
            _Columns[ExportColumnConfig._group_name] = new ImportColumnItem() { Column = JW_Group.Name, Title = ExportColumnConfig._group_name, DataType = EDataType.Group };
            // The indexer overwrites, so a key that recurs in a later call keeps the later data
            // type; the Idea call runs last and would win over Keyword, Group and Plan.
            AddColumns(_Columns, EDataType.Plan, JW_Plan.Budget, JW_Plan.PriceRatio, JW_Plan.Regions, JW_Plan.Schedule, JW_Plan.StartDate, JW_Plan.EndDate);
            AddColumns(_Columns, EDataType.Group, JW_Group.Negative, JW_Group.ExactNegative);
            AddColumns(_Columns, EDataType.Keyword, JW_Keyword.Word, JW_Keyword.Pause, JW_Keyword.Price, JW_Keyword.MatchType, JW_Keyword.VisitUrl, JW_Keyword.MobileVisitUrl);
            AddColumns(_Columns, EDataType.Idea, JW_Idea.Title, JW_Idea.Desc1, JW_Idea.Desc2, JW_Idea.ShowUrl, JW_Idea.MobileShowUrl);
            return _Columns;
        }

        private static void AddColumns(System.Collections.Generic.Dictionary<string, ImportColumnItem> aColumns, EDataType aDataType, params string[] aKeys)
        {
            // An empty key list leaves the dictionary unchanged.
            foreach (string _Key in aKeys)
            {
                aColumns[_Key] = new ImportColumnItem() { Column = _Key, Title = _Key, DataType = aDataType };
            }
        }

        /// <summary>
        /// 搜狗：表头为 ImportUpdateColumn.SogouColumn 各列键的成员名（代码中无表头文字），标题同表头
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, ImportColumnItem> GetSogouColumn()
        {
            var _Map = new System.Collections.Generic.Dictionary<string, ImportColumnItem>();
            var _Types = new System.Collections.Generic.Dictionary<System.Type, EDataType>
            {
                { typeof(ImportUpdateColumn.SogouColumn.PlanColumn), EDataType.Plan },
                { typeof(ImportUpdateColumn.SogouColumn.GroupColumn), EDataType.Group },
                { typeof(ImportUpdateColumn.SogouColumn.KeywordColumn), EDataType.Keyword },
                { typeof(ImportUpdateColumn.SogouColumn.IdeaColumn), EDataType.Idea }
            };
            foreach (var _Type in _Types)
            {
                // GetFields() returns public fields only; the IsLiteral check keeps const fields
                // and skips static readonly or instance ones.
                foreach (System.Reflection.FieldInfo _Field in _Type.Key.GetFields())
                {
                    if (!_Field.IsLiteral) continue;
                    // Key and title are the field name and Column is the constant's value, so a
                    // const named X with value "y" yields key "X" with Column "y". A non-string
                    // const makes the cast throw, and a name repeated in a later nested type
                    // replaces the earlier entry.
                    _Map[_Field.Name] = new ImportColumnItem { Column = (string)_Field.GetValue(null), Title = _Field.Name, DataType = _Type.Value };
                }
            }
            return _Map;
        }

    }

}
