/*
 * Applies three kinds of batch edits to keyword rows: filling Price from a chosen suggested-price
 * column, setting the pause state, and setting a fixed price while updating per-column error
 * entries. Every method follows the same flow. It splits aComm.Tasks into UUID chunks of
 * EditorConfig.TaskCount and opens one transaction on a DBHelper. For each chunk it selects the
 * rows, changes each model in memory, writes it back through a reused update command, and records
 * the row's group in a TreeEditStatusFactory. A shared _TaskResult flag and aComm.IsCancel stop
 * the remaining chunks; at the end the transaction is rolled back, or it is committed before the
 * tree status.
 */
using System; // Version 1.2.102
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// 填充建议出价备选项
        /// </summary>
        public void UpdateBidSuggestValue(TaskCommand aComm, SqlColumn[] sqlColumns, List<SqlColumn> _SelectColumns, string[] _UpdateColumns)
        {
            // Both helpers are created from the same aComm.Key, so the database writes and the
            // group status changes belong to one command and are committed or dropped together
            // below.
            DBHelper _DBHelper = new DBHelper(aComm.Key);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            {
                DbTransaction dbTransaction = null;
                try
                {
                    // This return comes before BeginTransaction, but it is inside the try, so the
                    // finally still calls ReleaseWriter for an empty task list.
                    if (aComm.Tasks.Count == 0)
                        return;
                    var _TaskResult = true;

                    DbConnection connection = null;
                    connection = _DBHelper.Conn;
                    // Opens one transaction for the whole run, so every chunk below either becomes
                    // visible together or is rolled back together.
                    _DBHelper.BeginTransaction();

                    List<List<long>> taskUuids = new List<List<long>>();
                    // Splits the UUID list into chunks of at most EditorConfig.TaskCount. For
                    // example, 2500 UUIDs with TaskCount 1000 give chunks of 1000, 1000 and 500,
                    // so each select below has a bounded number of UUIDs.
                    foreach (var tasUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aComm.Tasks, EditorConfig.TaskCount))
                    {
                        taskUuids.Add(tasUuid);
                    }

                    // The total is the number of chunks, while _TaskCurrentCount further down is
                    // raised once for each row read.
                    int _TaskTotalCount = taskUuids.Count;
                    int _TaskCurrentCount = 0;

                    // Reports the starting point (0 of total) before any chunk is processed.
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                    // Captured once so that every row changed in this run gets the same
                    // LastUpdateTime.
                    DateTime _UpdateTime = DateTime.Now;
                    taskUuids.ForEach(taskUuid =>
                    {
                        try
                        {
                            // Once any chunk has failed or the user has cancelled, the remaining
                            // chunks return at once and do no database work, which leaves the
                            // rollback below to undo the earlier ones.
                            if (!_TaskResult)
                                return;
                            if (aComm.IsCancel)
                                return;

                            var _WhereList = new List<SqlWhere>();
                            // Builds an OR condition matching any UUID in this chunk, so one
                            // select fetches the whole chunk.
                            var _SqlWhereClassModel = keywordDal.GetWhereContain(ESqlConnectionSign.OR, JW_Keyword.UUID, taskUuid);
                            _WhereList.Add(_SqlWhereClassModel);
                            var _SelectCommand = keywordDal.GetSelectCommand(_DBHelper.Conn, _WhereList, null, null, _SelectColumns.ToArray());
                            // The update command is built once per chunk with a placeholder UUID
                            // of 0; the real UUID is set for each row before it runs, so the
                            // command is reused across the rows.
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                            // The default-tag command is also built with a placeholder UUID list
                            // and reused; it runs only when the tag check is enabled below.
                            var _DefaulDeCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                            // The reader is disposed when the chunk ends, including the early
                            // returns inside the loop.
                            using (DbDataReader _DbDataReader = keywordDal.ExecuteReader(_SelectCommand))
                            {
                                if (_DbDataReader != null)
                                {
                                    while (_DbDataReader.Read())
                                    {
                                        // Returning here leaves the lambda for this chunk only;
                                        // later chunks then stop through the checks at the top of
                                        // the lambda.
                                        if (!_TaskResult)
                                            return;
                                        if (aComm.IsCancel)
                                            return;
                                        var _Model = new MKeyword();
                                        ReaderToModel(_DbDataReader, _Model, _SelectColumns.ToArray());

                                        // Maps the three suggested-price column names to this
                                        // row's values, so that the column chosen by the caller in
                                        // sqlColumns[0] can be looked up. A name outside these
                                        // three throws, and the chunk's catch turns that into a
                                        // failed run and a rollback.
                                        Dictionary<String, double> testDic = new Dictionary<string, double>
                                        {
                                            {JW_Keyword.PCLowestPrice, _Model.PCLowestPrice},
                                            {JW_Keyword.PCLeftThreePrice, _Model.PCLeftThreePrice},
                                            {JW_Keyword.PCLeftPrice, _Model.PCLeftPrice}
                                        };

                                        // A row whose chosen suggested price is 0 is left
                                        // unchanged, but it still counts toward progress below.
                                        if (testDic[sqlColumns[0].ColumnName] != 0)
                                        {
                                            List<Editor.Domain.Common.LocalStatusModel> localStatusModels = null;
                                            // LocalStatus holds a JSON list of per-column status
                                            // entries for the row.
                                            localStatusModels =
                                                Editor.Domain.Common.JsonHelper.Deserialize<
                                                    List<Editor.Domain.Common.LocalStatusModel>>(
                                                    _Model.LocalStatus);

                                            if (localStatusModels != null)
                                            {
                                                // Drops any status entry for the Price column, since
                                                // Price is about to be overwritten.
                                                localStatusModels.RemoveAll(e => e.ColumnName == JW_Keyword.Price);
                                            }

                                            // A null or emptied list is stored as an empty string
                                            // rather than as serialized JSON.
                                            if (localStatusModels == null || localStatusModels.Count == 0)
                                            {
                                                _Model.LocalStatus = "";
                                            }
                                            else
                                            {
                                                _Model.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(localStatusModels);
                                            }


                                            // Only rows in the Default tag move to Update; any
                                            // other tag is kept as it is.
                                            if (_Model.Tag == ETagType.Default)
                                                _Model.Tag = ETagType.Update;
                                            // Copies the same column that the dictionary lookup
                                            // above tested, so Price receives the nonzero value
                                            // that passed the check.
                                            if (sqlColumns[0].ColumnName == JW_Keyword.PCLowestPrice)
                                            {
                                               _Model.Price= _Model.PCLowestPrice;
                                            }
                                            else if (sqlColumns[0].ColumnName == JW_Keyword.PCLeftPrice)
                                            {
                                                _Model.Price = _Model.PCLeftPrice;
                                            }
                                            else if (sqlColumns[0].ColumnName == JW_Keyword.PCLeftThreePrice)
                                            {
                                                _Model.Price = _Model.PCLeftThreePrice;
                                            }
                                            // Shares the single timestamp taken before the chunks.
                                            _Model.LastUpdateTime = _UpdateTime;


                                            // The UUID is set first, then the chosen update
                                            // columns are bound from the model, before the command
                                            // executes within the transaction.
                                            keywordDal.SetParameter(_UpdateCommand, JW_Keyword.UUID, _Model.UUID);
                                            keywordDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                            keywordDal.ExecuteNonQuery(_UpdateCommand);

                                            // The default-tag command runs only when
                                            // EditorConfig.IgnoreTagCheck is 0; any other value
                                            // skips it.
                                            if (EditorConfig.IgnoreTagCheck == 0)
                                            {
                                                keywordDal.SetParameter(_DefaulDeCommand, JW_Keyword.UUID, _Model.UUID);
                                                keywordDal.ExecuteNonQuery(_DefaulDeCommand);
                                            }

                                            // Records the keyword's group so that its status can
                                            // be updated after a successful commit.
                                            _TreeStatus.Add(EDataType.Keyword, _Model.GroupUUID);
                                        }
                                        // The counter is passed by ref because
                                        // MyTools.CountIncrement updates the captured local inside
                                        // the lambda.
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure in any chunk is logged and clears _TaskResult. The later
                            // chunks are skipped and the whole transaction is rolled back below.
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                    // Cancellation or any chunk failure discards every row change made in this
                    // run. Otherwise the database is committed first and the tree status
                    // afterwards.
                    if (aComm.IsCancel || !_TaskResult)
                        _DBHelper.Rollback();
                    else
                    {
                        _DBHelper.Commit();
                        _TreeStatus.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // An exception outside the chunk loop, for example while starting the
                    // transaction or splitting the tasks, is only logged here.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
                finally
                {
                    // Runs on every exit path, including the early return for an empty task list.
                    _DBHelper.ReleaseWriter();
                }
            }

        }

        /// <summary>
        /// Sets the pause state of every selected keyword: aData true gives EPause.pause and false
        /// gives EPause.enable. It uses the same chunking, transaction, cancel and rollback flow as
        /// UpdateBidSuggestValue.
        /// </summary>
        public void UpdatePause(TaskCommand aComm, bool aData, string[] _UpdateColumns, SqlColumn[] _SelectColumns)
        {
            DBHelper _DBHelper = new DBHelper(aComm.Key);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            {
                try
                {
                    if (aComm.Tasks.Count == 0)
                        return;
                    var _TaskResult = true;
                    // Unlike the other two methods, the transaction here starts without first
                    // reading the connection.
                    _DBHelper.BeginTransaction();

                    List<List<long>> taskUuids = new List<List<long>>();
                    foreach (var tasUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aComm.Tasks, EditorConfig.TaskCount))
                    {
                        taskUuids.Add(tasUuid);
                    }

                    int _TaskTotalCount = taskUuids.Count;
                    int _TaskCurrentCount = 0;

                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                    DateTime _UpdateTime = DateTime.Now;
                    // Each lambda call handles one chunk of UUIDs. Its return statements only end
                    // that chunk.
                    taskUuids.ForEach(taskUuid =>
                    {
                        try
                        {
                            if (!_TaskResult)
                                return;
                            if (aComm.IsCancel)
                                return;

                            var _WhereList = new List<SqlWhere>();
                            _WhereList.Add(keywordDal.GetWhereContain(ESqlConnectionSign.OR, JW_Keyword.UUID, taskUuid));
                            var _SelectCommand = keywordDal.GetSelectCommand(_DBHelper.Conn, _WhereList, null, null, _SelectColumns);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                            var _DefaulDeCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                            using (DbDataReader _DbDataReader = keywordDal.ExecuteReader(_SelectCommand))
                            {
                                // A null reader skips only this chunk; the run can still commit.
                                if (_DbDataReader == null)
                                    return;
                                while (_DbDataReader.Read())
                                {
                                    if (!_TaskResult)
                                        return;
                                    if (aComm.IsCancel)
                                        return;
                                    var _Model = new MKeyword();
                                    ReaderToModel(_DbDataReader, _Model, _SelectColumns);

                                    if (_Model.Tag == ETagType.Default)
                                        _Model.Tag = ETagType.Update;
                                    // Every selected row is written, whatever its current pause
                                    // value.
                                    _Model.Pause = aData ? EPause.pause : EPause.enable;
                                    _Model.LastUpdateTime = _UpdateTime;
                                    keywordDal.SetParameter(_UpdateCommand, JW_Keyword.UUID, _Model.UUID);
                                    keywordDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_UpdateCommand);

                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        keywordDal.SetParameter(_DefaulDeCommand, JW_Keyword.UUID, _Model.UUID);
                                        keywordDal.ExecuteNonQuery(_DefaulDeCommand);
                                    }

                                    _TreeStatus.Add(EDataType.Keyword, _Model.GroupUUID);
                                    // Progress rises once for each row written, because this
                                    // method has no skip condition.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                    // A single failed or cancelled chunk rolls back the pause changes of all
                    // chunks, including those already written.
                    if (aComm.IsCancel || !_TaskResult)
                        _DBHelper.Rollback();
                    else
                    {
                        _DBHelper.Commit();
                        _TreeStatus.Commit();
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
                finally
                {
                    _DBHelper.ReleaseWriter();
                }
            }
        }

        /// <summary>
        /// Sets Price to aData on every selected keyword and keeps its LocalStatus list in step for
        /// ValidColumn. A non-null _ErrorModel replaces that column's entries, and a null one
        /// clears them.
        /// </summary>
        public void UpdateBidSuggestValue(TaskCommand aComm, double aData, LocalStatusModel _ErrorModel, string[] _UpdateColumns, SqlColumn[] _SelectColumns, string ValidColumn)
        {
            DBHelper _DBHelper = new DBHelper(aComm.Key);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            {

                DbTransaction dbTransaction = null;
                try
                {
                    if (aComm.Tasks.Count == 0)
                        return;
                    var _TaskResult = true;

                    DbConnection connection = null;
                    connection = _DBHelper.Conn;
                    _DBHelper.BeginTransaction();

                    List<List<long>> taskUuids = new List<List<long>>();
                    foreach (var tasUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aComm.Tasks, EditorConfig.TaskCount))
                    {
                        taskUuids.Add(tasUuid);

                    }

                    int _TaskTotalCount = taskUuids.Count;
                    int _TaskCurrentCount = 0;

                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                    DateTime _UpdateTime = DateTime.Now;
                    taskUuids.ForEach(taskUuid =>
                    {
                        try
                        {
                            if (!_TaskResult)
                                return;
                            if (aComm.IsCancel)
                                return;

                            var _WhereList = new List<SqlWhere>();
                            var _SqlWhereClassModel = keywordDal.GetWhereContain(ESqlConnectionSign.OR, JW_Keyword.UUID, taskUuid);
                            _WhereList.Add(_SqlWhereClassModel);
                            var _SelectCommand = keywordDal.GetSelectCommand(_DBHelper.Conn, _WhereList, null, null, _SelectColumns);
                            var _UpdateCommand = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                            var _DefaulDeCommand = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                            using (DbDataReader _DbDataReader = keywordDal.ExecuteReader(_SelectCommand))
                            {
                                if (_DbDataReader != null)
                                {
                                    while (_DbDataReader.Read())
                                    {
                                        if (!_TaskResult)
                                            return;
                                        if (aComm.IsCancel)
                                            return;
                                        var _Model = new MKeyword();
                                        ReaderToModel(_DbDataReader, _Model, _SelectColumns);

                                        // The row's existing status entries are read back so that
                                        // entries for other columns are kept.
                                        List<Editor.Domain.Common.LocalStatusModel> localStatusModels = null;
                                        localStatusModels =
                                            Editor.Domain.Common.JsonHelper.Deserialize<
                                                List<Editor.Domain.Common.LocalStatusModel>>(
                                                _Model.LocalStatus);
                                        // For example, entries for columns A and B with
                                        // ValidColumn A and a non-null _ErrorModel become the
                                        // entry for B plus _ErrorModel. When the stored list is
                                        // null, the result holds _ErrorModel alone.
                                        if (_ErrorModel != null)
                                        {
                                            if (localStatusModels == null)
                                            {
                                                localStatusModels = new List<LocalStatusModel>();
                                            }
                                            else
                                            {
                                                localStatusModels.RemoveAll(e => e.ColumnName == ValidColumn);
                                            }
                                            localStatusModels.Add(_ErrorModel);
                                        }
                                        else if (localStatusModels != null)
                                        {
                                            // With no error model, only the entries for
                                            // ValidColumn are removed. For example, entries for A
                                            // and B with ValidColumn A leave just the entry for B.
                                            localStatusModels.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }

                                        // An emptied list is stored as an empty string, in the
                                        // same way as in the suggested-price method.
                                        if (localStatusModels == null || localStatusModels.Count == 0)
                                        {
                                            _Model.LocalStatus = "";
                                        }
                                        else
                                        {
                                            _Model.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(localStatusModels);
                                        }

                               

                                        if (_Model.Tag == ETagType.Default)
                                            _Model.Tag = ETagType.Update;

                                        // The price is written even when _ErrorModel is set, so
                                        // the error entry and the new value are saved together.
                                        _Model.Price = aData;
                                        _Model.LastUpdateTime = _UpdateTime;
                                        keywordDal.SetParameter(_UpdateCommand, JW_Keyword.UUID, _Model.UUID);
                                        keywordDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                        keywordDal.ExecuteNonQuery(_UpdateCommand);


                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            keywordDal.SetParameter(_DefaulDeCommand, JW_Keyword.UUID, _Model.UUID);
                                            keywordDal.ExecuteNonQuery(_DefaulDeCommand);
                                        }

                                        // The group is recorded for every written row; the tree
                                        // status is committed only if the transaction commits.
                                        _TreeStatus.Add(EDataType.Keyword, _Model.GroupUUID);
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                            _TaskResult = false;
                        }
                    });
                    // The tree status commit follows the database commit, so group status changes
                    // are kept only when the row changes were committed.
                    if (aComm.IsCancel || !_TaskResult)
                        _DBHelper.Rollback();
                    else
                    {
                        _DBHelper.Commit();
                        _TreeStatus.Commit();
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
                finally
                {
                    // Releases the writer on every exit path, whether the run committed, rolled
                    // back or failed before the loop.
                    _DBHelper.ReleaseWriter();
                }
            }

        }
    }
}
