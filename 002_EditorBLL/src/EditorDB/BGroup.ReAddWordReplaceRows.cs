/*
 * Nested helper classes for BGroup that hold the shared state for two bulk jobs on group rows:
 * re-adding the child rows of a group under a new id, and find-and-replace or word insertion over
 * group fields. The re-add methods each call one child business class's ParentDeleteReAdd and
 * clear a shared success flag on failure; because each first checks that flag, a run of them stops
 * doing work after the first failure. ReplaceWordsInRows handles one batch of group UUIDs: it
 * reads the rows, applies the replacement, revalidates the edited columns, merges the row's stored
 * error list, then inserts a copy or updates in place and refreshes grid, tree and progress
 * counters. The context classes carry per-run inputs, and the run-state classes carry the flags,
 * counters and plan set that every batch shares.
 */
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        private sealed partial class ReAddRowContext
        {
            /// <summary>
            /// Passes model.PlanUUID, the group's current plan, as the target plan, whereas
            /// ReAddMobileSublinksForPlan on ReAddRowState passes the run's aNewPlanUUID to the
            /// same call.
            /// </summary>
            internal void ReAddMobileShortSublinks()
            {
                // The && short-circuits, so ParentDeleteReAdd is not called at all once an earlier
                // step has already cleared _TaskResult.
                if (Task._TaskResult && !BMobileShortSublinks.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddShortGuides()
            {
                if (Task._TaskResult && !BShortGuides.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddSublinks()
            {
                if (Task._TaskResult && !BSublink.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Arguments common to every row in one re-add run; aNewPlanUUID is the plan the re-added
        /// children are attached to.
        /// </summary>
        private sealed class ReAddContext
        {
            public TaskCommand aComm;
            public DbConnection aConn;
            public DBKey aKey;
            public GridIndexFactory aGridAgent;
            public TreeEditStatusFactory aTreeStatus;
            public long aNewPlanUUID;
        }

        /// <summary>
        /// One instance is shared by every ReAddRowState in a run, so a failure recorded by any row
        /// makes every later ReAdd call on any row skip its work.
        /// </summary>
        private sealed class ReAddRunState
        {
            public bool _TaskResult;
            public ReAddContext Params;
        }

        /// <summary>
        /// Per-row state: model is the source group whose UUID identifies the existing children,
        /// and _newGuid is the id handed to each ParentDeleteReAdd call for the re-added rows.
        /// </summary>
        private sealed class ReAddRowState
        {
            public MGroup model;
            public long _newGuid;
            public ReAddRunState Holder;

            /// <summary>
            /// Every method in this class follows the same pattern: do nothing if the run has
            /// already failed, otherwise re-add one kind of child and record false if that call
            /// reports failure.
            /// </summary>
            internal void ReAddKeywords()
            {
                if (Holder._TaskResult && !BKeyword.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddIdeas()
            {
                if (Holder._TaskResult && !BIdea.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddPhones()
            {
                if (Holder._TaskResult && !BPhone.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddWindows()
            {
                if (Holder._TaskResult && !BWindows.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddGuides()
            {
                if (Holder._TaskResult && !BGuides.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddLists()
            {
                if (Holder._TaskResult && !BLists.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddLinks()
            {
                if (Holder._TaskResult && !BLinks.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddPCShortSublinks()
            {
                if (Holder._TaskResult && !BPCShortSublinks.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            /// <summary>
            /// Same child class as ReAddMobileShortSublinks, but under the run's new plan UUID
            /// instead of the group's own PlanUUID.
            /// </summary>
            internal void ReAddMobileSublinksForPlan()
            {
                if (Holder._TaskResult && !BMobileShortSublinks.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddShortGuidesAgain()
            {
                if (Holder._TaskResult && !BShortGuides.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }

            internal void ReAddSublinksAgain()
            {
                if (Holder._TaskResult && !BSublink.ParentDeleteReAdd(Holder.Params.aComm, Holder.Params.aConn, Holder.Params.aKey, Holder.Params.aGridAgent, Holder.Params.aTreeStatus, model.UUID, Holder.Params.aNewPlanUUID, _newGuid))
                {
                    Holder._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Inputs and collaborators shared by every batch of one replace run; aData supplies the
        /// edited columns, the backup switch and the replacement settings.
        /// </summary>
        private sealed class WordReplaceContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Both filters start null and are filled from the instance methods on first use, so
            /// one delegate is reused for every row instead of a new one being created per
            /// RemoveAll call.
            /// </summary>
            public Predicate<LocalStatusModel> ColumnMatchFilter;
            public Predicate<LocalStatusModel> ColumnMismatchFilter;

            /// <summary>
            /// True for a status entry whose column is one of the edited columns; used to drop
            /// those entries before the row's fresh validation errors are appended.
            /// </summary>
            internal bool MatchesEditedColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Same test as MatchesEditedColumn; used when the row now has no errors, so stale
            /// entries for the edited columns are removed and entries for other columns are kept.
            /// </summary>
            internal bool MatchesEditedColumnForRemoval(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Run-wide state shared by all batches; _ParentDic collects each touched plan UUID as both
        /// key and value, so duplicate plans collapse to one entry, and as a ConcurrentDictionary
        /// it accepts writes from more than one thread.
        /// </summary>
        private sealed class WordReplaceRunState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public Regex _Regex;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordReplaceContext Owner;

            /// <summary>
            /// taskUuid is one batch of group UUIDs; the method reports progress per row and, on
            /// any exception, clears _TaskResult instead of throwing.
            /// </summary>
            internal void ReplaceWordsInRows(List<long> taskUuid)
            {
                try
                {
                    // Skips the whole batch if an earlier batch failed or the user cancelled.
                    if (!_TaskResult || Owner.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // Selects only the rows whose key column, the same string-table column that is
                    // bound to group.UUID on update, is in this batch.
                    wheres.Add(groupDal.GetWhereContain(ESqlConnectionSign.And, global::StringTable.StringTable.GetString(12488), taskUuid));
                    DbCommand selectCommand = groupDal.GetSelectCommand(Owner._DBHelper.Conn, wheres, null, null, null);

                    // The save command is built once per batch and reused for every row; only its
                    // parameters change inside the loop.
                    DbCommand saveCommand;
                    if (Owner.aData.NeedBackup)
                    {
                        // Backup mode keeps the original row and inserts an edited copy, so an
                        // insert command is used rather than an update.
                        saveCommand = groupDal.GetInsertCommand(Owner._DBHelper.Conn);
                    }
                    else
                    {
                        saveCommand = groupDal.GetUpdateCommand(Owner._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
                    }
                    // Prepared once; it is executed after each in-place update only when tag
                    // checking is enabled.
                    DbCommand tagCommand = groupDal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0L);

                    using (DbDataReader reader = groupDal.ExecuteReader(selectCommand))
                    {
                        // A null reader ends the batch without marking failure.
                        if (reader == null)
                        {
                            return;
                        }

                        while (reader.Read())
                        {
                            // Checked again per row, so cancellation stops mid-batch; rows already
                            // saved stay saved and _TaskResult is left unchanged.
                            if (!_TaskResult || Owner.aComm.IsCancel)
                            {
                                return;
                            }

                            MGroup group = new MGroup();
                            ReaderToModel(reader, group, null);

                            // Rows where nothing was replaced still advance progress but are not
                            // saved or counted as successes; for example, with 10 rows and 3
                            // unchanged, _TaskCurrentCount rises by 10 and SuccessCount by 7.
                            if (!ReplaceWordInName(group, _Regex, Owner.aData))
                            {
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                continue;
                            }

                            if (Owner.aData.NeedBackup)
                            {
                                // In backup mode the row is prepared as a new record through
                                // SetAddDefault with the run's key before being inserted.
                                SetAddDefault(Owner.aKey, group);
                                if (_NeedRepeat)
                                {
                                    UpdateRepeat(group);
                                }
                                UpdateBak(group);
                            }
                            else
                            {
                                // In update mode every row in the run gets the same _UpdateTime,
                                // not the time it was processed.
                                group.LastUpdateTime = _UpdateTime;
                                if (_NeedRepeat)
                                {
                                    UpdateRepeat(group);
                                }
                            }

                            // Only the edited columns are revalidated, and the results are turned
                            // into status entries of column name and error code.
                            List<ValidResult> validResults = ToValid(Owner.aKey, group, Owner.aData.Coloums, true);
                            List<LocalStatusModel> newErrors = null;
                            if (validResults != null && validResults.Count > 0)
                            {
                                newErrors = new List<LocalStatusModel>();
                                foreach (ValidResult result in validResults)
                                {
                                    LocalStatusModel status = new LocalStatusModel();
                                    status.ColumnName = result.ColumnName;
                                    status.ErrorCode = result.ErrorCode;
                                    newErrors.Add(status);
                                }
                            }

                            // Merges the stored JSON error list: with stored [Name:E1, Price:E2],
                            // edited columns [Name] and a new Name:E3, the Name entry is removed
                            // and E3 appended, giving [Price:E2, Name:E3]; with no new errors the
                            // result is [Price:E2].
                            List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(group.LocalStatus);
                            if (newErrors != null && newErrors.Count > 0)
                            {
                                // A row with no stored list but with new errors starts from an
                                // empty list, so nothing needs removing first.
                                if (localStatus == null)
                                {
                                    localStatus = new List<LocalStatusModel>();
                                }
                                else
                                {
                                    if (Owner.ColumnMatchFilter == null)
                                    {
                                        Owner.ColumnMatchFilter = Owner.MatchesEditedColumn;
                                    }
                                    localStatus.RemoveAll(Owner.ColumnMatchFilter);
                                }
                                localStatus.AddRange(newErrors);
                            }
                            else if (localStatus != null)
                            {
                                if (Owner.ColumnMismatchFilter == null)
                                {
                                    Owner.ColumnMismatchFilter = Owner.MatchesEditedColumnForRemoval;
                                }
                                localStatus.RemoveAll(Owner.ColumnMismatchFilter);
                            }

                            // An empty or absent list is stored as an empty string rather than as
                            // an empty JSON array.
                            if (localStatus == null || localStatus.Count == 0)
                            {
                                group.LocalStatus = "";
                            }
                            else
                            {
                                group.LocalStatus = JsonHelper.SerializeObject(localStatus);
                            }

                            // Only the Default tag is promoted to Update; any other tag is left as
                            // it was.
                            if (group.Tag == ETagType.Default)
                            {
                                group.Tag = ETagType.Update;
                            }

                            // Records the plan when repeat handling or backup inserts are
                            // involved, so the caller can process each affected plan once.
                            if (_NeedRepeat || Owner.aData.NeedBackup)
                            {
                                _ParentDic[group.PlanUUID] = group.PlanUUID;
                            }

                            if (Owner.aData.NeedBackup)
                            {
                                // An insert binds the whole model, while the update branch binds
                                // the key column and then only _UpdateColumns.
                                groupDal.SetParameter(saveCommand, group);
                                groupDal.ExecuteNonQuery(saveCommand);
                            }
                            else
                            {
                                groupDal.SetParameter(saveCommand, global::StringTable.StringTable.GetString(12488), group.UUID);
                                groupDal.SetParameter(saveCommand, group, _UpdateColumns.ToArray());
                                groupDal.ExecuteNonQuery(saveCommand);
                                // The default-tag command runs only when the IgnoreTagCheck
                                // setting is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    groupDal.SetParameter(tagCommand, global::StringTable.StringTable.GetString(12488), group.UUID);
                                    groupDal.ExecuteNonQuery(tagCommand);
                                }
                            }

                            // A backup copy is a new row, so it is registered in both the grid
                            // index and the tree; an in-place update only renames its tree node,
                            // and only when the edited columns include the one named by
                            // string-table entry 19308.
                            if (Owner.aData.NeedBackup)
                            {
                                Owner._GridAgent.Add(EDataType.Group, group.PlanUUID, group.UUID);
                                Owner._TreeAgent.Add(EDataType.Group, group.PlanUUID, group.UUID, 0L, group.Name, group.Pause);
                            }
                            else if (Owner.aData.Coloums.Contains(global::StringTable.StringTable.GetString(19308)))
                            {
                                Owner._TreeAgent.UpdateName(group.UUID, group.Name);
                            }

                            // Each saved row marks its plan as edited in the tree status,
                            // whichever mode was used.
                            Owner._TreeStatus.Add(EDataType.Group, group.PlanUUID);
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            // SuccessCount on the shared edit result counts saved rows only.
                            MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and clears _TaskResult, so batches that start
                    // afterwards return at the first check.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Same shape as WordReplaceContext, but aData is a WordInsertEditModel; its two predicates
        /// again test the same column membership and are cached the same way.
        /// </summary>
        private sealed class WordInsertContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordInsertEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> ColumnMatchFilter;
            public Predicate<LocalStatusModel> ColumnMismatchFilter;

            internal bool MatchesInsertedColumn(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            internal bool MatchesInsertedColumnForRemoval(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        private sealed partial class WordInsertRunState
        {
            /// <summary>
            /// Run-wide state for word insertion, matching WordReplaceRunState apart from the
            /// compiled regex, which this state does not hold.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordInsertContext Owner;
        }
    }
}
