namespace Editor.BLL.ImportExport.Import
{
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common.Import;

    public partial class ImportColumnSource
    {

        /// <summary>
        /// Static readonly fixes only the reference; the dictionary itself stays mutable, so any
        /// caller can add or remove column entries.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> QH360Column;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> BaiduColumn;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> ShenmaColumn;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> SogouColumn = GetSogouColumn();

        /// <summary>
        /// Instances hold no state.
        /// </summary>
        public ImportColumnSource()
        {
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
                foreach (System.Reflection.FieldInfo _Field in _Type.Key.GetFields())
                {
                    if (!_Field.IsLiteral) continue;
                    _Map[_Field.Name] = new ImportColumnItem { Column = (string)_Field.GetValue(null), Title = _Field.Name, DataType = _Type.Value };
                }
            }
            return _Map;
        }

    }

}
