/*
 * Restores a chosen set of group rows in the editor database and brings the grid, the tree and
 * each group's child records back in line with them. RestoreTasks reads every group whose key is
 * in the given list. A group that was added is undone by removing it from the grid and tree,
 * restoring its children through GroupRow's Parent methods, and deleting the row. Any other group
 * is rolled back to its backed-up name, pause state and negative counts. A single boolean result
 * flag is shared by every step: a failed child restore or a thrown exception clears it, and later
 * steps test it before doing any work.
 */
using System;
using Bootstrap2;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.Basic;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        private sealed partial class GroupRestoreScope
        {
            /// <summary>
            /// 还原选中的单元
            /// </summary>
            /// <param name="taskUuid"></param>
            internal void RestoreTasks(List<long> taskUuid)
            {
                // The whole body sits in one try so that any exception is logged and turned into a
                // cleared result flag instead of reaching the caller. This covers the reader, the
                // commands and the child restores. Exceptions raised inside Parallel.Invoke arrive
                // wrapped in an AggregateException, which this handler also catches.
                try
                {
                    // A failure recorded by an earlier call makes this call a no-op. Once the flag
                    // is false, nothing more is read or changed.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    // Cancellation is checked here, before any command is built, and again for
                    // each row inside the loop. A cancel therefore stops work between rows, not
                    // partway through one row's steps in this method.
                    if (Context.aComm.IsCancel)
                    {
                        return;
                    }
                    // Execution and parameter binding go through the IBasic interface, while the
                    // command-building calls go to groupDal directly.
                    IBasic _Dal = groupDal;
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // A single contains-condition against the passed key list is the only filter,
                    // so every group read below has its key in taskUuid. The same string-table
                    // entry that names the filtered column here is also the parameter name bound
                    // to the group UUID on the delete and restore commands.
                    SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.Get(12488), taskUuid);
                    _Wheres.Add(_Where);
                    // Only _SelectColumns are read. The same column list is handed to
                    // ReaderToModel for each row, so the two must stay in step.
                    DbCommand _SelectCommand = groupDal.GetSelectCommand(Context._DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    // The restore and delete commands are each built once, before the loop, and
                    // reused for every row. Each row binds its own values with SetParameter just
                    // before executing them.
                    DbCommand _RestoreCommand = groupDal.GetRestoreCommand(Context._DBHelper.Conn, 0L, 0, 0);
                    DbCommand _DeleteCommand = groupDal.GetDeleteCommand(Context._DBHelper.Conn, 0L);
                    // The using block disposes the reader on every exit, including the early
                    // returns inside the loop.
                    using (DbDataReader _Reader = _Dal.ExecuteReader(_SelectCommand))
                    {
                        // A null reader is treated as having no rows: nothing is restored,
                        // progress is not reported, and the flag keeps its value.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A new GroupRow is created for each row, so the delegates passed
                                // to Parallel.Invoke act on this row's model. Its Context points
                                // back to this scope so those delegates can read and clear the
                                // shared flag.
                                GroupRow _Row = new GroupRow();
                                _Row.Context = this;
                                // The flag is checked again for each row because a child restore
                                // for the previous row may have cleared it.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel)
                                {
                                    return;
                                }
                                // ReaderToModel fills a fresh model from the reader's current
                                // position, using the same columns the select asked for.
                                _Row.model = new MGroup();
                                BGroup.ReaderToModel(_Reader, _Row.model, _SelectColumns);
                                // A row tagged Add is undone by removing it entirely. Every other
                                // tag is rolled back to its backed-up values instead.
                                if (_Row.model.Tag == ETagType.Add)
                                {
                                    // The grid and tree entries are removed first, then the
                                    // children are restored, and the database row is deleted last.
                                    Context._GridAgent.Delete(EDataType.Group, _Row.model.UUID);
                                    Context._TreeAgent.Remove(_Row.model.UUID);
                                    // The eleven child kinds are restored one at a time.
                                    // Parallel.Invoke returns only after every branch has
                                    // finished, so the group row is deleted only after its
                                    // children have been handled. Each branch tests the shared
                                    // flag before it starts. After one failure, branches that have
                                    // not started yet are skipped, but branches already running
                                    // still finish.
                                    Parallel.Invoke(new ParallelOptions { MaxDegreeOfParallelism = 1 },
                                        _Row.RestoreKeywordParent,
                                        _Row.RestoreIdeaParent,
                                        _Row.RestorePhoneParent,
                                        _Row.RestoreWindowsParent,
                                        _Row.RestoreGuidesParent,
                                        _Row.RestoreListsParent,
                                        _Row.RestoreLinksParent,
                                        _Row.RestorePCShortSublinksParent,
                                        _Row.RestoreMobileShortSublinksParent,
                                        _Row.RestoreShortGuidesParent,
                                        _Row.RestoreSublinkParent);
                                    // The group's UUID is bound to the reused delete command,
                                    // which is run as a statement with no rows read back.
                                    _Dal.SetParameter(_DeleteCommand, StringTable.StringTable.Get(12488), _Row.model.UUID);
                                    _Dal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    // The tree's name and pause state are reset from the NameBak
                                    // and PauseBak backup fields, not from the current values.
                                    Context._TreeAgent.UpdateName(_Row.model.UUID, _Row.model.NameBak);
                                    Context._TreeAgent.UpdatePause(_Row.model.UUID, _Row.model.PauseBak);
                                    // Children of an edited group are restored only when the
                                    // _aRestoreSubset option is set. Otherwise only the group's
                                    // own fields are rolled back.
                                    if (Context._aRestoreSubset)
                                    {
                                        Parallel.Invoke(new ParallelOptions { MaxDegreeOfParallelism = 1 },
                                            _Row.RestoreKeywordSubsetParent,
                                            _Row.RestoreIdeaSubsetParent,
                                            _Row.RestorePhoneSubsetParent,
                                            _Row.RestoreWindowsSubsetParent,
                                            _Row.RestoreGuidesSubsetParent,
                                            _Row.RestoreListsSubsetParent,
                                            _Row.RestoreLinksSubsetParent,
                                            _Row.RestorePCShortSublinksSubsetParent,
                                            _Row.RestoreMobileShortSublinksSubsetParent,
                                            _Row.RestoreShortGuidesSubsetParent,
                                            _Row.RestoreSublinkSubsetParent);
                                    }
                                    // The negative count is computed from the backed-up JSON list
                                    // rather than read from a stored number. For example, a
                                    // NegativeBak that deserializes to a list of three ids binds
                                    // 3. If deserialization returns null, the count stays 0.
                                    int _NegativeCount = 0;
                                    List<long> _Negatives = JsonHelper.Deserialize<List<long>>(_Row.model.NegativeBak);
                                    if (_Negatives != null)
                                    {
                                        _NegativeCount = _Negatives.Count;
                                    }
                                    _Dal.SetParameter(_RestoreCommand, StringTable.StringTable.Get(27370), _NegativeCount);
                                    // The exact-negative count is derived the same way from
                                    // ExactNegativeBak, so a backed-up list of two ids binds 2,
                                    // and a null result binds 0.
                                    int _ExactNegativeCount = 0;
                                    List<long> _ExactNegatives = JsonHelper.Deserialize<List<long>>(_Row.model.ExactNegativeBak);
                                    if (_ExactNegatives != null)
                                    {
                                        _ExactNegativeCount = _ExactNegatives.Count;
                                    }
                                    _Dal.SetParameter(_RestoreCommand, StringTable.StringTable.Get(27400), _ExactNegativeCount);
                                    // Once both counts and the group UUID are bound, the reused
                                    // restore command runs once for this row.
                                    _Dal.SetParameter(_RestoreCommand, StringTable.StringTable.Get(12488), _Row.model.UUID);
                                    _Dal.ExecuteNonQuery(_RestoreCommand);
                                }
                                // Because the plan UUID is both the key and the value, each parent
                                // plan is recorded once, however many of its groups are restored.
                                // A second group from the same plan just overwrites the entry.
                                _ParentDic[_Row.model.PlanUUID] = _Row.model.PlanUUID;
                                // The processed count is advanced through a ref and then reported
                                // against _TaskTotalCount. A row counts whichever branch handled
                                // it, Add or rollback.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                // The parent plan is recorded in the tree edit status under the
                                // group data type, once for each row processed.
                                Context._TreeStatus.Add(EDataType.Group, _Row.model.PlanUUID);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged through the service locator, and the flag is then
                    // cleared so the caller and any later steps see the failure.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Pairs one group model with its restore scope so that each child-kind method can be
        /// passed to Parallel.Invoke as a parameterless delegate. Each method skips its call when
        /// the shared flag is already false, and clears the flag when ParentRestore returns false.
        /// No method here ever sets the flag back to true.
        /// </summary>
        private sealed class GroupRow
        {
            /// <summary>
            /// Filled by ReaderToModel before any restore method runs. Its UUID is the parent key
            /// passed to every ParentRestore call.
            /// </summary>
            public MGroup model;
            /// <summary>
            /// Back-reference to the owning scope. Its _TaskResult is the shared flag, and its
            /// Context supplies the command, the DBHelper connection, the key, the grid agent and
            /// the tree status object.
            /// </summary>
            public GroupRestoreScope Context;

            /// <summary>
            /// Calls BKeyword.ParentRestore with this group's UUID as the parent. A false return
            /// marks the whole restore as failed, which skips the later branches and rows.
            /// </summary>
            internal void RestoreKeywordParent()
            {
                if (Context._TaskResult && !BKeyword.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BIdea. It does nothing if an earlier branch has
            /// already failed.
            /// </summary>
            internal void RestoreIdeaParent()
            {
                if (Context._TaskResult && !BIdea.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BPhone, with the same shared flag and the same
            /// arguments.
            /// </summary>
            internal void RestorePhoneParent()
            {
                if (Context._TaskResult && !BPhone.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BWindows.
            /// </summary>
            internal void RestoreWindowsParent()
            {
                if (Context._TaskResult && !BWindows.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BGuides.
            /// </summary>
            internal void RestoreGuidesParent()
            {
                if (Context._TaskResult && !BGuides.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BLists.
            /// </summary>
            internal void RestoreListsParent()
            {
                if (Context._TaskResult && !BLists.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BLinks.
            /// </summary>
            internal void RestoreLinksParent()
            {
                if (Context._TaskResult && !BLinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BPCShortSublinks.
            /// </summary>
            internal void RestorePCShortSublinksParent()
            {
                if (Context._TaskResult && !BPCShortSublinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BMobileShortSublinks.
            /// </summary>
            internal void RestoreMobileShortSublinksParent()
            {
                if (Context._TaskResult && !BMobileShortSublinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BShortGuides.
            /// </summary>
            internal void RestoreShortGuidesParent()
            {
                if (Context._TaskResult && !BShortGuides.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BSublink. It is the last branch passed to
            /// Parallel.Invoke for an added group.
            /// </summary>
            internal void RestoreSublinkParent()
            {
                if (Context._TaskResult && !BSublink.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// The Subset methods are passed to Parallel.Invoke only for edited groups when
            /// _aRestoreSubset is set. This one makes the same BKeyword.ParentRestore call, with
            /// the same arguments, as RestoreKeywordParent.
            /// </summary>
            internal void RestoreKeywordSubsetParent()
            {
                if (Context._TaskResult && !BKeyword.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BIdea call as RestoreIdeaParent, under the same flag guard.
            /// </summary>
            internal void RestoreIdeaSubsetParent()
            {
                if (Context._TaskResult && !BIdea.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BPhone call as RestorePhoneParent.
            /// </summary>
            internal void RestorePhoneSubsetParent()
            {
                if (Context._TaskResult && !BPhone.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BWindows call as RestoreWindowsParent.
            /// </summary>
            internal void RestoreWindowsSubsetParent()
            {
                if (Context._TaskResult && !BWindows.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BGuides call as RestoreGuidesParent.
            /// </summary>
            internal void RestoreGuidesSubsetParent()
            {
                if (Context._TaskResult && !BGuides.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BLists call as RestoreListsParent.
            /// </summary>
            internal void RestoreListsSubsetParent()
            {
                if (Context._TaskResult && !BLists.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BLinks call as RestoreLinksParent.
            /// </summary>
            internal void RestoreLinksSubsetParent()
            {
                if (Context._TaskResult && !BLinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BPCShortSublinks call as RestorePCShortSublinksParent.
            /// </summary>
            internal void RestorePCShortSublinksSubsetParent()
            {
                if (Context._TaskResult && !BPCShortSublinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BMobileShortSublinks call as RestoreMobileShortSublinksParent.
            /// </summary>
            internal void RestoreMobileShortSublinksSubsetParent()
            {
                if (Context._TaskResult && !BMobileShortSublinks.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BShortGuides call as RestoreShortGuidesParent.
            /// </summary>
            internal void RestoreShortGuidesSubsetParent()
            {
                if (Context._TaskResult && !BShortGuides.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }

            /// <summary>
            /// Makes the same BSublink call as RestoreSublinkParent.
            /// </summary>
            internal void RestoreSublinkSubsetParent()
            {
                if (Context._TaskResult && !BSublink.ParentRestore(Context.Context.aComm, Context.Context._DBHelper.Conn, Context.Context.aKey, Context.Context._GridAgent, Context.Context._TreeStatus, model.UUID))
                {
                    Context._TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the command, connection, key, grid index and tree status objects that
        /// GroupRestoreItem passes to each ParentRestore call. It carries a DbConnection directly,
        /// whereas GroupRow reaches its connection through a DBHelper.
        /// </summary>
        private sealed class RestoreGroupContext
        {
            /// <summary>
            /// Passed as the first argument of every ParentRestore call made by GroupRestoreItem.
            /// </summary>
            public TaskCommand aComm;
            /// <summary>
            /// Passed as the connection argument as-is. It must be set before any GroupRestoreItem
            /// method runs.
            /// </summary>
            public DbConnection aConn;
            public DBKey aKey;
            public GridIndexFactory aGridAgent;
            public TreeEditStatusFactory aTreeStatus;
        }

        /// <summary>
        /// Shared result holder. Every GroupRestoreItem that points at the same instance reads and
        /// clears the same flag.
        /// </summary>
        private sealed class RestoreGroupState
        {
            /// <summary>
            /// A bool field defaults to false, so it must be set to true before any
            /// GroupRestoreItem method will call ParentRestore.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Supplies the arguments for every ParentRestore call made through this state.
            /// </summary>
            public RestoreGroupContext Context;
        }

        /// <summary>
        /// Follows the same guard-then-call pattern as GroupRow, but reaches its services through
        /// RestoreGroupState.Context, and its flag through Result.
        /// </summary>
        private sealed class GroupRestoreItem
        {
            /// <summary>
            /// Only the model's UUID is read here, as the parent key for each child restore.
            /// </summary>
            public MGroup model;
            public RestoreGroupState Result;

            /// <summary>
            /// Calls BKeyword.ParentRestore for this group through the holder's context, and clears
            /// the holder's flag on a false return.
            /// </summary>
            internal void RestoreKeywordParent()
            {
                if (Result._TaskResult && !BKeyword.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BIdea through the holder.
            /// </summary>
            internal void RestoreIdeaParent()
            {
                if (Result._TaskResult && !BIdea.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BPhone through the holder.
            /// </summary>
            internal void RestorePhoneParent()
            {
                if (Result._TaskResult && !BPhone.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BWindows through the holder.
            /// </summary>
            internal void RestoreWindowsParent()
            {
                if (Result._TaskResult && !BWindows.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BGuides through the holder.
            /// </summary>
            internal void RestoreGuidesParent()
            {
                if (Result._TaskResult && !BGuides.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BLists through the holder.
            /// </summary>
            internal void RestoreListsParent()
            {
                if (Result._TaskResult && !BLists.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BLinks through the holder.
            /// </summary>
            internal void RestoreLinksParent()
            {
                if (Result._TaskResult && !BLinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BPCShortSublinks through the holder.
            /// </summary>
            internal void RestorePCShortSublinksParent()
            {
                if (Result._TaskResult && !BPCShortSublinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BMobileShortSublinks through the holder.
            /// </summary>
            internal void RestoreMobileShortSublinksParent()
            {
                if (Result._TaskResult && !BMobileShortSublinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BShortGuides through the holder.
            /// </summary>
            internal void RestoreShortGuidesParent()
            {
                if (Result._TaskResult && !BShortGuides.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Same guard-then-call step for BSublink through the holder.
            /// </summary>
            internal void RestoreSublinkParent()
            {
                if (Result._TaskResult && !BSublink.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// The FromHolder methods make the same calls, with the same arguments, as the plain
            /// methods above. This one repeats RestoreKeywordParent.
            /// </summary>
            internal void RestoreKeywordParentFromHolder()
            {
                if (Result._TaskResult && !BKeyword.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreIdeaParent.
            /// </summary>
            internal void RestoreIdeaParentFromHolder()
            {
                if (Result._TaskResult && !BIdea.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestorePhoneParent.
            /// </summary>
            internal void RestorePhoneParentFromHolder()
            {
                if (Result._TaskResult && !BPhone.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreWindowsParent.
            /// </summary>
            internal void RestoreWindowsParentFromHolder()
            {
                if (Result._TaskResult && !BWindows.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreGuidesParent.
            /// </summary>
            internal void RestoreGuidesParentFromHolder()
            {
                if (Result._TaskResult && !BGuides.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreListsParent.
            /// </summary>
            internal void RestoreListsParentFromHolder()
            {
                if (Result._TaskResult && !BLists.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreLinksParent.
            /// </summary>
            internal void RestoreLinksParentFromHolder()
            {
                if (Result._TaskResult && !BLinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestorePCShortSublinksParent.
            /// </summary>
            internal void RestorePCShortSublinksParentFromHolder()
            {
                if (Result._TaskResult && !BPCShortSublinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreMobileShortSublinksParent.
            /// </summary>
            internal void RestoreMobileShortSublinksParentFromHolder()
            {
                if (Result._TaskResult && !BMobileShortSublinks.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreShortGuidesParent.
            /// </summary>
            internal void RestoreShortGuidesParentFromHolder()
            {
                if (Result._TaskResult && !BShortGuides.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }

            /// <summary>
            /// Repeats RestoreSublinkParent.
            /// </summary>
            internal void RestoreSublinkParentFromHolder()
            {
                if (Result._TaskResult && !BSublink.ParentRestore(Result.Context.aComm, Result.Context.aConn, Result.Context.aKey, Result.Context.aGridAgent, Result.Context.aTreeStatus, model.UUID))
                {
                    Result._TaskResult = false;
                }
            }
        }

        private sealed partial class DeleteContext
        {
            /// <summary>
            /// Groups the command, database helper, grid index, tree node, key and tree edit status
            /// objects under one reference. These field names match the members GroupRestoreScope
            /// and GroupRow read through their Context.
            /// </summary>
            public TaskCommand aComm;
            /// <summary>
            /// Its Conn is the connection the select, restore and delete commands are built on.
            /// </summary>
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            /// <summary>
            /// The tree object whose Remove, UpdateName and UpdatePause calls keep the tree in line
            /// with each restored group.
            /// </summary>
            public TreeNodeFactory _TreeAgent;
            public DBKey aKey;
            /// <summary>
            /// Collects the parent plans touched by a restore, and is also passed on to each
            /// ParentRestore call.
            /// </summary>
            public TreeEditStatusFactory _TreeStatus;
        }
    }
}
