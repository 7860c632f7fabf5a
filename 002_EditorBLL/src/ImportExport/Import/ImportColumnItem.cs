/*
 * Holds the description of one import column as a mutable record: a column string, an EDataType
 * value and a title, each kept in a private field behind a get/set property with no checks.
 */
namespace Editor.BLL.ImportExport.Import
{
    using Editor.Domain.CommEnum;

    public class ImportColumnItem
    {
        /// <summary>
        /// Until a setter runs, the strings are null and dataType holds the enum's zero value.
        /// </summary>
        private string column;
        private EDataType dataType;
        private string title;

        public string Column
        {
            // NoInlining keeps every accessor in this class from being inlined by the JIT.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.column;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                this.column = value;
            }
        }

        public EDataType DataType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.dataType;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Any EDataType value is stored as given, including a cast integer outside the
                // named members.
                this.dataType = value;
            }
        }

        public string Title
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this.title;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // A null or empty title is stored unchanged.
                this.title = value;
            }
        }
    }
}
