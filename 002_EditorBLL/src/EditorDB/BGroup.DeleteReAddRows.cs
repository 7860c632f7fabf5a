/*
 * Removes group rows in batches of UUIDs. On the re-add path, it also copies each group under a
 * new key before retiring the original. A batch runner (DeleteState or DeleteReAddRunState)
 * selects the batch's rows. For each row it creates a row context that points back to the runner
 * and runs the child-table calls in parallel with Parallel.Invoke. Rows tagged Add are deleted
 * outright, while any other row is rewritten with Tag Delete and a new LastUpdateTime. Every row
 * context of a runner shares its _TaskResult flag: once any child call returns false, later child
 * calls and later rows skip their work. After each row, the runner reports progress to
 * TaskCommand.ReportValue.
 */
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// Group分组
    /// </summary>
    public partial class BGroup
    {
        private sealed partial class DeleteContext
        {
        }

        /// <summary>
        /// Runs one batch of the plain delete. Several batches can share one DeleteState, which is
        /// why the flag, counters and parent set live here and not as locals in ProcessGroupRows.
        /// </summary>
        private sealed class DeleteState
        {
            /// <summary>
            /// Shared success flag. Any row context or the catch block can clear it, and once it is
            /// false every later check in this runner and its row contexts returns early. Nothing
            /// in this class sets it back to true.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Columns read by the select and mapped onto MGroup by ReaderToModel. Any field used
            /// later (Tag, UUID, PlanUUID) must be among them, or the model keeps its default
            /// value.
            /// </summary>
            public SqlColumn[] _SelectColumns;
            /// <summary>
            /// Columns written back when a row is marked deleted. They are bound from the model
            /// after Tag and LastUpdateTime are changed, so those columns must be included for the
            /// mark to persist.
            /// </summary>
            public string[] _UpdateColumns;
            /// <summary>
            /// Used as a set of distinct plan UUIDs, with the key and value both the PlanUUID. For
            /// example, three groups under plan 7 and one under plan 9 leave two entries, 7 and 9.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            /// <summary>
            /// Rows finished so far across the whole run. It is paired with _TaskTotalCount for
            /// ReportValue, so 3 of 12 rows done reports (3, 12).
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            /// <summary>
            /// Supplies the command, connection helper, key and the grid, tree and tree-status
            /// agents used by every row.
            /// </summary>
            public DeleteContext Shared;

            /// <summary>
            /// Processes the group rows whose UUID is in taskUuid. It does nothing if the run has
            /// already failed or been cancelled. An empty or unmatched list reads no rows and
            /// reports nothing.
            /// </summary>
            internal void ProcessGroupRows(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a batch queued after another batch
                    // failed costs no database work.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Shared.aComm.IsCancel)
                    {
                        return;
                    }

                    // The batch's UUIDs become a single contains condition, so the whole batch is
                    // fetched with one select instead of one query per UUID.
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = BGroup.groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    wheres.Add(where);

                    DbCommand cmd = BGroup.groupDal.GetSelectCommand(Shared._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    // The update and delete commands are built once per batch and reused for every
                    // row. Only their parameters are reset inside the loop.
                    DbCommand cmdToMark = BGroup.groupDal.GetUpdateCommand(Shared._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand cmdToDelete = BGroup.groupDal.GetDeleteCommand(Shared._DBHelper.Conn, 0);

                    // Disposing the reader here also covers the early returns inside the loop, so
                    // a cancel or failure mid-batch still releases the reader.
                    using (DbDataReader reader = BGroup.groupDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                GroupRowContext row = new GroupRowContext();
                                row.Task = this;
                                // Rechecked on every row so a child failure or a cancel from the
                                // previous row stops this batch before it touches the next one.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Shared.aComm.IsCancel)
                                {
                                    return;
                                }

                                row.model = new MGroup();
                                BGroup.ReaderToModel(reader, row.model, _SelectColumns);

                                // Rows tagged Add are physically removed together with their
                                // children. Every other tag goes to the else branch, which only
                                // marks the group row and makes no child calls.
                                if (row.model.Tag == ETagType.Add)
                                {
                                    // The grid and tree entries are dropped before the children
                                    // are handled, so the UI indexes lose the group even if a
                                    // child call later fails.
                                    Shared._GridAgent.Delete(EDataType.Group, row.model.UUID);
                                    Shared._TreeAgent.Remove(row.model.UUID);

                                    // Parallel.Invoke waits for all eleven calls. A delegate that
                                    // returns false only clears _TaskResult, while a delegate that
                                    // throws surfaces as an exception caught by the outer catch,
                                    // which then skips the row delete below.
                                    Parallel.Invoke(
                                        row.DeleteKeywordParent,
                                        row.DeleteIdeaParent,
                                        row.DeletePhoneParent,
                                        row.DeleteWindowsParent,
                                        row.DeleteGuidesParent,
                                        row.DeleteListsParent,
                                        row.DeleteLinksParent,
                                        row.DeletePcShortSublinksParent,
                                        row.DeleteMobileShortSublinksParent,
                                        row.DeleteShortGuidesParent,
                                        row.DeleteSublinkParent);

                                    // The physical delete runs after every child call has
                                    // finished. It does not itself look at _TaskResult.
                                    BGroup.groupDal.SetParameter(cmdToDelete, JW_Group.UUID, row.model.UUID);
                                    BGroup.groupDal.ExecuteNonQuery(cmdToDelete);
                                }
                                else
                                {
                                    // Marking instead of deleting keeps the row but changes its
                                    // tag. The timestamp is set before the parameters are bound,
                                    // so the written row carries the new time.
                                    row.model.Tag = ETagType.Delete;
                                    row.model.LastUpdateTime = DateTime.Now;
                                    BGroup.groupDal.SetParameter(cmdToMark, JW_Group.UUID, row.model.UUID);
                                    // The UUID is bound separately from the update columns because
                                    // it identifies the row being updated.
                                    BGroup.groupDal.SetParameter(cmdToMark, row.model, _UpdateColumns);
                                    BGroup.groupDal.ExecuteNonQuery(cmdToMark);
                                }

                                // Records the parent plan whichever branch was taken. Assigning
                                // through the indexer makes a repeated plan a no-op instead of an
                                // error.
                                _ParentDic[row.model.PlanUUID] = row.model.PlanUUID;
                                // Flags the parent plan in the tree-status agent for the group
                                // data type, once per row even when the plan repeats.
                                Shared._TreeStatus.Add(EDataType.Group, row.model.PlanUUID);
                                // The counter is passed by reference, so MyTools.CountIncrement
                                // updates the runner's field that ReportValue reads next.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Shared.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and turned into a failed flag instead of being
                    // rethrown, so callers must read _TaskResult to learn the outcome.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Per-row worker for the plain delete. Each method clears the children of model.UUID in
        /// one child table and reports failure through the shared runner.
        /// </summary>
        private sealed class GroupRowContext
        {
            /// <summary>
            /// The group row being deleted. Only its UUID is passed to the child calls.
            /// </summary>
            public MGroup model;
            public DeleteState Task;

            /// <summary>
            /// Skips the call if another branch already failed. Otherwise it clears _TaskResult
            /// when the child deletion returns false, and it never sets the flag back to true.
            /// </summary>
            internal void DeleteKeywordParent()
            {
                if (Task._TaskResult && !BKeyword.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteIdeaParent()
            {
                if (Task._TaskResult && !BIdea.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeletePhoneParent()
            {
                if (Task._TaskResult && !BPhone.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteWindowsParent()
            {
                if (Task._TaskResult && !BWindows.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteGuidesParent()
            {
                if (Task._TaskResult && !BGuides.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            /// <summary>
            /// Unlike most siblings, the list children go through RecycleOrDeleteRows rather than
            /// ParentDelete.
            /// </summary>
            internal void DeleteListsParent()
            {
                if (Task._TaskResult && !BLists.RecycleOrDeleteRows(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            /// <summary>
            /// The link children go through ParentDeleteOrMark rather than ParentDelete.
            /// </summary>
            internal void DeleteLinksParent()
            {
                if (Task._TaskResult && !BLinks.ParentDeleteOrMark(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeletePcShortSublinksParent()
            {
                if (Task._TaskResult && !BPCShortSublinks.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteMobileShortSublinksParent()
            {
                if (Task._TaskResult && !BMobileShortSublinks.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteShortGuidesParent()
            {
                if (Task._TaskResult && !BShortGuides.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void DeleteSublinkParent()
            {
                if (Task._TaskResult && !BSublink.ParentDelete(Task.Shared.aComm, Task.Shared._DBHelper.Conn, Task.Shared.aKey, Task.Shared._GridAgent, Task.Shared._TreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Bundles the arguments for the cleanup row calls. It holds a raw DbConnection instead of
        /// a DBHelper, so the connection is passed as is.
        /// </summary>
        private sealed class CleanupArgs
        {
            public TaskCommand aComm;
            public DbConnection aConn;
            public DBKey aKey;
            public GridIndexFactory aGridAgent;
            public TreeEditStatusFactory aTreeStatus;
        }

        /// <summary>
        /// Success flag shared by every CleanupRowContext of one run. Any failing call clears it.
        /// </summary>
        private sealed class CleanupTaskContext
        {
            public bool _TaskResult;
            public CleanupArgs Args;
        }

        /// <summary>
        /// Same child-table calls as GroupRowContext, with the same skip-if-failed rule, but every
        /// argument is read from CleanupArgs.
        /// </summary>
        private sealed class CleanupRowContext
        {
            public MGroup model;
            public CleanupTaskContext Task;

            /// <summary>
            /// Passes model.UUID as the parent key and clears the shared flag when the keyword
            /// deletion returns false.
            /// </summary>
            internal void CleanKeywordParent()
            {
                if (Task._TaskResult && !BKeyword.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanIdeaParent()
            {
                if (Task._TaskResult && !BIdea.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanPhoneParent()
            {
                if (Task._TaskResult && !BPhone.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanWindowsParent()
            {
                if (Task._TaskResult && !BWindows.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanGuidesParent()
            {
                if (Task._TaskResult && !BGuides.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanListsParent()
            {
                // As in GroupRowContext, lists and links use their own differently named methods.
                if (Task._TaskResult && !BLists.RecycleOrDeleteRows(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanLinksParent()
            {
                if (Task._TaskResult && !BLinks.ParentDeleteOrMark(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanPcShortSublinksParent()
            {
                if (Task._TaskResult && !BPCShortSublinks.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanMobileShortSublinksParent()
            {
                if (Task._TaskResult && !BMobileShortSublinks.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanShortGuidesParent()
            {
                if (Task._TaskResult && !BShortGuides.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }

            internal void CleanSublinkParent()
            {
                if (Task._TaskResult && !BSublink.ParentDelete(Task.Args.aComm, Task.Args.aConn, Task.Args.aKey, Task.Args.aGridAgent, Task.Args.aTreeStatus, model.UUID))
                {
                    Task._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared inputs for the delete-and-re-add run. The tree agent is used here both to add the
        /// new node and to remove the old one.
        /// </summary>
        private sealed class DeleteReAddContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// 删除后再插入不同于新建插入（1、生存期为1，当前状态保持不变，2、时间保持不变，3、外部来源永远删除）
        /// </summary>
        private sealed class DeleteReAddRunState
        {
            /// <summary>
            /// Shared success flag for all ReAddRowContext instances of this run. Any failing child
            /// call or a caught exception clears it.
            /// </summary>
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            /// <summary>
            /// Rows processed so far. Each row counts once, covering both its copy and the
            /// retirement of the original.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DeleteReAddContext Args;

            /// <summary>
            /// Copies each selected group under a new key, re-adds its children under that key, and
            /// then removes or marks the original. Empty or unmatched UUID lists do nothing.
            /// </summary>
            internal void ProcessReAddRows(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (Args.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where = BGroup.groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                    wheres.Add(where);

                    DbCommand cmd = BGroup.groupDal.GetSelectCommand(Args._DBHelper.Conn, wheres, null, null, _SelectColumns);
                    DbCommand cmdToMark = BGroup.groupDal.GetUpdateCommand(Args._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand cmdToDelete = BGroup.groupDal.GetDeleteCommand(Args._DBHelper.Conn, 0);

                    using (DbDataReader reader = BGroup.groupDal.ExecuteReader(cmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                ReAddRowContext row = new ReAddRowContext();
                                row.Task = this;
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Args.aComm.IsCancel)
                                {
                                    return;
                                }

                                row.model = new MGroup();
                                BGroup.ReaderToModel(reader, row.model, _SelectColumns);
                                // The new key comes from GuidFactory using the run's DBKey. It
                                // becomes the UUID of the copy and is passed to every child call.
                                row._newGuid = GuidFactory.GetGuid(Args.aKey);

                                // Copies the row inside the database using the old UUID, its plan
                                // UUID and plan ID, and the new key. The copy is executed
                                // immediately, before any child work.
                                DbCommand cmd1 = BGroup.groupDal.GetCopyCommand(Args._DBHelper.Conn, row.model.UUID, row.model.PlanUUID, row.model.PlanID, row._newGuid);
                                BGroup.groupDal.ExecuteNonQuery(cmd1);

                                // Registers the new group under the same plan in the grid and the
                                // tree, with the row's Name and EPause.enable, so the copy appears
                                // next to the original.
                                Args._GridAgent.Add(EDataType.Group, row.model.PlanUUID, row._newGuid);
                                Args._TreeAgent.Add(EDataType.Group, row.model.PlanUUID, row._newGuid, 0, row.model.Name, EPause.enable);

                                // The child calls receive the old UUID, the plan UUID and the new
                                // key. The original row is only removed or marked after all of
                                // them return.
                                Parallel.Invoke(
                                    row.ReAddKeywordParent,
                                    row.ReAddIdeaParent,
                                    row.ReAddPhoneParent,
                                    row.ReAddWindowsParent,
                                    row.ReAddGuidesParent,
                                    row.ReAddListsParent,
                                    row.ReAddLinksParent,
                                    row.ReAddPcShortSublinksParent,
                                    row.ReAddMobileShortSublinks,
                                    row.ReAddShortGuides,
                                    row.ReAddSublinks);

                                // The original is retired only after its copy exists. Add-tagged
                                // originals are deleted and dropped from grid and tree, and others
                                // are marked Delete.
                                if (row.model.Tag == ETagType.Add)
                                {
                                    Args._GridAgent.Delete(EDataType.Group, row.model.UUID);
                                    Args._TreeAgent.Remove(row.model.UUID);

                                    BGroup.groupDal.SetParameter(cmdToDelete, JW_Group.UUID, row.model.UUID);
                                    BGroup.groupDal.ExecuteNonQuery(cmdToDelete);
                                }
                                else
                                {
                                    // The marked original stays in the grid and tree, unlike the
                                    // Add branch, which removes its entries.
                                    row.model.Tag = ETagType.Delete;
                                    row.model.LastUpdateTime = DateTime.Now;
                                    BGroup.groupDal.SetParameter(cmdToMark, JW_Group.UUID, row.model.UUID);
                                    BGroup.groupDal.SetParameter(cmdToMark, row.model, _UpdateColumns);
                                    BGroup.groupDal.ExecuteNonQuery(cmdToMark);
                                }

                                // Only the tree status is updated here. Unlike the plain delete,
                                // this path keeps no set of parent plans.
                                Args._TreeStatus.Add(EDataType.Group, row.model.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Args.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs and clears the flag. Rows already copied or retired before the
                    // exception stay as they are.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        private sealed partial class ReAddRowContext
        {
            /// <summary>
            /// The original group row read from the reader. Its UUID and PlanUUID are the source
            /// for every child re-add.
            /// </summary>
            public MGroup model;
            /// <summary>
            /// Key of the copied group. Children re-added by this row's calls are attached under
            /// it.
            /// </summary>
            public long _newGuid;
            /// <summary>
            /// Back-reference to the run, used for both the shared flag and the context arguments.
            /// </summary>
            public DeleteReAddRunState Task;

            /// <summary>
            /// Re-adds the keyword children of model.UUID under _newGuid in the same plan. It skips
            /// the call if the run has failed and clears the flag when the call returns false.
            /// </summary>
            internal void ReAddKeywordParent()
            {
                if (Task._TaskResult && !BKeyword.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddIdeaParent()
            {
                if (Task._TaskResult && !BIdea.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddPhoneParent()
            {
                if (Task._TaskResult && !BPhone.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddWindowsParent()
            {
                if (Task._TaskResult && !BWindows.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddGuidesParent()
            {
                if (Task._TaskResult && !BGuides.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            /// <summary>
            /// Lists use ParentDeleteReAdd here, unlike the plain delete path, which calls
            /// RecycleOrDeleteRows.
            /// </summary>
            internal void ReAddListsParent()
            {
                if (Task._TaskResult && !BLists.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            internal void ReAddLinksParent()
            {
                if (Task._TaskResult && !BLinks.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }

            /// <summary>
            /// Same pattern for the PC short sublink children: skip if already failed, otherwise
            /// re-add under _newGuid and clear the flag on a false result.
            /// </summary>
            internal void ReAddPcShortSublinksParent()
            {
                if (Task._TaskResult && !BPCShortSublinks.ParentDeleteReAdd(Task.Args.aComm, Task.Args._DBHelper.Conn, Task.Args.aKey, Task.Args._GridAgent, Task.Args._TreeStatus, model.UUID, model.PlanUUID, _newGuid))
                {
                    Task._TaskResult = false;
                }
            }
        }
    }
}
