using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Plan 的数据访问
    /// </summary>
    public interface IPlan : IBasic
    {
        /// <summary>
        /// 重复检测命令：未删除的计划中 Repeat 相同者 RepeatStatus 为 1，其余为 0
        /// </summary>
        DbCommand GetRepeatValidCommand(DbConnection aConn);

        /// <summary>
        /// 按UUID修改一行的指定列；条件参数 @UUID，调用方逐行用 SetParameter(命令, "UUID", 值) 重设
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID写一个计划的默认值标记（同 BPlan.UpdateDefaultTag）；条件参数 @UUID
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID删除一个计划；条件参数 @UUID
        /// </summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>
        /// 按UUID还原一个计划：标签与各备份列还原，否定词个数为给出的值；参数 @UUID、@NegativeCount、@ExactNegativeCount
        /// </summary>
        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, int aNegativeCount, int aExactNegativeCount);

        /// <summary>
        /// 以新UUID复制一个计划为新增行（ID 为 0，标签为新增）
        /// </summary>
        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewUUID);
    }
}
