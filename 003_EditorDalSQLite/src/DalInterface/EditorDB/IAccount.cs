using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.Domain.SQL.Model;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Account 的数据访问
    /// </summary>
    public interface IAccount : IBasic
    {
        /// <summary>
        /// 按 UUID（参数 @UUID）更新指定列
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 修改过但各列与备份相同的行恢复为无修改标签（按 UUID 参数 @UUID）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 同上，按一组 UUID
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);

        /// <summary>
        /// 符合条件的行由备份列还原
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, List<SqlWhere> aWheres);
    }
}
