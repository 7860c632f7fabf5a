/*
 * Validates keyword records and applies batch column edits to the selected keyword rows. ToValid
 * checks one record's columns in parallel and keeps only the failing results. RepeatValid and
 * ConflictValid pass parent ids to KeywordValidate and send any errors to the log. Each Edit
 * method opens a DBHelper for the key, splits the selected ids into groups and runs Update,
 * MarkEdited and SaveEditStatus for each group, reporting progress for every id through
 * InTaskCount. A shared _TaskResult flag and the command's cancel state decide at the end whether
 * the database work and then the tree status are committed, or the work is rolled back; EditWord
 * also runs RepeatValid on the touched groups before that decision.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Pro.Common;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        /// <summary>
        /// 对单条关键词记录进行校验
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aItem"></param>
        /// <param name="aColumns"></param>
        /// <param name="aValidAll"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MKeyword aItem, List<string> aColumns, bool aValidAll)
        {
            #region 数据校验
            //验证错误集合
            List<ValidResult> ValidationResultList = new List<ValidResult>();
            // Any exception from validation is logged, including the AggregateException that
            // Parallel.ForEach throws when a column check fails, and the errors gathered so far
            // are returned instead of being propagated.
            try
            {
                //忽略校验
                if (EditorConfig.IgnoreValidate == 1)
                {
                    // With IgnoreValidate set to 1 the caller always gets an empty list, which
                    // reads the same as "no errors".
                    return ValidationResultList;
                }
                // A null record, or one tagged for deletion, is not validated and yields an empty
                // list.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return ValidationResultList;
                }
                // A null or empty column list falls back to the four columns below, so passing no
                // columns means a full check of those fields.
                if (aColumns == null || aColumns.Count == 0)
                {
                    //全校验时检验的字段
                    aColumns = new List<string>()
                    {
                        JW_Keyword.Word,
                        JW_Keyword.Price,
                        JW_Keyword.MatchType,
                        JW_Keyword.MobileVisitUrl,
                    };
                }
                //队列任务
                bool needBreak = false;
                // Columns are checked concurrently, so the order of results in the returned list
                // does not follow the order of aColumns.
                Parallel.ForEach(aColumns, col =>
                {
                    if (needBreak)
                    {
                        return;
                    }
                    //校验时获取错误集合
                    ValidResult ValidationResult = KeywordValidate.TreeNode(aKey, aItem, col);
                    // Only failing results are kept and a passing column adds nothing, so an empty
                    // list means every checked column passed.
                    if (ValidationResult.IsError)
                    {
                        // List<T> is not thread-safe, so adds from the parallel column tasks are
                        // serialized by locking on the list itself.
                        lock (ValidationResultList)
                        {
                            ValidationResultList.Add(ValidationResult);
                        }
                    }
                });
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            // Returned on both the normal and the exception path; after an exception it may hold
            // only some of the errors.
            return ValidationResultList;
            #endregion
        }

        /// <summary>
        /// 重复校验
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
            #region 数据校验
            // A failure in any group is logged here and not rethrown, so callers such as EditWord
            // cannot tell from this call whether the repeat check completed.
            try
            {
                //忽略校验
                if (EditorConfig.IgnoreValidate == 1)
                {
                    // Skipped entirely when IgnoreValidate is 1, the same switch that ToValid
                    // uses.
                    return;
                }
                // Null or empty input returns at once instead of starting a parallel loop.
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }

                //队列任务
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParentUuids, EditorConfig.TaskCount), list =>
                {
                    // The parent ids are split by TaskSplitHelper using EditorConfig.TaskCount.
                    // Each group goes to KeywordReapetValidate in one call, and all groups share
                    // the caller's connection aConn.
                    KeywordValidate.KeywordReapetValidate(aConn, list);
                });
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            #endregion
        }

        /// <summary>
        /// 冲突校验
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            #region 数据校验
            // As in RepeatValid, errors are logged and swallowed, and the method returns nothing
            // that signals success.
            try
            {
                //忽略校验
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }

                //队列任务
                Parallel.ForEach(aParentUuids, uid =>
                {
                    // Unlike RepeatValid, the ids are not grouped: KeywordConflictValidate runs
                    // once per parent id, in parallel, on the shared connection aConn.
                    KeywordValidate.KeywordConflictValidate(aConn, uid);
                });
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            #endregion
        }



        /// <summary>
        /// 编辑关键词移动站点URL（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditMobileVisitUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid,string aData)
        {
            // The helper is created and its transaction begun before the try block, so the finally
            // below releases the writer on every path, including the early cancel return.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Edit status for the tree is collected here and is committed only after the database
            // commit succeeds.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel that arrives before any work makes the method return false without
                // touching a row.
                if (aComm.IsCancel)
                {
                    return false;
                }
                

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName},
                };
                // These are the columns that MarkEdited records as changed by this edit.
                // LocalStatus is included because SaveEditStatus stores a status for each row.
                string[] _UpdateColumns = new string[] { JW_Keyword.MobileVisitUrl, JW_Keyword.Tag, JW_Keyword.LastUpdateTime, JW_Keyword.LocalStatus };

                //本次批标错误提示
                string ValidColumn = JW_Keyword.MobileVisitUrl;
                // The new URL is validated once, not per row, because every selected row receives
                // the same value.
                ValidResult ValidationResult = KeywordMobileVisitUrlValidate.Validate(aKey,aData);
                LocalStatusModel _ErrorModel = null;
                // An invalid value is still written; the error is attached to each row's status
                // instead of blocking the edit. For example, a URL that fails with error code E
                // gives every selected row a LocalStatusModel naming MobileVisitUrl and E, while a
                // valid URL passes null.
                if (ValidationResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = ValidationResult.ErrorCode;
                }

                // Taken once, so every group records the same update time whichever thread runs
                // it.
                DateTime _UpdateTime = DateTime.Now;
                // The progress total is the number of selected ids. InTaskCount is called once per
                // id, so a run that skips no group ends with _TaskCurrentCount equal to this
                // total.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Shared by all group tasks; it only ever changes from true to false.
                bool _TaskResult = true;

                // Groups run in parallel on the same _DBHelper.Conn. An exception in any group
                // surfaces after the loop as an AggregateException, which the catch below turns
                // into a rollback and a false result.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    // A group that starts after a cancel, or after another group has failed,
                    // returns at once. Groups that are already running finish their work.
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    // An update that touches zero rows counts as failure for the whole edit, so
                    // the transaction is rolled back after the loop.
                    if (Update(_DBHelper.Conn, uids, aData, JW_Keyword.MobileVisitUrl) > 0)
                    {
                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);

                        // Every id receives the same error model, so all rows of this edit share
                        // one status outcome for MobileVisitUrl.
                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu, ValidColumn, _ErrorModel);
                        }
                    }
                    else
                    {
                        // Marks the whole edit as failed. Later groups skip their work, and the
                        // check after the loop rolls back every group's changes, including the
                        // ones that succeeded.
                        _TaskResult = false;
                    }
                    // Progress is reported for each id in the group whether or not its update
                    // touched rows, so the counter still advances on a failed group.
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (aComm.IsCancel || !_TaskResult)
                {
                    // A cancel or any failed group discards all database writes from this call.
                    // The tree status is not committed either, so no edit status from this run is
                    // kept.
                    _DBHelper.Rollback();
                    return false;
                }
                // If the database commit throws, the catch runs before the tree status commit, so
                // no edit status is committed for data that was rolled back.
                _DBHelper.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from the steps above are logged and turned into a false result after
                // a rollback.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early cancel return and the rollback paths.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// 编辑匹配方式（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditMatchType(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EMatchType aData)
        {
            // Same flow as EditMobileVisitUrl, except that the value is not validated and
            // SaveEditStatus receives no column or error model.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                };
                // LastUpdateTime is not among the recorded columns for this edit, even though
                // _UpdateTime is still passed to MarkEdited.
                string[] _UpdateColumns = new string[] { JW_Keyword.MatchType, JW_Keyword.Tag, JW_Keyword.LocalStatus };

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    if (Update(_DBHelper.Conn, uids, (int)aData, JW_Keyword.MatchType) > 0)
                    {
                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);

                        // Status is saved without an error model, because the match type is not
                        // validated here.
                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu);
                        }
                    }
                    else
                    {
                        // A group whose update touched no rows fails the whole edit, and all
                        // groups are rolled back below.
                        _TaskResult = false;
                    }
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancel or failure discards every group's writes and leaves the tree status
                    // uncommitted.
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first and the tree status second, the same order as in
                // the other edits.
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
        /// 编辑关键词名称（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditWord(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // The transaction spans both the word updates and the repeat check below, which runs
            // on the same connection before the commit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }


                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Keyword.Word, JW_Keyword.Tag, JW_Keyword.LastUpdateTime, JW_Keyword.LocalStatus };

                //本次批标错误提示
                string ValidColumn = JW_Keyword.Word;
                // The word is validated once for all rows. A failure is stored in each row's
                // status as an error on Word and does not stop the update.
                ValidResult ValidationResult = KeywordWordValidate.Validate(aData);
                LocalStatusModel _ErrorModel = null;
                if (ValidationResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = ValidationResult.ErrorCode;
                }

                //存储多个ParentId，多选时使用
                ConcurrentDictionary<long,long> _ParentDic = new ConcurrentDictionary<long,long>();
                // All groups share this timestamp, so the rows of one edit carry the same update
                // time.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
 
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    if (Update(_DBHelper.Conn, uids, aData, JW_Keyword.Word) > 0)
                    {
                        //少量数据按行取ParentId
                        foreach (Dictionary<string, object> dr in ReadValues(_DBHelper.Conn, uids, JW_Keyword.GroupUUID))
                        {
                            // The dictionary works as a set of group ids: key and value are both
                            // the GroupUUID, and TryAdd ignores a group that was already added.
                            // For example, ids 1, 2 and 3 in groups 10, 10 and 11 leave the keys
                            // 10 and 11.
                            _ParentDic.TryAdd(MyConvert.ToLong(dr[JW_Keyword.GroupUUID]), MyConvert.ToLong(dr[JW_Keyword.GroupUUID]));
                        }

                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);
                        // Each id's status carries the shared error model, or null when the word
                        // passed validation.
                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu, ValidColumn, _ErrorModel);
                        }

                    }
                    else
                    {
                        // A zero-row update fails the edit. That group adds no group ids to
                        // _ParentDic, and the whole transaction is rolled back below.
                        _TaskResult = false;
                    }
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // The repeat check runs before the cancel and failure test, so it also runs
                    // when the edit is about to be rolled back. It receives only the groups of
                    // rows whose update succeeded. Its errors are logged inside RepeatValid and do
                    // not change this method's result.
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Reached only when no cancel arrived and every group that ran updated at least
                // one row.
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
        /// 编辑关键词地域标签（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditTab(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, long aData)
        {
            // Unlike the other edits, this method begins no transaction and makes no commit or
            // rollback call on the database.
            DBHelper _DBHelper = new DBHelper(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
               
                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tab, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                };
                // Only Tab and LocalStatus are recorded as changed; Tag and LastUpdateTime are not
                // listed.
                string[] _UpdateColumns = new string[] { JW_Keyword.Tab, JW_Keyword.LocalStatus };

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    // The row count is ignored, so zero rows updated is not a failure here. The
                    // change records and status are written for every chunk that runs.
                    Update(_DBHelper.Conn, uids, aData, JW_Keyword.Tab);
                    //操作记录
                    MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);
                    // The update's row count is not checked, so _TaskResult stays true and every
                    // group that starts writes its change records and status.
                    foreach (var uu in uids)
                    {
                        //生成推送数据和保存本地状态
                        SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu);
                    }
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                // Reached even if a cancel arrives during the loop. Groups not yet started are
                // skipped, but the tree status of the groups that ran is committed and the method
                // returns true.
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Only the log is written here. No database rollback is called, and the tree
                // status is not committed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit, as the transactional edits do.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑关键词暂停（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // Same flow as EditMatchType, applied to the Pause column with no validation and no
            // error model.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Keyword.Pause, JW_Keyword.Tag, JW_Keyword.LocalStatus };

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    // The pause state is stored as an int, so the enum is cast when it is written.
                    if (Update(_DBHelper.Conn, uids, (int)aData, JW_Keyword.Pause) > 0)
                    {
                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);

                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu);
                        }

                    }
                    else
                    {
                        // A group that updated no rows fails the edit, so the other groups' pause
                        // changes are rolled back as well.
                        _TaskResult = false;
                    }
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Discards every write from this call and skips the tree status commit.
                    _DBHelper.Rollback();
                    return false;
                }
                // The tree status is committed only after the database commit has returned without
                // throwing.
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
        /// 编辑关键词移动出价（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPrice(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, double aData)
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
                

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Keyword.Price, JW_Keyword.Tag, JW_Keyword.LastUpdateTime, JW_Keyword.LocalStatus };

                //本次批标错误提示
                string ValidColumn = JW_Keyword.Price;
                // The price is validated once. An invalid price is still written to every row,
                // with the error attached to each row's status on Price.
                ValidResult ValidationResult = KeywordPriceValidate.Validate(aData);
                LocalStatusModel _ErrorModel = null;
                if (ValidationResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = ValidationResult.ErrorCode;
                }

                // A single timestamp is shared by every group's MarkEdited call.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    if (Update(_DBHelper.Conn, uids, aData, JW_Keyword.Price) > 0)
                    {
                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);

                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu, ValidColumn, _ErrorModel);
                        }

                    }
                    else
                    {
                        // A zero-row update in any group makes the whole price edit roll back.
                        _TaskResult = false;
                    }
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancel or failure rolls back all price writes, including those from groups
                    // that succeeded.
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
        /// 编辑关键词最低均价（支持批量和多选）
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="sqlColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPCLowestPrice(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid,SqlColumn[] sqlColumns)
        {
            // Instead of one value for all rows, each row's Price is copied from another column of
            // the same row, named by the first entry of sqlColumns.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                

                List<SqlColumn> _SelectColumns = new List<SqlColumn>() 
                { 
                    new SqlColumn(){ ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName},
                    new SqlColumn(){ ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName},
                };
                // The caller's columns are appended to the select list. A null sqlColumns throws
                // here, before any update, and the catch rolls back and returns false.
                _SelectColumns.AddRange(sqlColumns);

                // Price, Tag and LocalStatus are recorded as changed; LastUpdateTime is not listed
                // for this edit.
                string[] _UpdateColumns = new string[] { JW_Keyword.Price, JW_Keyword.Tag, JW_Keyword.LocalStatus };

                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // sqlColumns must hold at least one entry, because each group reads sqlColumns[0].
                // An empty array makes each group throw, and the resulting AggregateException
                // reaches the catch, which rolls back and returns false.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), uids =>
                {
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        return;
                    }
                    //按编辑的批量数据更新
                    // 出价取各行自己的该列（如计算机端最低展现价）
                    if (UpdateFromColumn(_DBHelper.Conn, uids, JW_Keyword.Price, sqlColumns[0].ColumnName) > 0)
                    {
                        //操作记录
                        MarkEdited(_DBHelper.Conn, uids, _UpdateColumns, _UpdateTime);

                        // No error model is passed, because the copied prices are not validated
                        // here.
                        foreach (var uu in uids)
                        {
                            //生成推送数据和保存本地状态
                            SaveEditStatus(_DBHelper.Conn, _TreeStatus, uu);
                        }

                    }
                    // There is no else branch, so a group whose copy touched no rows does not set
                    // _TaskResult to false, and only a cancel or an exception leads to a rollback.
                    Parallel.ForEach(uids, uid =>
                    {
                        InTaskCount(aComm, _TaskTotalCount, ref _TaskCurrentCount);
                    });
                });

                //全选校验
                if (aComm.IsCancel || !_TaskResult)
                {
                    // _TaskResult is never cleared in this method, so this branch is taken only on
                    // cancel.
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed before the tree status, so a failed commit leaves the
                // edit status uncommitted.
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
                // Runs on every exit, including the early cancel return and the exception path.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
