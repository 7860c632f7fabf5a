using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Group 的数据访问
    /// </summary>
    public interface IGroup : IBasic
    {
        /// <summary>
        /// 按UUID还原默认标签（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 这些单元中标签为修改且各备份列未变的行：标签改为无修改
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);

        /// <summary>
        /// 按UUID修改指定的列（参数 UUID 与各列由调用方按行设置）
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID删除一行（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID把标签与各备份列还原，并写入否词个数（参数 UUID、NegativeCount、ExactNegativeCount 由调用方按行设置）
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, int aNegativeCount, int aExactNegativeCount);

        /// <summary>
        /// 把一个单元复制到计划下：新UUID、无ID、标为新增
        /// </summary>
        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewUUID);
    }
}
