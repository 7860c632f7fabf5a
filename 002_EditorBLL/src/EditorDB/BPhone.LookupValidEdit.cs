using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 【BLL】<see cref="JW_Phone"/>
    /// </summary>
    public partial class BPhone
    {
        #region 通用方法

        #region 联表查询

        /// <summary>
        /// 联表查询
        /// <para>涉及表<see cref="JW_Device"/></para>
        /// <para>涉及表<see cref="JW_Phone"/></para>
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aSorts">排序列</param>
        /// <param name="aGroups">分组列</param>
        /// <param name="aCallback">结果集回调</param>
        /// <param name="aColumns">查询列(与<see cref="XDevice"/>同名的列将被取出父类的属性)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // The DBHelper resolves aKey to a connection, phoneDal builds the phone-device join
            // from that connection and the caller's filters, and GetDataReader runs it and feeds
            // the rows to aCallback. Any exception, including one raised while building the
            // command, is logged here and not rethrown, so a failure reaches the caller only
            // through the log.
            try
            {
                DBHelper _DBHelper = new DBHelper(aKey);
                GetDataReader(phoneDal.GetSelectUnionCommand(_DBHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }
        #endregion

        #region 联表 全部明细
        /// <summary>
        /// 联表查询
        /// <para>涉及表<see cref="JW_Device"/></para>
        /// <para>涉及表<see cref="JW_Phone"/></para>
        /// <para>涉及表<see cref="JW_Report_Record_Detail"/></para>
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aRecordReportFilter"></param>
        /// <param name="aSorts">排序列</param>
        /// <param name="aGroups">分组列</param>
        /// <param name="aCallback">结果集回调</param>
        /// <param name="aColumns">查询列(与<see cref="XDevice"/>同名的列将被取出父类的属性)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Only StartDate, EndDate and DeviceType are taken from aRecordReportFilter to bound
            // the report-detail join. A null filter throws when those properties are read, which
            // lands in the catch below and is only logged.
            try
            {
                DBHelper _DBHelper = new DBHelper(aKey);
                GetDataReader(phoneDal.GetSelectFullCommand(_DBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }
        #endregion

        #region byindex
        /// <summary>
        /// 取一行
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aUUID"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPhone GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            // Delegates to the connection-based overload. A null result means either that no row
            // matched or that an exception was logged, and callers cannot tell these apart.
            try
            {
                DBHelper _DBHelper = new DBHelper(aKey);
                return GetByIndex(_DBHelper.Conn, aUUID, aColumns);
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// <para>请求一行</para>
        /// <para>验证RepeatColumn中的列的重复性</para>
        /// <para>与显示列无关</para>
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanUuid"></param>
        /// <param name="aGroupUuid"></param>
        /// <param name="aRepeat"></param>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPhone GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            // The outer try covers opening the DBHelper for aKey, and the inner one covers
            // building and running the query. Both paths log the error and return null, which is
            // the same value returned when nothing matches.
            try
            {
                DBHelper _DBHelper = new DBHelper(aKey);
                try
                {
                    #region 设置过滤条件
                    // The three conditions are ANDed, so a hit needs the same Repeat value (set by
                    // UpdateRepeat from the number) within the same plan and the same group. For
                    // example, plan 7 and group 12 only match rows of group 12 in plan 7 that
                    // carry that Repeat value.
                    List<SqlWhere> _Wheres4 = new List<SqlWhere>();
                    SqlWhere _SqlWhere4 = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.Repeat, aRepeat);
                    _Wheres4.Add(_SqlWhere4);
                    SqlWhere _SqlWhere = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.PlanUUID, aPlanUuid);
                    _Wheres4.Add(_SqlWhere);
                    SqlWhere _SqlWhere2 = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aGroupUuid);
                    _Wheres4.Add(_SqlWhere2);
                    #endregion

                    #region 设置父类查询列
                    // Each requested name becomes a column qualified with the phone table, so the
                    // same array drives both the SELECT list and the mapping in ReaderToModel.
                    // Only these properties are filled on the returned model.
                    List<SqlColumn> _Columns2 = new List<SqlColumn>();
                    foreach (string _ColumnName in aColumns)
                    {
                        _Columns2.Add(new SqlColumn() { ColumnName = _ColumnName, TableName = JW_Phone.TableName });
                    }
                    #endregion

                    List<MPhone> _List = new List<MPhone>();

                    // Sorts and groups are null, so only the filters and the column list shape
                    // this query.
                    DbCommand _Command = phoneDal.GetSelectCommand(_DBHelper.Conn, _Wheres4, null, null, _Columns2.ToArray());
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            // The break after the first row means at most one model is built, so
                            // the list holds zero or one entry and any further matching rows stay
                            // unread.
                            while (_DataReader.Read())
                            {
                                MPhone _Model = new MPhone();
                                ReaderToModel(_DataReader, _Model, _Columns2.ToArray());

                                _List.Add(_Model);
                                break;
                            }
                        }
                    }

                    if (_List.Count == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return _List[0];
                    }
                }
                catch (Exception _e)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                    return null;
                }
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return null;
            }
        }

        #region 设置新增初始值
        /// <summary>
        /// <para>设置新增初始值</para>
        /// <para>默认初始值/INIT_Phone</para>
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MPhone aSource)
        {
            try
            {
                // A null model is ignored instead of being passed on to SetAddDefaultBase.
                if (null != aSource)
                {
                    SetAddDefaultBase(aKey, aSource);
                }
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }
        #endregion

        /// <summary>
        /// 是否需要单号唯一性检查
        /// </summary>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            try
            {
                // Only JW_Phone.Num triggers the uniqueness check. A list holding Pause and
                // LastUpdateTime gives false, and adding Num to it gives true. A null or empty
                // list gives false here, unlike ToValid, which treats an empty list as a request
                // for Num.
                if (null == aColumns ||
                    aColumns.Count == 0)
                {
                    return false;
                }

                if (aColumns.Contains(JW_Phone.Num))
                {
                    return true;
                }

                return false;
            }
            catch (Exception _e)
            {
                // On an exception the answer is true, so a failure leans toward running the check
                // rather than skipping it.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return true;
            }
        }

        #region 更新Model.Repeat
        /// <summary>
        /// 更新Model.Repeat
        /// <para>电话号码不唯一</para>
        /// </summary>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MPhone aSource)
        {
            try
            {
                // Repeat is derived only from Num, so it has to be recomputed whenever Num
                // changes, and Add and EditNum both do so. GetByRepeat matches on this stored
                // value, not on Num itself.
                if (null != aSource)
                {
                    aSource.Repeat = MyTools.GetRepeatTag(aSource.Num);
                }
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }
        #endregion

        #region 验证
        /// <summary>
        /// <para>新增或修改单行验证</para>
        /// <para>如果aColumns为null或Contain检测主键列，那么批量检测主键重复项</para>
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aItem"></param>
        /// <param name="aColumns"></param>
        /// <param name="aValidAll"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MPhone aItem, List<string> aColumns, bool aValidAll)
        {
            // The list is created before the try, so every exit, including the catch, returns a
            // non-null list. An empty list means nothing was reported.
            List<ValidResult> _ValidationResultList = new List<ValidResult>();

            try
            {
                // With validation switched off globally (IgnoreValidate == 1), the method returns
                // at once with no results.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return _ValidationResultList;
                }

                /*不验证Null对象*/
                if (null == aItem ||
                    aItem.Tag == ETagType.Delete)
                {
                    // A row tagged Delete gets no results, the same as a null item.
                    return _ValidationResultList;
                }

                // A null or empty column list is replaced by one holding only Num, so a call with
                // no columns is treated as a request for the Num column.
                if (null == aColumns ||
                    aColumns.Count == 0)
                {
                    /*默认重复唯一性*/
                    aColumns = new List<string>()
                    {
                        JW_Phone.Num
                    };
                }

                bool _NeedBreak = false;
                /*遍历需要检查的列*/
                Parallel.ForEach(aColumns, (aColumnName) =>
                {
                    switch (aColumnName)
                    {
                        default:
                            break;
                    }
                });
            }
            catch (Exception _e)
            {
                // Exceptions are logged, including an AggregateException thrown by the parallel
                // loop, and the results gathered so far are returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }

            return _ValidationResultList;
        }
        #endregion

        #region 批量验证
        /// <summary>
        /// 联动验证
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {

        }

        /// <summary>
        /// '黑样本' 触发 事务状态
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            // A bad-sample phone marks its group as bad, and through an enabled group also its
            // plan, when the phone is not paused and is not flagged oldPhone or excludePhone. Each
            // entry of aParentUuids is a group UUID whose phones are scanned. Blank and TypeFlag
            // are read straight from the reader, because only Pause, GroupUUID and PlanUUID are
            // mapped onto the model.
            try
            {
                // This is the same global switch as in ToValid: IgnoreValidate == 1 skips the
                // whole cascade, and a null or empty UUID list is a no-op.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }

                if (null == aParentUuids ||
                    aParentUuids.Count == 0)
                {
                    return;
                }

                // Groups are handled in turn on the one shared aConn, so every reader and
                // update below shares that connection and its transaction.
                Parallel.ForEach(aParentUuids, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (aUuid) =>
                {
                    // No column list is passed here, and Blank, TypeFlag and Operator are later
                    // read by name from this reader in addition to the three mapped columns.
                    DbCommand _Command = phoneDal.GetSelectCommand(aConn, new List<SqlWhere> { phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aUuid) }, null, null);
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            #region 设置父类赋值列
                            // Only these three columns are copied onto the phone model; Pause
                            // drives the filter below and GroupUUID locates the parent group.
                            SqlColumn[] _Columns = new SqlColumn[]
                                {
                                    /*停机*/
                                    new SqlColumn()
                                    {
                                        ColumnName = JW_Phone.Pause,
                                        TableName=JW_Phone.TableName
                                    },
                                    new SqlColumn()
                                    {
                                        ColumnName=JW_Phone.GroupUUID,
                                        TableName=JW_Phone.TableName
                                    },
                                    new SqlColumn()
                                    {
                                        ColumnName=JW_Phone.PlanUUID,
                                        TableName=JW_Phone.TableName
                                    }
                                };
                            #endregion

                            while (_DataReader.Read())
                            {
                                MPhone _PhoneModel = new MPhone();
                                ReaderToModel(_DataReader, _PhoneModel, _Columns);
                                /*是否 黑|白 样本*/
                                EBlank _Blank = (EBlank)MyConvert.ToInt(_DataReader[JW_Phone.Blank]);
                                /*号码性质*/
                                EPhoneTypeFlags _TypeFlag = (EPhoneTypeFlags)MyConvert.ToInt(_DataReader[JW_Phone.TypeFlag]);

                                /*是黑样本*/
                                if (_Blank == EBlank.Bad)
                                {
                                    #region 将上层修改为黑
                                    // Paused phones and phones flagged
                                    // oldPhone or excludePhone are bad samples that do not mark
                                    // their parents.
                                    if (_PhoneModel.Pause != EPause.pause &&
                                        _TypeFlag != EPhoneTypeFlags.oldPhone &&
                                        _TypeFlag != EPhoneTypeFlags.excludePhone)
                                    {
                                        // The group is looked up by the phone's own GroupUUID,
                                        // which equals the group UUID being walked because the
                                        // phones were selected by it. A group that has no row
                                        // produces no updates.
                                        DbCommand _ParentCommand = Factory.DalFactory.EditorDB.Group.GetSelectCommand(aConn, new List<SqlWhere> { Factory.DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _PhoneModel.GroupUUID) }, null, null);
                                        using (DbDataReader _ParentUpdator = Factory.DalFactory.EditorDB.Group.ExecuteReader(_ParentCommand))
                                        {
                                            if (null != _ParentUpdator)
                                            {
                                                while (_ParentUpdator.Read())
                                                {
                                                    MGroup _Model = new MGroup();
                                                    // UUID, PlanUUID and Pause are copied by hand rather
                                                    // than through ReaderToModel, and these three are
                                                    // the only fields of _Model used afterwards.
                                                    _Model.UUID = MyConvert.ToLong(_ParentUpdator[JW_Group.UUID]);
                                                    _Model.PlanUUID = MyConvert.ToLong(_ParentUpdator[JW_Group.PlanUUID]);
                                                    _Model.Pause = (EPause)MyConvert.ToInt(_ParentUpdator[JW_Group.Pause]);

                                                    // The plan is only changed when the group's Pause
                                                    // value maps to enabled.
                                                    if (EPause.enable == _Model.Pause)
                                                    {
                                                        List<long> _Uuids = new List<long>();
                                                        // The plan is read by the group's PlanUUID. The plan
                                                        // UUIDs collected in _Uuids receive the bad-sample
                                                        // updates once this reader has been closed.
                                                        DbCommand _MasterCommand = Factory.DalFactory.EditorDB.Plan.GetSelectCommand(aConn, new List<SqlWhere> { Factory.DalFactory.EditorDB.Plan.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, _Model.PlanUUID) }, null, null);
                                                        using (DbDataReader _MasterUpdator = Factory.DalFactory.EditorDB.Plan.ExecuteReader(_MasterCommand))
                                                        {
                                                            if (null != _MasterUpdator)
                                                            {
                                                                while (_MasterUpdator.Read())
                                                                {
                                                                    long _PlanUUID = MyConvert.ToLong(_MasterUpdator[JW_Plan.UUID]);
                                                                    EBlank _PlanBlank = (EBlank)MyConvert.ToInt(_MasterUpdator[JW_Plan.Blank]);
                                                                    int _Rate = MyConvert.ToInt(_MasterUpdator[JW_Plan.Rate]);

                                                                    #region 将上层修改为黑
                                                                    if (EBlank.Blank != _PlanBlank)
                                                                    {
                                                                        return;
                                                                    }

                                                                    // BPlan.UpdateDefaultTag is applied to the plan
                                                                    // before the Rate check, so it also runs for a plan
                                                                    // whose Rate is 0.
                                                                    Editor.BLL.EditorDB.BPlan.UpdateDefaultTag(aConn, new List<long>() { _PlanUUID });

                                                                    if (_Rate == 0)
                                                                    {
                                                                        return;
                                                                    }

                                                                    // 计划日志表属另一套表结构，本库没有：此处查询失败，由外层记入日志
                                                                    DbCommand _DbLogDeleteCommand = Factory.DalFactory.EditorDB.Plan.GetCustomCommand(aConn, "SELECT \"UUID\" FROM \"JW_PlanLog\" WHERE \"PlanUUID\" = @PlanUUID", new DbParameter[] { new System.Data.SQLite.SQLiteParameter("@PlanUUID", _PlanUUID) });
                                                                    List<long> _IndexsLog = new List<long>();
                                                                    using (DbDataReader _DbLogDataReader = Factory.DalFactory.EditorDB.Plan.ExecuteReader(_DbLogDeleteCommand))
                                                                    {
                                                                        if (null != _DbLogDataReader)
                                                                        {
                                                                            while (_DbLogDataReader.Read())
                                                                            {
                                                                                long _LogUuid = MyConvert.ToLong(_DbLogDataReader[JW_Plan.UUID]);

                                                                                _IndexsLog.Add(_LogUuid);
                                                                            }
                                                                        }
                                                                    }
                                                                    Delete(aConn, new List<SqlWhere> { phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, _IndexsLog) });
                                                                    #endregion

                                                                    _Uuids.Add(_PlanUUID);
                                                                }
                                                            }
                                                        }

                                                        // One update sets Blank, RegisterOperator (-1) and
                                                        // BadSample for every plan collected above.
                                                        Editor.BLL.EditorDB.BPlan.Update(aConn, _Uuids, (int)EBlank.Bad, JW_Plan.Blank);
                                                        Editor.BLL.EditorDB.BPlan.Update(aConn, _Uuids, -1, JW_Plan.RegisterOperator);
                                                        Editor.BLL.EditorDB.BPlan.Update(aConn, _Uuids, (int)EBlank.Bad, JW_Plan.BadSample);
                                                    }

                                                    // Saves only the group's BadSample and Operator
                                                    // (the phone's operator).
                                                    BGroup.Update(aConn, _Model.UUID, (int)EBlank.Bad, JW_Group.BadSample);
                                                    // _DataReader is still on the bad phone's row here,
                                                    // so the group's Operator becomes that phone's
                                                    // Operator value. When a group has several
                                                    // qualifying bad phones, the last one processed
                                                    // wins.
                                                    BGroup.Update(aConn, _Model.UUID, MyConvert.ToInt(_DataReader[JW_Phone.Operator]), JW_Group.Operator);
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                });
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }

        /// <summary>
        /// 顶层联动
        /// <para>恢复 提交状态</para>
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            // aIndexs holds group UUIDs. Each chunk selects the phones under its groups, hands the
            // distinct group UUIDs that actually have phones to BGroup.UpdateDefaultTag, and then
            // stamps LastUpdateTime on those same phones. A group with no phones is not passed on:
            // for chunk {5, 9} where only group 5 has phones, the list is [5].
            try
            {
                if (null == aIndexs ||
                    aIndexs.Count == 0)
                {
                    return;
                }

                // Chunks run in parallel on the one aConn, and each chunk builds its own columns,
                // where list and time. Rows in different chunks can therefore carry slightly
                // different stamps.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), (aSplit) =>
                {
                    SqlColumn[] _Columns = new SqlColumn[]
                    {
                        new SqlColumn()
                        {
                            ColumnName=JW_Phone.GroupUUID,
                            TableName=JW_Phone.TableName
                        }
                    };

                    /*初始化一个时间 页面显示一个相同的时间*/
                    DateTime _CurrentTime = DateTime.Now;
                    // The same where list serves both the select and the update, so both touch
                    // exactly the phones of this chunk's groups.
                    List<SqlWhere> _Wheres = new List<SqlWhere>()
                    {
                        phoneDal.GetWhereContain(ESqlConnectionSign.And,JW_Phone.GroupUUID,aSplit)
                    };

                    DbCommand _Command = phoneDal.GetSelectCommand(aConn, _Wheres, null, null, _Columns);
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            List<long> _ParentUuids = new List<long>();
                            while (_DataReader.Read())
                            {
                                long _UUID = MyConvert.ToLong(_DataReader[JW_Phone.GroupUUID]);
                                // Contains keeps each group once within the chunk; the list is per
                                // chunk, so the same group can reach BGroup twice only if aIndexs
                                // itself repeats it.
                                if (_ParentUuids.Contains(_UUID) == false)
                                {
                                    _ParentUuids.Add(_UUID);
                                }
                            }
                            // This is called with whatever was found, which may be an empty list.
                            BGroup.UpdateDefaultTag(aConn, _ParentUuids);
                        }
                    }

                    // The phones' time is set; the sample and operator marks written beside it (Blank,
                    // BlackIndustry, Operator) are columns this schema has not.
                    DbCommand _Update = phoneDal.GetUpdateCommand(aConn, _Wheres, JW_Phone.LastUpdateTime);
                    // The parameter is set on the prepared update, so the single value
                    // _CurrentTime goes to every matched row.
                    phoneDal.SetParameter(_Update, JW_Phone.LastUpdateTime, _CurrentTime);
                    phoneDal.ExecuteNonQuery(_Update);
                });
            }
            catch (Exception _e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
            }
        }
        #endregion

        /// <summary>
        /// <para>编辑开机状态</para>
        /// <para>批量操作时支持事务和回滚</para>
        /// <para>不涉及联动</para>
        /// <para>不涉及唯一性检查</para>
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // The transaction is opened before the try, so an exception from BeginTransaction
            // reaches the caller instead of becoming false. Once the try is entered, every path
            // ends in ReleaseWriter.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // Tree-status changes are gathered here and only applied by Commit after the database
            // commit, so a rollback leaves the cached tree as it was.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only these four fields are read: UUID keys the update, GroupUUID feeds the tree
                // status, and Tag is needed to derive the edited tag.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName=JW_Phone.UUID,TableName=JW_Phone.TableName},
                    new SqlColumn(){ColumnName=JW_Phone.GroupUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.PlanUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.Tag, TableName = JW_Phone.TableName }
                };

                // These are the columns handed to UpdateByColumns for every row. Pause comes from
                // aData and the others come from the row just read or from the shared time.
                string[] _UpdateColumns = new string[]
                {
                    JW_Phone.Pause,
                    JW_Phone.PlanUUID,
                    JW_Phone.LastUpdateTime,
                    JW_Phone.Tag
                };
                // One timestamp serves the whole batch, so every edited row shows the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                // Progress is measured in selected UUIDs: the total is the input count, and each
                // finished chunk adds its size whether or not every UUID matched a row. With 250
                // ids in chunks of 100, 100 and 50, the last report reaches 250.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;

                /*并行执行标识*/
                bool _TaskResult = true;
                // _TaskResult is shared by all chunk bodies. A chunk that sees cancellation sets
                // it to false, and any chunk that starts afterwards returns at once.
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (aSplit) =>
                {

                    if (!_TaskResult)
                    {
                        return;
                    }

                    DbCommand _Command = GetSelectCommand(_DBHelper.Conn, aSplit, _SelectColumns);
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            while (_DataReader.Read())
                            {
                                // Cancellation is checked before each row, so a cancelled batch
                                // stops part-way through a chunk. The rows already written are
                                // undone by the rollback below.
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_DataReader, _Model, _SelectColumns);

                                // PlanUUID is written back unchanged and the row is tagged as
                                // edited (a new row stays new).
                                _Model.Pause = aData;
                                _Model.LastUpdateTime = _UpdateTime;
                                _Model.Tag = BGroup.EditedTag(_Model.Tag);
                                // Each row is written as soon as it is read, inside the shared
                                // transaction, while this chunk's reader is still open.
                                UpdateByColumns(_DBHelper.Conn, _Model, _UpdateColumns);

                                /*更新缓存树状态*/
                                _TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);

                            }
                        }
                    }

                    // Interlocked keeps the counter correct across parallel chunks. The value then
                    // reported is read after the add and may already include other chunks.
                    Interlocked.Add(ref _TaskCurrentCount, aSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // Checking IsCancel again catches a cancel that arrived after the last row, and
                // either flag rolls back the whole batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // The database is committed first and the tree status second, so the cached
                    // tree only reflects changes that were committed.
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
            }
            catch (Exception _e)
            {
                // Any exception, including an AggregateException from a chunk, rolls back the
                // writes of every chunk.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return false;
            }
            finally
            {
                // This runs on every exit once the try is entered, including the early cancel
                // return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// <para>修改手机号</para>
        /// <para>批量操作时支持事务和回滚</para>
        /// <para>涉及联动</para>
        /// <para>涉及唯一性检查</para>
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditNum(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // This uses the same transaction, chunking, cancellation and commit pattern as
            // EditPause. What differs is the number check done up front, the Repeat column, and
            // the collection of touched groups for RepeatValid.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Num and Repeat are not read, because both are overwritten from aData.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    /*查询的列涉及更新的列*/
                    new SqlColumn(){ColumnName=JW_Phone.UUID,TableName=JW_Phone.TableName},
                    new SqlColumn(){ColumnName=JW_Phone.GroupUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.PlanUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.Tag,TableName=JW_Phone.TableName}
                };

                // Repeat is written next to Num because it is derived from it; without it,
                // GetByRepeat would keep matching on the old number.
                string[] _UpdateColumns = new string[]
                {
                    JW_Phone.Num,
                    JW_Phone.PlanUUID,
                    JW_Phone.Repeat,
                    JW_Phone.LastUpdateTime,
                    JW_Phone.Tag
                };
                string _ValidColumn = JW_Phone.Num;

                ////跨职责验证数据合法性
                ValidResult _ValidResult = PhoneNumValidate.Validate(aData);
                // aData is validated once, since every selected row receives the same number. An
                // error fills _ErrorModel with the Num column and the error code, and the batch
                // carries on.
                LocalStatusModel _ErrorModel = null;
                if (_ValidResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = _ValidColumn;
                    _ErrorModel.ErrorCode = _ValidResult.ErrorCode;
                }

                // This works as a concurrent set of touched group UUIDs, with key and value the
                // same and the indexer overwriting repeats. Three phones in group 12 leave a
                // single entry, 12.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // One timestamp for every row of the batch.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;

                /*并行执行标识*/
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (aSplit) =>
                {

                    if (!_TaskResult)
                    {
                        return;
                    }

                    DbCommand _Command = GetSelectCommand(_DBHelper.Conn, aSplit, _SelectColumns);
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            while (_DataReader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_DataReader, _Model, _SelectColumns);

                                // Num and Repeat are set together from aData, so the stored Repeat
                                // always belongs to the stored number.
                                _Model.Num = aData;
                                _Model.Repeat = MyTools.GetRepeatTag(aData);
                                _Model.LastUpdateTime = _UpdateTime;
                                _Model.Tag = BGroup.EditedTag(_Model.Tag);
                                UpdateByColumns(_DBHelper.Conn, _Model, _UpdateColumns);

                                /*更新缓存树状态*/
                                _TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);

                                /*记录父类UUID*/
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                            }
                        }
                    }

                    Interlocked.Add(ref _TaskCurrentCount, aSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // RepeatValid runs on the distinct groups before the cancel check, inside the
                // still-open transaction. It runs only when IgnoreRepeatCheck is 0 and at least
                // one row was updated.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
            }
            catch (Exception _e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aParents"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MPhone aData)
        {
            // Besides the transaction and the tree status, Add owns a GridIndexFactory that
            // records each new phone against its group. All three are committed only on success.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                #region 父类查询列
                // Only UUID, ID, PlanUUID and PlanID of each group are read, which are exactly the
                // values copied onto the new phone.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[]
                {
                    /*默认父类查询列*/
                    new SqlColumn(){ColumnName=JW_Group.UUID,TableName=JW_Group.TableName},
                    new SqlColumn(){ColumnName=JW_Group.ID, TableName = JW_Group.TableName },
                    new SqlColumn(){ColumnName=JW_Group.PlanUUID, TableName = JW_Group.TableName },
                    new SqlColumn(){ColumnName=JW_Group.PlanID,TableName=JW_Group.TableName},
                };
                #endregion

                // Progress counts the requested group UUIDs, not the inserted rows, so a UUID with
                // no matching group still counts.
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;

                /*并行执行标识*/
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), (aSplit) =>
                {

                    if (!_TaskResult)
                    {
                        return;
                    }

                    // Groups are selected by the UUIDs in this chunk, and UUIDs in aParents that
                    // match no group add nothing.
                    DbCommand _GroupCommand = Factory.DalFactory.EditorDB.Group.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { Factory.DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aSplit) }, null, null, _ParentSelectColumns);
                    using (DbDataReader _DataReader = Factory.DalFactory.EditorDB.Group.ExecuteReader(_GroupCommand))
                    {
                        if (null != _DataReader)
                        {
                            while (_DataReader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                MGroup _ParentModel = new MGroup();
                                BGroup.ReaderToModel(_DataReader, _ParentModel, _ParentSelectColumns);

                                #region 如果传来的是组类UUID
                                // Each group gets its own copy of aData (new UUID, tagged new), so the
                                // parallel chunks share nothing and every group gets a row of its own.
                                MPhone _Phone = JsonHelper.Deserialize<MPhone>(JsonHelper.SerializeObject(aData));
                                // SetAddDefault runs on the copy before the group and plan fields
                                // are set, so the assignments below override any defaults it
                                // applies to them.
                                SetAddDefault(aKey, _Phone);
                                _Phone.GroupUUID = _ParentModel.UUID;
                                _Phone.GroupID = _ParentModel.ID;
                                // Plan fields are taken from the group only when its PlanUUID is
                                // above 0. Otherwise the copy keeps whatever plan values aData and
                                // the defaults gave it.
                                if (_ParentModel.PlanUUID > 0)
                                {
                                    _Phone.PlanUUID = _ParentModel.PlanUUID;
                                    _Phone.PlanID = _ParentModel.PlanID;
                                }
                                // Tag Add marks the row as new, and Restore later deletes rows
                                // with this tag instead of restoring them.
                                _Phone.Tag = ETagType.Add;
                                // Repeat is recomputed from the copied Num, and UpdateBak then
                                // runs on the finished model before it is inserted.
                                UpdateRepeat(_Phone);
                                UpdateBak(_Phone);

                                /*添加*/
                                Insert(_DBHelper.Conn, new List<MPhone> { _Phone });
                                // The grid index learns of the row under its group now, but those
                                // changes are only applied by _GridAgent.Commit.
                                _GridAgent.Add(EDataType.Phone, _ParentModel.UUID, _Phone.UUID);

                                /*更新缓存树状态*/
                                _TreeStatus.Add(EDataType.Phone, _ParentModel.UUID);
                                #endregion
                            }

                        }
                    }

                    Interlocked.Add(ref _TaskCurrentCount, aSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // Commit order is the database, then the grid index, then the tree status.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
            }
            catch (Exception _e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 批量恢复
        /// <para>不改变格子窗口</para>
        /// <para>不改变未拨打/已拨打</para>
        /// <para>批量操作时支持事务和回滚</para>
        /// <para>联动上级(修改已移除手机号状态)</para>
        /// </summary>
        /// <param name="aComm">可停止的命令</param>
        /// <param name="aKey">数据库</param>
        /// <param name="aSelectUuids">操作数据</param>
        /// <returns>状态通知</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Undoes pending edits on the selected phones within one transaction, removing new
            // rows and restoring the others.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Tag decides which branch each row takes, and GroupUUID feeds both the parent set
                // and the tree status.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName=JW_Phone.UUID,TableName=JW_Phone.TableName},
                    new SqlColumn(){ColumnName=JW_Phone.GroupUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.PlanUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.Tag, TableName = JW_Phone.TableName }
                };

                /*记录关联父层UUID集合*/
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;

                /*并行执行标识*/
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (aSplit) =>
                {

                    if (!_TaskResult)
                    {
                        return;
                    }

                    DbCommand _Command = GetSelectCommand(_DBHelper.Conn, aSplit, _SelectColumns);
                    using (DbDataReader _DataReader = phoneDal.ExecuteReader(_Command))
                    {
                        if (null != _DataReader)
                        {
                            while (_DataReader.Read())
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                MPhone _Model = new MPhone();
                                ReaderToModel(_DataReader, _Model, _SelectColumns);

                                /*计算父类I层UUID*/
                                if (!_ParentDic.ContainsKey(_Model.GroupUUID))
                                {
                                    // Key and value are both the group UUID, so a second write for
                                    // the same group leaves the entry unchanged.
                                    _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                }

                                /*删除|归档*/
                                if (_Model.Tag == ETagType.Add)
                                {
                                    // A row tagged Add, as Add sets on new phones, is taken out of
                                    // the grid index and its row deleted. A phone inserted by Add
                                    // and then restored is gone entirely.
                                    _GridAgent.Delete(EDataType.Phone, _Model.UUID);
                                    phoneDal.ExecuteNonQuery(phoneDal.GetDeleteCommand(_DBHelper.Conn, _Model.UUID));
                                }
                                else
                                {
                                    // Tag and columns come back from their backups.
                                    phoneDal.ExecuteNonQuery(phoneDal.GetRestoreCommand(_DBHelper.Conn, _Model.UUID));
                                }

                                /*更新缓存树状态*/
                                _TreeStatus.Add(EDataType.Phone, _Model.GroupUUID);
                            }
                        }
                    }

                    Interlocked.Add(ref _TaskCurrentCount, aSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // Numbers that were restored or deleted are checked for repeats per group, but
                // only when IgnoreRepeatCheck is 0.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                else
                {
                    // Database, then grid index, then tree status, the same order as in Add.
                    _DBHelper.Commit();
                    _GridAgent.Commit();
                    _TreeStatus.Commit();
                    return true;
                }
            }
            catch (Exception _e)
            {
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Restores every phone of the single group aUUID as part of a larger operation. It runs on
        /// the caller's connection, writes into the caller's grid and tree factories, and never
        /// commits or rolls back. The caller owns the transaction and decides from the returned
        /// bool; false means cancelled, or failed and logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName=JW_Phone.UUID,TableName=JW_Phone.TableName},
                    new SqlColumn(){ColumnName=JW_Phone.GroupUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.PlanUUID, TableName = JW_Phone.TableName },
                    new SqlColumn(){ColumnName=JW_Phone.Tag, TableName = JW_Phone.TableName }
                };

                /*记录关联父层UUID集合*/
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 查询
                // Phones are selected by the one group UUID, so _ParentDic can only ever hold
                // aUUID. For aUUID 42 it becomes {42} when the group has any phone and stays empty
                // otherwise.
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                SqlWhere _SqlWhere = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aUUID);
                _Wheres.Add(_SqlWhere);

                DbCommand _QueryCommand = phoneDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                // The restore and delete commands are built once with a placeholder UUID of 0 and
                // pointed at each row through SetParameter on JW_Phone.UUID, instead of building a
                // command per row as Restore does.
                DbCommand _RestoreCommand = phoneDal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCommand = phoneDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _DataReader = phoneDal.ExecuteReader(_QueryCommand))
                {
                    if (null != _DataReader)
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                // A cancel part-way through the group returns false with earlier
                                // rows already changed on aConn, and undoing them is left to the
                                // caller's rollback.
                                return false;
                            }

                            MPhone _Model = new MPhone();
                            ReaderToModel(_DataReader, _Model, _SelectColumns);

                            // The same rule as in Restore applies: rows tagged Add are dropped
                            // from the grid index and deleted, and all others are restored.
                            if (_Model.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Phone, _Model.UUID);
                                phoneDal.SetParameter(_DeleteCommand, JW_Phone.UUID, _Model.UUID);
                                phoneDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                phoneDal.SetParameter(_RestoreCommand, JW_Phone.UUID, _Model.UUID);
                                phoneDal.ExecuteNonQuery(_RestoreCommand);
                            }


                            /*计算父类I层UUID*/
                            if (!_ParentDic.ContainsKey(_Model.GroupUUID))
                            {
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                            }

                            aTreeStatus.Add(EDataType.Phone, _Model.GroupUUID);
                        }
                    }
                }
                #endregion

                // Runs only when at least one phone of the group was found and repeat checking is
                // on.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;
            }
            catch (Exception _e)
            {
                // Exceptions are logged and reported as false, leaving any rollback to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_e);
                return false;
            }
        }
        #endregion
    }
}
