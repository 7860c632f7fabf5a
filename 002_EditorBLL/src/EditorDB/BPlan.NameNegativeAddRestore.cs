/*
 * Applies bulk edits to plan records (name, end date, device type and negative-word lists) and
 * adds or restores plans, each inside one database transaction opened from the DBKey. Each bulk
 * edit splits the selected UUIDs into chunks and reads each chunk's rows in parallel. For every
 * row it writes the new value together with a tag derived through
 * EditorStatusHelper.SetSettingEditStatus, then marks the plan in a TreeEditStatusFactory. A
 * shared result flag and the TaskCommand's cancel state decide at the end whether to roll back or
 * commit. The grid, tree and status factories commit only after the database commits, and the
 * writer is released in every finally block.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Editor.BLL;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalSQLite.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.EditorDB;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划直接操作
    /// </summary>
    public partial class BPlan
    {
        #region 成员
        #region 修改名称

        /// <summary>
        /// 修改名称
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditName(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, string aData)
        {
            // The transaction begins before the try, so every exit path below, including the early
            // cancel return, still reaches ReleaseWriter in finally.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // _TreeAgent takes the new name for each renamed plan; its changes are committed only
            // after the database commit succeeds.
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel requested before any work returns false without reading or writing a
                // row.
                if (aComm.IsCancel) return false;
                // The reader indexes below depend on this order: UUID is column 0 and Tag is
                // column 1.
                var _SelectColumns = new SqlColumn[]{new SqlColumn(){ColumnName = JW_Plan.UUID,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.Tag,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.LastUpdateTime,TableName=JW_Plan.TableName}};
                var _UpdateColumns = new string[]{JW_Plan.Name,JW_Plan.Tag,JW_Plan.LocalStatus,
                        JW_Plan.LastUpdateTime};
               string aValidColumn = JW_Plan.Name;
                //验证
                ValidResult _ValidResult = PlanNameValidate.Validate(aData);
                LocalStatusModel _LocalStatusModel = null;
                // A failed name check is captured as a LocalStatusModel that names the Name column
                // and carries the validator's error code; a passing name leaves it null.
                if (_ValidResult.IsError)
                {
                    _LocalStatusModel = new LocalStatusModel();
                    _LocalStatusModel.ColumnName = aValidColumn;
                    _LocalStatusModel.ErrorCode = _ValidResult.ErrorCode;
                }
                // One timestamp is taken before the loop, so every plan in the batch gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                // The total is the number of selected ids; with 250 ids, the hundredth updated row
                // reports 100 of 250.
                int _TaskTotalCount = aSelectedUuid.Count; int _TaskCurrentCount = 0;
                bool _TaskResult = true;//子任务执行结果标记，任何一个子任务执行失败记为false。
                // Parallel.ForEach blocks until every chunk is done, so the checks after it see
                // the final flag and counter. Chunks come from TaskSplitHelper according to
                // EditorConfig.TaskCount.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aSelectedUuidTask =>
                {
                    // If cancel was requested or another chunk already cleared the flag, a chunk
                    // that has not started skips its query and keeps the flag false, so the batch
                    // rolls back.
                    if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; return; }
                    // Every worker uses the transaction connection, so all writes land in the
                    // single transaction opened above.
                    var _Sql = PlanDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aSelectedUuidTask) }, null, null, _SelectColumns);
                    // The reader is disposed when the chunk finishes or breaks out early.
                    using (var _DataReader = PlanDal.ExecuteReader(_Sql))
                    {
                        while (_DataReader.Read())
                        {
                            // Checked per row, so a cancel stops a running chunk between rows;
                            // rows already updated stay in the transaction until the rollback
                            // below undoes them.
                            if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; break; }
                            // A NULL UUID becomes 0, and a NULL Tag falls back to a fixed default
                            // before it is cast to ETagType.
                            long _UUID = DBNull.Value != _DataReader[0] ? Convert.ToInt64(_DataReader[0]) : 0;
                            int _State = DBNull.Value != _DataReader[1] ? Convert.ToInt32(_DataReader[1]) : 100;
                            // Name, Tag and LastUpdateTime are written in one update, and the
                            // Value array lines up position by position with the Column array. The
                            // new tag is SetSettingEditStatus applied to the row's current tag.
                            Update(_DBHelper.Conn, _UUID, new SqlUpdateGroup { Column = new[] { JW_Plan.Name, JW_Plan.Tag, JW_Plan.LastUpdateTime }, Value = new object[] { aData, EditorStatusHelper.SetSettingEditStatus((ETagType)_State), _UpdateTime } });
                            // The tree node text changes to match the new name, and the plan is
                            // marked as edited in the tree status.
                            _TreeAgent.UpdateName(_UUID, aData);
                            _TreeStatus.Add(EDataType.Plan, _UUID);

                            // Increments the shared counter through a ref to the captured local;
                            // the new value is then reported as progress.
                            Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);

                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    }
                });
                // Duplicate checking runs only when EditorConfig.IgnoreRepeatCheck is 0. It uses
                // the transaction connection, so it runs over the renamed rows before they are
                // committed.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    RepeatValid(_DBHelper.Conn);
                }
                // A cancel or any failed chunk discards the updates of every chunk, because all of
                // them share one transaction.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // The database commits first and the tree and status factories commit after it, so
                // an exception from the database commit skips them and goes to the catch.
                _DBHelper.Commit();_TreeAgent.Commit();_TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // An exception from any step rolls back the whole batch and is logged, so the
                // caller only sees false. For a worker, Parallel.ForEach surfaces the exception as
                // an AggregateException.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return and the rollback
                // returns.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
        #region 修改时间范围

        /// <summary>
        /// 修改结束时间
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditEndDate(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, DateTime aData)
        {
            // Same transaction and commit pattern as EditName, but with no tree node changes
            // because only the end date is written.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;
                // Tag is the third selected column, so it is read at reader index 2 below; index 1
                // holds another column.
                var _SelectColumns = new SqlColumn[]{new SqlColumn(){ColumnName = JW_Plan.UUID,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = StringTable.StringTable.GetString(23992),TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.Tag,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.LastUpdateTime,TableName=JW_Plan.TableName}};
                var _UpdateColumns = new string[]{JW_Plan.EndDate,JW_Plan.Tag,
                       JW_Plan.LastUpdateTime};
                //修改
                var _UpdateTime = DateTime.Now;
                // With 40 selected ids, each updated row advances the counter and reports n of 40.
                int _TaskTotalCount = aSelectedUuid.Count; int _TaskCurrentCount = 0;
                bool _TaskResult = true;//子任务执行结果标记，任何一个子任务执行失败记为false。
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aSelectedUuidTask =>
                {
                    // A chunk that starts after a cancel or a failure elsewhere does no work and
                    // keeps the flag false.
                    if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; return; }
                    var _Sql = PlanDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aSelectedUuidTask) }, null, null, _SelectColumns);
                    using (var _DataReader = PlanDal.ExecuteReader(_Sql))
                    {
                        while (_DataReader.Read())
                        {
                            // A per-row check, so a running chunk stops between rows once cancel
                            // is seen.
                            if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; break; }
                            long _UUID = DBNull.Value != _DataReader[0] ? Convert.ToInt64(_DataReader[0]) : 0;
                            // A NULL Tag falls back to a fixed default before the cast to
                            // ETagType.
                            int _State = DBNull.Value != _DataReader[2] ? Convert.ToInt32(_DataReader[2]) : 200;
            
                            // Every plan gets the same aData end date and the same batch
                            // timestamp, along with its own derived tag.
                            Update(_DBHelper.Conn, _UUID, new SqlUpdateGroup { Column = new[] { JW_Plan.EndDate, JW_Plan.Tag, JW_Plan.LastUpdateTime }, Value = new object[] { aData, EditorStatusHelper.SetSettingEditStatus((ETagType)_State), _UpdateTime } });
                            _TreeStatus.Add(EDataType.Plan, _UUID);

                            Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);

                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    }
                });
                // A cancel or failed chunk rolls back every end date written by all chunks.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // The status factory commits only after the database commit has succeeded.
                _DBHelper.Commit(); _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // Logged and reported as false; nothing written in the batch survives the
                // rollback.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
        #region 设备类型

        /// <summary>
        /// 修改设备类型
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditPlanDeviceType(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, EPlanDeviceType aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;
                // Only UUID and Tag are selected, at indexes 0 and 1.
                var _SelectColumns = new SqlColumn[]{new SqlColumn(){ColumnName = JW_Plan.UUID,TableName=JW_Plan.TableName},
                         new SqlColumn(){ColumnName = JW_Plan.Tag,TableName=JW_Plan.TableName}};
                var _UpdateColumns = new string[]{JW_Plan.DeviceType,
                        JW_Plan.Tag};
                //修改
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count; int _TaskCurrentCount = 0;
                bool _TaskResult = true;//子任务执行结果标记，任何一个子任务执行失败记为false。
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aSelectedUuidTask =>
                {
                    if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; return; }
                    var _Sql = PlanDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aSelectedUuidTask) }, null, null, _SelectColumns);
                    using (var _DataReader = PlanDal.ExecuteReader(_Sql))
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; break; }
                            long _UUID = DBNull.Value != _DataReader[0] ? Convert.ToInt64(_DataReader[0]) : 0;
                            int _State = DBNull.Value != _DataReader[1] ? Convert.ToInt32(_DataReader[1]) : 200;
                            // Writes the device type and the derived tag; unlike the other edits
                            // here, LastUpdateTime is not part of this update.
                            Update(_DBHelper.Conn, _UUID, new SqlUpdateGroup { Column = new[] { JW_Plan.DeviceType, JW_Plan.Tag }, Value = new object[] { aData, EditorStatusHelper.SetSettingEditStatus((ETagType)_State) } });
                            _TreeStatus.Add(EDataType.Plan, _UUID);

                            Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    }
                });
                // Any cancel or failed chunk undoes all device type changes in the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // The status factory commits only after the database commit has succeeded.
                _DBHelper.Commit(); _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
        #region 否定词

        /// <summary>
        /// 区分否定词
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="oNegative"></param>
        /// <param name="oExactNegative"></param>
        public static void GetSameNegativeWord(DBKey aKey, List<long> aSelectedUuid,
            out List<long> oNegative, out List<long> oExactNegative)
        {
            // The outputs start as empty lists, so null or empty input, or any exception, still
            // leaves the caller with two empty lists rather than null.
            oNegative = new List<long>();
            oExactNegative = new List<long>();
            try
            {
                // Results collect in locals and are copied to the outputs only after the chunk
                // loop finishes normally.
                var _Negative = new List<long>();
                var _ExactNegative = new List<long>();
                if (aSelectedUuid == null || aSelectedUuid.Count == 0)
                {
                    return;
                }
                // Only the two JSON columns are selected, so the callback reads Negative at index
                // 0 and ExactNegative at index 1.
                List<SqlColumn> _SqlColumns = new List<SqlColumn>() 
                { 
                    new SqlColumn() { ColumnName = JW_Plan.Negative }, 
                    new SqlColumn() { ColumnName = JW_Plan.ExactNegative } 
                };
                // Lets the first row always be read. The flag is shared across chunks, so only the
                // very first row of the whole selection counts as first.
                bool _first = true;
                // Chunks are read one after another, not in parallel; the callback's lists and
                // flag are plain locals updated without locking.
                foreach (var _SelectKey in TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount))
                {
                    List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                    SqlWhere _SqlWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, _SelectKey);
                    _SqlWheres.Add(_SqlWhere);
                    // The callback reads each row it is handed from this chunk's query.
                    GetDataReader(aKey, _SqlWheres, null, null, dr =>
                    {
                        // After the first row, if neither list has gathered an id, later rows
                        // return here. Example: if the first plan has no negative words, every
                        // later row is skipped and the method ends with two empty lists.
                        if (!_first && _Negative.Count == 0 && _ExactNegative.Count == 0) return;
                        _first = false;
                        // A NULL column is skipped; otherwise the text is parsed as a JSON array
                        // of long ids.
                        var _Negative1 = DBNull.Value == dr[0] ? null : (string)dr[0];
                        if (_Negative1 != null)
                        {
                            var _NegativeList = JsonHelper.Deserialize<List<long>>(_Negative1);
                            // Contains keeps each id once, so two plans that both hold id 5 yield
                            // a single 5 in the result.
                            foreach (var item in _NegativeList)
                            {
                                if (_Negative.Contains(item))
                                    continue;
                                _Negative.Add(item);
                            }
                        }
                        // Same handling as the Negative column, applied to the ExactNegative
                        // column at index 1.
                        var _ExactNegative1 = DBNull.Value == dr[1] ? null : (string)dr[1];
                        if (_ExactNegative1 != null)
                        {
                            var _ExactNegativeList = JsonHelper.Deserialize<List<long>>(_ExactNegative1);
                            foreach (var item in _ExactNegativeList)
                            {
                                if (_ExactNegative.Contains(item))
                                    continue;
                                _ExactNegative.Add(item);
                            }
                        }
                    }, _SqlColumns.ToArray());
                    // An empty result after a chunk ends the loop without querying the remaining
                    // chunks.
                    if (_Negative.Count == 0 && _ExactNegative.Count == 0)
                    {
                        break;
                    }
                }
                oNegative = _Negative;
                oExactNegative = _ExactNegative;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed; the outputs keep the empty lists they were
                // given at the start.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 批量替换否定词
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        private static bool ReplaceAllNegativeWords(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, NegativeWordModel aData)
        {
            // Uses the same transaction pattern as the other bulk edits and writes the same
            // replacement lists to every selected plan.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;
                // UUID and Tag are read at indexes 0 and 1, so the order here sets those indexes.
                var _SelectColumns = new SqlColumn[]{new SqlColumn(){ColumnName = JW_Plan.UUID,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.Tag,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.LastUpdateTime,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.Negative,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.ExactNegative,TableName=JW_Plan.TableName}};
                // The update's Value array must follow this order: negative list, its count,
                // exact-negative list, its count, Tag, LastUpdateTime. The column after each list
                // receives that list's count.
                var _UpdateColumns = new string[]{JW_Plan.Negative,StringTable.StringTable.GetString(27370),
                        JW_Plan.ExactNegative,StringTable.StringTable.GetString(27400),
                        JW_Plan.Tag,JW_Plan.LastUpdateTime};
                var _UpdateTime = DateTime.Now;
                // Progress is counted per updated row against the number of selected ids.
                int _TaskTotalCount = aSelectedUuid.Count; int _TaskCurrentCount = 0;
                bool _TaskResult = true;//子任务执行结果标记，任何一个子任务执行失败记为false。
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aSelectedUuidTask =>
                {
                    // A chunk that starts after a cancel or a failure elsewhere does no work and
                    // keeps the flag false.
                    if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; return; }
                    var _Sql = PlanDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aSelectedUuidTask) }, null, null, _SelectColumns);
                    using (var _DataReader = PlanDal.ExecuteReader(_Sql))
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; break; }
                            long _UUID = DBNull.Value != _DataReader[0] ? Convert.ToInt64(_DataReader[0]) : 0;
                            // A NULL Tag falls back to a fixed default before the cast to
                            // ETagType.
                            int _State = DBNull.Value != _DataReader[1] ? Convert.ToInt32(_DataReader[1]) : 200;
                            // The lists are serialized as given, in the caller's order, and a null
                            // list stores a count of 0. With ReplaceNegative holding 3 ids, its
                            // count column gets 3.
                            Update(_DBHelper.Conn, _UUID, new SqlUpdateGroup { Column = _UpdateColumns, Value = new object[] { JsonHelper.SerializeObject(aData.ReplaceNegative), aData.ReplaceNegative == null ? 0 : aData.ReplaceNegative.Count, JsonHelper.SerializeObject(aData.ReplaceExactNegative), aData.ReplaceExactNegative == null ? 0 : aData.ReplaceExactNegative.Count, EditorStatusHelper.SetSettingEditStatus((ETagType)_State), _UpdateTime } });
                            _TreeStatus.Add(EDataType.Plan, _UUID);

                            Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);

                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    }
                });
                // Any cancel or failed chunk undoes every plan's list change in the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // SaveNewWord runs on the transaction connection before the commit, so its writes
                // commit together with the plan updates, and an exception from it rolls them all
                // back.
                NegativeWordFactory.SaveNewWord(aKey, _DBHelper.Conn);
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // Rolls back the plan updates and any words saved on the connection, then logs and
                // returns false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 修改否定词
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        private static bool ReplaceNegativeWords(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, NegativeWordModel aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) return false;
                // UUID and Tag are read at indexes 0 and 1.
                var _SelectColumns = new SqlColumn[]{new SqlColumn(){ColumnName = JW_Plan.UUID,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.Tag,TableName=JW_Plan.TableName},
                        new SqlColumn(){ColumnName = JW_Plan.LastUpdateTime,TableName=JW_Plan.TableName}};
                // Same column layout as ReplaceAllNegativeWords; each value in the update below
                // must keep its position.
                var _UpdateColumns = new string[]{JW_Plan.Negative,StringTable.StringTable.GetString(27370),
                        JW_Plan.ExactNegative,StringTable.StringTable.GetString(27400),
                        JW_Plan.Tag,JW_Plan.LastUpdateTime};
                //否定词替换
                string strReplaceNegative = "";
                // A null or empty list is stored as an empty string with count 0, not as
                // serialized JSON.
                int _NegativeCount = 0;
                if (aData.ReplaceNegative != null && aData.ReplaceNegative.Count > 0)
                {
                    // Sort runs in place on the caller's list, so aData.ReplaceNegative stays
                    // sorted after the call. The stored JSON is ascending: [9,2,5] is stored as
                    // [2,5,9].
                    aData.ReplaceNegative.Sort();
                    strReplaceNegative = JsonHelper.SerializeObject(aData.ReplaceNegative);
                    _NegativeCount = aData.ReplaceNegative.Count();
                }
                string strReplaceExactNegative = "";
                int _ExactNegativeCount = 0;
                if (aData.ReplaceExactNegative != null && aData.ReplaceExactNegative.Count > 0)
                {
                    // Same in-place sort and serialization for the exact-negative list.
                    aData.ReplaceExactNegative.Sort();
                    strReplaceExactNegative = JsonHelper.SerializeObject(aData.ReplaceExactNegative);
                    _ExactNegativeCount = aData.ReplaceExactNegative.Count();
                }
                string aValidColumn = JW_Plan.Negative;
                // Validation sees the already sorted lists and the DBKey; a failure is kept as a
                // LocalStatusModel for the Negative column.
                ValidResult _ValidResult = PlanNegativeValidate.Validate(aKey, aData.ReplaceNegative, aData.ReplaceExactNegative);
                LocalStatusModel _LocalStatusModel = null;
                if (_ValidResult.IsError)
                {
                    _LocalStatusModel = new LocalStatusModel();
                    _LocalStatusModel.ColumnName = aValidColumn;
                    _LocalStatusModel.ErrorCode = _ValidResult.ErrorCode;
                }
                // The strings and counts were computed once above, so every row in every chunk
                // writes identical values.
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count; int _TaskCurrentCount = 0;
                bool _TaskResult = true;//子任务执行结果标记，任何一个子任务执行失败记为false。
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aSelectedUuidTask =>
                {
                    // A chunk that starts after a cancel or a failure elsewhere does no work and
                    // keeps the flag false.
                    if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; return; }
                    var _Sql = PlanDal.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aSelectedUuidTask) }, null, null, _SelectColumns);
                    using (var _DataReader = PlanDal.ExecuteReader(_Sql))
                    {
                        while (_DataReader.Read())
                        {
                            if (aComm.IsCancel || !_TaskResult) { _TaskResult = false; break; }
                            long _UUID = DBNull.Value != _DataReader[0] ? Convert.ToInt64(_DataReader[0]) : 0;
                            int _State = DBNull.Value != _DataReader[1] ? Convert.ToInt32(_DataReader[1]) : 200;
                            // The Value order matches _UpdateColumns: list, count, list, count,
                            // then tag and timestamp.
                            Update(_DBHelper.Conn, _UUID, new SqlUpdateGroup { Column = _UpdateColumns, Value = new object[] { strReplaceNegative, _NegativeCount, strReplaceExactNegative, _ExactNegativeCount, EditorStatusHelper.SetSettingEditStatus((ETagType)_State), _UpdateTime } });
                            _TreeStatus.Add(EDataType.Plan, _UUID);

                            Pro.Common.MyTools.CountIncrement(ref _TaskCurrentCount);

                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    }
                });
                // Any cancel or failed chunk undoes all replacements in the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // New words are saved inside the same transaction, before the commit.
                NegativeWordFactory.SaveNewWord(aKey, _DBHelper.Conn);
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
        #region 增删改备

        /// <summary>
        /// 增加一条新记录
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool Add(TaskCommand aComm, DBKey aKey, MPlan aData)
        {
            // A single insert in one transaction. The grid, tree and status factories are created
            // alongside it and commit only after the database does.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) return false;
                // One record, so progress goes from 0 of 1 to 1 of 1 after the insert.
                int _TaskTotalCount = 1;
                int _Current = 0;
                // The insert command is built on the transaction connection and filled from aData
                // by SetParameter before it executes.
                DbCommand _Comm = PlanDal.GetInsertCommand(_DBHelper.Conn);

                PlanDal.SetParameter(_Comm, aData);
                PlanDal.ExecuteNonQuery(_Comm);
                // The new plan is registered in the grid index, the tree (with its name and pause
                // state) and the edit status, all keyed by aData.UUID.
                _GridAgent.Add(EDataType.Plan, -1, aData.UUID);
                _TreeAgent.Add(EDataType.Plan, -1, aData.UUID, 0, aData.Name, aData.Pause);
                _TreeStatus.Add(EDataType.Plan, aData.UUID);
                Pro.Common.MyTools.CountIncrement(ref _Current);
                aComm.ReportValue(_Current, _TaskTotalCount, null);
                // Duplicate checking sees the inserted row because it runs on the same connection
                // before the commit.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    RepeatValid(_DBHelper.Conn);
                }

                // Words referenced by the new plan are saved in the same transaction.
                NegativeWordFactory.SaveNewWord(aKey, _DBHelper.Conn);
                // The database commit comes before the factory commits, so an exception here skips
                // the factories and reaches the rollback.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // Undoes the insert and any saved words; the factories are never committed on this
                // path.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 批量还原
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectUuids"></param>
        /// <param name="_aRestoreSubset">是否还原子集</param>
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids, bool _aRestoreSubset)
        {
            // Restore shares one transaction across all chunks and hands it, with the three
            // factories, to the worker context.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel requested before any work returns false without touching a row.
                if (aComm.IsCancel) return false;
                // Each chunk runs BPlan.DeviceRestoreDeleteWorkers's restore worker: a new plan is removed with its
                // groups, any other gets its tag and columns back from the backups (its groups
                // and their children too when _aRestoreSubset is set).
                var _Worker = new RestoreTaskWorker()
                {
                    _TaskResult = true,
                    _TaskTotalCount = aSelectUuids.Count,
                    Owner = new RestoreTaskContext() { aComm = aComm, _DBHelper = _DBHelper, _GridAgent = _GridAgent, _TreeAgent = _TreeAgent, aKey = aKey, _TreeStatus = _TreeStatus, _aRestoreSubset = _aRestoreSubset }
                };
                // Each chunk is passed to _Worker.ExecuteRestore; the worker holds the shared
                // result flag and total count, and its context carries everything a chunk needs.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _Worker.ExecuteRestore);
                // Read only after Parallel.ForEach returns, when every chunk has finished.
                bool _TaskResult = _Worker._TaskResult;
                // Runs before the cancel check, so on a cancelled batch its work is discarded by
                // the rollback.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    RepeatValid(_DBHelper.Conn);
                }
                // A cancel or any failed chunk undoes every restore in the batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }
                // The grid, tree and status factories commit only after the database commit
                // succeeds.
                _DBHelper.Commit();
                _GridAgent.Commit();_TreeAgent.Commit();_TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // An exception from any chunk or step rolls back the whole restore and is logged.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #endregion
    }
}
