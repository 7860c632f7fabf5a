using System.Data.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// InactiveSublink 所用的连接（BMobileShortSublinks.10 的另一半）
        /// </summary>
        private sealed partial class InactiveSublinkContext
        {
            public DbConnection aConn;
        }
    }
}
