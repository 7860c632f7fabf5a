using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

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
        /// 列含有某段文字（LIKE %文字%）
        /// </summary>
        SqlWhere GetWhereLike(ESqlConnectionSign aSign, string aColumn, string aValue);

        /// <summary>
        /// 调用方给出的条件文本
        /// </summary>
        SqlWhere GetWhereCustom(ESqlConnectionSign aSign, string aSql);

        /// <summary>
        /// 按UUID修改一行的指定列；条件参数 @UUID，调用方逐行用 SetParameter(命令, "UUID", 值) 重设
        /// </summary>
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        /// <summary>
        /// 按UUID写一个计划的默认值标记（同 BPlan.UpdateDefaultTag）；条件参数 @UUID
        /// </summary>
        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);
    }
}
