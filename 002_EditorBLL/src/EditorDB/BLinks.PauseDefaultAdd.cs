/*
 * Converts one link record with ten description/text/url slots into the list form an outside API
 * request takes, and edits or adds link rows in batches. The conversion also appends a
 * before/after entry to the record's Modfs for every slot field that differs from its backup
 * value. EditPause, EditDefault and Add share one pattern: open a transaction for the keyed
 * database, split the input ids into chunks, and work the chunks in parallel on one shared
 * connection, with a shared success flag and the task's cancel flag able to stop every chunk. The
 * database is committed, followed by the recorders, only when nothing failed or was cancelled;
 * otherwise it is rolled back. The writer is released on every exit from the try.
 */
using Editor.DalSQLite.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
namespace Editor.BLL.EditorDB
{
    /// <summary>
    ///<see cref="Editor.Domain.EditorDB.JW_Links"/>
    ///</summary>
    public partial class BLinks
    {
        /// <summary>
        /// 将表格JML转换为接口模型
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Pro.QH360API.Model.Request.FengWuRequest.LinksType> ConvertToAPIModel(Domain.EditorDB.MLinks aValue)
        {
            // The whole conversion sits in one try, so any exception, including the one from
            // dereferencing a null aValue, is logged and turned into a null result instead of
            // reaching the caller.
            try
            {
                // Slots are added in fixed order from 1 to 10, so a list index is always the slot
                // number minus one; the backwards trim below relies on that order.
                var result = new List<Pro.QH360API.Model.Request.FengWuRequest.LinksType>();
                // Each slot copies its Dece, Text and Url into the request's dece, text and url
                // fields exactly as they are, with no trimming, validation or null replacement.
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece1, text = aValue.Text1, url = aValue.Url1 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece2, text = aValue.Text2, url = aValue.Url2 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece3, text = aValue.Text3, url = aValue.Url3 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece4, text = aValue.Text4, url = aValue.Url4 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece5, text = aValue.Text5, url = aValue.Url5 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece6, text = aValue.Text6, url = aValue.Url6 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece7, text = aValue.Text7, url = aValue.Url7 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece8, text = aValue.Text8, url = aValue.Url8 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece9, text = aValue.Text9, url = aValue.Url9 });
                result.Add(new Pro.QH360API.Model.Request.FengWuRequest.LinksType() { dece = aValue.Dece10, text = aValue.Text10, url = aValue.Url10 });
                // Walks backwards from slot 10 and drops slots whose three fields are all null or
                // empty, stopping at the first slot with any content. Example: slots 1, 2 and 4
                // filled, slots 3 and 5 to 10 empty: indices 9 down to 4 are removed, index 3
                // (slot 4) stops the loop, and four entries remain with empty slot 3 still in the
                // middle.
                for (int i = result.Count - 1; i >= 0; i--)
                {
                    // A slot counts as empty only when all three fields are null or empty; a slot
                    // with only a url, or with whitespace in one field, is kept and ends the trim.
                    if (string.IsNullOrEmpty(result[i].dece) && string.IsNullOrEmpty(result[i].text) && string.IsNullOrEmpty(result[i].url))
                    {
                        // Removing from the tail keeps the indices of the entries still to be
                        // checked valid, and each removal is at the end of the list, so nothing
                        // shifts.
                        result.RemoveAt(i);
                    }
                    else
                    {
                        // Stopping at the first non-empty slot from the end is what keeps interior
                        // empty slots, so slot positions up to the last filled slot are preserved
                        // instead of compacted.
                        break;
                    }
                }
                // From here each of the thirty slot fields is compared with its Bak value, and
                // when they differ a ModfColumn with the old value, the new value and the field
                // name is appended to aValue.Modfs. This changes the input record itself. String
                // inequality treats null and an empty string as different, so a field going from
                // null to "" is recorded as a change. Nothing here clears Modfs, so each call adds
                // its entries to whatever the list already holds.
                if (aValue.Dece1 != aValue.Dece1Bak)
                {
                    // nameof gives the bare property name, for example "Dece1", so Column holds
                    // the property name, not a table-qualified name.
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece1Bak, ColumnAfter = aValue.Dece1, Column = nameof(aValue.Dece1) });
                }
                if (aValue.Text1 != aValue.Text1Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text1Bak, ColumnAfter = aValue.Text1, Column = nameof(aValue.Text1) });
                }
                if (aValue.Url1 != aValue.Url1Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url1Bak, ColumnAfter = aValue.Url1, Column = nameof(aValue.Url1) });
                }
                if (aValue.Dece2 != aValue.Dece2Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece2Bak, ColumnAfter = aValue.Dece2, Column = nameof(aValue.Dece2) });
                }
                if (aValue.Text2 != aValue.Text2Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text2Bak, ColumnAfter = aValue.Text2, Column = nameof(aValue.Text2) });
                }
                if (aValue.Url2 != aValue.Url2Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url2Bak, ColumnAfter = aValue.Url2, Column = nameof(aValue.Url2) });
                }
                if (aValue.Dece3 != aValue.Dece3Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece3Bak, ColumnAfter = aValue.Dece3, Column = nameof(aValue.Dece3) });
                }
                if (aValue.Text3 != aValue.Text3Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text3Bak, ColumnAfter = aValue.Text3, Column = nameof(aValue.Text3) });
                }
                if (aValue.Url3 != aValue.Url3Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url3Bak, ColumnAfter = aValue.Url3, Column = nameof(aValue.Url3) });
                }
                if (aValue.Dece4 != aValue.Dece4Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece4Bak, ColumnAfter = aValue.Dece4, Column = nameof(aValue.Dece4) });
                }
                if (aValue.Text4 != aValue.Text4Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text4Bak, ColumnAfter = aValue.Text4, Column = nameof(aValue.Text4) });
                }
                if (aValue.Url4 != aValue.Url4Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url4Bak, ColumnAfter = aValue.Url4, Column = nameof(aValue.Url4) });
                }
                if (aValue.Dece5 != aValue.Dece5Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece5Bak, ColumnAfter = aValue.Dece5, Column = nameof(aValue.Dece5) });
                }
                if (aValue.Text5 != aValue.Text5Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text5Bak, ColumnAfter = aValue.Text5, Column = nameof(aValue.Text5) });
                }
                if (aValue.Url5 != aValue.Url5Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url5Bak, ColumnAfter = aValue.Url5, Column = nameof(aValue.Url5) });
                }
                if (aValue.Dece6 != aValue.Dece6Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece6Bak, ColumnAfter = aValue.Dece6, Column = nameof(aValue.Dece6) });
                }
                if (aValue.Text6 != aValue.Text6Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text6Bak, ColumnAfter = aValue.Text6, Column = nameof(aValue.Text6) });
                }
                if (aValue.Url6 != aValue.Url6Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url6Bak, ColumnAfter = aValue.Url6, Column = nameof(aValue.Url6) });
                }
                if (aValue.Dece7 != aValue.Dece7Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece7Bak, ColumnAfter = aValue.Dece7, Column = nameof(aValue.Dece7) });
                }
                if (aValue.Text7 != aValue.Text7Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text7Bak, ColumnAfter = aValue.Text7, Column = nameof(aValue.Text7) });
                }
                if (aValue.Url7 != aValue.Url7Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url7Bak, ColumnAfter = aValue.Url7, Column = nameof(aValue.Url7) });
                }
                if (aValue.Dece8 != aValue.Dece8Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece8Bak, ColumnAfter = aValue.Dece8, Column = nameof(aValue.Dece8) });
                }
                if (aValue.Text8 != aValue.Text8Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text8Bak, ColumnAfter = aValue.Text8, Column = nameof(aValue.Text8) });
                }
                if (aValue.Url8 != aValue.Url8Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url8Bak, ColumnAfter = aValue.Url8, Column = nameof(aValue.Url8) });
                }
                if (aValue.Dece9 != aValue.Dece9Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece9Bak, ColumnAfter = aValue.Dece9, Column = nameof(aValue.Dece9) });
                }
                if (aValue.Text9 != aValue.Text9Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text9Bak, ColumnAfter = aValue.Text9, Column = nameof(aValue.Text9) });
                }
                if (aValue.Url9 != aValue.Url9Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url9Bak, ColumnAfter = aValue.Url9, Column = nameof(aValue.Url9) });
                }
                if (aValue.Dece10 != aValue.Dece10Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Dece10Bak, ColumnAfter = aValue.Dece10, Column = nameof(aValue.Dece10) });
                }
                if (aValue.Text10 != aValue.Text10Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Text10Bak, ColumnAfter = aValue.Text10, Column = nameof(aValue.Text10) });
                }
                if (aValue.Url10 != aValue.Url10Bak)
                {
                    aValue.Modfs.Add(new Domain.Common.ModfColumn() { ColumnBefore = aValue.Url10Bak, ColumnAfter = aValue.Url10, Column = nameof(aValue.Url10) });
                }
                // The trim above only shapes the returned list; change tracking compared all
                // thirty fields, including trailing slots that were dropped from the result.
                return result;
            }
            catch (Exception ex)
            {
                // The error is logged through the service locator's logger with a fixed code and
                // the exception. Callers get null, not an empty list, and must check for it before
                // use.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("2222", ex);
                return null;
            }
        }
        /// <summary>
        /// 改标暂停
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">连接键（切换数据库使用）</param>
        /// <param name="aSelectedUuid">选中的uuid</param>
        /// <param name="aData">改标暂停</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(Domain.Common.TaskCommand aComm, Domain.Common.DBKey aKey, List<long> aSelectedUuid, Domain.CommEnum.EPause aData)
        {
            // The helper is created and its transaction begun before the try, so an exception from
            // these lines or the next one is not caught here and the finally block does not run
            // for it.
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Collects the group UUIDs whose links changed; its Commit is called only after the
            // database commit succeeds, so on rollback it is never committed.
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // A cancel seen before any work returns false at once; no row has been read or
                // written yet, and the finally block still releases the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }
                var _SelectColumns = new Domain.SQL.Model.SqlColumn[]
                {
                    new Domain.SQL.Model.SqlColumn(){ColumnName="UUID",TableName= Domain.EditorDB.JW_Links.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="Modfs",TableName= Domain.EditorDB.JW_Links.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="OperationType",TableName= Domain.EditorDB.JW_Links.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="Pause",TableName= Domain.EditorDB.JW_Links.TableName},
                };
                // UpdateByColumns is limited to these three columns, so each row's write touches
                // only the pause value, the tag and the update time, whatever else the loaded
                // object holds.
                var _UpdateColumns = new string[] { Domain.EditorDB.JW_Links.Pause, Domain.EditorDB.JW_Links.Tag, Domain.EditorDB.JW_Links.LastUpdateTime };
                // One timestamp is taken before the parallel work, so every row changed in this
                // call gets the same LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                // Shared by all chunks as a stop signal: a chunk that fails sets it to false, the
                // other chunks see it before their next item and stop, and the check after the
                // loop then rolls back the whole call.
                var _TaskResult = true;
                // The selected ids are split into sublists by the helper using
                // EditorConfig.TaskCount, and each sublist runs on its own parallel worker. All
                // workers use the same _DBHelper.Conn inside the single transaction, so one commit
                // or rollback covers every row.
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount), aValue =>
                {
                    for (int i = 0; i < aValue.Count; i++)
                    {
                        // Checked before each item, so cancellation or another chunk's failure
                        // stops a chunk between rows, never partway through one row's update.
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        // The row is read on the shared connection; TagBak and PauseBak on the
                        // loaded object supply the before values for the change entries below.
                        var _Links = GetOne(_DBHelper.Conn, aValue[i]);//获取对象
                        // A selected id with no row fails the whole batch instead of being
                        // skipped.
                        if (_Links == null)
                        {
                            _TaskResult = false;
                            break;
                        }
                        // A row tagged Add keeps that tag; any other tag is set to Update, and the
                        // tag change is recorded with TagBak as the before value.
                        if (_Links.Tag != Domain.CommEnum.ETagType.Add)
                        {
                            _Links.Tag = Domain.CommEnum.ETagType.Update;
                            _Links.Modfs.Add(new Domain.Common.ModfColumn() { Column = Domain.EditorDB.JW_Links.Tag, ColumnBefore = _Links.TagBak.ToString(), ColumnAfter = _Links.Tag.ToString() });
                        }
                        // The pause entry is added even when aData equals PauseBak, so every
                        // processed row gets a Pause entry in Modfs.
                        _Links.Modfs.Add(new Domain.Common.ModfColumn() { Column = Domain.EditorDB.JW_Links.Pause, ColumnBefore = _Links.PauseBak.ToString(), ColumnAfter = aData.ToString() });
                        _Links.Pause = aData;
                        _Links.LastUpdateTime = _UpdateTime;
                        // Success is a positive affected-row count; a zero count means nothing was
                        // written and fails the batch.
                        if (UpdateByColumns(_DBHelper.Conn, _Links, _UpdateColumns) > 0)
                        {
                            // Registers the row's GroupUUID with the tree-status recorder under
                            // the Links data type. A Pause entry was always added just above, so
                            // in this method the branch is taken for every written row.
                            if (_Links.Modfs.Count > 0)
                            {
                                _TreeStatus.Add(Domain.CommEnum.EDataType.Links, _Links.GroupUUID);
                            }
                            // Interlocked keeps the shared counter correct when several chunks
                            // finish rows at the same time.
                            System.Threading.Interlocked.Add(ref _TaskCurrentCount, 1);
                        }
                        else
                        {
                            _TaskResult = false;
                            break;
                        }
                    }
                });
                // Parallel.ForEach returns only after all chunks finish, so this single check sees
                // the final flag. A cancel that arrives after the last row still rolls back every
                // row already written.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first and the tree-status recorder only after it, so its
                // records are committed only for a batch the database accepted.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside a worker (Parallel.ForEach rethrows
                // those as an AggregateException), rolls back the whole transaction and is logged;
                // the caller sees false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit from the try, including the early cancel return, so the
                // writer is released whether the call succeeds, fails or is cancelled.
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 编辑默认属性，用于批量编辑,不允许编辑tag
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">连接键（切换数据库使用）</param>
        /// <param name="aSelectedUuid">选中的uuid</param>
        /// <param name="aData">数据</param>
        /// <param name="aColumn">字段名</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(Domain.Common.TaskCommand aComm, Domain.Common.DBKey aKey, List<long> aSelectedUuid,
            string aData, string aColumn)
        {
            // Uses the same transaction, tree-status and parallel-chunk pattern as EditPause; only
            // the field written differs, chosen by aColumn.
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // The write list is aColumn plus Tag and LastUpdateTime, so the caller's column
                // name goes straight into UpdateByColumns. It must be one of the thirty slot names
                // the switch below handles for the run to succeed.
                var _UpdateColumns = new List<string> { aColumn, Domain.EditorDB.JW_Links.Tag, Domain.EditorDB.JW_Links.LastUpdateTime };
                // One timestamp for the whole call, shared by every row the chunks write.
                var _UpdateTime = DateTime.Now;
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, Domain.Config.EditorConfig.TaskCount), aValue =>
                {
                    for (int i = 0; i < aValue.Count; i++)
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        // The selected UUIDs are the link rows.
                        // A UUID of 0 fails the whole batch rather than being skipped.
                        var _JW_Links_Check = aValue[i] != 0;
                        if (!_JW_Links_Check)
                        {
                            _TaskResult = false;
                            break;
                        }
                        var _Data = GetOne(_DBHelper.Conn, aValue[i]);//获取对象
                        // A missing row fails the batch, as in EditPause.
                        if (_Data == null) { _TaskResult = false; break; }
                        // A row tagged Add keeps that tag; any other tag becomes Update and the
                        // change is recorded with TagBak as the before value.
                        if (_Data.Tag != Domain.CommEnum.ETagType.Add)
                        {
                            _Data.Tag = Domain.CommEnum.ETagType.Update;
                            _Data.Modfs.Add(new Domain.Common.ModfColumn()
                            {
                                Column = Domain.EditorDB.JW_Links.Tag,
                                ColumnBefore = _Data.TagBak.ToString(),
                                ColumnAfter = _Data.Tag.ToString()
                            });
                        }
                        // aColumn picks which slot field receives aData, by exact, case-sensitive
                        // match, so "dece1" falls to default. Each case records the field's Bak
                        // value as before and aData as after, then assigns aData. Example: aColumn
                        // "Url3", aData "x": Modfs gains Url3Bak→"x", Url3 becomes "x", and the
                        // update writes Url3, Tag and LastUpdateTime.
                        switch (aColumn)
                        {
                            // aData is already a string, so ToString returns the same value; a
                            // null aData throws here and the catch below rolls the call back.
                            case "Dece1":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn()
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece1,
                                    ColumnBefore = _Data.Dece1Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece1 = aData.ToString();
                                break;
                            case "Text1":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text1,
                                    ColumnBefore = _Data.Text1Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text1 = aData.ToString();
                                break;
                            case "Url1":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url1,
                                    ColumnBefore = _Data.Url1Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url1 = aData.ToString();
                                break;
                            case "Dece2":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece2,
                                    ColumnBefore = _Data.Dece2Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece2 = aData.ToString();
                                break;
                            case "Text2":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text2,
                                    ColumnBefore = _Data.Text2Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text2 = aData.ToString();
                                break;
                            case "Url2":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url2,
                                    ColumnBefore = _Data.Url2Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url2 = aData.ToString();
                                break;
                            case "Dece3":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece3,
                                    ColumnBefore = _Data.Dece3Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece3 = aData.ToString();
                                break;
                            case "Text3":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text3,
                                    ColumnBefore = _Data.Text3Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text3 = aData.ToString();
                                break;
                            case "Url3":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url3,
                                    ColumnBefore = _Data.Url3Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url3 = aData.ToString();
                                break;
                            case "Dece4":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece4,
                                    ColumnBefore = _Data.Dece4Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece4 = aData.ToString();
                                break;
                            case "Text4":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text4,
                                    ColumnBefore = _Data.Text4Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text4 = aData.ToString();
                                break;
                            case "Url4":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url4,
                                    ColumnBefore = _Data.Url4Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url4 = aData.ToString();
                                break;
                            case "Dece5":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece5,
                                    ColumnBefore = _Data.Dece5Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece5 = aData.ToString();
                                break;
                            case "Text5":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text5,
                                    ColumnBefore = _Data.Text5Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text5 = aData.ToString();
                                break;
                            case "Url5":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url5,
                                    ColumnBefore = _Data.Url5Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url5 = aData.ToString();
                                break;
                            case "Dece6":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece6,
                                    ColumnBefore = _Data.Dece6Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece6 = aData.ToString();
                                break;
                            case "Text6":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text6,
                                    ColumnBefore = _Data.Text6Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text6 = aData.ToString();
                                break;
                            case "Url6":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url6,
                                    ColumnBefore = _Data.Url6Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url6 = aData.ToString();
                                break;
                            case "Dece7":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece7,
                                    ColumnBefore = _Data.Dece7Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece7 = aData.ToString();
                                break;
                            case "Text7":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text7,
                                    ColumnBefore = _Data.Text7Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text7 = aData.ToString();
                                break;
                            case "Url7":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url7,
                                    ColumnBefore = _Data.Url7Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url7 = aData.ToString();
                                break;
                            case "Dece8":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece8,
                                    ColumnBefore = _Data.Dece8Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece8 = aData.ToString();
                                break;
                            case "Text8":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text8,
                                    ColumnBefore = _Data.Text8Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text8 = aData.ToString();
                                break;
                            case "Url8":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url8,
                                    ColumnBefore = _Data.Url8Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url8 = aData.ToString();
                                break;
                            case "Dece9":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece9,
                                    ColumnBefore = _Data.Dece9Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece9 = aData.ToString();
                                break;
                            case "Text9":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text9,
                                    ColumnBefore = _Data.Text9Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text9 = aData.ToString();
                                break;
                            case "Url9":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url9,
                                    ColumnBefore = _Data.Url9Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url9 = aData.ToString();
                                break;
                            case "Dece10":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Dece10,
                                    ColumnBefore = _Data.Dece10Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Dece10 = aData.ToString();
                                break;
                            case "Text10":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Text10,
                                    ColumnBefore = _Data.Text10Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Text10 = aData.ToString();
                                break;
                            case "Url10":
                                _Data.Modfs.Add(new Domain.Common.ModfColumn
                                {
                                    Column = Domain.EditorDB.JW_Links.Url10,
                                    ColumnBefore = _Data.Url10Bak,
                                    ColumnAfter = aData.ToString()
                                });
                                _Data.Url10 = aData.ToString();
                                break;
                            // An unknown column name sets the failure flag, so the final check
                            // rolls back the whole call even if this or other rows were written.
                            default:
                                _TaskResult = false;
                                break;
                        }
                        // Every row in the call gets the timestamp taken before the parallel loop.
                        _Data.LastUpdateTime = _UpdateTime;
                        // The column list is turned into an array for each row; only aColumn, Tag
                        // and LastUpdateTime are written, and a zero count fails the batch.
                        if (UpdateByColumns(_DBHelper.Conn, _Data, _UpdateColumns.ToArray()) > 0)
                        {
                            // Registers the row's GroupUUID with the tree-status recorder; for a
                            // handled column a field entry was always added above, so the branch
                            // is taken.
                            if (_Data.Modfs.Count > 0)
                            {
                                _TreeStatus.Add(Domain.CommEnum.EDataType.Links, _Data.GroupUUID);
                            }
                            // Interlocked keeps the shared counter correct across concurrent
                            // chunks.
                            System.Threading.Interlocked.Add(ref _TaskCurrentCount, 1);
                        }
                        else
                        {
                            _TaskResult = false;
                            break;
                        }
                    }
                });
                // Checked once all chunks have finished; a failure or cancel anywhere rolls back
                // every row written by this call.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Database first, then the tree-status recorder, so its records are committed only
                // for a batch the database accepted.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Worker exceptions reach here too; everything is rolled back and logged, and the
                // caller sees false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit from the try, including the early cancel
                // return.
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">连接键（切换数据库使用）</param>
        /// <param name="aParents">父层列表</param>
        /// <param name="aData">数据</param>
        /// <returns>成功返回true，失败返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(Domain.Common.TaskCommand aComm, Domain.Common.DBKey aKey, List<long> aParents,
            Domain.EditorDB.MLinks aData)
        {
            // Follows the same transaction and parallel-chunk pattern, with a grid-index recorder
            // as a third participant that commits after the database.
            var _DBHelper = new Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new Factory.GridIndexFactory(aKey);
            var _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only the parent's UUID, plan UUID, plan id and id are loaded, which is all the
                // new link needs to be placed under that group.
                var _ParentSelectColumns = new Domain.SQL.Model.SqlColumn[]
                {
                    new Domain.SQL.Model.SqlColumn(){ColumnName="UUID",TableName= Domain.EditorDB.JW_Group.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="PlanUUID",TableName= Domain.EditorDB.JW_Group.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="PlanID",TableName= Domain.EditorDB.JW_Group.TableName},
                    new Domain.SQL.Model.SqlColumn(){ColumnName="ID",TableName= Domain.EditorDB.JW_Group.TableName},
                };
                // One new link is created for each parent id, so on success the call inserts
                // aParents.Count rows. Example: three group ids give three link rows, each its own
                // copy of aData with its own UUID.
                var _TaskTotalCount = aParents.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aParents, Domain.Config.EditorConfig.TaskCount), aValue =>
                {
                    // The timestamp is taken once per chunk, not once per call, so rows from
                    // different chunks can carry slightly different LastUpdateTime values; within
                    // a chunk every new row and its parent group share one.
                    var _UpdateTime = DateTime.Now;
                    for (int i = 0; i < aValue.Count; i++)
                    {
                        if (!_TaskResult || aComm.IsCancel)
                        {
                            break;
                        }
                        // Loads the group through BGroup with a one-element id list and takes the
                        // first result; a parent id with no group fails the batch.
                        var _Group = BGroup.GetListFull(_DBHelper.Conn, new List<long> { aValue[i] }, _ParentSelectColumns).FirstOrDefault();
                        if (_Group == null)
                        {
                            _TaskResult = false;
                            break;
                        }
                        // Each parent gets its own copy of the template, so setting ids below
                        // changes neither aData nor the rows made for other parents; a null copy
                        // fails the batch.
                        var _Links = CopyOf(aData);
                        if (_Links == null)
                        {
                            _TaskResult = false;
                            break;
                        }
                        // A fresh UUID for each row from the key's generator, so the template's
                        // UUID is never reused.
                        _Links.UUID = Factory.GuidFactory.GetGuid(aKey);
                        // The new row takes the group's plan and group ids, which place it under
                        // that group.
                        _Links.PlanUUID = _Group.PlanUUID; _Links.PlanID = _Group.PlanID; _Links.GroupUUID = _Group.UUID; _Links.GroupID = _Group.ID;
                        _Links.LastUpdateTime = _UpdateTime;
                        // Tagged Add; the edit methods above keep this tag on later edits instead
                        // of switching it to Update.
                        _Links.Tag = Domain.CommEnum.ETagType.Add;
                        // Inserted one row at a time, wrapped in a single-element list; a zero
                        // count fails the batch.
                        if (Insert(_DBHelper.Conn, new List<Domain.EditorDB.MLinks> { _Links }) > 0)
                        {
                            // The parent's update time is kept in step with
                            // each successful insert in the same transaction.
                            _Group.LastUpdateTime = _UpdateTime;
                            // Only the group's LastUpdateTime column is written; the insert result
                            // alone decides whether this row counts as a success.
                            BGroup.UpdateByColumns(_DBHelper.Conn, _Group, Domain.EditorDB.JW_Group.LastUpdateTime);
                            // Registers the new link's UUID under its group in the grid-index
                            // recorder; its Commit runs only after the database commit.
                            _GridAgent.Add(Domain.CommEnum.EDataType.Links, _Links.GroupUUID, _Links.UUID);
                            _TreeStatus.Add(Domain.CommEnum.EDataType.Links, _Links.GroupUUID);
                            System.Threading.Interlocked.Add(ref _TaskCurrentCount, 1);
                        }
                        else
                        {
                            _TaskResult = false;
                            break;
                        }
                    }
                });
                // A failure in any chunk or a cancel rolls back every insert and group update, and
                // neither recorder is committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Commit order is database, then grid index, then tree status, so the recorders
                // commit only for rows the database kept.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from any worker land here; the whole transaction is rolled back and
                // logged, and the caller sees false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit from the try, whether the call succeeded,
                // failed or was cancelled.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
