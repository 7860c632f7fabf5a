/*
 * Extends the partial BGroup class with group-table lookups by plan, pre-insert defaults,
 * repeat-tag and validation helpers, and batch edits of name, negative words and price. Each batch
 * edit opens a DBHelper transaction, splits the selected UUIDs into chunks with TaskSplitHelper
 * and runs the chunks through Parallel.ForEach on the one shared connection. Per row, the edit
 * writes the new values through UpdateValues, rewrites Tag through EditedTag and records the plan
 * in a TreeEditStatusFactory, while TaskCommand carries cancellation and progress. Cancellation or
 * a failed row ends in Rollback; otherwise the database commits first and the edit-status log
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Bootstrap2;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元业务逻辑
    /// </summary>
    public partial class BGroup
    {
        #region 自定义方法

        /// <summary>
        /// 通过计划ID获取ID
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanUuids"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<long> GetIndex(DBKey aKey, List<long> aPlanUuids)
        {
            // Both try blocks catch and log the same way, so any failure, including a DBHelper
            // constructor failure, ends in a logged null.
            try
            {
                // Stays empty when no group matches or the reader is null, so callers can tell "no
                // rows" (empty list) from "failed" (null).
                List<long> _Result = new List<long>();
                DBHelper _DBHelper = new DBHelper(aKey);
                try
                {
                    List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                    // Builds a single AND condition that keeps only groups whose PlanUUID is one
                    // of aPlanUuids.
                    SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUuids);
                    _SqlWheres.Add(_Where);
                    // Only the group UUID is selected, so the reader's column 0 is that UUID.
                    List<SqlColumn> _SelectAttr = new List<SqlColumn>
                    {
                        new SqlColumn() {ColumnName = JW_Group.UUID, TableName = JW_Group.TableName}
                    };
                    DbCommand cmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectAttr.ToArray());
                    // The using block disposes the reader even when a cast inside the loop throws
                    // and control moves to the catch.
                    using (DbDataReader _DataReader = groupDal.ExecuteReader(cmd))
                    {
                        if (_DataReader != null)
                        {
                            while (_DataReader.Read())
                            {
                                if (_DataReader[0] != null)
                                {
                                    // The unboxing cast works only when the provider returns the
                                    // value boxed as a long; any other boxed type throws
                                    // InvalidCastException, which the catch logs before returning
                                    // null.
                                    _Result.Add((long)_DataReader[0]);
                                }
                            }
                        }
                    }
                    return _Result;
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    // Null here, not a partial list, is the failure signal; rows read before the
                    // exception are discarded.
                    return null;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// 通过计划ID获取ID
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aPlanIds"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<long> GetIndexID(DBKey aKey, List<long> aPlanIds)
        {
            // Same flow as GetIndex, but it matches on the numeric PlanID column and returns group
            // IDs instead of UUIDs.
            try
            {
                List<long> _Result = new List<long>();
                DBHelper _DBHelper = new DBHelper(aKey);
                try
                {
                    List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                    // Filters on PlanID, so aPlanIds must hold plan IDs, not plan UUIDs.
                    SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanID, aPlanIds);
                    _SqlWheres.Add(_Where);
                    // Selects the group's ID column, which becomes reader column 0.
                    List<SqlColumn> _SelectAttr = new List<SqlColumn>
                    {
                        new SqlColumn() {ColumnName = JW_Group.ID, TableName = JW_Group.TableName}
                    };
                    DbCommand cmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWheres, null, null, _SelectAttr.ToArray());
                    using (DbDataReader _DataReader = groupDal.ExecuteReader(cmd))
                    {
                        if (_DataReader != null)
                        {
                            while (_DataReader.Read())
                            {
                                if (_DataReader[0] != null)
                                {
                                    _Result.Add((long)_DataReader[0]);
                                }
                            }
                        }
                    }
                    return _Result;
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    // As in GetIndex, null means failure and an empty list means no matching
                    // groups.
                    return null;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion

        #region 校验

        /// <summary>
        /// 插入前赋值：处理非空列
        /// </summary>
        /// <param name="aSource">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MGroup aSource)
        {
            try
            {
                // A null group is ignored, so neither the base defaults nor the price default is
                // applied.
                if (aSource != null)
                {
                    // The shared defaults from SetAddDefaultBase run first; the price rule below
                    // then acts on whatever Price that step leaves.
                    SetAddDefaultBase(aKey, aSource);
                    // A zero price is replaced with 0.3; for example Price 0 becomes 0.3, while
                    // Price 0.5 stays 0.5.
                    if (aSource.Price == 0)
                    {
                        aSource.Price = 0.3;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the caller gets no signal that the
                // defaults were only partly applied.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 判断是否需要二级属性验证
        /// </summary>
        /// <param name="aColumns">更改的列，如果为空则说明全部验证</param>
        /// <returns>标记</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            try
            {
                // A null or empty column list returns false, meaning no repeat check is needed.
                if (aColumns == null || aColumns.Count == 0)
                {
                    return false;
                }
                // Only a change to the Name column triggers the repeat check; other changed
                // columns alone return false.
                if (aColumns.Contains(JW_Group.Name))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // On an exception the method answers true, so the repeat check runs rather than
                // being skipped.
                return true;
            }
        }


        /// <summary>
        /// 构建重复词
        /// </summary>
        /// <param name="aSource">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MGroup aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // The name is lowercased before the repeat tag is built, so "ABC" and "abc"
                    // produce the same tag.
                    if (!string.IsNullOrEmpty(aSource.Name))
                    {
                        aSource.Repeat = MyTools.GetRepeatTag(aSource.Name.ToLower());
                    }
                    else
                    {
                        // A null or empty name is passed through unchanged, since calling ToLower
                        // on null would throw.
                        aSource.Repeat = MyTools.GetRepeatTag(aSource.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and Repeat keeps whatever value it had before the call.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 生成验证信息
        /// </summary>
        /// <param name="aKey">用户信息标识</param>
        /// <param name="aItem">MDomain</param>
        /// <param name="aColumns">更改的列，如果为空则校验全部</param>
        /// <param name="aValidAll">验证全部列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MGroup aItem, List<string> aColumns, bool aValidAll)
        {
            // Every exit returns this list; callers read an empty list as "no validation errors".
            List<ValidResult> ValidationResultList = new List<ValidResult>(); //验证结果
            try
            {
                // A global switch: when IgnoreValidate is 1, nothing is validated and the empty
                // list is returned.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ValidationResultList;
                }
                // Null items and items tagged for deletion are not validated.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return ValidationResultList;
                }
                // With no columns given, the full set is used; Negative has no case in the switch
                // below, so in practice only Name and Price get checked.
                if (aColumns == null || aColumns.Count == 0)
                {
                    //属性为空，验证全部
                    aColumns = new List<string>
                    {
                         JW_Group.Negative,
                         JW_Group.Name,
                         JW_Group.Price
                    };
                }
                #region 验证名称
                // needBreak stops the name from being validated again when Name appears in
                // aColumns more than once; verified records that the name passed, which the repeat
                // checks below require.
                bool needBreak = false;
                bool verified = false; //验证重复词标记
                // Columns are handled on parallel workers, which add to the result list under its
                // lock. Only the name and price keys have cases, so any other key does nothing.
                Parallel.ForEach(aColumns, _Column =>
                {
                    switch (_Column)
                    {
                        // Columns are named as in the table (JW_Group.Name), as the edits and imports pass them.
                        case JW_Group.Name:
                            // Entry also happens when only Repeat is listed or aValidAll is set,
                            // as long as this branch is reached through the Name key.
                            if (aValidAll || aColumns.Contains(JW_Group.Name) || aColumns.Contains(JW_Group.Repeat))
                            {
                                // The flag is set before the validation call, so a second Name
                                // entry skips the check rather than adding a duplicate error.
                                if (!needBreak)
                                {
                                    needBreak = true;
                                    // An invalid name is recorded and verified stays false, so no
                                    // repeat lookup runs for a name that already failed.
                                    ValidResult _Result = GroupNameValidate.Validate(aItem.Name);
                                    if (_Result.IsError)
                                    {
                                        lock (ValidationResultList) { ValidationResultList.Add(_Result); }
                                    }
                                    else
                                    {
                                        verified = true;
                                    }
                                }
                            }
                            // Repeat checks need a database key; with aKey null only the format
                            // check above runs.
                            if (aKey != null)
                            {
                                if (verified)
                                {
                                    // A missing PlanID is resolved from PlanUUID by fetching only
                                    // the plan's ID column, and the result is written back onto
                                    // aItem.
                                    if (aItem.PlanID == 0)
                                    {
                                        //获取单元
                                        MPlan _Plan = BPlan.GetByIndex(aKey, aItem.PlanUUID, new SqlColumn { ColumnName = JW_Plan.ID, TableName = JW_Plan.TableName });
                                        // If no plan is found, PlanID stays 0 and the repeat
                                        // checks below are skipped.
                                        aItem.PlanID = _Plan == null ? 0 : _Plan.ID;
                                    }
                                    // Two checks run in order: the name against the groups of the
                                    // same plan, then, only if that passes, against the whole
                                    // store, where the column filter is null and the value is 0.
                                    // Both calls pass the item's own UUID in _UuidToAdd.
                                    if (aItem.PlanID != 0)
                                    {
                                        //生成计划内重复词
                                        WordRepeatValidate _ValidateResult = GroupNameValidate.ValidateRepeat(aKey, aItem.Name,
                                                                        JW_Group.PlanID, aItem.PlanID, _UuidToAdd: new HashSet<long>() { aItem.UUID });
                                        // At most one repeat error is added, because the
                                        // store-wide check runs only after the plan-level check
                                        // passes.
                                        if (_ValidateResult.IsError)
                                        {
                                            lock (ValidationResultList) { ValidationResultList.Add(_ValidateResult); }
                                        }
                                        else
                                        {
                                            //生成完整库内重复词
                                            _ValidateResult = GroupNameValidate.ValidateRepeat(aKey, aItem.Name,
                                                                        null, 0, _UuidToAdd: new HashSet<long>() { aItem.UUID });
                                            if (_ValidateResult.IsError)
                                            {
                                                lock (ValidationResultList) { ValidationResultList.Add(_ValidateResult); }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case JW_Group.Price:
                            // The price is checked on its own, with no database access, so this
                            // case does not depend on aKey.
                            if (aValidAll || aColumns.Contains(_Column))
                            {
                                // Price errors are added independently of the name result, so one
                                // item can return both a name error and a price error.
                                ValidResult _Result = GroupPriceValidate.Validate(aItem.Price);
                                if (_Result.IsError)
                                {
                                    lock (ValidationResultList) { ValidationResultList.Add(_Result); }
                                }
                            }
                            break;
                    }
                });
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions from the parallel loop reach here as an AggregateException; they are
                // logged, and the errors collected before the failure are still returned.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ValidationResultList;
        }

        /// <summary>
        /// 获取重复的主键:账户下所有计划的重复词
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aParentUuids">父级Uuid集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // The same IgnoreValidate switch as ToValid also turns off repeat recalculation.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                // A null or empty parent list does nothing, so callers do not need to check before
                // calling.
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }
                // The parent UUIDs are split into chunks sized by EditorConfig.TaskCount, and each
                // chunk is one unit of parallel work.
                var _ParentUuidSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aParentUuids, EditorConfig.TaskCount);
                // All chunks share aConn, so the repeat updates run inside whatever transaction
                // the caller has open on that connection, as EditName does before it commits.
                Parallel.ForEach(_ParentUuidSplitArray, _ParentUuidSplit =>
                {
                    // Each chunk is recomputed per plan: groups of one plan with the same repeat value are marked.
                    GroupNameValidate.RepeatVaild(aConn, _ParentUuidSplit);
                });
            }
            catch (Exception ex)
            {
                // A failing chunk surfaces as an AggregateException that is logged, not rethrown;
                // chunks that already finished keep their changes on the connection.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 需要Tag

        /// <summary>
        /// 设置默认标记
        /// </summary>
        /// <param name="aConn">连接</param>
        /// <param name="aIndexs">对象下标集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                #region 入参判断
                // An empty or null index list returns at once, without building any command.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                #endregion

                //分片多任务重复词构建
                var _IndexSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount);
                // Chunks by TaskCount and rebuilds each chunk in turn on the same connection.
                Parallel.ForEach(_IndexSplitArray, new ParallelOptions { MaxDegreeOfParallelism = 1 }, _IndexSplit =>
                {
                    // Each chunk becomes one command built by GetDefaultTagCommand for that
                    // chunk's indexes; if a chunk throws, the loop stops and the exception is
                    // logged below.
                    groupDal.ExecuteNonQuery(groupDal.GetDefaultTagCommand(aConn, _IndexSplit));
                });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// 编辑名称
        /// </summary>
        /// <param name="aKey">标识</param>
        /// <param name="aSelectedUuid">修改的Uuid集合</param>
        /// <param name="aData">假修改名称</param>
        /// <returns>true成功,false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditName(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // The helper and its transaction are created before the try block, so the catch can
            // roll back and the finally can release the writer on every path.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Both factories buffer their records and are committed only after the database commit
            // succeeds, so a rolled-back edit leaves no log entries.
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aKey); //操作记录
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey); //修改记录
            try
            {
                #region 微任务参数

                // A request cancelled before any work returns false here; no rows have been
                // written yet, and the finally still releases the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Reader positions follow this array: 0 UUID, 1 Repeat, 2 PlanID, 3 PlanUUID; Tag
                // is read by column name.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn() {ColumnName = JW_Group.UUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Repeat, TableName = JW_Group.TableName},
                    new SqlColumn() { ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName },
                    new SqlColumn() {ColumnName =JW_Group.PlanUUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Tag, TableName = JW_Group.TableName}
                };
                // The order here must match _UpdateValues below: Name, Repeat, LastUpdateTime.
                string[] _UpdateColumns = new string[]
                        {
                            JW_Group.Name,
                            JW_Group.Repeat,
                            JW_Group.LastUpdateTime
                        };
                string ValidColumn = JW_Group.Name;
                
                #endregion
                #region 验证组名
                ValidResult _ErrorResult = GroupNameValidate.Validate(aData);
                LocalStatusModel _ErrorModel = null;
                if (_ErrorResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                }
                #endregion
                #region 并发构建索引


                // Used as a concurrent set of the plan UUIDs touched by the edit; for example,
                // groups in plans 7, 7 and 9 leave the keys {7, 9}.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                // Taken once so that every edited row gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                // The progress total is the number of selected UUIDs, not the number of rows
                // found, so skipped or missing rows still count toward it.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Shared across workers; one failed row sets it to false, and chunks that have not
                // started yet see this and skip their work.
                bool _TaskResult = true;
                //分片多任务处理
                var _UuidSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // A chunk that returns early because of cancellation or an earlier failure adds
                // nothing to the progress count.
                Parallel.ForEach(_UuidSplitArray, _UuidSplit =>
                {
                    //微任务开始
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    // One SELECT per chunk fetches every row whose UUID is in that chunk, through
                    // the shared connection.
                    List<SqlWhere> _SqlWhere = new List<SqlWhere> { groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _UuidSplit) };
                    DbCommand selectCmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, _SelectColumns);
                    // The new repeat tag comes from the lowercased name, as in UpdateRepeat; a
                    // null name stays null instead of throwing on ToLower.
                    object[] _UpdateValues = { aData, MyTools.GetRepeatTag(aData == null ? null : aData.ToLower()), _UpdateTime };
                    using (DbDataReader _Reader = groupDal.ExecuteReader(selectCmd))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 读取数据
                                // DBNull.ToString() returns an empty string, so this also skips
                                // rows whose UUID is DBNull, not only rows where it is null.
                                if (_Reader[0] == null || _Reader[0].ToString() == "")
                                {
                                    continue;
                                }
                                long _Uuid = (long)_Reader[0];

                                string _Repeat = null;
                                object obj1 = _Reader[1];
                                if (obj1 != null)
                                {
                                    _Repeat = obj1.ToString();
                                }
                                long _PlanId = 0;
                                object obj2 = _Reader[2];
                                if (obj2 != null)
                                {
                                    _PlanId = (long)obj2;
                                }
                                long _PlanUuid = 0;
                                object obj3 = _Reader[3];
                                if (obj3 != null)
                                {
                                    _PlanUuid = (long)obj3;
                                }
                                #endregion
                                // Writes Name, Repeat and LastUpdateTime for just this UUID; the
                                // return value is the affected-row count, and only a negative
                                // value counts as failure.
                                int _LineNo = UpdateValues(_UpdateColumns, _UpdateValues, groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _Uuid), _DBHelper.Conn);
                                // Runs before the _LineNo check, so a failed row's tag is still
                                // written; that write is undone by the rollback that follows once
                                // _TaskResult is false.
                                Update(_DBHelper.Conn, _Uuid, EditedTag((ETagType)MyConvert.ToInt(_Reader[JW_Group.Tag])), JW_Group.Tag);
                                // A failure stops this chunk at once, skips its progress report
                                // and leads to a rollback of the whole edit.
                                if (_LineNo < 0)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                                // The plan is recorded only after a row updates successfully, so
                                // RepeatValid rechecks only plans whose groups actually changed.
                                _ParentDic.TryAdd(_PlanUuid, _PlanUuid);
                                #region 插入修改日志
                                // Each edited row adds a Group entry for its plan to the
                                // edit-status record, which is written by the Commit call after
                                // the database commit.
                                _TreeStatus.Add(EDataType.Group, _PlanUuid);
                                #endregion
                            }
                        }
                    }
                    //微任务结束 增加已完成数量
                    Interlocked.Add(ref _TaskCurrentCount, _UuidSplit.Count);
                    // Reports the running total after this chunk; for example, chunks of 100 and
                    // 50 out of 250 selected UUIDs report 150 of 250 once both finish.
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                #endregion
                #region 如果产生了重复词构建重复词计算
                // Repeat recalculation runs on the same connection before the commit or rollback
                // decision, so its changes share the fate of the name edits.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                #endregion
                #region 提交数据
                //检测是否退出
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Rolls back every chunk's writes, including the repeat recalculation, when
                    // the task was cancelled mid-run or any row failed.
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first; the operation and status logs are written only after
                // the data they describe is saved.
                _DBHelper.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including an AggregateException from the parallel loop, rolls
                // back all changes and returns false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every path, including the early cancellation return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑通配否词
        /// </summary>
        /// <param name="aKey">标识</param>
        /// <param name="aSelectedUuid">修改的Uuid集合</param>
        /// <param name="aData">修改模型</param>
        /// <returns>true成功,false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditNegativeWord(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, NegativeWordModel aData)
        {
            // A thin public entry that delegates all the work to EditNegativeWordCore.
            return EditNegativeWordCore(aComm, aKey, aSelectedUuid, aData);
        }

        /// <summary>
        /// 编辑通配否词
        /// </summary>
        /// <param name="aKey">标识</param>
        /// <param name="aSelectedUuid">修改的Uuid集合</param>
        /// <param name="aData">修改模型</param>
        /// <returns>true成功,false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool EditNegativeWordCore(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, NegativeWordModel aData)
        {
            // Follows the same transaction, chunking and commit pattern as EditName, but has no
            // operation log and no repeat recalculation.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey); //修改记录
            try
            {
                #region 微任务参数

                if (aComm.IsCancel)
                {
                    return false;
                }
                // Reader positions: 0 UUID, 1 PlanID, 2 PlanUUID, 3 Negative, 4 ExactNegative; Tag
                // is read by name.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn() {ColumnName = JW_Group.UUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Negative, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.ExactNegative, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Tag, TableName = JW_Group.TableName}
                };
                // Matches _UpdateValues in order: the two negative texts, their two counts, then
                // LastUpdateTime.
                string[] _UpdateColumns = new string[]
                        {
                            JW_Group.Negative,
                            JW_Group.ExactNegative,
                            JW_Group.NegativeCount,
                            JW_Group.ExactNegativeCount,
                            JW_Group.LastUpdateTime
                        };
                #endregion

                #region 并发构建索引

                // One timestamp shared by every row in the batch.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                //分片多任务处理
                var _UuidSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // Workers stop taking new chunks once the task is cancelled or a row has failed.
                Parallel.ForEach(_UuidSplitArray, _UuidSplit =>
                {
                    //微任务开始
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    List<SqlWhere> _SqlWhere = new List<SqlWhere> { groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _UuidSplit) };
                    DbCommand selectCmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, _SelectColumns);
                    // Each count is the list's Count, or 0 when the list is null; for example,
                    // three negative words and a null exact list store 3 and 0. A null aData
                    // throws here, and the outer catch rolls everything back.
                    object[] _UpdateValues = { NegativeText(aData.ReplaceNegative), NegativeText(aData.ReplaceExactNegative),
                        aData.ReplaceNegative == null ? 0 : aData.ReplaceNegative.Count, aData.ReplaceExactNegative == null ? 0 : aData.ReplaceExactNegative.Count, _UpdateTime };
                    using (DbDataReader _Reader = groupDal.ExecuteReader(selectCmd))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 读取数据
                                // Rows whose UUID is null or DBNull are skipped, the same way as
                                // in EditName.
                                if (_Reader[0] == null || _Reader[0].ToString() == "")
                                {
                                    continue;
                                }
                                long _Uuid = (long)_Reader[0];
                                long _PlanId = 0;
                                object obj2 = _Reader[1];
                                if (obj2 != null)
                                {
                                    _PlanId = (long)obj2;
                                }
                                long _PlanUuid = 0;
                                object obj3 = _Reader[2];
                                if (obj3 != null)
                                {
                                    _PlanUuid = (long)obj3;
                                }
                                string _ReplaceNegative = null;
                                object obj4 = _Reader[3];
                                if (obj4 != null)
                                {
                                    _ReplaceNegative = obj4.ToString();
                                }
                                string _ReplaceExactNegative = null;
                                object obj5 = _Reader[4];
                                if (obj5 != null)
                                {
                                    _ReplaceExactNegative = obj5.ToString();
                                }
                                #endregion
                                // Every selected group receives the same negative text and counts,
                                // which replace any previous values.
                                int _LineNo = UpdateValues(_UpdateColumns, _UpdateValues, groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _Uuid), _DBHelper.Conn);
                                // Tag is updated from the row's current value whether or not the
                                // value update succeeded; a failure is undone by the rollback.
                                Update(_DBHelper.Conn, _Uuid, EditedTag((ETagType)MyConvert.ToInt(_Reader[JW_Group.Tag])), JW_Group.Tag);
                                if (_LineNo < 0)
                                {
                                    // Marks the whole edit as failed; other running chunks keep
                                    // going, but the final check rolls everything back.
                                    _TaskResult = false;
                                    return;
                                }
                                #region 插入修改日志
                                // Records the plan of each edited group for the edit-status log.
                                _TreeStatus.Add(EDataType.Group, _PlanUuid);
                                #endregion
                            }
                        }
                    }
                    //微任务结束 增加已完成数量
                    Interlocked.Add(ref _TaskCurrentCount, _UuidSplit.Count);
                    // Progress counts whole chunks, so it rises in steps the size of a chunk.
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                #endregion

                #region 提交数据
                //检测是否退出
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancellation or a row failure discards all writes, and SaveNewWord is not
                    // called.
                    _DBHelper.Rollback();
                    return false;
                }

                // Called on the same connection after all rows are written and before Commit, so
                // its writes are part of the same transaction.
                NegativeWordFactory.SaveNewWord(aKey, _DBHelper.Conn);

                // The status log commits only after the database commit succeeds.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                // A failure in SaveNewWord also lands here and rolls back the row edits.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Always releases the writer, whatever path the method took.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑单否，完全否
        /// </summary>
        /// <param name="aKey">标识</param>
        /// <param name="aSelectedUuid">修改的Uuid集合</param>
        /// <param name="aData">修改模型</param>
        /// <returns>true成功,false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool EditReplaceWordCore(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, NegativeWordModel aData)
        {
            // Same flow as EditNegativeWordCore, except that the negative lists are serialized to
            // JSON once, before the parallel loop.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey); //修改记录
            try
            {
                #region 微任务参数

                if (aComm.IsCancel)
                {
                    return false;
                }
                // Reader positions: 0 UUID, 1 PlanID, 2 PlanUUID; Tag is read by name.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn() {ColumnName = JW_Group.UUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.PlanID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Tag, TableName = JW_Group.TableName}
                };
                // Matches the value array below: the two serialized lists, their counts and
                // LastUpdateTime.
                string[] _UpdateColumns = new string[]
                        {
                            JW_Group.Negative,
                            JW_Group.ExactNegative,
                            JW_Group.NegativeCount,
                            JW_Group.ExactNegativeCount,
                            JW_Group.LastUpdateTime
                        };
                #endregion
                #region 序列化否词
                // An empty or null list stores an empty string with a count of 0, not a serialized
                // empty array.
                string strReplaceNegative = "";
                int _ReplaceNegativeCount = 0;
                if (aData.ReplaceNegative != null && aData.ReplaceNegative.Count > 0)
                {
                    // Sorts the caller's list in place before serializing, so the same words given
                    // in any order store the same JSON; for example, ["b","a"] is stored as
                    // ["a","b"] with a count of 2.
                    aData.ReplaceNegative.Sort();
                    strReplaceNegative = JsonHelper.SerializeObject(aData.ReplaceNegative);
                    _ReplaceNegativeCount = aData.ReplaceNegative.Count;
                }
                string strReplaceExactNegative = "";
                int _ReplaceExactNegativeCount = 0;
                if (aData.ReplaceExactNegative != null && aData.ReplaceExactNegative.Count > 0)
                {
                    // The exact-match list is sorted and serialized the same way, independently of
                    // the first list.
                    aData.ReplaceExactNegative.Sort();
                    strReplaceExactNegative = JsonHelper.SerializeObject(aData.ReplaceExactNegative);
                    _ReplaceExactNegativeCount = aData.ReplaceExactNegative.Count;
                }
                #endregion
                #region 验证单否
                ValidResult _ErrorResult = GroupNegativeValidate.Validate(aKey, aData.ReplaceNegative, aData.ReplaceExactNegative);
                string ValidColumn = JW_Group.Negative;
                LocalStatusModel _ErrorModel = null;
                if (_ErrorResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                }
                #endregion

                #region 并发修改

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                //分片多任务处理
                var _UuidSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                Parallel.ForEach(_UuidSplitArray, _UuidSplit =>
                {
                    //微任务开始
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    List<SqlWhere> _SqlWhere = new List<SqlWhere> { groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _UuidSplit) };
                    DbCommand selectCmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, _SelectColumns);
                    // The values are computed once, before the loop, so every chunk writes
                    // identical text and counts.
                    object[] _UpdateValues = { strReplaceNegative, strReplaceExactNegative,
                        _ReplaceNegativeCount, _ReplaceExactNegativeCount, _UpdateTime };
                    using (DbDataReader _Reader = groupDal.ExecuteReader(selectCmd))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 读取数据
                                if (_Reader[0] == null || _Reader[0].ToString() == "")
                                {
                                    continue;
                                }
                                long _Uuid = (long)_Reader[0];
                                long _PlanId = 0;
                                object obj2 = _Reader[1];
                                if (obj2 != null)
                                {
                                    _PlanId = (long)obj2;
                                }
                                long _PlanUuid = 0;
                                object obj3 = _Reader[2];
                                if (obj3 != null)
                                {
                                    _PlanUuid = (long)obj3;
                                }
                                #endregion
                                // Overwrites the negative columns and LastUpdateTime for this
                                // UUID; a negative return marks the edit as failed.
                                int _LineNo = UpdateValues(_UpdateColumns, _UpdateValues, groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _Uuid), _DBHelper.Conn);
                                Update(_DBHelper.Conn, _Uuid, EditedTag((ETagType)MyConvert.ToInt(_Reader[JW_Group.Tag])), JW_Group.Tag);
                                if (_LineNo < 0)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                                #region 插入修改日志
                                // Records the group's plan for the edit-status log, which commits
                                // only after the database commit.
                                _TreeStatus.Add(EDataType.Group, _PlanUuid);
                                #endregion
                            }
                        }
                    }
                    //微任务结束 增加已完成数量
                    Interlocked.Add(ref _TaskCurrentCount, _UuidSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                #endregion

                #region 提交数据
                //检测是否退出
                if (aComm.IsCancel || !_TaskResult)
                {
                    // On cancellation or row failure, everything is undone and the new-word save
                    // is skipped.
                    _DBHelper.Rollback();
                    return false;
                }

                // Called on the shared connection before Commit, so a failure here rolls back the
                // row edits through the catch.
                NegativeWordFactory.SaveNewWord(aKey,_DBHelper.Conn);

                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer after commit, rollback or an exception.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑价格
        /// </summary>
        /// <param name="aKey">标识</param>
        /// <param name="aSelectedUuid">修改的Uuid集合</param>
        /// <param name="aData">数据</param>
        /// <returns>true成功,false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPrice(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, double aData)
        {
            // Same transaction and chunk pattern as the other edits; only Price and LastUpdateTime
            // change.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey); //修改记录
            try
            {
                #region 微任务参数

                if (aComm.IsCancel)
                {
                    return false;
                }
                // Reader positions: 0 UUID, 1 PlanID, 2 PlanUUID; Tag is read by name.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn() {ColumnName = JW_Group.UUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName =JW_Group.PlanID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName},
                    new SqlColumn() {ColumnName = JW_Group.Tag, TableName = JW_Group.TableName}
                };
                // Two update columns, matching the two values in _UpdateValues below.
                string[] _UpdateColumns = new string[]
                        {
                            JW_Group.Price,
                            JW_Group.LastUpdateTime
                        };
                string ValidColumn = JW_Group.Price;
                #endregion

                #region 构建索引

                ValidResult _ErrorResult = GroupPriceValidate.Validate(aData);
                LocalStatusModel _ErrorModel = null;
                if (_ErrorResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorResult.ErrorCode;
                }
                // One timestamp shared by all rows edited in this call.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                //分片多任务处理
                var _UuidSplitArray = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                Parallel.ForEach(_UuidSplitArray, _UuidSplit =>
                {
                    //微任务开始
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    List<SqlWhere> _SqlWhere = new List<SqlWhere> { groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, _UuidSplit) };
                    DbCommand selectCmd = groupDal.GetSelectCommand(_DBHelper.Conn, _SqlWhere, null, null, _SelectColumns);
                    // The same price goes to every selected group; for example, aData 1.5 sets
                    // Price to 1.5 on each row.
                    object[] _UpdateValues = { aData,_UpdateTime };
                    using (DbDataReader _Reader = groupDal.ExecuteReader(selectCmd))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 读取数据
                                // Null and DBNull UUIDs are skipped; both read back as an empty
                                // string or null here.
                                if (_Reader[0] == null || _Reader[0].ToString() == "")
                                {
                                    continue;
                                }
                                long _Uuid = (long)_Reader[0];
                                long _PlanId = 0;
                                object obj2 = _Reader[1];
                                if (obj2 != null)
                                {
                                    _PlanId = (long) obj2;
                                }
                                long _PlanUuid = 0;
                                object obj3 = _Reader[2];
                                if (obj3 != null)
                                {
                                    _PlanUuid = (long)obj3;
                                }
                                #endregion
                                // Writes the price for this UUID only; a negative result stops the
                                // chunk and leads to a rollback.
                                int _LineNo = UpdateValues(_UpdateColumns, _UpdateValues, groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, _Uuid), _DBHelper.Conn);
                                Update(_DBHelper.Conn, _Uuid, EditedTag((ETagType)MyConvert.ToInt(_Reader[JW_Group.Tag])), JW_Group.Tag);
                                // Only a negative count is treated as failure; a UUID that matched
                                // no row does not stop the edit.
                                if (_LineNo < 0)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                                #region 插入修改日志
                                // Each edited row adds its plan to the status log.
                                _TreeStatus.Add(EDataType.Group, _PlanUuid);
                                #endregion
                            }
                        }
                    }
                    //微任务结束 增加已完成数量
                    Interlocked.Add(ref _TaskCurrentCount, _UuidSplit.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                #endregion
                #region 提交数据
                //检测是否退出
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancellation or a failed row undoes all price writes.
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits before the status log, so the log never records an edit
                // that was not saved.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released in the finally block, so even the early cancellation
                // return frees it.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
