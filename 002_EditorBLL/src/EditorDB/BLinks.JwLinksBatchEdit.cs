/*
 * Applies batch edits to link records: a plain field edit, a word replace, a word insert and a
 * word delete, each handled by the LR_JW_Links_HandleBatch overload that matches the edit model
 * type. Each handler splits the selected UUIDs into batches of 500 and runs the batches in
 * parallel. Within a batch it reads the rows through linksDal, lets an edit helper change each
 * record, re-validates it with ToValid and merges the results into the JSON kept in LocalStatus.
 * Changed rows are then updated in place, or, for the three word edits with NeedBackup set, saved
 * through the insert command and registered with the grid agent. All batches of one call share the
 * connection in _DBHelper, a progress counter, a success counter and a failure flag that stops
 * remaining work after an exception; when backups were made and no batch failed, the touched
 * groups go to RepeatValid once at the end.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Editor.DalInterface.Basic;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Launcher;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        #region JW_Links:URL基本项批量编辑

        /// <summary>
        /// Splits the selected UUIDs into lists through TaskSplitHelper, with 500 as the per-batch
        /// size. Each inner list later becomes one UUID condition and one select, so this number
        /// bounds how many ids a single query carries and how much work one parallel task gets.
        /// </summary>
        private List<List<long>> LR_JW_Links_GetTaskList(List<long> aData, DBHelper aDBHelper)
        {
            /*
             * 长链接暂定单批500条
             */
            List<List<long>> tResult = TaskSplitHelper<long>.SplitCollectionsByPer(aData, 500);
            return tResult;
        }

        /// <summary>
        /// Handles a plain field edit. For each batch it selects the rows, lets URLEditFun apply
        /// the edit model to each record, and writes back the chosen columns through one update
        /// command per batch. Rows that URLEditFun reports as unchanged are counted for progress
        /// but are not validated, written or counted as successes.
        /// </summary>
        private void LR_JW_Links_HandleBatch(DBKey aKey, TaskCommand aComm, URLEditModel aData,
                                             DBHelper _DBHelper, GridIndexFactory _GridAgent,
                                             TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            //没有要编辑的字段
            if (aData == null || aData.Coloums == null || aData.Coloums.Count == 0)
            {
                // No chosen column is reported, and the method returns before any query is run.
                aComm.ReportMessage("无已修改字段");
                return;
            }
            //计算ETA相关参数
            int tTaskCurrentCount = 0;
            // The total is the number of requested UUIDs, not the number of rows found, so if some
            // ids match no row the reported progress stops short of the total. For example, 3 ids
            // with only 2 rows found ends at 2 of 3.
            int tTaskTotalCount = aData.UUID.Count;
            // Shared by all parallel batches. Any batch that throws sets it to false, and the
            // other batches test it before their query and again before each row, so they stop at
            // their next check rather than at once.
            bool _TaskResult = true;
            // Only the chosen columns become update columns, so a field that is not in the list is
            // never written to the row.
            List<string> _UpdateColumns = aData.Coloums.ToList();
            // Captured once before the loop, so every record edited in this call gets the same
            // LastUpdateTime, whichever batch or thread handles it.
            DateTime _UpdateTime = DateTime.Now;
            List<List<long>> tTask = LR_JW_Links_GetTaskList(aData.UUID, _DBHelper);
            // Batches run concurrently, so the counters and the flag above are shared by several
            // threads. The counters are advanced only through MyTools.CountIncrement by ref, while
            // each batch builds its own commands and reader on the shared connection.
            Parallel.ForEach(tTask,
                                   delegate(List<long> taskUuid)
                                       {
                                           try
                                           {
                                               if (!_TaskResult)
                                               {
                                                   return;
                                               }
                                               // Cancellation is checked once per batch and again
                                               // per row. A cancelled run returns without reporting
                                               // a message, and rows already written before the
                                               // check stay written.
                                               if (aComm.IsCancel)
                                               {
                                                   return;
                                               }
                                               //查询JW_Links
                                               List<SqlWhere> tWheres = new List<SqlWhere>();
                                               // The batch's UUIDs form one contain condition on
                                               // the UUID column, joined with And. The whole batch
                                               // is therefore read by a single select that gets no
                                               // further conditions, ordering or paging arguments.
                                               SqlWhere uuidWhere = linksDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                                               tWheres.Add(uuidWhere);
                                               DbCommand SearchCommand = linksDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null, null);
                                               // Built once per batch and reused for every row.
                                               // Each row only overwrites the UUID parameter and
                                               // the column values, so the set of columns written
                                               // is fixed for the whole call by _UpdateColumns.
                                               DbCommand UpdateCommand = linksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                                               // Prepared up front for the batch, whether or not
                                               // the IgnoreTagCheck setting below lets it run.
                                               DbCommand AddDefaultTagCommand = linksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                                               // The using block disposes the reader on every exit
                                               // from the batch, including the early returns inside
                                               // the row loop for failure or cancellation.
                                               using (DbDataReader SearchReader = linksDal.ExecuteReader(SearchCommand))
                                               {
                                                   // A null reader is treated like an empty batch: none
                                                   // of its ids advance progress or the success count.
                                                   if (SearchReader != null)
                                                   {
                                                       while (SearchReader.Read())
                                                       {
                                                           // Checked again per row, so a long batch stops soon
                                                           // after another batch has failed instead of
                                                           // finishing all its rows.
                                                           if (!_TaskResult)
                                                           {
                                                               return;
                                                           }
                                                           if (aComm.IsCancel)
                                                           {
                                                               return;
                                                           }
                                                           MLinks tRecord = new MLinks();
                                                           // Fills a fresh MLinks from the current reader row.
                                                           // A new instance per row means no field from the
                                                           // previous row is carried into this one.
                                                           ReaderToModel(SearchReader, tRecord, null);
                                                           //批量编辑
                                                           if (!URLEditFun(tRecord, aData))
                                                           {
                                                               //ETA计算
                                                               MyTools.CountIncrement(ref tTaskCurrentCount);
                                                               // An edit that changes nothing still advances the
                                                               // progress count, so progress covers every row read,
                                                               // but the row is not written and SuccessCount is not
                                                               // raised.
                                                               aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                               continue;
                                                           }
                                                           //实时检查
                                                           List<ValidResult> tErrorList = ToValid(aKey, tRecord);
                                                           // Validation runs on the edited record, so the
                                                           // errors reflect the new values. Each ValidResult is
                                                           // reduced to its column name and error code, the
                                                           // same shape as the entries stored in LocalStatus.
                                                           List<LocalStatusModel> ErrorStatus = null;
                                                           if (tErrorList != null && tErrorList.Count > 0)
                                                           {
                                                               ErrorStatus = new List<LocalStatusModel>();
                                                               foreach (ValidResult tv in tErrorList)
                                                               {
                                                                   LocalStatusModel local = new LocalStatusModel();
                                                                   local.ColumnName = tv.ColumnName;
                                                                   local.ErrorCode = tv.ErrorCode;
                                                                   ErrorStatus.Add(local);
                                                               }
                                                           }
                                                           // Earlier status entries are kept as JSON in
                                                           // LocalStatus. They are read back here so the new
                                                           // errors can be merged with them instead of
                                                           // replacing the whole list.
                                                           List<LocalStatusModel> ResultStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tRecord.LocalStatus);
                                                           if (ErrorStatus != null && ErrorStatus.Count > 0)
                                                           {
                                                               if (ResultStatus == null)
                                                               {
                                                                   ResultStatus = new List<LocalStatusModel>();
                                                               }
                                                               else
                                                               {
                                                                   // Before the new errors are appended, stored entries
                                                                   // selected by this matcher are removed from the
                                                                   // list. When nothing was stored, a new empty list is
                                                                   // started instead and nothing needs removing.
                                                                   ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn3);
                                                               }
                                                               // The new errors are appended after the kept
                                                               // entries, so older entries come first in the stored
                                                               // JSON.
                                                               ResultStatus.AddRange(ErrorStatus);
                                                           }
                                                           else if (ResultStatus != null)
                                                           {
                                                               // With no new errors, the entries selected by this
                                                               // matcher are dropped and the rest are kept. If
                                                               // there was no stored status at all, nothing
                                                               // changes.
                                                               ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn4);
                                                           }
                                                           // A missing or emptied list is stored as an empty
                                                           // string rather than as JSON for an empty list.
                                                           if (ResultStatus == null || ResultStatus.Count == 0)
                                                           {
                                                               tRecord.LocalStatus = "";
                                                           }
                                                           else
                                                           {
                                                               tRecord.LocalStatus = JsonHelper.SerializeObject(ResultStatus);
                                                           }
                                                           //标签
                                                           if (tRecord.Tag == ETagType.Default)
                                                           {
                                                               // Only the Default tag is promoted to Update; any
                                                               // other tag on the record is left as it was.
                                                               tRecord.Tag = ETagType.Update;
                                                           }
                                                           // Every record saved in this call gets the timestamp
                                                           // taken before the loop.
                                                           tRecord.LastUpdateTime = _UpdateTime;
                                                           //只更新字段值
                                                           linksDal.SetParameter(UpdateCommand, "UUID", tRecord.UUID);
                                                           // The UUID parameter selects the row and this call
                                                           // fills the chosen column values from the edited
                                                           // record. Both are set on the reused command before
                                                           // it runs, replacing the previous row's values.
                                                           linksDal.SetParameter(UpdateCommand, tRecord, _UpdateColumns.ToArray());
                                                           linksDal.ExecuteNonQuery(UpdateCommand);
                                                           //检查开启情况下自动打检查标
                                                           if (EditorConfig.IgnoreTagCheck == 0) //服务器端忽略检查自动打标
                                                           {
                                                               // Runs only when IgnoreTagCheck is 0, directly after
                                                               // the update of the same row, and binds the same
                                                               // UUID.
                                                               linksDal.SetParameter(AddDefaultTagCommand, "UUID", tRecord.UUID);
                                                               linksDal.ExecuteNonQuery(AddDefaultTagCommand);
                                                           }
                                                           //树状图记录编辑的分组
                                                           _TreeStatus.Add(EDataType.Links, tRecord.GroupUUID);
                                                           //ETA计算
                                                           MyTools.CountIncrement(ref tTaskCurrentCount);
                                                           // Progress is reported after the row is written, and
                                                           // the success count is raised only after that. An
                                                           // exception during the write therefore leaves both
                                                           // counts unchanged for that row.
                                                           aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                           MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                                       }
                                                   }
                                               }
                                           }
                                           catch (Exception ex)
                                           {
                                               // Any exception in a batch, whether from the query,
                                               // an edit helper or a write, is logged and ends that
                                               // batch. Setting the flag then stops the other
                                               // batches at their next check; nothing about the
                                               // failure is reported through aComm here.
                                               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                               _TaskResult = false;
                                           }
                                       });
        }

        #endregion

        #region JW_Links:URL基本项WordReplace

        /// <summary>
        /// Splits the UUIDs into batches of 500 in the same way as the two-argument overload, so
        /// replace batches are the same size as those of the other edits.
        /// </summary>
        private List<List<long>> LR_JW_Links_GetTaskList(List<long> aData, DBHelper aDBHelper, Regex aReg, int IsExcept, WordReplaceEditModel aAppEditData)
        {
            List<List<long>> tResult = TaskSplitHelper<long>.SplitCollectionsByPer(aData, 500);
            return tResult;
        }

        /// <summary>
        /// Replaces words in one field of every selected link, matching with aData.ReplaceRegex.
        /// Each changed record is updated in place or inserted as a backup copy. After the loop,
        /// groups that received copies go through the repeat check (RepeatValid).
        /// </summary>
        private void LR_JW_Links_HandleBatch(DBKey aKey, TaskCommand aComm, WordReplaceEditModel aData, DBHelper _DBHelper,
                                             GridIndexFactory _GridAgent,
                                             TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            // An empty search word is rejected.
            if (string.IsNullOrEmpty(aData.FindString))
            {
                // Without a search word no rows are read; the method reports the message and
                // returns.
                aComm.ReportMessage("缺少替换前内容");
                return;
            }
            // A column is always required, because the chosen columns are the ones that get
            // rewritten and the first entries of _UpdateColumns.
            if (aData.Coloums == null || aData.Coloums.Count == 0)
            {
                // The same early return applies when no column is chosen. It happens before the
                // regex is built and before any batch starts.
                aComm.ReportMessage("缺少替换字段");
                return;
            }
            // Built once from the model and passed to the replace of every row in every batch,
            // rather than rebuilt per row.
            Regex _Regex = ReplaceRegexOf(aData);
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = aData.UUID.Count;
            bool _TaskResult = true;
            // Starts false and is not set anywhere in this method, so the UpdateRepeat branches
            // and the group collection below are driven by NeedBackup alone here.
            bool _NeedRepeat = false;
            // The chosen columns come first, followed by the three bookkeeping columns, so an
            // in-place update also writes the timestamp, status and tag set below. For example, a
            // single chosen column C gives C, LastUpdateTime, LocalStatus, Tag.
            List<string> _UpdateColumns = aData.Coloums.Concat(new[] { "LastUpdateTime", "LocalStatus", "Tag" }).ToList();
            DateTime _UpdateTime = DateTime.Now;
            // Used as a concurrent set of group UUIDs. Key and value are the same, so a group
            // touched by many rows or batches is stored once, and the indexer can be written from
            // several threads.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            List<List<long>> tTask = LR_JW_Links_GetTaskList(aData.UUID, _DBHelper, _Regex, 0, aData);
            Parallel.ForEach(tTask,
                                   delegate(List<long> taskUuid)
                                   {
                                       try
                                       {
                                           if (!_TaskResult)
                                           {
                                               return;
                                           }
                                           if (aComm.IsCancel)
                                           {
                                               return;
                                           }
                                           List<SqlWhere> tWheres = new List<SqlWhere>();
                                           SqlWhere uuidWhere = linksDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                                           tWheres.Add(uuidWhere);
                                           DbCommand SearchCommand = linksDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null, null);
                                           DbCommand SaveCommand;
                                           if (aData.NeedBackup)
                                           {
                                               // With NeedBackup set, edited records are saved
                                               // through the insert command. No update command runs
                                               // for the original row on this path.
                                               SaveCommand = linksDal.GetInsertCommand(_DBHelper.Conn);
                                           }
                                           else
                                           {
                                               // Otherwise the row is updated in place, limited to
                                               // the composed column list.
                                               SaveCommand = linksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                                           }
                                           DbCommand AddDefaultTagCommand = linksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                                           using (DbDataReader SearchReader = linksDal.ExecuteReader(SearchCommand))
                                           {
                                               if (SearchReader != null)
                                               {
                                                   while (SearchReader.Read())
                                                   {
                                                       if (!_TaskResult)
                                                       {
                                                           return;
                                                       }
                                                       if (aComm.IsCancel)
                                                       {
                                                           return;
                                                       }
                                                       MLinks tRecord = new MLinks();
                                                       ReaderToModel(SearchReader, tRecord, null);
                                                       // A false result from ReplaceInLinkFields is treated
                                                       // as no match. The row still counts for progress but
                                                       // is neither validated nor saved.
                                                       if (!ReplaceInLinkFields(tRecord, _Regex, aData))
                                                       {
                                                           MyTools.CountIncrement(ref tTaskCurrentCount);
                                                           aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                           continue;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // On the backup path the record is prepared first by
                                                           // SetAddDefault with the key and then by UpdateBak.
                                                           // Both run before validation, so ToValid sees the
                                                           // record as it will be inserted.
                                                           SetAddDefault(aKey, tRecord);
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                           UpdateBak(tRecord);
                                                       }
                                                       else
                                                       {
                                                           // On the in-place path only the timestamp is set
                                                           // here; the backup path does not assign
                                                           // LastUpdateTime in this method.
                                                           tRecord.LastUpdateTime = _UpdateTime;
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                       }
                                                       // Validation comes after both the edit and the
                                                       // path-specific preparation, so the stored errors
                                                       // describe the record that is actually saved.
                                                       List<ValidResult> tErrorList = ToValid(aKey, tRecord);
                                                       List<LocalStatusModel> ErrorStatus = null;
                                                       if (tErrorList != null && tErrorList.Count > 0)
                                                       {
                                                           ErrorStatus = new List<LocalStatusModel>();
                                                           foreach (ValidResult tv in tErrorList)
                                                           {
                                                               LocalStatusModel local = new LocalStatusModel();
                                                               local.ColumnName = tv.ColumnName;
                                                               local.ErrorCode = tv.ErrorCode;
                                                               ErrorStatus.Add(local);
                                                           }
                                                       }
                                                       List<LocalStatusModel> ResultStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tRecord.LocalStatus);
                                                       if (ErrorStatus != null && ErrorStatus.Count > 0)
                                                       {
                                                           if (ResultStatus == null)
                                                           {
                                                               ResultStatus = new List<LocalStatusModel>();
                                                           }
                                                           else
                                                           {
                                                               // Stored entries picked by this matcher are cleared
                                                               // before the fresh errors are added.
                                                               ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn5);
                                                           }
                                                           ResultStatus.AddRange(ErrorStatus);
                                                       }
                                                       else if (ResultStatus != null)
                                                       {
                                                           // When validation found nothing, only the entries
                                                           // this matcher selects are removed from the stored
                                                           // list.
                                                           ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn6);
                                                       }
                                                       if (ResultStatus == null || ResultStatus.Count == 0)
                                                       {
                                                           tRecord.LocalStatus = "";
                                                       }
                                                       else
                                                       {
                                                           tRecord.LocalStatus = JsonHelper.SerializeObject(ResultStatus);
                                                       }
                                                       if (tRecord.Tag == ETagType.Default)
                                                       {
                                                           tRecord.Tag = ETagType.Update;
                                                       }
                                                       if (_NeedRepeat || aData.NeedBackup)
                                                       {
                                                           // Collected only when the repeat check may be needed
                                                           // after the loop. With _NeedRepeat false, that means
                                                           // only runs with NeedBackup set.
                                                           _ParentDic[tRecord.GroupUUID] = tRecord.GroupUUID;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // The insert binds the whole record rather than a
                                                           // column list, so every field read from the row goes
                                                           // into the new record along with the edits and the
                                                           // backup preparation.
                                                           linksDal.SetParameter(SaveCommand, tRecord);
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                       }
                                                       else
                                                       {
                                                           // In-place path: the UUID is bound first, then the
                                                           // composed columns, then the optional default-tag
                                                           // command for the same row.
                                                           linksDal.SetParameter(SaveCommand, "UUID", tRecord.UUID);
                                                           linksDal.SetParameter(SaveCommand, tRecord, _UpdateColumns.ToArray());
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                           // The default-tag step belongs to the in-place
                                                           // branch, so inserted copies never run it here.
                                                           if (EditorConfig.IgnoreTagCheck == 0) //服务器端忽略检查自动打标
                                                           {
                                                               linksDal.SetParameter(AddDefaultTagCommand, "UUID", tRecord.UUID);
                                                               linksDal.ExecuteNonQuery(AddDefaultTagCommand);
                                                           }
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // Only inserted copies are registered with the grid
                                                           // agent, by group and UUID. In-place updates are
                                                           // recorded only in the tree status.
                                                           _GridAgent.Add(EDataType.Links, tRecord.GroupUUID, tRecord.UUID);
                                                       }
                                                       // Every saved record, on either path, adds its group
                                                       // to the tree status, once per row.
                                                       _TreeStatus.Add(EDataType.Links, tRecord.GroupUUID);
                                                       MyTools.CountIncrement(ref tTaskCurrentCount);
                                                       aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                       MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                                   }
                                               }
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           // Logs the exception and sets the shared flag. This
                                           // stops the other batches and also skips the
                                           // RepeatValid step after the loop.
                                           Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                           _TaskResult = false;
                                       }
                                   });
            //处理批量删全文备份后存在空副本的情况
            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.IsEmpty && _TaskResult)
            {
                // Runs on the calling thread after Parallel.ForEach has returned, so every batch
                // has finished. It is skipped if any batch failed, but a cancelled run still
                // checks the groups it touched before cancelling.
                List<long> tParentUuid = _ParentDic.Keys.ToList();
                RepeatValid(_DBHelper.Conn, tParentUuid);
            }
        }
        #endregion

        #region JW_Links:URL基本项WordInsert

        /// <summary>
        /// Handles a word insert. WordInsert applies the model to each record and reports whether
        /// it changed it; saving, validation and backup handling follow the same steps as the word
        /// replace.
        /// </summary>
        private void LR_JW_Links_HandleBatch(DBKey aKey, TaskCommand aComm, WordInsertEditModel aData, DBHelper _DBHelper,
                                             GridIndexFactory _GridAgent,
                                             TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            /*
             * 校验
             * FieldValue不全部为空
             * 全文插入FieldValue必须存在值
             */
            if (string.IsNullOrEmpty(aData.InsertString))
            {
                // The insert text is the only value checked before the batches start.
                aComm.ReportMessage("缺少插入内容");
                return;
            }
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = aData.UUID.Count;
            bool _TaskResult = true;
            bool _NeedRepeat = false;
            // Copies the chosen columns and appends the three bookkeeping columns in the same
            // order the replace handler uses, so the in-place update writes the edited fields
            // together with the timestamp, status and tag.
            List<string> _UpdateColumns = aData.Coloums.ToList();
            _UpdateColumns.Add("LastUpdateTime");
            _UpdateColumns.Add("LocalStatus");
            _UpdateColumns.Add("Tag");
            DateTime _UpdateTime = DateTime.Now;
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Uses the two-argument split, batches of 500.
            List<List<long>> tTask = LR_JW_Links_GetTaskList(aData.UUID, _DBHelper);
            Parallel.ForEach(tTask,
                                   delegate(List<long> taskUuid)
                                   {
                                       try
                                       {
                                           if (!_TaskResult)
                                           {
                                               return;
                                           }
                                           if (aComm.IsCancel)
                                           {
                                               return;
                                           }
                                           List<SqlWhere> tWheres = new List<SqlWhere>();
                                           SqlWhere uuidWhere = linksDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                                           tWheres.Add(uuidWhere);
                                           DbCommand SearchCommand = linksDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null, null);
                                           DbCommand SaveCommand;
                                           // The save command is chosen once per batch: insert for
                                           // backups, or the in-place update over the composed
                                           // columns.
                                           if (aData.NeedBackup)
                                           {
                                               SaveCommand = linksDal.GetInsertCommand(_DBHelper.Conn);
                                           }
                                           else
                                           {
                                               SaveCommand = linksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                                           }
                                           DbCommand AddDefaultTagCommand = linksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                                           using (DbDataReader SearchReader = linksDal.ExecuteReader(SearchCommand))
                                           {
                                               if (SearchReader != null)
                                               {
                                                   while (SearchReader.Read())
                                                   {
                                                       if (!_TaskResult)
                                                       {
                                                           return;
                                                       }
                                                       if (aComm.IsCancel)
                                                       {
                                                           return;
                                                       }
                                                       MLinks tRecord = new MLinks();
                                                       ReaderToModel(SearchReader, tRecord, null);
                                                       // A false result from WordInsert skips the row after
                                                       // counting it for progress; nothing is saved for it.
                                                       if (!WordInsert(tRecord, aData))
                                                       {
                                                           MyTools.CountIncrement(ref tTaskCurrentCount);
                                                           aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                           continue;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // Backup preparation runs before validation, in the
                                                           // same order as in the replace handler.
                                                           SetAddDefault(aKey, tRecord);
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                           UpdateBak(tRecord);
                                                       }
                                                       else
                                                       {
                                                           // The timestamp is assigned only on the in-place
                                                           // path.
                                                           tRecord.LastUpdateTime = _UpdateTime;
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                       }
                                                       // Validates the record after the insert, so the
                                                       // errors describe the text that will be saved.
                                                       List<ValidResult> tErrorList = ToValid(aKey, tRecord);
                                                       List<LocalStatusModel> ErrorStatus = null;
                                                       if (tErrorList != null && tErrorList.Count > 0)
                                                       {
                                                           ErrorStatus = new List<LocalStatusModel>();
                                                           foreach (ValidResult tv in tErrorList)
                                                           {
                                                               LocalStatusModel local = new LocalStatusModel();
                                                               local.ColumnName = tv.ColumnName;
                                                               local.ErrorCode = tv.ErrorCode;
                                                               ErrorStatus.Add(local);
                                                           }
                                                       }
                                                       // The stored LocalStatus JSON is read back to merge
                                                       // with the new errors.
                                                       List<LocalStatusModel> ResultStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tRecord.LocalStatus);
                                                       if (ErrorStatus != null && ErrorStatus.Count > 0)
                                                       {
                                                           if (ResultStatus == null)
                                                           {
                                                               ResultStatus = new List<LocalStatusModel>();
                                                           }
                                                           else
                                                           {
                                                               // On errors, the existing entries picked by this
                                                               // matcher are removed before the new ones are
                                                               // appended.
                                                               ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn7);
                                                           }
                                                           ResultStatus.AddRange(ErrorStatus);
                                                       }
                                                       else if (ResultStatus != null)
                                                       {
                                                           // Without errors, the matched entries are cleared
                                                           // and the list is written back below, or emptied to
                                                           // an empty string.
                                                           ResultStatus.RemoveAll(ColumnMatchers.Default.MatchesColumn8);
                                                       }
                                                       if (ResultStatus == null || ResultStatus.Count == 0)
                                                       {
                                                           tRecord.LocalStatus = "";
                                                       }
                                                       else
                                                       {
                                                           tRecord.LocalStatus = JsonHelper.SerializeObject(ResultStatus);
                                                       }
                                                       if (tRecord.Tag == ETagType.Default)
                                                       {
                                                           tRecord.Tag = ETagType.Update;
                                                       }
                                                       if (_NeedRepeat || aData.NeedBackup)
                                                       {
                                                           // The group is recorded for the repeat check after
                                                           // the loop, once per group however many rows it has.
                                                           _ParentDic[tRecord.GroupUUID] = tRecord.GroupUUID;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // The backup copy is inserted with every field of
                                                           // the record bound.
                                                           linksDal.SetParameter(SaveCommand, tRecord);
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                       }
                                                       else
                                                       {
                                                           linksDal.SetParameter(SaveCommand, "UUID", tRecord.UUID);
                                                           linksDal.SetParameter(SaveCommand, tRecord, _UpdateColumns.ToArray());
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                           // The default-tag command runs only for in-place
                                                           // updates; inserted copies do not get it here.
                                                           if (EditorConfig.IgnoreTagCheck == 0) //服务器端忽略检查自动打标
                                                           {
                                                               linksDal.SetParameter(AddDefaultTagCommand, "UUID", tRecord.UUID);
                                                               linksDal.ExecuteNonQuery(AddDefaultTagCommand);
                                                           }
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // Inserted copies are registered with the grid agent
                                                           // by group and UUID.
                                                           _GridAgent.Add(EDataType.Links, tRecord.GroupUUID, tRecord.UUID);
                                                       }
                                                       _TreeStatus.Add(EDataType.Links, tRecord.GroupUUID);
                                                       MyTools.CountIncrement(ref tTaskCurrentCount);
                                                       aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                       MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                                   }
                                               }
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           // Logs the exception and sets the shared flag, which
                                           // stops the remaining batches and skips the repeat
                                           // check.
                                           Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                           _TaskResult = false;
                                       }
                                   });
            // Same closing step as the replace handler: the distinct groups go to RepeatValid on
            // the shared connection only when no batch failed.
            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.IsEmpty && _TaskResult)
            {
                List<long> tParentUuid = _ParentDic.Keys.ToList();
                RepeatValid(_DBHelper.Conn, tParentUuid);
            }
        }
        #endregion

        #region JW_Links:URL基本项WordDelete

        /// <summary>
        /// Handles a word delete, with URLreplace applying the delete model to each record. Unlike
        /// the other word edits, no value of the model is checked before the batches start.
        /// </summary>
        private void LR_JW_Links_HandleBatch(DBKey aKey, TaskCommand aComm, WordDeleteEditModel aData, DBHelper _DBHelper,
                                             GridIndexFactory _GridAgent,
                                             TreeEditStatusFactory _TreeStatus, AdvEditResult _EditResult)
        {
            // Progress counts rows read against the number of requested UUIDs, as in the other
            // handlers.
            int tTaskCurrentCount = 0;
            int tTaskTotalCount = aData.UUID.Count;
            bool _TaskResult = true;
            //全文备份则判断及打标
            bool _NeedRepeat = false;
            // Stored status entries for any of these columns are cleared when validation
            // finds no errors, as shown at 681.
            List<string> _UpdateColumns = aData.Coloums.Concat(new[] { "LastUpdateTime", "LocalStatus", "Tag" }).ToList();
            DateTime _UpdateTime = DateTime.Now;
            // Collects the distinct groups that receive backup copies, for the repeat check after
            // the loop.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            // Uses the plain split, batches of 500.
            List<List<long>> tTask = LR_JW_Links_GetTaskList(aData.UUID, _DBHelper);
            Parallel.ForEach(tTask,
                                   delegate(List<long> taskUuid)
                                   {
                                       try
                                       {
                                           if (!_TaskResult)
                                           {
                                               return;
                                           }
                                           if (aComm.IsCancel)
                                           {
                                               return;
                                           }
                                           List<SqlWhere> tWheres = new List<SqlWhere>();
                                           SqlWhere uuidWhere = linksDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
                                           tWheres.Add(uuidWhere);
                                           DbCommand SearchCommand = linksDal.GetSelectCommand(_DBHelper.Conn, tWheres, null, null, null);
                                           DbCommand SaveCommand;
                                           // Insert for backups, otherwise the in-place update
                                           // over the composed columns, fixed for the whole batch.
                                           if (aData.NeedBackup)
                                           {
                                               SaveCommand = linksDal.GetInsertCommand(_DBHelper.Conn);
                                           }
                                           else
                                           {
                                               SaveCommand = linksDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                                           }
                                           DbCommand AddDefaultTagCommand = linksDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                                           using (DbDataReader SearchReader = linksDal.ExecuteReader(SearchCommand))
                                           {
                                               if (SearchReader != null)
                                               {
                                                   while (SearchReader.Read())
                                                   {
                                                       if (!_TaskResult)
                                                       {
                                                           return;
                                                       }
                                                       if (aComm.IsCancel)
                                                       {
                                                           return;
                                                       }
                                                       MLinks tRecord = new MLinks();
                                                       ReaderToModel(SearchReader, tRecord, null);
                                                       // A false result from URLreplace means the record
                                                       // was not changed.
                                                       if (!URLreplace(tRecord, aData))
                                                       {
                                                            //ETA计算
                                                            MyTools.CountIncrement(ref tTaskCurrentCount);
                                                           // Unchanged rows advance progress only; they are
                                                           // neither validated nor saved.
                                                           aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                           continue;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // Backup preparation runs before validation, so the
                                                           // stored errors match the inserted copy.
                                                           SetAddDefault(aKey, tRecord);
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                           UpdateBak(tRecord);
                                                       }
                                                       else
                                                       {
                                                           // Only the in-place path assigns the shared
                                                           // timestamp here.
                                                           tRecord.LastUpdateTime = _UpdateTime;
                                                           if (_NeedRepeat)
                                                           {
                                                               UpdateRepeat(tRecord);
                                                           }
                                                       }
                                                       //实时检查
                                                       List<ValidResult> tErrorList = ToValid(aKey, tRecord);
                                                       List<LocalStatusModel> ErrorStatus = null;
                                                       if (tErrorList != null && tErrorList.Count > 0)
                                                       {
                                                           ErrorStatus = new List<LocalStatusModel>();
                                                           foreach (ValidResult tv in tErrorList)
                                                           {
                                                               LocalStatusModel local = new LocalStatusModel();
                                                               local.ColumnName = tv.ColumnName;
                                                               local.ErrorCode = tv.ErrorCode;
                                                               ErrorStatus.Add(local);
                                                           }
                                                       }
                                                       List<LocalStatusModel> ResultStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(tRecord.LocalStatus);
                                                       if (ErrorStatus != null && ErrorStatus.Count > 0)
                                                       {
                                                           if (ResultStatus == null)
                                                           {
                                                               ResultStatus = new List<LocalStatusModel>();
                                                           }
                                                           else
                                                           {
                                                               // Drops stored entries that repeat a new error
                                                               // exactly, same column and same error code, before
                                                               // the new errors are added. For example, stored {C,
                                                               // E1} and {D, E2} with a new error {C, E1} ends as
                                                               // {D, E2}, {C, E1}, while a stored {C, E3} would be
                                                               // kept beside it.
                                                               ResultStatus.RemoveAll(x =>
                                                                                      ErrorStatus.Any(y =>
                                                                                                      y.ColumnName == x.ColumnName && y.ErrorCode == x.ErrorCode));
                                                           }
                                                           ResultStatus.AddRange(ErrorStatus);
                                                       }
                                                       else if (ResultStatus != null)
                                                       {
                                                           // With no new errors, any stored entry whose column
                                                           // is in _UpdateColumns is removed, including the
                                                           // three bookkeeping names; entries for other columns
                                                           // remain. For example, stored {C, E1} and {D, E2}
                                                           // with only C chosen leaves {D, E2}.
                                                           ResultStatus.RemoveAll(x => _UpdateColumns.Any(y => y == x.ColumnName));
                                                       }
                                                       if (ResultStatus == null || ResultStatus.Count == 0)
                                                       {
                                                           tRecord.LocalStatus = "";
                                                       }
                                                       else
                                                       {
                                                           tRecord.LocalStatus = JsonHelper.SerializeObject(ResultStatus);
                                                       }
                                                       // Promotes only a Default tag to Update, as in the
                                                       // other handlers.
                                                       if (tRecord.Tag == ETagType.Default)
                                                       {
                                                           tRecord.Tag = ETagType.Update;
                                                       }
                                                       if (_NeedRepeat || aData.NeedBackup)
                                                       {
                                                           _ParentDic[tRecord.GroupUUID] = tRecord.GroupUUID;
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // The backup copy is inserted with all fields of the
                                                           // edited record bound.
                                                           linksDal.SetParameter(SaveCommand, tRecord);
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                       }
                                                       else
                                                       {
                                                           linksDal.SetParameter(SaveCommand, "UUID", tRecord.UUID);
                                                           linksDal.SetParameter(SaveCommand, tRecord, _UpdateColumns.ToArray());
                                                           linksDal.ExecuteNonQuery(SaveCommand);
                                                           // Runs the default-tag command only for in-place
                                                           // updates and only when IgnoreTagCheck is 0.
                                                           if (EditorConfig.IgnoreTagCheck == 0) //服务器端忽略检查自动打标
                                                           {
                                                               linksDal.SetParameter(AddDefaultTagCommand, "UUID", tRecord.UUID);
                                                               linksDal.ExecuteNonQuery(AddDefaultTagCommand);
                                                           }
                                                       }
                                                       if (aData.NeedBackup)
                                                       {
                                                           // Only inserted copies are added to the grid agent;
                                                           // every saved record adds its group to the tree
                                                           // status.
                                                           _GridAgent.Add(EDataType.Links, tRecord.GroupUUID, tRecord.UUID);
                                                       }
                                                       _TreeStatus.Add(EDataType.Links, tRecord.GroupUUID);
                                                       MyTools.CountIncrement(ref tTaskCurrentCount);
                                                       aComm.ReportValue(tTaskCurrentCount, tTaskTotalCount, null);
                                                       MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                                   }
                                               }
                                           }
                                       }
                                       catch (Exception ex)
                                       {
                                           // Logs the exception and clears the shared flag, ending
                                           // this batch and stopping the others at their next
                                           // check.
                                           Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                           _TaskResult = false;
                                       }
                                   });
            //处理批量编辑全文备份后存在空副本的情况
            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.IsEmpty && _TaskResult)
            {
                // Takes a snapshot of the distinct group ids after all batches have returned and
                // checks them once on the shared connection; this is skipped when any batch
                // failed.
                List<long> tParentUuid = _ParentDic.Keys.ToList();
                RepeatValid(_DBHelper.Conn, tParentUuid);
            }
        }
        #endregion
    }
}
