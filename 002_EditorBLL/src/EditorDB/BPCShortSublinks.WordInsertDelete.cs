using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Pro.Common;
using Editor.Domain.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.Config;
using Bootstrap2;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        #region 高级修改

        /// <summary>
        /// Inserts aData.InsertString into the chosen columns of every selected record, all inside
        /// one transaction on one connection. Returns Result true only when every record was found
        /// and written without error and the run was not cancelled; otherwise everything is rolled
        /// back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid,
            WordInsertEditModel aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            // The transaction starts before the try block, so the finally block below releases the
            // writer on every path, including the early cancel return.
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                // A cancel raised before the run starts returns false before any record is read.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Tag and LastUpdateTime are always written, Repeat when a duplicate check or
                // backup is needed. The chosen columns come last, so every name in Coloums must
                // also be a column of the table.
                List<string> _UpdateColumns = new List<string> { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_PCShortSublinks.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                // One timestamp is taken for the whole run. Every record and every recheck notice
                // gets the same time, however long the batches take.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                #region 编辑的代码
                // SplitCollectionsByPer splits the ids into batches sized by
                // EditorConfig.TaskCount, and the batches run one at a time. All batches share
                // _DBHelper.Conn and its single transaction.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, aList =>
                {
                    // This flag belongs to the batch. Once it turns false, the rest of the batch
                    // is skipped, and this batch's failure makes the whole run roll back.
                    bool _TaskSecResult = true;
                    foreach (var item in aList)
                    {
                        // Cancel is checked before each record. Other batches stop only when they
                        // reach their own next check.
                        if (aComm.IsCancel || !_TaskSecResult)
                        {
                            break;
                        }
                        try
                        {
                            // The row is read by its UUID and only the first match is used. An id
                            // with no record is a failure, and it rolls back the whole run.
                            MPCShortSublinks mBean = GetList(_DBHelper.Conn, new List<SqlWhere>() { dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, item) }, null, null).FirstOrDefault();
                            if (mBean != null)
                            {
                                // With NeedBackup set, the record is written even when no field
                                // changes.
                                bool _NeedUpdate = aData.NeedBackup;
                                // With IsSkipView set, a record is left fully untouched if it
                                // already has a CreateUser, a LastUpdateTime, or a GroupUUID other
                                // than 0. It gets no update, no parent collection and no recheck
                                // notice.
                                if (aData.IsSkipView
                                    && (!string.IsNullOrEmpty(mBean.CreateUser) || mBean.LastUpdateTime != default(DateTime) || mBean.GroupUUID != 0))
                                {
                                    _NeedUpdate = _NeedUpdate | false;
                                }
                                else
                                {
                                    bool _NeedCreateup = false;
                                    if (aData.UpdateCreateupData)
                                    {
                                        // Each check is OR-ed in, so one match is enough to force
                                        // the write.
                                        _NeedCreateup = _NeedCreateup | PCShortSublinks(mBean, aData.UpdateCreateupColumn, aData.UpdateCreateup);
                                    }

                                    if (aData.UpdatePostData)
                                    {
                                        _NeedCreateup = _NeedCreateup | PCShortSublinks(mBean, aData.UpdatePostColumn, aData.UpdatePost);
                                    }

                                    _NeedUpdate = _NeedUpdate | _NeedCreateup;
                                    // The user and time are stamped on the in-memory record in
                                    // every case. The time reaches the store only if _NeedUpdate
                                    // ends up true; the user is not stored.
                                    mBean.CreateUser = DBKey.UserIndex;
                                    mBean.LastUpdateTime = _UpdateTime;

                                    // True only if at least one chosen column actually changed.
                                    bool _modifyWordInsert = InsertWordIntoColumns(mBean, aData);
                                    _NeedUpdate = _NeedUpdate | _modifyWordInsert;

                                    // SetTo301 forces a write only for records that pass IsJyGy.
                                    bool _SetTo301 = aData.SetTo301 && IsJyGy(mBean);
                                    _NeedUpdate = _NeedUpdate | _SetTo301;

                                    int _UpdateCount;
                                    if (_NeedUpdate)
                                    {
                                        // A failed update throws and fails the record below. A
                                        // count of 0 is not treated as failure.
                                        _UpdateCount = SaveWordEdit(_DBHelper.Conn, mBean, _UpdateColumns, _TreeStatus);
                                        // Parents of written records are gathered for the
                                        // duplicate check. The dictionary serves as a thread-safe
                                        // set, so TryAdd drops repeats and the value is unused.
                                        if (_NeedRepeat && mBean.GroupUUID != 0)
                                        {
                                            _ParentDic.TryAdd(mBean.GroupUUID, 0);
                                        }
                                    }
                                    else
                                    {
                                        _UpdateCount = 0;
                                    }

                                    // Only -1 marks the record as failed. Records that were
                                    // skipped or unchanged keep the batch successful.
                                    _TaskSecResult = _TaskSecResult && _UpdateCount != -1;

#if PCSHORTSUBLINKS_RECHECK
                                    // 另一产品的重查通知（WriteHelper、InfoType、TaskCommand.UserPhone、RecheckWord* 选项）本程序没有，这段不编入
                                    //重查判断
                                    if (aData.RecheckWord)
                                    {
                                        // The recheck tests the edited in-memory record, whether
                                        // or not it was written.
                                        bool _ResultUrl = PCShortSublinks(mBean, aData.RecheckWordColumn, aData.RecheckWordC, aData.RecheckWordV);
                                        bool _ResultView = PCShortSublinks(mBean, aData.RecheckWordViewColumn, aData.RecheckWordViewC, aData.RecheckWordViewV);
                                        if (_ResultUrl || _ResultView)
                                        {
                                            // The notice is sent on the shared connection with the
                                            // run timestamp and the record id.
                                            WriteHelper.WriteMessageAsync(_DBHelper.Conn, aComm.UserPhone, InfoType.ReCheck.ToString(), item, _UpdateTime);
                                        }
                                    }
#endif
                                }
                            }
                            else
                            {
                                _TaskSecResult = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception on one record is logged and fails its batch, which
                            // rolls back the whole run.
                            _TaskSecResult = false;
                            ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                        finally
                        {
                            // Progress is counted only while the task can be cancelled. Because
                            // the count sits in finally, missing and failed records count too. A
                            // line is reported at every 100th record: with 250 records there are
                            // reports at 100/250 and 200/250, and none at 250.
                            if (aComm.Cancelable)
                            {
                                System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                                int tmp_tcc = _TaskCurrentCount;
                                if (tmp_tcc % 100 == 0)
                                {
                                    aComm.ReportValue(tmp_tcc, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    // The batch result is merged into the run result only after the batch's loop
                    // ends normally.
                    if (!_TaskSecResult)
                    {
                        _TaskResult = false;
                    }
                });
                #endregion
                // The duplicate check runs once, after all batches, on the same connection and
                // before the commit. Parents are collected only when _NeedRepeat is true, so with
                // NeedBackup alone the set stays empty and the check does not run.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // An IgnoreRepeatCheck value other than 0 turns the check off.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // A cancel during the run, or any failed batch, undoes every write made by all
                // batches.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database commits first. The grid index is committed only when backup was
                // requested, and the tree edit status always follows.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();

                _EditResult.Result = true;

                return _EditResult;
            }
            catch (Exception ex)
            {
                // Exceptions outside the per-record handling, such as from the duplicate check or
                // the commits, roll back, are logged and return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 批量插入
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool InsertWordIntoColumns(MPCShortSublinks a, WordInsertEditModel aData)
        {
            // True only when at least one column was changed. The record is edited in place.
            bool _Result = false;
            try
            {
                // Names are matched exactly and are case-sensitive. Names that match no case are
                // ignored. A name listed twice gets the insert twice.
                foreach (string item in aData.Coloums)
                {
                    switch (item)
                    {
                        case "Text1":
                            {
                                // With IsSkipNull set, a null or empty text is left as is. The
                                // continue moves on to the next column.
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text1))
                                {
                                    continue;
                                }
                                // Insert position comes from aData.Post. When Result is false, the
                                // column is left unchanged.
                                WordEditResult t72 = WordEditHelper.WordEditInsert(a.Text1, aData.InsertString, aData.Post);
                                if (t72.Result)
                                {
                                    a.Text1 = t72.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text2":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text2))
                                {
                                    continue;
                                }
                                WordEditResult t73 = WordEditHelper.WordEditInsert(a.Text2, aData.InsertString, aData.Post);
                                if (t73.Result)
                                {
                                    a.Text2 = t73.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text3":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text3))
                                {
                                    continue;
                                }
                                WordEditResult t74 = WordEditHelper.WordEditInsert(a.Text3, aData.InsertString, aData.Post);
                                if (t74.Result)
                                {
                                    a.Text3 = t74.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text4":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text4))
                                {
                                    continue;
                                }
                                WordEditResult t75 = WordEditHelper.WordEditInsert(a.Text4, aData.InsertString, aData.Post);
                                if (t75.Result)
                                {
                                    a.Text4 = t75.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text5":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text5))
                                {
                                    continue;
                                }
                                WordEditResult t76 = WordEditHelper.WordEditInsert(a.Text5, aData.InsertString, aData.Post);
                                if (t76.Result)
                                {
                                    a.Text5 = t76.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text6":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text6))
                                {
                                    continue;
                                }
                                WordEditResult t77 = WordEditHelper.WordEditInsert(a.Text6, aData.InsertString, aData.Post);
                                if (t77.Result)
                                {
                                    a.Text6 = t77.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text7":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text7))
                                {
                                    continue;
                                }
                                WordEditResult t78 = WordEditHelper.WordEditInsert(a.Text7, aData.InsertString, aData.Post);
                                if (t78.Result)
                                {
                                    a.Text7 = t78.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text8":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text8))
                                {
                                    continue;
                                }
                                WordEditResult t79 = WordEditHelper.WordEditInsert(a.Text8, aData.InsertString, aData.Post);
                                if (t79.Result)
                                {
                                    a.Text8 = t79.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text9":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text9))
                                {
                                    continue;
                                }
                                WordEditResult t80 = WordEditHelper.WordEditInsert(a.Text9, aData.InsertString, aData.Post);
                                if (t80.Result)
                                {
                                    a.Text9 = t80.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Text10":
                            {
                                if (aData.IsSkipNull && string.IsNullOrEmpty(a.Text10))
                                {
                                    continue;
                                }
                                WordEditResult t81 = WordEditHelper.WordEditInsert(a.Text10, aData.InsertString, aData.Post);
                                if (t81.Result)
                                {
                                    a.Text10 = t81.NewValue;
                                    _Result = true;
                                }
                                break;
                            }
                        case "Url1":
                            {
                                // Link columns go through WordEditInsertHttp instead of
                                // WordEditInsert, with the same skip-empty rule.
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url1)))
                                {
                                    WordEditResult t46 = WordEditHelper.WordEditInsertHttp(a.Url1, aData.InsertString, aData.Post);
                                    if (t46.Result)
                                    {
                                        a.Url1 = t46.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url2":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url2)))
                                {
                                    WordEditResult t47 = WordEditHelper.WordEditInsertHttp(a.Url2, aData.InsertString, aData.Post);
                                    if (t47.Result)
                                    {
                                        a.Url2 = t47.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url3":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url3)))
                                {
                                    WordEditResult t48 = WordEditHelper.WordEditInsertHttp(a.Url3, aData.InsertString, aData.Post);
                                    if (t48.Result)
                                    {
                                        a.Url3 = t48.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url4":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url4)))
                                {
                                    WordEditResult t49 = WordEditHelper.WordEditInsertHttp(a.Url4, aData.InsertString, aData.Post);
                                    if (t49.Result)
                                    {
                                        a.Url4 = t49.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url5":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url5)))
                                {
                                    WordEditResult t50 = WordEditHelper.WordEditInsertHttp(a.Url5, aData.InsertString, aData.Post);
                                    if (t50.Result)
                                    {
                                        a.Url5 = t50.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url6":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url6)))
                                {
                                    WordEditResult t51 = WordEditHelper.WordEditInsertHttp(a.Url6, aData.InsertString, aData.Post);
                                    if (t51.Result)
                                    {
                                        a.Url6 = t51.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url7":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url7)))
                                {
                                    WordEditResult t52 = WordEditHelper.WordEditInsertHttp(a.Url7, aData.InsertString, aData.Post);
                                    if (t52.Result)
                                    {
                                        a.Url7 = t52.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url8":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url8)))
                                {
                                    WordEditResult t53 = WordEditHelper.WordEditInsertHttp(a.Url8, aData.InsertString, aData.Post);
                                    if (t53.Result)
                                    {
                                        a.Url8 = t53.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url9":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url9)))
                                {
                                    WordEditResult t54 = WordEditHelper.WordEditInsertHttp(a.Url9, aData.InsertString, aData.Post);
                                    if (t54.Result)
                                    {
                                        a.Url9 = t54.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                        case "Url10":
                            {
                                if (!(aData.IsSkipNull && string.IsNullOrEmpty(a.Url10)))
                                {
                                    WordEditResult t55 = WordEditHelper.WordEditInsertHttp(a.Url10, aData.InsertString, aData.Post);
                                    if (t55.Result)
                                    {
                                        a.Url10 = t55.NewValue;
                                        _Result = true;
                                    }
                                }
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Columns changed before the failure
                // stay changed, and the method returns true if any changed, so the caller may
                // still write a partial edit.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid,
            WordDeleteEditModel aData)
        {
            // Same flow as WordInsert, but removes words or values from the chosen columns, and
            // the same rules apply. Everything runs in one transaction that is rolled back on
            // cancel, on a missing record, on an Update returning -1, or on any exception.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Same column set as WordInsert: Tag and LastUpdateTime, Repeat when needed for the
                // duplicate check or backup, then the chosen columns.
                List<string> _UpdateColumns = new List<string> { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_PCShortSublinks.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 编辑的代码
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, aList =>
                {
                    bool _TaskSecResult = true;
                    foreach (var item in aList)
                    {
                        if (aComm.IsCancel || !_TaskSecResult)
                        {
                            break;
                        }
                        try
                        {
                            MPCShortSublinks mBean = GetList(_DBHelper.Conn, new List<SqlWhere>() { dal.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, item) }, null, null).FirstOrDefault();
                            if (mBean != null)
                            {
                                // With NeedBackup set, the record is written even if nothing is
                                // deleted.
                                bool _NeedUpdate = aData.NeedBackup;
                                // With IsSkipView set, records that already have a CreateUser, a
                                // LastUpdateTime, or a GroupUUID other than 0 are not touched at all.
                                if (aData.IsSkipView
                                    && (!string.IsNullOrEmpty(mBean.CreateUser) || mBean.LastUpdateTime != default(DateTime) || mBean.GroupUUID != 0))
                                {
                                    _NeedUpdate = _NeedUpdate | false;
                                }
                                else
                                {
                                    bool _NeedCreateup = false;
                                    if (aData.UpdateCreateupData)
                                    {
                                        _NeedCreateup = _NeedCreateup | PCShortSublinks(mBean, aData.UpdateCreateupColumn, aData.UpdateCreateup);
                                    }

                                    if (aData.UpdatePostData)
                                    {
                                        _NeedCreateup = _NeedCreateup | PCShortSublinks(mBean, aData.UpdatePostColumn, aData.UpdatePost);
                                    }

                                    _NeedUpdate = _NeedUpdate | _NeedCreateup;
                                    // The stamps are set in memory on every processed record. The
                                    // time is stored when the record is written, the user never.
                                    mBean.CreateUser = DBKey.UserIndex;
                                    mBean.LastUpdateTime = _UpdateTime;

                                    // DeleteWordFromColumns is called only when at least one
                                    // column is chosen. Its result then decides whether the
                                    // delete counts as a change.
                                    bool _modifyWordDelete = aData.Coloums.Count > 0;
                                    if (_modifyWordDelete)
                                    {
                                        _modifyWordDelete = DeleteWordFromColumns(mBean, aData);
                                    }
                                    _NeedUpdate = _NeedUpdate | _modifyWordDelete;

                                    bool _SetTo301 = aData.SetTo301 && IsJyGy(mBean);
                                    _NeedUpdate = _NeedUpdate | _SetTo301;

                                    int _UpdateCount;
                                    if (_NeedUpdate)
                                    {
                                        // A failed update throws, which fails the batch. Written
                                        // records in a group add that group for the duplicate
                                        // check.
                                        _UpdateCount = SaveWordEdit(_DBHelper.Conn, mBean, _UpdateColumns, _TreeStatus);
                                        if (_NeedRepeat && mBean.GroupUUID != 0)
                                        {
                                            _ParentDic.TryAdd(mBean.GroupUUID, 0);
                                        }
                                    }
                                    else
                                    {
                                        _UpdateCount = 0;
                                    }

                                    // Only -1 counts as failure. Records that are skipped or
                                    // unchanged do not fail the batch.
                                    _TaskSecResult = _TaskSecResult && _UpdateCount != -1;

#if PCSHORTSUBLINKS_RECHECK
                                    // 另一产品的重查通知（WriteHelper、InfoType、TaskCommand.UserPhone、RecheckWord* 选项）本程序没有，这段不编入
                                    //重查判断
                                    if (aData.RecheckWord)
                                    {
                                        // The recheck tests the record after the deletes, whether
                                        // or not it was written.
                                        bool _ResultUrl = PCShortSublinks(mBean, aData.RecheckWordColumn, aData.RecheckWordC, aData.RecheckWordV);
                                        bool _ResultView = PCShortSublinks(mBean, aData.RecheckWordViewColumn, aData.RecheckWordViewC, aData.RecheckWordViewV);
                                        if (_ResultUrl || _ResultView)
                                        {
                                            WriteHelper.WriteMessageAsync(_DBHelper.Conn, aComm.UserPhone, InfoType.ReCheck.ToString(), item, _UpdateTime);
                                        }
                                    }
#endif
                                }
                            }
                            else
                            {
                                // An id with no record fails its batch and rolls back the whole
                                // run.
                                _TaskSecResult = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            _TaskSecResult = false;
                            ServiceLocator.GetLogParent().Print.Error(ex);
                        }
                        finally
                        {
                            // Missing and failed records are counted too. A progress line is
                            // reported at every 100th record only.
                            if (aComm.Cancelable)
                            {
                                System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                                int tmp_tcc = _TaskCurrentCount;
                                if (tmp_tcc % 100 == 0)
                                {
                                    aComm.ReportValue(tmp_tcc, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    if (!_TaskSecResult)
                    {
                        _TaskResult = false;
                    }
                });
                #endregion
                // The duplicate check runs after all batches and before the commit, and only when
                // parents were collected and IgnoreRepeatCheck is 0.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // A cancel or any failed batch discards every write from all batches.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The grid index is committed only with backup. The tree edit status is committed
                // on every successful run.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();

                _EditResult.Result = true;

                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
