using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_MobileShortSublinks 的数据访问
    /// </summary>
    public interface IMobileShortSublinks : IBasic
    {
        /// <summary>
        /// 按UUID删除一行；条件参数 @UUID
        /// </summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID改所给各列；条件参数 @UUID
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID还原：标签、暂停与各文字、地址取其备份列；条件参数 @UUID
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID);
    }
}
