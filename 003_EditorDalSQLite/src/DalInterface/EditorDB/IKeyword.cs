using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Keyword 的数据访问
    /// </summary>
    public interface IKeyword : IBasic
    {
        /// <summary>
        /// 按UUID修改一行的给定列（参数 UUID 与各列由调用方按行设置）
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID删除一行（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID还原一行：标签与各列取其备份列（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 把所给各行的标签设为默认（参数 UUID 由调用方设置）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);

        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);
    }
}
