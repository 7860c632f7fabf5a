/*
 * Holds helper types for bulk guide edits: an order comparer, two tag-clearing command runners,
 * and context/state pairs for pause and default-value tasks. Each context object carries the task
 * command, database helper, new value and tree-status collector. The matching state object carries
 * the running result flag, column lists, update timestamp and progress counters. ApplyPause is
 * called once per block of guide UUIDs: it reads the rows, rewrites pause and update time, and
 * reports progress. After a failure or a cancel, later calls return at once.
 */
namespace Editor.BLL.EditorDB
{
    using Editor.BLL.Factory;
    using Editor.DalInterface;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;

    public partial class BGuides
    {
        private sealed partial class GuideOrderComparer
        {
            /// <summary>
            /// Orders two guides by their values in dicpost, and a guide whose UUID is absent takes
            /// -1. So values 3 and 5 give -1, and an absent guide against one with value 0 also
            /// gives -1.
            /// </summary>
            internal int Compare(MGuides xm, MGuides ym)
            {
                int xnum = -1;
                int ynum = -1;

                // The defaults are copied before the lookups because a failed TryGetValue sets its
                // out variable to 0, which would otherwise replace the -1.
                int xx = xnum;
                int yy = ynum;
                if (dicpost.TryGetValue(xm.UUID, out xnum))
                {
                    xx = xnum;
                }
                if (dicpost.TryGetValue(ym.UUID, out ynum))
                {
                    yy = ynum;
                }

                if (xx > yy)
                {
                    return 1;
                }
                else if (xx < yy)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        private sealed class ConflictTagClearer
        {
            /// <summary>
            /// Must be set before ClearConflictTags is called, because the command is built on this
            /// connection.
            /// </summary>
            public DbConnection aConn;

            /// <summary>
            /// Runs the conflict-validation command for one parent UUID. Any exception is logged
            /// and swallowed, so the caller gets no failure signal.
            /// </summary>
            internal void ClearConflictTags(long ParentUuid)
            {
                try
                {
                    DbCommand conflictValidCommand = ConflictValidCommand(aConn);
                    guidesDal.SetParameter(conflictValidCommand, "ParentUuid", ParentUuid);
                    guidesDal.ExecuteNonQuery(conflictValidCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        private sealed class DefaultTagClearer
        {
            public DbConnection aConn;
            public List<long> aIndexs;

            /// <summary>
            /// Executes the default-tag command built from aConn and the aIndexs field. Errors are
            /// logged, not rethrown.
            /// </summary>
            internal void ClearDefaultTags(List<long> taskUuid)
            {
                try
                {
                    DbCommand defaultTagCommand = DefaultTagCommand(aConn, aIndexs);
                    guidesDal.ExecuteNonQuery(defaultTagCommand);
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }

        /// <summary>
        /// Shared inputs for a pause task, read by every ApplyPause call through
        /// PauseTaskState.Context.
        /// </summary>
        private sealed class PauseContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public EPause aData;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// _TaskResult defaults to false, so the caller must set it true before the first
        /// ApplyPause, or every call returns at once.
        /// </summary>
        private sealed class PauseTaskState
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PauseContext Context;

            internal void ApplyPause(List<long> blockUuids)
            {
                try
                {
                    // Skips the whole block once an earlier block has failed.
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }

                    var _Wheres = new List<SqlWhere>();

                    var _aWhere_Uuid = guidesDal.GetWhereContain(ESqlConnectionSign.And, "Uuid", blockUuids);
                    _Wheres.Add(_aWhere_Uuid);

                    // The select, update and default-tag commands are built once per block and
                    // reused for each row by resetting their parameters.
                    var _Command = guidesDal.GetSelectCommand(Context._DBHelper.Conn, _Wheres, null, null, _SelectColumns);

                    var _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, Context._DBHelper.Conn, _UpdateColumns);

                    var _DefaultTagCommand = DefaultTagCommand(Context._DBHelper.Conn);

                    using (DbDataReader _DataReader = guidesDal.ExecuteReader(_Command))
                    {
                        if (_DataReader != null)
                        {
                            while (_DataReader.Read())
                            {
                                // Checked again per row so that a cancel stops the work mid-block.
                                if (!_TaskResult)
                                {
                                    return;
                                }

                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }

                                var _Model = new MGuides();
                                ReaderToModel(_DataReader, _Model, _SelectColumns);

                                // Only a Default tag becomes Update, and any other tag is kept as
                                // read.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                _Model.Pause = Context.aData;
                                _Model.LastUpdateTime = _UpdateTime;

                                // The Uuid parameter selects the row to update, and the column
                                // values come from the modified model.
                                guidesDal.SetParameter(_UpdateCommand, "Uuid", _Model.UUID);
                                guidesDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);

                                guidesDal.ExecuteNonQuery(_UpdateCommand);

                                // The per-row default-tag command runs only when
                                // EditorConfig.IgnoreTagCheck is 0.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    guidesDal.SetParameter(_DefaultTagCommand, "Uuid", _Model.UUID);
                                    guidesDal.ExecuteNonQuery(_DefaultTagCommand);
                                }

                                // Called once per row, so a group with several guides is passed
                                // several times.
                                Context._TreeStatus.Add(EDataType.Guides, _Model.GroupUUID);

                                // The counter is a field, so progress carries across blocks toward
                                // _TaskTotalCount.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    // Marks the whole task as failed, so the remaining blocks skip their work.
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Inputs for a default-value task: the target column name, the value as a string, a key,
        /// and the same command, database and tree-status objects as PauseContext.
        /// </summary>
        private sealed class DefaultContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public string aColumn;
            public string aData;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed partial class DefaultTaskState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DefaultContext Context;
        }
    }
}
