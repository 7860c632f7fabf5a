using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Idea 的数据访问
    /// </summary>
    public interface IIdea : IBasic
    {
        /// <summary>
        /// 按UUID：标签为修改且各备份列未变时标签改为无修改（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID修改指定的列（参数 UUID 与各列由调用方按行设置）
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID删除一行（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID把标签与各备份列还原（参数 UUID 由调用方按行设置）
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 把一条创意复制到单元下：新UUID、无ID、标为新增
        /// </summary>
        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID);
    }
}
