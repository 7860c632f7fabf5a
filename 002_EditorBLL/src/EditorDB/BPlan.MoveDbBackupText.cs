/*
 * Copies plans to new uuids and runs three similar-item text edits (replace, insert, delete) over
 * every plan of an account. Each public method starts with ClientFactory.Check. That call supplies
 * the DBHelper connection and the grid index, tree node and tree edit status agents, and database
 * writes are followed by matching updates to those agents. Work is split into uuid lists run
 * through Parallel.ForEach, and each list builds its own select and write commands and reads its
 * rows through PlanDal. All lists share one progress counter and one success flag, so when one
 * list fails or the command is cancelled, the others stop at their next row.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// 以新UUID重新添加计划及其分组
        /// </summary>
        public static void MoveDb(TaskCommand aComm, DBKey aKey, List<long> taskUuid)
        {
            DBHelper dbHelper;
            GridIndexFactory gridAgent;
            TreeNodeFactory treeAgent;
            TreeEditStatusFactory treeStatus;
            // When the check fails, MoveDb returns at once, with no progress report and no
            // database or agent change.
            var clientResult = ClientFactory.Check(aKey, out dbHelper, out gridAgent, out treeAgent, out treeStatus);
            if (!clientResult.Result)
            {
                return;
            }
            // Only these three columns are read, so ReaderToModel fills just Tag, LastUpdateTime
            // and UUID of each MPlan. The copy command below copies the row on the database side
            // from its uuid.
            SqlColumn[] selectColumns = { new SqlColumn(JW_Plan.Tag, JW_Plan.TableName), new SqlColumn(JW_Plan.LastUpdateTime, JW_Plan.TableName), new SqlColumn(JW_Plan.UUID, JW_Plan.TableName) };
            // Only Tag and LastUpdateTime are written back to the source row.
            string[] updateColumns = { JW_Plan.Tag, JW_Plan.LastUpdateTime };
            int taskCurrentCount = 0;
            // The total is the number of requested uuids, not of rows found. A uuid with no row
            // never advances progress.
            int taskTotalCount = taskUuid.Count(); ;
            // Shared by every batch. It is cleared by a failed group re-add or by an exception,
            // and it is checked before each batch and each row so that the remaining work stops.
            bool taskResult = true;
            aComm.ReportValue(taskCurrentCount, taskTotalCount);
            // TaskSplitHelper splits taskUuid into uuid lists according to EditorConfig.TaskCount.
            // Each list is one call of the lambda, and calls may run at the same time, which is
            // why the counters and flag above are shared.
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(taskUuid, EditorConfig.TaskCount), taskUuidList =>
            {
                try
                {
                    if (!taskResult) return;
                    if (aComm.IsCancel) return;
                    List<SqlWhere> sqlWheres = new List<SqlWhere>();
                    // One OR-joined contains condition on UUID selects every row of this batch in
                    // a single query.
                    var aWhere = PlanDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.OR, JW_Plan.UUID, taskUuidList);
                    sqlWheres.Add(aWhere);
                    var aSelect = PlanDal.GetSelectCommand(dbHelper.Conn, sqlWheres, null, null, selectColumns);
                    // The update and delete commands are created inside the lambda, so each batch
                    // has its own objects. They are reused for every row of the batch by setting
                    // their parameters again.
                    var aUpdate = PlanDal.GetUpdateCommand(dbHelper.Conn, 0, updateColumns);
                    var aDelete = PlanDal.GetDeleteCommand(dbHelper.Conn, 0);
                    using (var rd = PlanDal.ExecuteReader(aSelect))
                    {
                        // A null reader is treated as no rows, and the batch ends without
                        // reporting progress.
                        if (rd != null)
                        {
                            while (rd.Read())
                            {
                                // A return here leaves the whole batch, not just this row. Rows
                                // already handled stay written.
                                if (!taskResult) return;
                                if (aComm.IsCancel) return;
                                MPlan oreMod = new MPlan();
                                ReaderToModel(rd, oreMod, selectColumns);
                                #region 重新添加数据
                                // A fresh uuid is drawn for every source row, so one source plan
                                // gives exactly one copy per call.
                                long desUuid = GuidFactory.GetGuid(aKey);
                                // The row is copied under the new uuid as a new plan. The new uuid is registered in the
                                // grid and tree only after that command has run.
                                var aInsertCom = PlanDal.GetCopyCommand(dbHelper.Conn, oreMod.UUID, desUuid);
                                PlanDal.ExecuteNonQuery(aInsertCom);
                                gridAgent.Add(Domain.CommEnum.EDataType.Plan, -1, desUuid);
                                treeAgent.Add(Domain.CommEnum.EDataType.Plan, -1, desUuid, 0, oreMod.Name, Domain.CommEnum.EPause.enable);
                                // Groups of the source plan are re-added under desUuid. A false
                                // result only clears taskResult: this row still goes on to delete
                                // or re-tag its source, and the check at the next row ends the
                                // batch.
                                if (!BGroup.ReAddGroupsToPlan(aComm, dbHelper.Conn, aKey, gridAgent, treeAgent, treeStatus, oreMod.UUID, desUuid)) taskResult = false;
                                #endregion
                                #region 更新原数据
                                // A new source row (tagged Add) is removed outright, from the
                                // grid, the tree and the table. Any other row is kept and tagged
                                // Delete with a fresh update time.
                                if (oreMod.Tag == Domain.CommEnum.ETagType.Add)
                                {
                                    gridAgent.Delete(Domain.CommEnum.EDataType.Plan, oreMod.UUID);
                                    treeAgent.Remove(oreMod.UUID);
                                    // The delete command is keyed only by UUID, which is set for
                                    // each row before it runs.
                                    PlanDal.SetParameter(aDelete, JW_Plan.UUID, oreMod.UUID);
                                    PlanDal.ExecuteNonQuery(aDelete);
                                }
                                else
                                {
                                    oreMod.Tag = Domain.CommEnum.ETagType.Delete;
                                    oreMod.LastUpdateTime = DateTime.Now;
                                    // The key parameter is set first, then Tag and LastUpdateTime
                                    // are copied from the model in the order of updateColumns.
                                    PlanDal.SetParameter(aUpdate, JW_Plan.UUID, oreMod.UUID);
                                    PlanDal.SetParameter(aUpdate, oreMod, updateColumns);
                                    PlanDal.ExecuteNonQuery(aUpdate);
                                }
                                #endregion
                                #region 更新进度
                                // The tree edit status records the source uuid, not desUuid,
                                // whether the source was deleted or re-tagged.
                                treeStatus.Add(Domain.CommEnum.EDataType.Plan, oreMod.UUID);
                                // Progress counts processed source rows. The counter is passed by
                                // reference, and the value then reported may already include steps
                                // from other batches.
                                MyTools.CountIncrement(ref taskCurrentCount);
                                aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                #endregion
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and clears taskResult. The using block still disposes
                    // this batch's reader, and the other batches stop at their next check.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    taskResult = false;
                }
            });
        }

        /// <summary>
        /// 相似项编辑(高级编辑器使用)
        /// </summary>
        public static AdvEditResult BackupTextSimilarity(TaskCommand aComm, DBKey aKey, WordReplaceEditModel aData)
        {
            DBHelper dbHelper;
            GridIndexFactory gridAgent;
            TreeNodeFactory treeAgent;
            TreeEditStatusFactory treeStatus;
            // On a failed check the check result itself is returned as the AdvEditResult, and
            // nothing is read or written.
            var clientResult = ClientFactory.Check(aKey, out dbHelper, out gridAgent, out treeAgent, out treeStatus);
            if (!clientResult.Result)
            {
                return clientResult;
            }
            int taskCurrentCount = 0;
            // The total is the row count of the whole plan table with no condition, the same set
            // whose uuids are listed for the batches below.
            int taskTotalCount = GetCount(dbHelper.Conn, null);
            bool taskResult = true;
            // The pattern is compiled once from the user's text, escaped so it matches as written.
            Regex regex = new Regex(Regex.Escape(aData.FindString), aData.ROpt == EWordReplaceOpt.Case || aData.ROpt == EWordReplaceOpt.Both ? RegexOptions.None : RegexOptions.IgnoreCase);
            // The caller's column list is changed in place. UUID at position 0 then feeds
            // NeedRepeat, WordEditColumns, ToValid and the LocalStatus filter below, so stored
            // status entries named UUID are also cleared.
            aData.Coloums.Insert(0, JW_Plan.UUID);
            // UpdateRepeat runs only when the name is being edited.
            bool needRepeat = NeedRepeat(aData.Coloums);
            // WordEditColumns gives the columns that the in-place update command writes. The same
            // list is turned into an array when each batch builds its command and again for each
            // row.
            List<string> updateColumns = WordEditColumns(aData);
            // One timestamp is taken for the whole run, so every row edited in place gets the same
            // LastUpdateTime. The backup path does not use it.
            var updateTime = DateTime.Now;
            AdvEditResult editResult = new AdvEditResult();
            aComm.ReportValue(taskCurrentCount, taskTotalCount);
            // All plans of the account are edited, and each call receives one batch of uuids.
            // taskTotalCount is also the progress denominator: a plan counts once whether or not
            // it matched.
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(GetList(dbHelper.Conn, (List<SqlWhere>)null, null, null, new SqlColumn(JW_Plan.UUID, JW_Plan.TableName)).Select(aPlan => aPlan.UUID).ToList(), EditorConfig.TaskCount), taskUuid =>
            {
                try
                {
                    if (!taskResult) return;
                    if (aComm.IsCancel) return;
                    List<SqlWhere> sqlWheres = new List<SqlWhere>();
                    var aWhere = PlanDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.OR, JW_Plan.UUID, taskUuid);
                    sqlWheres.Add(aWhere);
                    // Null columns means full rows are read, because the backup path inserts the
                    // whole model and the update may write any edited column.
                    var aSelect = PlanDal.GetSelectCommand(dbHelper.Conn, sqlWheres, null, null, null);
                    DbCommand aInsert;
                    // With NeedBackup the write is a full-row insert. Otherwise it is an update of
                    // updateColumns keyed by UUID, although the variable is still named aInsert.
                    if (aData.NeedBackup) aInsert = PlanDal.GetInsertCommand(dbHelper.Conn);
                    else aInsert = PlanDal.GetUpdateCommand(dbHelper.Conn, 0, updateColumns.ToArray());
                    // The default-tag command is built for every batch but runs only on the
                    // in-place path, and only when EditorConfig.IgnoreTagCheck is 0.
                    var aDefaultTag = PlanDal.GetDefaultTagCommand(dbHelper.Conn, 0);
                    using (var rd = PlanDal.ExecuteReader(aSelect))
                    {
                        if (rd != null)
                        {
                            while (rd.Read())
                            {
                                if (!taskResult) return;
                                if (aComm.IsCancel) return;
                                MPlan oreMod = new MPlan();
                                ReaderToModel(rd, oreMod, null);
                                // ReplaceInName applies the regex to the model. False means
                                // nothing changed, so the row only counts toward progress: it gets
                                // no write, no tree update and no success count.
                                if (!ReplaceInName(oreMod, regex, aData))
                                {
                                    MyTools.CountIncrement(ref taskCurrentCount);
                                    aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                    continue;
                                }
                                if (aData.NeedBackup)
                                {
                                    // For a backup the model passes through SetAddDefault, then
                                    // the optional UpdateRepeat, then UpdateBak, in that order,
                                    // before it is inserted.
                                    SetAddDefault(aKey, oreMod);
                                    if (needRepeat) UpdateRepeat(oreMod);
                                    UpdateBak(oreMod);
                                }
                                else
                                {
                                    oreMod.LastUpdateTime = updateTime;
                                    if (needRepeat) UpdateRepeat(oreMod);
                                }
                                // ToValid checks the edited columns of the changed model, and each
                                // error it returns becomes a LocalStatusModel with the column name
                                // and error code.
                                var valids = ToValid(aKey, oreMod, aData.Coloums, true);
                                List<LocalStatusModel> localePoints = null;
                                if (valids != null && valids.Count > 0)
                                {
                                    localePoints = new List<LocalStatusModel>();
                                    foreach (var item in valids)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = item.ColumnName;
                                        localStatus.ErrorCode = item.ErrorCode;
                                        localePoints.Add(localStatus);
                                    }
                                }
                                // Example: the stored status holds entries for Name and Memo, the
                                // edited columns are UUID and Name, and ToValid reports a new Name
                                // error. The old Name entry is removed, Memo is kept, and the new
                                // Name entry is added. With no new errors, only the Name entry is
                                // removed.
                                var locales = JsonHelper.Deserialize<List<LocalStatusModel>>(oreMod.LocalStatus);
                                if (localePoints != null && localePoints.Count > 0)
                                {
                                    if (locales == null) locales = new List<LocalStatusModel>();
                                    else locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    locales.AddRange(localePoints);
                                }
                                else if (locales != null) locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                // An empty or missing list is stored as an empty string rather
                                // than as serialized JSON.
                                if (locales == null || locales.Count == 0) oreMod.LocalStatus = "";
                                else oreMod.LocalStatus = JsonHelper.SerializeObject(locales);
                                // Only an unchanged row becomes modified. Rows that already carry a tag
                                // keep it.
                                if (oreMod.Tag == Domain.CommEnum.ETagType.Default)
                                    oreMod.Tag = Domain.CommEnum.ETagType.Update;
                                // The backup path binds the whole model to the insert. The
                                // in-place path binds the uuid key and then only the edited
                                // columns.
                                if (aData.NeedBackup)
                                {
                                    PlanDal.SetParameter(aInsert, oreMod);
                                    PlanDal.ExecuteNonQuery(aInsert);
                                }
                                else
                                {
                                    PlanDal.SetParameter(aInsert, JW_Plan.UUID, oreMod.UUID);
                                    PlanDal.SetParameter(aInsert, oreMod, updateColumns.ToArray());
                                    PlanDal.ExecuteNonQuery(aInsert);
                                    // The default-tag command runs for the same uuid right after
                                    // its update, so it acts on the row as just written.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(aDefaultTag, JW_Plan.UUID, oreMod.UUID);
                                        PlanDal.ExecuteNonQuery(aDefaultTag);
                                    }
                                }
                                if (aData.NeedBackup)
                                {
                                    // A backup row is registered in the grid and tree as a new
                                    // plan, under the UUID and pause state the model holds after
                                    // SetAddDefault.
                                    gridAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID);
                                    treeAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID, 0, oreMod.Name, oreMod.Pause);
                                }
                                else if (aData.Coloums.Contains(JW_Plan.Name))
                                {
                                    // In place, the tree only needs its display name refreshed,
                                    // and only when Name was among the edited columns.
                                    treeAgent.UpdateName(oreMod.UUID, oreMod.Name);
                                }
                                treeStatus.Add(Domain.CommEnum.EDataType.Plan, oreMod.UUID);
                                MyTools.CountIncrement(ref taskCurrentCount);
                                aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                // SuccessCount counts rows actually written, unlike
                                // taskCurrentCount, which also counts rows that did not match.
                                MyTools.CountIncrement(ref editResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    taskResult = false;
                }
            });
            // Result is false if any batch failed. Cancellation alone leaves it true, and
            // SuccessCount then shows how many rows were written before the stop.
            editResult.Result = taskResult;
            return editResult;
        }

        /// <summary>
        /// 相似项编辑(高级编辑器使用)
        /// </summary>
        public static AdvEditResult BackupTextSimilarity(TaskCommand aComm, DBKey aKey, WordInsertEditModel aData)
        {
            DBHelper dbHelper;
            GridIndexFactory gridAgent;
            TreeNodeFactory treeAgent;
            TreeEditStatusFactory treeStatus;
            // A failed check is passed straight back to the caller, before any column list or
            // progress is touched.
            var clientResult = ClientFactory.Check(aKey, out dbHelper, out gridAgent, out treeAgent, out treeStatus);
            if (!clientResult.Result)
            {
                return clientResult;
            }
            int taskCurrentCount = 0;
            int taskTotalCount = GetCount(dbHelper.Conn, null);
            bool taskResult = true;
            // As in the replace edit, UUID is added to the front of the caller's own column list
            // before NeedRepeat, WordEditColumns and ToValid read it.
            aData.Coloums.Insert(0, JW_Plan.UUID);
            bool needRepeat = NeedRepeat(aData.Coloums);
            List<string> updateColumns = WordEditColumns(aData);
            // A single time for the run: rows updated in place share this LastUpdateTime.
            var updateTime = DateTime.Now;
            AdvEditResult editResult = new AdvEditResult();
            aComm.ReportValue(taskCurrentCount, taskTotalCount);
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(GetList(dbHelper.Conn, (List<SqlWhere>)null, null, null, new SqlColumn(JW_Plan.UUID, JW_Plan.TableName)).Select(aPlan => aPlan.UUID).ToList(), EditorConfig.TaskCount), taskUuid =>
            {
                try
                {
                    if (!taskResult) return;
                    if (aComm.IsCancel) return;
                    List<SqlWhere> sqlWheres = new List<SqlWhere>();
                    var aWhere = PlanDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.OR, JW_Plan.UUID, taskUuid);
                    sqlWheres.Add(aWhere);
                    // Full rows are read here too, because both write paths need values beyond the
                    // edited text.
                    var aSelect = PlanDal.GetSelectCommand(dbHelper.Conn, sqlWheres, null, null, null);
                    DbCommand aInsert;
                    // The command kind is fixed per batch by NeedBackup: a full insert for
                    // backups, an update of updateColumns otherwise.
                    if (aData.NeedBackup) aInsert = PlanDal.GetInsertCommand(dbHelper.Conn);
                    else aInsert = PlanDal.GetUpdateCommand(dbHelper.Conn, 0, updateColumns.ToArray());
                    var aDefaultTag = PlanDal.GetDefaultTagCommand(dbHelper.Conn, 0);
                    using (var rd = PlanDal.ExecuteReader(aSelect))
                    {
                        if (rd != null)
                        {
                            while (rd.Read())
                            {
                                if (!taskResult) return;
                                if (aComm.IsCancel) return;
                                MPlan oreMod = new MPlan();
                                ReaderToModel(rd, oreMod, null);
                                // InsertIntoName adds the requested text to the model. False
                                // leaves the row unwritten, counted only for progress.
                                if (!InsertIntoName(oreMod, aData))
                                {
                                    MyTools.CountIncrement(ref taskCurrentCount);
                                    aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                    continue;
                                }
                                if (aData.NeedBackup)
                                {
                                    // The backup preparation order matches the other edits:
                                    // SetAddDefault, optional UpdateRepeat, then UpdateBak.
                                    SetAddDefault(aKey, oreMod);
                                    if (needRepeat) UpdateRepeat(oreMod);
                                    UpdateBak(oreMod);
                                }
                                else
                                {
                                    oreMod.LastUpdateTime = updateTime;
                                    if (needRepeat) UpdateRepeat(oreMod);
                                }
                                // Validation covers only the listed columns, and only their stored
                                // status entries are replaced or removed below.
                                var valids = ToValid(aKey, oreMod, aData.Coloums, true);
                                List<LocalStatusModel> localePoints = null;
                                if (valids != null && valids.Count > 0)
                                {
                                    localePoints = new List<LocalStatusModel>();
                                    foreach (var item in valids)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = item.ColumnName;
                                        localStatus.ErrorCode = item.ErrorCode;
                                        localePoints.Add(localStatus);
                                    }
                                }
                                var locales = JsonHelper.Deserialize<List<LocalStatusModel>>(oreMod.LocalStatus);
                                if (localePoints != null && localePoints.Count > 0)
                                {
                                    if (locales == null) locales = new List<LocalStatusModel>();
                                    else locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    locales.AddRange(localePoints);
                                }
                                else if (locales != null) locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                // An empty status list is saved as an empty string.
                                if (locales == null || locales.Count == 0) oreMod.LocalStatus = "";
                                else oreMod.LocalStatus = JsonHelper.SerializeObject(locales);
                                // Every edited row that was unchanged is marked modified, the same way
                                // in all three edit modes.
                                if (oreMod.Tag == Domain.CommEnum.ETagType.Default)
                                    oreMod.Tag = Domain.CommEnum.ETagType.Update;
                                if (aData.NeedBackup)
                                {
                                    PlanDal.SetParameter(aInsert, oreMod);
                                    PlanDal.ExecuteNonQuery(aInsert);
                                }
                                else
                                {
                                    // The uuid is bound as the key before the column values, for
                                    // the update that is reused for each row of the batch.
                                    PlanDal.SetParameter(aInsert, JW_Plan.UUID, oreMod.UUID);
                                    PlanDal.SetParameter(aInsert, oreMod, updateColumns.ToArray());
                                    PlanDal.ExecuteNonQuery(aInsert);
                                    // The tag reset is skipped entirely when
                                    // EditorConfig.IgnoreTagCheck is nonzero.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(aDefaultTag, JW_Plan.UUID, oreMod.UUID);
                                        PlanDal.ExecuteNonQuery(aDefaultTag);
                                    }
                                }
                                if (aData.NeedBackup)
                                {
                                    // After an insert, the plan is added to both grid and tree
                                    // under the model's current UUID and pause state.
                                    gridAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID);
                                    treeAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID, 0, oreMod.Name, oreMod.Pause);
                                }
                                else if (aData.Coloums.Contains(JW_Plan.Name))
                                {
                                    // Without a backup, a tree rename happens only if Name is
                                    // among the edited columns, because no other change reaches
                                    // the tree.
                                    treeAgent.UpdateName(oreMod.UUID, oreMod.Name);
                                }
                                treeStatus.Add(Domain.CommEnum.EDataType.Plan, oreMod.UUID);
                                MyTools.CountIncrement(ref taskCurrentCount);
                                aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                // Only rows that changed and were written add to SuccessCount.
                                MyTools.CountIncrement(ref editResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    taskResult = false;
                }
            });
            // A cancelled run still reports true unless some batch caught an exception.
            editResult.Result = taskResult;
            return editResult;
        }

        /// <summary>
        /// 相似项编辑(高级编辑器使用)
        /// </summary>
        public static AdvEditResult BackupTextSimilarity(TaskCommand aComm, DBKey aKey, WordDeleteEditModel aData)
        {
            DBHelper dbHelper;
            GridIndexFactory gridAgent;
            TreeNodeFactory treeAgent;
            TreeEditStatusFactory treeStatus;
            // On a failed check, the AdvEditResult from the check is returned unchanged.
            var clientResult = ClientFactory.Check(aKey, out dbHelper, out gridAgent, out treeAgent, out treeStatus);
            if (!clientResult.Result)
            {
                return clientResult;
            }
            int taskCurrentCount = 0;
            int taskTotalCount = GetCount(dbHelper.Conn, null);
            bool taskResult = true;
            // UUID is inserted at the front of the caller's list, so a second call with the same
            // model would add it again.
            aData.Coloums.Insert(0, JW_Plan.UUID);
            bool needRepeat = NeedRepeat(aData.Coloums);
            List<string> updateColumns = WordEditColumns(aData);
            var updateTime = DateTime.Now;
            AdvEditResult editResult = new AdvEditResult();
            aComm.ReportValue(taskCurrentCount, taskTotalCount);
            // All plan uuids are read once up front and split into batches. The lambda's taskUuid
            // is one batch, not a single uuid.
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(GetList(dbHelper.Conn, (List<SqlWhere>)null, null, null, new SqlColumn(JW_Plan.UUID, JW_Plan.TableName)).Select(aPlan => aPlan.UUID).ToList(), EditorConfig.TaskCount), taskUuid =>
            {
                try
                {
                    if (!taskResult) return;
                    if (aComm.IsCancel) return;
                    List<SqlWhere> sqlWheres = new List<SqlWhere>();
                    var aWhere = PlanDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.OR, JW_Plan.UUID, taskUuid);
                    sqlWheres.Add(aWhere);
                    var aSelect = PlanDal.GetSelectCommand(dbHelper.Conn, sqlWheres, null, null, null);
                    DbCommand aInsert;
                    if (aData.NeedBackup) aInsert = PlanDal.GetInsertCommand(dbHelper.Conn);
                    else aInsert = PlanDal.GetUpdateCommand(dbHelper.Conn, 0, updateColumns.ToArray());
                    // Each batch builds its own default-tag command alongside its select and write
                    // commands.
                    var aDefaultTag = PlanDal.GetDefaultTagCommand(dbHelper.Conn, 0);
                    using (var rd = PlanDal.ExecuteReader(aSelect))
                    {
                        if (rd != null)
                        {
                            while (rd.Read())
                            {
                                if (!taskResult) return;
                                if (aComm.IsCancel) return;
                                MPlan oreMod = new MPlan();
                                ReaderToModel(rd, oreMod, null);
                                // ClearName removes the requested text from the model. False means
                                // no change, so the row advances progress and is skipped.
                                if (!ClearName(oreMod, aData))
                                {
                                    MyTools.CountIncrement(ref taskCurrentCount);
                                    aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                    continue;
                                }
                                if (aData.NeedBackup)
                                {
                                    SetAddDefault(aKey, oreMod);
                                    if (needRepeat) UpdateRepeat(oreMod);
                                    UpdateBak(oreMod);
                                }
                                else
                                {
                                    // The in-place path stamps the shared run time, while the
                                    // backup path leaves the time to its own preparation steps.
                                    oreMod.LastUpdateTime = updateTime;
                                    if (needRepeat) UpdateRepeat(oreMod);
                                }
                                var valids = ToValid(aKey, oreMod, aData.Coloums, true);
                                List<LocalStatusModel> localePoints = null;
                                if (valids != null && valids.Count > 0)
                                {
                                    localePoints = new List<LocalStatusModel>();
                                    foreach (var item in valids)
                                    {
                                        LocalStatusModel localStatus = new LocalStatusModel();
                                        localStatus.ColumnName = item.ColumnName;
                                        localStatus.ErrorCode = item.ErrorCode;
                                        localePoints.Add(localStatus);
                                    }
                                }
                                // Stored status is read back from JSON so that only entries of the
                                // edited columns are replaced.
                                var locales = JsonHelper.Deserialize<List<LocalStatusModel>>(oreMod.LocalStatus);
                                if (localePoints != null && localePoints.Count > 0)
                                {
                                    if (locales == null) locales = new List<LocalStatusModel>();
                                    else locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                    locales.AddRange(localePoints);
                                }
                                else if (locales != null) locales.RemoveAll(e => aData.Coloums.Contains(e.ColumnName));
                                if (locales == null || locales.Count == 0) oreMod.LocalStatus = "";
                                else oreMod.LocalStatus = JsonHelper.SerializeObject(locales);
                                // A row that already carries a tag such as Add or Delete keeps it,
                                // and only Default becomes Update.
                                if (oreMod.Tag == Domain.CommEnum.ETagType.Default)
                                    oreMod.Tag = Domain.CommEnum.ETagType.Update;
                                if (aData.NeedBackup)
                                {
                                    PlanDal.SetParameter(aInsert, oreMod);
                                    PlanDal.ExecuteNonQuery(aInsert);
                                }
                                else
                                {
                                    PlanDal.SetParameter(aInsert, JW_Plan.UUID, oreMod.UUID);
                                    PlanDal.SetParameter(aInsert, oreMod, updateColumns.ToArray());
                                    // The in-place update writes only updateColumns for the row
                                    // selected by its uuid.
                                    PlanDal.ExecuteNonQuery(aInsert);
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        PlanDal.SetParameter(aDefaultTag, JW_Plan.UUID, oreMod.UUID);
                                        PlanDal.ExecuteNonQuery(aDefaultTag);
                                    }
                                }
                                if (aData.NeedBackup)
                                {
                                    // A backup insert is followed by new grid and tree entries for
                                    // the row's uuid.
                                    gridAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID);
                                    treeAgent.Add(Domain.CommEnum.EDataType.Plan, -1, oreMod.UUID, 0, oreMod.Name, oreMod.Pause);
                                }
                                else if (aData.Coloums.Contains(JW_Plan.Name))
                                {
                                    treeAgent.UpdateName(oreMod.UUID, oreMod.Name);
                                }
                                // Every written row is recorded in the tree edit status, on both
                                // paths.
                                treeStatus.Add(Domain.CommEnum.EDataType.Plan, oreMod.UUID);
                                MyTools.CountIncrement(ref taskCurrentCount);
                                aComm.ReportValue(taskCurrentCount, taskTotalCount);
                                MyTools.CountIncrement(ref editResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    taskResult = false;
                }
            });
            // The result carries false if any batch caught an exception, and SuccessCount holds
            // the rows written by all batches.
            editResult.Result = taskResult;
            return editResult;
        }
    }
}
