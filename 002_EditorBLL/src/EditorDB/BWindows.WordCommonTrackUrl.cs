/*
 * Batch-edits the title, description and URL fields of window rows inside one database
 * transaction. WordCommon and TrackURL follow the same path. They split the selected UUIDs into
 * chunks and process the chunks in parallel. For each chunk they read the rows, apply a per-row
 * edit (ApplyWordEdit or URLEditFun), stamp each changed row with an edited tag and a shared
 * timestamp, and write the listed columns back. A cancellation or any failed chunk rolls back the
 * whole transaction; otherwise the database commits first and the pending tree status (and grid
 * index, when a backup is requested) afterwards. ClearDeletedWordFields blanks chosen fields on
 * one row and reports whether anything changed.
 */
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        #region  公用方法

        #region ClearDeletedWordFields

        /// <summary>
        /// 字段删除
        /// </summary>
        private static bool ClearDeletedWordFields(MWindows source, WordDeleteEditModel aModels)
        {
            // Result turns true only when at least one listed field held a non-empty value and was
            // cleared. Fields that are already null or empty don't count, so a call whose listed
            // fields are all empty returns false.
            bool Result = false;
            try
            {
                // Columns are matched against the JW_Windows names. Any name outside the twelve
                // title, description and URL fields falls through the switch and is ignored. A
                // repeated name is harmless, because the second pass finds an empty string and
                // leaves Result as it was.
                foreach (var aModel in aModels.Coloums)
                {
                    switch (aModel)
                    {
                        case JW_Windows.Title1:
                            {
                                if (!string.IsNullOrEmpty(source.Title1))
                                {
                                    // The field is set to an empty string, not null, so later
                                    // string.IsNullOrEmpty checks treat it as already cleared.
                                    source.Title1 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Title2:
                            {
                                if (!string.IsNullOrEmpty(source.Title2))
                                {
                                    source.Title2 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Title3:
                            {
                                if (!string.IsNullOrEmpty(source.Title3))
                                {
                                    source.Title3 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Title4:
                            {
                                if (!string.IsNullOrEmpty(source.Title4))
                                {
                                    source.Title4 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Description1:
                            {
                                if (!string.IsNullOrEmpty(source.Description1))
                                {
                                    source.Description1 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Description2:
                            {
                                if (!string.IsNullOrEmpty(source.Description2))
                                {
                                    source.Description2 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Description3:
                            {
                                if (!string.IsNullOrEmpty(source.Description3))
                                {
                                    source.Description3 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Description4:
                            {
                                if (!string.IsNullOrEmpty(source.Description4))
                                {
                                    source.Description4 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Url1:
                            {
                                if (!string.IsNullOrEmpty(source.Url1))
                                {
                                    source.Url1 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Url2:
                            {
                                if (!string.IsNullOrEmpty(source.Url2))
                                {
                                    source.Url2 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Url3:
                            {
                                if (!string.IsNullOrEmpty(source.Url3))
                                {
                                    source.Url3 = "";
                                    Result = true;
                                }
                                break;
                            }
                        case JW_Windows.Url4:
                            {
                                if (!string.IsNullOrEmpty(source.Url4))
                                {
                                    source.Url4 = "";
                                    Result = true;
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception err)
            {
                 // The exception is logged and not rethrown. Fields cleared before the failure
                 // stay cleared, and Result still reports them.
                 Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            return Result;
        }

        #endregion ClearDeletedWordFields

        #region 数据批量编辑

        /// <param name="aComm">回调类</param>
        /// <param name="aKey">数据库连接</param>
        /// <param name="aData">批量处理参数</param>
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            // One DBHelper opens the transaction that every parallel chunk shares through
            // _DBHelper.Conn. Its writer is released in the finally block on every path.
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The grid index and tree status factories only collect pending changes. They are
            // committed after the database commit succeeds, so a rollback leaves them uncommitted.
            var _GridAgent = new Factory.GridIndexFactory(aKey);
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // A cancel requested before the work starts returns false before any row is read
                // or written; the finally block still releases the writer.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #region 编辑字段

                // UUID, GroupUUID and Tag are always in the update list, so the edited tag set on
                // a changed row is persisted together with its edited fields.
                var _UpdateColumns = new List<string>() {
                    JW_Windows.UUID,
                    JW_Windows.GroupUUID,
                    JW_Windows.Tag,
                };
                // NeedRepeat judges from the chosen columns whether a duplicate check is needed
                // afterwards. The same flag decides whether rows are recorded in _ParentDic.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Description1 is written back whenever the duplicate check or the backup is
                    // wanted, even if it isn't among the chosen columns.
                    _UpdateColumns.Add(JW_Windows.Description1);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                // A ConcurrentDictionary is used because several chunks write to it at once. It
                // maps each row's UUID to its GroupUUID, and only rows read while _NeedRepeat is
                // true are added.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // The time is taken once before the loop, so every row edited in this batch gets
                // the same LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                // _TaskTotalCount is the number of selected UUIDs. _TaskCurrentCount is raised
                // with Interlocked.Add by each chunk that finishes, because chunks run
                // concurrently.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Any chunk can set this shared flag to false, and nothing sets it back to true. A
                // single failing chunk therefore fails the whole batch.
                bool _TaskResult = true;
                //开始更新
                System.Threading.Tasks.Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aIndexs =>
                {
                    // Each chunk handed out by SplitCollectionsByPer, sized from
                    // EditorConfig.TaskCount, runs this body on its own. The try block keeps one
                    // chunk's exception from escaping Parallel.ForEach and turns it into
                    // _TaskResult = false.
                    try
                    {
                        bool _State;
                        // The chunk's rows are read over the shared transactional connection. A
                        // null or empty result marks the whole batch as failed, and the chunk
                        // returns without writing or adding to the progress count.
                        var aRows = ReadChosen(_DBHelper.Conn, aIndexs);
                        if (aRows == null || aRows.Count == 0)
                        {
                            _TaskResult = false;
                            return;
                        }
                        foreach (var aRow in aRows)
                        {
                            //重复字典
                            if (_NeedRepeat)
                            {
                                // Every row read is recorded, whether or not its fields change, so
                                // the later duplicate check covers all selected rows.
                                _ParentDic[aRow.UUID] = aRow.GroupUUID;
                            }
                            //执行拼接
                            _State = ApplyWordEdit(aRow, aData);
                            //更新参数
                            if (!_State) continue;
                            // Only rows where ApplyWordEdit changed at least one field mark their
                            // group in the tree status and receive the edited tag and the new
                            // timestamp.
                            _TreeStatus.Add(Domain.CommEnum.EDataType.Windows, aRow.GroupUUID);
                            aRow.Tag = BGroup.EditedTag(aRow.Tag);
                            aRow.LastUpdateTime = _UpdateTime;
                        }
                        // Every row of the chunk is written back, including unchanged ones. For
                        // those rows the listed columns simply carry the values just read.
                        foreach (var _Row in aRows) { UpdateByColumns(_DBHelper.Conn, _Row, _UpdateColumns.ToArray()); }
                        //统计
                        System.Threading.Interlocked.Add(ref _TaskCurrentCount, aIndexs.Count);
                    }
                    catch (Exception err)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                        _TaskResult = false;
                    }
                    finally
                    {
                        // Progress is reported after each chunk, even a failed one. A failed chunk
                        // adds nothing to the counter, so the reported value can stay below the
                        // total; the counter may also already include other chunks' counts.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // This runs after every chunk has finished. RepeatValid gets the collected UUIDs
                // unless EditorConfig.IgnoreRepeatCheck is non-zero or nothing was collected. With
                // backup requested but _NeedRepeat false, _ParentDic stays empty, so the check is
                // skipped.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    //重复及备份检测
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion 编辑字段

                // A cancel during the loop or any failed chunk rolls back all chunks' writes
                // together, because they share one transaction.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commits first, then the grid index (only when a backup was
                // requested), then the tree status. That way those pending changes are committed
                // only after the rows themselves are.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // This catches exceptions raised outside the chunk bodies, such as from
                // RepeatValid or Commit, rolls back and reports false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // The writer is released on every exit path, including the early return on cancel.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion 数据批量编辑

        #region ApplyWordEdit

        /// <summary>
        /// 前缀或后缀
        /// </summary>
        private static bool ApplyWordEdit(MWindows source, WordCommonEditModel vm)
        {
            // Result becomes true once any chosen column receives a new value from the helper; it
            // stays false if every column was skipped or refused.
            bool Result = false;
            try
            {
                foreach (var aModel in vm.Coloums)
                {
                    switch (aModel)
                    {
                        case JW_Windows.Title1:
                            {
                                // With IsSkipNull set, a null or empty field is left alone.
                                // Without it, the empty value still goes to the helper, so for
                                // example an empty Title1 can be filled from CommonString.
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Title1))
                                {
                                    break;
                                }
                                // WordEditHelper.WordEditCommon returns a Result flag and a
                                // NewValue. The field is assigned only when Result is true, so a
                                // refused edit keeps the original text.
                                var aResult = WordEditHelper.WordEditCommon(source.Title1, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Title1 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Title2:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Title2))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Title2, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Title2 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Title3:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Title3))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Title3, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Title3 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Title4:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Title4))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Title4, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Title4 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Description1:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Description1))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Description1, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Description1 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Description2:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Description2))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Description2, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Description2 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Description3:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Description3))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Description3, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Description3 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Description4:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Description4))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommon(source.Description4, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Description4 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Url1:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Url1))
                                {
                                    break;
                                }
                                // URL columns go through WordEditCommonHttp instead of
                                // WordEditCommon, with the same skip rule and the same
                                // assign-only-on-success pattern.
                                var aResult = WordEditHelper.WordEditCommonHttp(source.Url1, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Url1 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Url2:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Url2))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommonHttp(source.Url2, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Url2 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Url3:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Url3))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommonHttp(source.Url3, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Url3 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                        case JW_Windows.Url4:
                            {
                                if (vm.IsSkipNull && string.IsNullOrEmpty(source.Url4))
                                {
                                    break;
                                }
                                var aResult = WordEditHelper.WordEditCommonHttp(source.Url4, vm.CommonString);
                                if (!aResult.Result) break;
                                source.Url4 = aResult.NewValue;
                                Result = true;
                                break;
                            }
                    }
                }
            }
            catch (Exception err)
            {
                // The exception is logged and swallowed. Columns already changed on this row stay
                // changed and Result stays true, so WordCommon still tags the row and writes it
                // back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            return Result;
        }

        #endregion ApplyWordEdit

        #region 数据批量编辑

        /// <summary>
        /// 数据批量编辑
        /// </summary>
        /// <param name="aComm">回调类</param>
        /// <param name="aKey">数据库连接</param>
        /// <param name="aTemplate">批量处理参数</param>
        public static AdvEditResult TrackURL(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
        {
            // TrackURL follows the same transaction and chunking pattern as WordCommon, but it has
            // no grid index step and no duplicate check.
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                // Unlike WordCommon, this early cancel reports zero progress out of the total
                // before returning false.
                if (aComm.IsCancel)
                {
                    aComm.ReportValue(0, UUIDs.Count);
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #region 编辑字段

                // UUID, GroupUUID and Tag are always written, so the edited tag of a changed row
                // is persisted with its URLs.
                var _UpdateColumns = new List<string>() {
                    JW_Windows.UUID,
                    JW_Windows.GroupUUID,
                    JW_Windows.Tag
                };
                // When URLModel.Coloums is null, only the three key columns are written.
                // URLEditFun then throws on its loop inside its own try, logs the error and
                // returns false, so rows are written back unchanged.
                if (aTemplate.URLModel.Coloums != null)
                {
                    _UpdateColumns.AddRange(aTemplate.URLModel.Coloums);
                }
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = UUIDs.Count;
                int _TaskCurrentCount = 0;
                // This is the same shared failure flag as in WordCommon: any chunk can clear it,
                // and it is never reset.
                bool _TaskResult = true;
                //开始更新
                System.Threading.Tasks.Parallel.ForEach(
                    TaskSplitHelper<long>.SplitCollectionsByPer(UUIDs, EditorConfig.TaskCount), aIndexs =>
                {
                    try
                    {
                        bool _State;
                        // The rows are read over the shared connection. A null or empty result
                        // fails the whole batch, and nothing from this chunk is written.
                        var aRows = ReadChosen(_DBHelper.Conn, aIndexs);
                        if (aRows == null || aRows.Count == 0)
                        {
                            _TaskResult = false;
                            return;
                        }
                        foreach (var aRow in aRows)
                        {
                            //执行拼接
                            _State = URLEditFun(aRow, aTemplate);
                            //更新参数
                            if (!_State) continue;
                            // Only rows that URLEditFun changed get the edited tag and the shared
                            // batch timestamp.
                            aRow.Tag = BGroup.EditedTag(aRow.Tag);
                            aRow.LastUpdateTime = _UpdateTime;
                        }
                        // All rows of the chunk are written back, changed or not, using the same
                        // column list.
                        foreach (var _Row in aRows) { UpdateByColumns(_DBHelper.Conn, _Row, _UpdateColumns.ToArray()); }
                        //统计
                        System.Threading.Interlocked.Add(ref _TaskCurrentCount, aIndexs.Count);
                    }
                    catch (Exception err)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                        _TaskResult = false;
                    }
                    finally
                    {
                        // Progress is reported after every chunk, including failed ones, which add
                        // nothing to the count.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });

                #endregion 编辑字段

                // A cancel or any failed chunk rolls back every chunk's writes in the shared
                // transaction.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commits before the tree status, so tree status is committed only
                // once the rows are stored.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // This catches failures outside the chunk bodies, such as during Commit, rolls
                // back and reports false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion 数据批量编辑

        #region URLEditFun

        /// <summary>
        /// Rewrites each URL column named in aModel.URLModel.Coloums using the whole template and
        /// returns true if any URL changed. Non-URL names are ignored. There is no skip-empty check
        /// here, so empty URLs are also passed to URLEditHttp, and its Result decides whether they
        /// change.
        /// </summary>
        public static bool URLEditFun(MWindows aSource, MConditionTemplate aModel)
        {
            bool aResult = false;
            try
            {
                foreach (var _Type in aModel.URLModel.Coloums)
                {
                    switch (_Type)
                    {
                        case JW_Windows.Url1:
                            // URLEditHttp gets the current URL and the whole template. The field
                            // is replaced only when Result is true, so a refused rewrite keeps the
                            // original.
                            var aUrl1 = URLEditHelper.URLEditHttp(aSource.Url1, aModel);
                            if (!aUrl1.Result) break;
                            aSource.Url1 = aUrl1.NewValue;
                            aResult = true;
                            break;

                        case JW_Windows.Url2:
                            var aUrl2 = URLEditHelper.URLEditHttp(aSource.Url2, aModel);
                            if (!aUrl2.Result) break;
                            aSource.Url2 = aUrl2.NewValue;
                            aResult = true;
                            break;

                        case JW_Windows.Url3:
                            var aUrl3 = URLEditHelper.URLEditHttp(aSource.Url3, aModel);
                            if (!aUrl3.Result) break;
                            aSource.Url3 = aUrl3.NewValue;
                            aResult = true;
                            break;

                        case JW_Windows.Url4:
                            var aUrl4 = URLEditHelper.URLEditHttp(aSource.Url4, aModel);
                            if (!aUrl4.Result) break;
                            aSource.Url4 = aUrl4.NewValue;
                            aResult = true;
                            break;
                    }
                }
            }
            catch (Exception err)
            {
                // The exception is logged and swallowed. URLs rewritten before the failure stay
                // rewritten, and the return value still reports them.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            return aResult;
        }

        #endregion URLEditFun

        #endregion  公用方法
    }
}
