using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalInterface.Basic
{
    /// <summary>
    /// 单表数据访问：生成命令、设置参数、执行
    /// </summary>
    public interface IBasic
    {
        #region 生成命令
        DbCommand GetInsertCommand(DbConnection aConn);

        DbCommand GetReplaceCommand(DbConnection aConn);

        DbCommand GetDeleteCommand(DbConnection aConn, List<SqlWhere> aWheres);

        DbCommand GetUpdateCommand(DbConnection aConn, List<SqlWhere> aWheres, params string[] aValueColumns);

        DbCommand GetSelectCommand(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns);

        DbCommand GetCustomCommand(DbConnection aConn, string aSql, DbParameter[] aParameters);

        DbCommand GetSelectUnionCommand(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns);

        DbCommand GetSelectFullCommand(DbConnection aConn, DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns);

        /// <summary>复制一行（按UUID）：aNewValues 中的列取给定值，其余列取原行的值</summary>
        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, Dictionary<string, object> aNewValues);

        /// <summary>按UUID删除一行；条件参数 @UUID</summary>
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        /// <summary>上传新增成功后按 @UUID 写回线上 @ID（及 @PlanID、@GroupID），标签复位、备份列取当前值</summary>
        DbCommand GetUploadAddCommand(DbConnection aConn, params long[] aInitialValues);

        /// <summary>上传修改成功后按 @UUID 标签复位、备份列取当前值</summary>
        DbCommand GetUploadUpdateCommand(DbConnection aConn, params long[] aInitialValues);

        /// <summary>计划或推广组新增上传后，把线上 @ID 写入以 @UUID 为父的子表</summary>
        DbCommand GetUploadUpdateChildIDCommand(DbConnection aConn, long aUUID, long aID);
        #endregion

        #region 条件
        SqlWhere GetWhereEqual(ESqlConnectionSign aSign, string aColumn, object aValue);

        SqlWhere GetWhereContain(ESqlConnectionSign aSign, string aColumn, List<long> aValues);

        SqlWhere GetWhereBetweenAnd(ESqlConnectionSign aSign, string aColumn, object aStartValue, object aEndValue);

        /// <summary>列包含给定文字（LIKE %文字%）</summary>
        SqlWhere GetWhereLike(ESqlConnectionSign aSign, string aColumn, string aValue);

        /// <summary>调用方给出的整段条件语句</summary>
        SqlWhere GetWhereCustom(ESqlConnectionSign aSign, string aSql);
        #endregion

        #region 参数
        void SetParameter(DbCommand aComm, object aModel);

        void SetParameter(DbCommand aComm, object aModel, string[] aColumns);

        void SetParameter(DbCommand aComm, string aColumn, object aValue);
        #endregion

        #region 执行
        int ExecuteNonQuery(DbCommand aComm);

        DbDataReader ExecuteReader(DbCommand aComm);

        object ExecuteScalar(DbCommand aComm);
        #endregion
    }
}
