/*
 * Turns the API's list of up to four window entries into the flat four-slot MWindows model and
 * back, and runs batch window tasks: pause, default-column edit, delete, add under parents, and
 * restore. When converting back to the API form, each changed title, description or URL is
 * recorded in the model's Modfs list. Each batch method opens one transaction on a DBHelper,
 * splits the selected uuids into chunks, and runs the chunks through Parallel.ForEach into
 * LocalEdit, LocalAdd or LocalRestore, all on the same connection. If anything is cancelled or
 * fails, the transaction is rolled back; otherwise it commits the database first, then any
 * GridIndexFactory, then the TreeEditStatusFactory. ReleaseWriter always runs last.
 */
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.QH360API.Model.Request.FengWuRequest;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        /// <summary>
        /// Restore calls this with the distinct keys that LocalRestore gathered, once every chunk
        /// has finished and while the transaction is still open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
        }

        /// <summary>
        /// For each uuid, compares every pair of Title1–Title4 and then every pair of
        /// Description1–Description4 with CountSameColumns, which gives twelve checks per uuid. It
        /// throws at the first pair whose count is above zero. The message names the two columns
        /// and the uuid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // Validation is skipped only when IgnoreValidate is exactly 1. Any other value
                // runs the checks.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                // A null or empty list returns before any query, so no CountSameColumns call is
                // made.
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }
                // A degree of parallelism of 1 makes the loop run one uuid at a time on the shared
                // aConn. A throw stops the loop, so uuids after the failing one are never checked.
                Parallel.ForEach(aParentUuids, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (k) =>
                {
                    // The pairs run in a fixed order: title 1-2, 1-3, 1-4, 2-3, 2-4, 3-4, then the
                    // same six for descriptions. Only the first conflict found is reported.
                    int _Count = CountSameColumns(aConn, k, JW_Windows.Title1, JW_Windows.Title2);
                    if (_Count > 0)
                    {
                        throw new Exception("标题1中存在标题2的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Title1, JW_Windows.Title3);
                    if (_Count > 0)
                    {
                        throw new Exception("标题1中存在标题3的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Title1, JW_Windows.Title4);
                    if (_Count > 0)
                    {
                        throw new Exception("标题1中存在标题4的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Title2, JW_Windows.Title3);
                    if (_Count > 0)
                    {
                        throw new Exception("标题2中存在标题3的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Title2, JW_Windows.Title4);
                    if (_Count > 0)
                    {
                        throw new Exception("标题2中存在标题4的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Title3, JW_Windows.Title4);
                    if (_Count > 0)
                    {
                        throw new Exception("标题3中存在标题4的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description1, JW_Windows.Description2);
                    if (_Count > 0)
                    {
                        throw new Exception("描述1中存在描述2的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description1, JW_Windows.Description3);
                    if (_Count > 0)
                    {
                        throw new Exception("描述1中存在描述3的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description1, JW_Windows.Description4);
                    if (_Count > 0)
                    {
                        throw new Exception("描述1中存在描述4的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description2, JW_Windows.Description3);
                    if (_Count > 0)
                    {
                        throw new Exception("描述2中存在描述3的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description2, JW_Windows.Description4);
                    if (_Count > 0)
                    {
                        throw new Exception("描述2中存在描述4的内容,uuid:" + k.ToString());
                    }
                    _Count = CountSameColumns(aConn, k, JW_Windows.Description3, JW_Windows.Description4);
                    if (_Count > 0)
                    {
                        throw new Exception("描述3中存在描述4的内容,uuid:" + k.ToString());
                    }
                });
            }
            catch (Exception ex)
            {
                // Parallel.ForEach wraps the thrown exception in an AggregateException, which
                // lands here. It is logged and not rethrown, so the caller gets no sign that a
                // conflict was found.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Returns at once when the index list is null or empty. Otherwise it splits the list into
        /// chunks of EditorConfig.TaskCount for Parallel.ForEach.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), (item) =>
                {
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Maps list position i to slot i+1 of a new MWindows. For example, a list of two entries
        /// fills Title1/Description1/Url1/Image1 and Title2/Description2/Url2/Image2, and leaves
        /// slots 3 and 4 at their defaults. A null or empty list gives a model with no slots
        /// filled. It returns null only if an exception is thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MWindows ConvertToDBModel(List<WindowsType> aValue)
        {
            try
            {
                MWindows _Model = new MWindows();
                if (aValue != null && aValue.Count > 0)
                {
                    if (aValue.Count > 0)
                    {
                        // Each slot copies four fields from the entry: title, description, url and
                        // image.
                        WindowsType _Item = aValue[0];
                        _Model.Title1 = _Item.title;
                        _Model.Description1 = _Item.description;
                        _Model.Url1 = _Item.url;
                        _Model.Image1 = _Item.image;
                    }
                    if (aValue.Count > 1)
                    {
                        WindowsType _Item = aValue[1];
                        _Model.Title2 = _Item.title;
                        _Model.Description2 = _Item.description;
                        _Model.Url2 = _Item.url;
                        _Model.Image2 = _Item.image;
                    }
                    if (aValue.Count > 2)
                    {
                        WindowsType _Item = aValue[2];
                        _Model.Title3 = _Item.title;
                        _Model.Description3 = _Item.description;
                        _Model.Url3 = _Item.url;
                        _Model.Image3 = _Item.image;
                    }
                    // Entries past the fourth are never read, so a list of six keeps only the
                    // first four.
                    if (aValue.Count > 3)
                    {
                        WindowsType _Item = aValue[3];
                        _Model.Title4 = _Item.title;
                        _Model.Description4 = _Item.description;
                        _Model.Url4 = _Item.url;
                        _Model.Image4 = _Item.image;
                    }
                }

                return _Model;
            }
            catch (Exception ex)
            {
                // The caller must handle null, because that is the only sign the conversion
                // failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("BWindows.ConvertToDBModel", ex);
                return null;
            }
        }

        /// <summary>
        /// Always builds exactly four WindowsType entries, one per slot, even when a slot is empty.
        /// It also changes the input: for each slot it compares Description, Title and Url with
        /// their Bak copies and appends a ModfColumn to aValue.Modfs for each one that differs. A
        /// null aValue throws inside the try, is logged, and gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<WindowsType> ConvertToAPIModel(MWindows aValue)
        {
            try
            {
                List<WindowsType> _Value = new List<WindowsType>();

                // Slot 1 goes first, so the list order matches the slot numbers that
                // ConvertToDBModel reads back.
                WindowsType _Item = new WindowsType();
                _Item.description = aValue.Description1;
                _Item.image = aValue.Image1;
                _Item.title = aValue.Title1;
                _Item.url = aValue.Url1;
                _Value.Add(_Item);
                // Example: if Description1Bak is "a" and Description1 is "b", this appends
                // {ColumnBefore "a", ColumnAfter "b", Column Description1}. Nothing here clears
                // Modfs, so entries build up over repeated calls on the same model.
                if (aValue.Description1 != aValue.Description1Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Description1Bak,
                        ColumnAfter = aValue.Description1,
                        Column = JW_Windows.Description1
                    });
                }
                if (aValue.Title1 != aValue.Title1Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Title1Bak,
                        ColumnAfter = aValue.Title1,
                        Column = JW_Windows.Title1
                    });
                }
                // Only Description, Title and Url are compared with a Bak value. A change to an
                // Image slot adds no ModfColumn.
                if (aValue.Url1Bak != aValue.Url1)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url1Bak,
                        ColumnAfter = aValue.Url1,
                        Column = JW_Windows.Url1
                    });
                }

                _Item = new WindowsType();
                _Item.description = aValue.Description2;
                _Item.image = aValue.Image2;
                _Item.title = aValue.Title2;
                _Item.url = aValue.Url2;
                _Value.Add(_Item);
                if (aValue.Description2 != aValue.Description2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Description2Bak,
                        ColumnAfter = aValue.Description2,
                        Column = JW_Windows.Description2
                    });
                }
                if (aValue.Title2 != aValue.Title2Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Title2Bak,
                        ColumnAfter = aValue.Title2,
                        Column = JW_Windows.Title2
                    });
                }
                if (aValue.Url2Bak != aValue.Url2)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url2Bak,
                        ColumnAfter = aValue.Url2,
                        Column = JW_Windows.Url2
                    });
                }

                _Item = new WindowsType();
                _Item.description = aValue.Description3;
                _Item.image = aValue.Image3;
                _Item.title = aValue.Title3;
                _Item.url = aValue.Url3;
                _Value.Add(_Item);
                if (aValue.Description3 != aValue.Description3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Description3Bak,
                        ColumnAfter = aValue.Description3,
                        Column = JW_Windows.Description3
                    });
                }
                if (aValue.Title3 != aValue.Title3Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Title3Bak,
                        ColumnAfter = aValue.Title3,
                        Column = JW_Windows.Title3
                    });
                }
                if (aValue.Url3Bak != aValue.Url3)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url3Bak,
                        ColumnAfter = aValue.Url3,
                        Column = JW_Windows.Url3
                    });
                }

                _Item = new WindowsType();
                _Item.description = aValue.Description4;
                _Item.image = aValue.Image4;
                _Item.title = aValue.Title4;
                _Item.url = aValue.Url4;
                _Value.Add(_Item);
                if (aValue.Description4 != aValue.Description4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Description4Bak,
                        ColumnAfter = aValue.Description4,
                        Column = JW_Windows.Description4
                    });
                }
                if (aValue.Title4 != aValue.Title4Bak)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Title4Bak,
                        ColumnAfter = aValue.Title4,
                        Column = JW_Windows.Title4
                    });
                }
                if (aValue.Url4Bak != aValue.Url4)
                {
                    aValue.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = aValue.Url4Bak,
                        ColumnAfter = aValue.Url4,
                        Column = JW_Windows.Url4
                    });
                }

                return _Value;
            }
            catch (Exception ex)
            {
                // Returns null instead of a partial list. Any ModfColumn entries already appended
                // before the failure stay in aValue.Modfs.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("BWindows.ConvertToAPIModel", ex);
                return null;
            }
        }

        /// <summary>
        /// Sets the Pause column of the selected windows to aData, one chunk at a time through
        /// LocalEdit, inside one transaction. It returns true only when every chunk succeeded and
        /// no cancellation was seen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, Domain.CommEnum.EPause aData)
        {
            // The transaction begins before the try. Because of that, the finally block's
            // ReleaseWriter runs on every path, including the early cancel return.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // Cancelling before any work returns false without running a chunk and without
                // calling Rollback.
                if (aComm.IsCancel)
                {
                    return false;
                }
                var _SelectColumns = new SqlColumn[] {
                    new SqlColumn() { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName },
                    new SqlColumn() { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName },
                    new SqlColumn() { ColumnName = JW_Windows.Title1, TableName = JW_Windows.TableName }
                };
                string[] _UpdateColumns = new string[] { JW_Windows.Pause, JW_Windows.Title1, JW_Windows.Tag };
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Chunks are built from EditorConfig.TaskCount and run in parallel. Every chunk
                // shares _DBHelper.Conn and the one _TreeStatus.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (item) =>
                {
                    // Progress adds up chunk sizes. For example, chunks of 100 and 150 out of 250
                    // report 100/250 and then 250/250, in whatever order the chunks finish.
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportMessage("edit pausewindows in progress " + _TaskCurrentCount + "/" + _TaskTotalCount);
                    // A false from LocalEdit only clears _TaskResult. The other chunks still run,
                    // and the rollback happens after the loop.
                    if (!LocalEdit(aComm, _DBHelper.Conn, _TreeStatus, item, JW_Windows.Pause, aData)) { _TaskResult = false; }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                    }
                });

                // Cancellation or any failed chunk rolls back the whole batch, so no chunk's
                // changes are kept on their own.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits before the tree edit status, so tree status is committed
                // only after its rows are stored.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs after commit, rollback or an exception, so the writer is released on every
                // exit.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Same flow as EditPause, except LocalEdit writes the caller's string aData into the
        /// caller's column aColumn instead of the Pause column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, String aData, String aColumn)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                List<string> _UpdateColumns = new List<String>() { aColumn, JW_Windows.Title1, JW_Windows.LastUpdateTime, JW_Windows.Tag };
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (item) =>
                {
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportMessage("edit windows default in progress " + _TaskCurrentCount + "/" + _TaskTotalCount);
                    // aColumn is passed to LocalEdit as given. Which column changes depends fully
                    // on the caller.
                    if (!LocalEdit(aComm, _DBHelper.Conn, _TreeStatus, item, aColumn, aData)) { _TaskResult = false; }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Uses the same transaction, chunking, progress and cancel flow as the other edits. It
        /// commits and returns true once every chunk has reported progress and no cancellation was
        /// seen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete4(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                List<string> _UpdateColumns = new List<string> { JW_Windows.Title2, JW_Windows.Title3, JW_Windows.Title4, JW_Windows.Description2, JW_Windows.Title1, JW_Windows.LastUpdateTime, JW_Windows.Tag };
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (item) =>
                {
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportMessage("edit windows delete in progress " + _TaskCurrentCount + "/" + _TaskTotalCount);

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                    }
                });

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Adds the single aData window model under each parent uuid in aParents, working through
        /// chunks with LocalAdd. LocalAdd also gets the DBKey, a GridIndexFactory and the tree
        /// status, so all three share one outcome.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MWindows aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // Cancelling before any chunk returns false. The finally block still releases the
                // writer.
                if (aComm.IsCancel)
                {
                    return false;
                }
                var _ParentSelectColumns = new SqlColumn[] {
                    new SqlColumn() { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName }
                };

                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), (aUuids) =>
                {
                    _TaskCurrentCount = _TaskCurrentCount + aUuids.Count;
                    aComm.ReportMessage("add windows in progress " + _TaskCurrentCount + "/" + _TaskTotalCount);
                    // Each chunk receives the same aData instance, so every parent is given the
                    // same window content.
                    if (!LocalAdd(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, aUuids, aData)) { _TaskResult = false; }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                    }
                });

                // A single failed chunk or a cancellation rolls back the database transaction, and
                // neither factory is committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                // The grid index is committed after the database and before the tree status, the
                // same order Restore uses.
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Restores the selected windows in chunks through LocalRestore. LocalRestore fills
        /// _ParentDic, and those keys are then checked with RepeatValid before the
        /// commit-or-rollback decision.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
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
                SqlColumn[] _SelectColumns = new SqlColumn[] {
                    new SqlColumn() { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName },
                    new SqlColumn() { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName },
                    new SqlColumn() { ColumnName = JW_Windows.Title1, TableName = JW_Windows.TableName }
                };

                // A ConcurrentDictionary is used because chunks running in parallel write to it at
                // the same time. Its keys remove duplicates, so each key is passed to RepeatValid
                // only once.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (item) =>
                {
                    _TaskCurrentCount = _TaskCurrentCount + item.Count;
                    aComm.ReportMessage("restore windows in progress " + _TaskCurrentCount + "/" + _TaskTotalCount);
                    if (!LocalRestore(aComm, _DBHelper.Conn, _GridAgent, _TreeStatus, _ParentDic, item)) { _TaskResult = false; }

                    if (aComm.IsCancel)
                    {
                        _TaskResult = false;
                    }
                });
                // RepeatValid runs only when IgnoreRepeatCheck is 0 and at least one key was
                // collected. It runs inside the open transaction, before the cancel check, so it
                // also runs when a chunk has failed.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    BWindows.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancellation or any failed chunk rolls everything back, including work done
                // after RepeatValid.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Commits the database, then the grid index, then the tree status, the same order
                // Add uses.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit, including after a rollback or a logged
                // exception.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
