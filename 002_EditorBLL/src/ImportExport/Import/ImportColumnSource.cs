namespace Editor.BLL.ImportExport.Import
{

    public partial class ImportColumnSource
    {

        /// <summary>
        /// Static readonly fixes only the reference; the dictionary itself stays mutable, so any
        /// caller can add or remove column entries.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> QH360Column;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> BaiduColumn;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> ShenmaColumn;

        public static readonly System.Collections.Generic.Dictionary<string, ImportColumnItem> SogouColumn;

        /// <summary>
        /// Instances hold no state.
        /// </summary>
        public ImportColumnSource()
        {
        }

    }

}
