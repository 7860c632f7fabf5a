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

        /// <summary>
        /// 按列名给出的值设置命令参数（只设所给各列，字典中没有的列为空）
        /// </summary>
        void SetParameter(DbCommand aComm, System.Collections.Generic.Dictionary<string, object> aValues, string[] aColumns);

        /// <summary>
        /// 复制一行为新增的行（新UUID，无ID，新的计划与单元）
        /// </summary>
        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID);

        /// <summary>
        /// 按UUID复位标签（改过而各备份列未变的行回到默认）；条件参数 @UUID
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按所给各UUID复位标签（同上）
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, System.Collections.Generic.List<long> aIndexs);

        /// <summary>
        /// 批量修改所写的列（所给列中本表有的，加上重复、本地状态、标签与修改时间）
        /// </summary>
        System.Collections.Generic.List<string> FieldEachColumn(Domain.CommEnum.EDataType aDataType, System.Collections.Generic.List<string> aColumns);

        /// <summary>
        /// 整行修改所写的列（除UUID与ID外的各列）
        /// </summary>
        string[] GetUpdateColumn();
    }
}
