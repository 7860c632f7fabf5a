/*
 * Applies the rows of a batch-edit document to the editor database. Using the check result's
 * per-type item lists and the pasted document lines, it inserts new plans, groups, ideas and
 * keywords, and updates chosen columns of existing groups, ideas and keywords. BatchWork opens one
 * transaction and hands each non-ignored item list to its worker method; it stops and rolls back
 * at the first failure or cancellation, and otherwise commits the database and then, outside
 * replace mode, the in-memory grid index, tree and edit-status factories. Each worker splits a
 * document line into columns with BatchWorkHelper, validates the model, stores validation errors
 * as JSON in LocalStatus, writes through the DalFactory command builders on the shared connection,
 * and reports progress against a total counted up front. In replace mode, DeleteRowByParentUUID
 * clears each parent's existing children once, before new ones are written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.EditorDB;
using CommonConfig = Editor.Domain.Config.EditorConfig;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Error;
using Editor.BLL.EditorDB;
using Editor.Domain.Common.Batch;

namespace Editor.BLL.ImportExport.Batch
{
    /// <summary>
    /// 数据
    /// </summary>
    public class BatchWorkData
    {
        /// <summary>
        /// 检测结果
        /// </summary>
        private BatchEditCheckResult _CheckResult = null;

        /// <summary>
        /// 当前请求
        /// </summary>
        private TaskCommand _Command = null;

        /// <summary>
        /// 数据库
        /// </summary>
        DBHelper _DBHelp = null;
        /// <summary>
        /// 变更数据
        /// </summary>
        GridIndexFactory _GridIndex = null;
        /// <summary>
        /// 树
        /// </summary>
        TreeNodeFactory _GridTree = null;

        /// <summary>
        /// Collects the parents whose edit status changed. Workers fill it only outside replace
        /// mode, and BatchWork commits it together with _GridIndex and _GridTree after the database
        /// commit.
        /// </summary>
        TreeEditStatusFactory _TreeEditStatus = null;

        /// <summary>
        /// Line parser and value converter shared by all worker methods. It splits a document line
        /// into column texts and turns text into prices, pause states, match types and normalized
        /// links.
        /// </summary>
        private BatchWorkHelper _BatchWorkHelper = null;

        /// <summary>
        /// Parent UUIDs already cleared by DeleteRowByParentUUID in this run. Each key maps to
        /// itself, so the dictionary works as a set. It holds plan UUIDs (parents of groups) and
        /// group UUIDs (parents of ideas and keywords) in one map.
        /// </summary>
        private Dictionary<long, long> _completePlanUUID = null;

        /// <summary>
        /// Stores the command, which supplies the key, the cancel flag and the progress sink, and
        /// the check result, which supplies item lists, lookup dictionaries and the source
        /// document. No database work happens until BatchWork is called.
        /// </summary>
        public BatchWorkData(TaskCommand aComm, BatchEditCheckResult aCheckResult)
        {
            // Starts empty for each instance, so replace clearing is tracked per batch run.
            _completePlanUUID = new Dictionary<long, long>();
            _Command = aComm;
            _CheckResult = aCheckResult;
            _BatchWorkHelper = new BatchWorkHelper();
        }

        /// <summary>
        /// Number of progress ticks sent so far; ReportProgress raises it by one per call.
        /// </summary>
        private int _ItemCount = 0;
        /// <summary>
        /// Sum of the item counts of all non-Ignore lists, used as the denominator of every
        /// progress report; it is accumulated at the start of BatchWork.
        /// </summary>
        private int _AllItemCount = 0;

        /// <summary>
        /// 批量修改数据
        /// </summary>
        /// <returns></returns>
        public bool BatchWork()
        {
            // Every worker writes through _DBHelp.Conn, so all inserts, updates, deletes and
            // duplicate checks of one run share this one transaction and are committed or rolled
            // back together.
            _DBHelp = new DBHelper(_Command.Key);
            _DBHelp.BeginTransaction();

            #region 变更数据
            // The factories use the same command key as the database. Workers only call Add on
            // them, and BatchWork calls their Commit only after the database commit succeeds.
            _GridIndex = new GridIndexFactory(_Command.Key);
            _GridTree = new TreeNodeFactory(_Command.Key);

            _TreeEditStatus = new TreeEditStatusFactory(_Command.Key);
            #endregion 变更数据

            try
            {
                // Progress restarts at zero. Example: PlanAdd with 2 items, GroupAdd with 3 and
                // Ignore with 4 give _AllItemCount 5, so progress runs from 1 of 5 to 5 of 5.
                _ItemCount = 0;
                foreach (var item in _CheckResult.DicCheckItem)
                {
                    if (item.Key != EBatchDataType.Ignore)
                    {
                        _AllItemCount += item.Value.Count;
                    }
                }

                // Nothing to apply: the method returns true before any commit or rollback, and the
                // finally block still releases the writer.
                if (_AllItemCount == 0)
                {
                    return true;
                }

                // theRes carries the first failure out of the loop. Once it is false, or the
                // command is cancelled, no further item type is processed.
                bool theRes = true;
                // Item types are handled in the order in which the check result's dictionary
                // yields them. Each worker reads its own list back from DicCheckItem by its key,
                // so this loop only dispatches.
                foreach (var item in _CheckResult.DicCheckItem)
                {
                    // Checked before each item type, so a cancel raised during a worker stops the
                    // types that follow.
                    if (_Command.IsCancel == true || theRes == false)
                    {
                        break;
                    }

                    // Each case repeats the cancel and result checks before calling its worker;
                    // Ignore and unknown keys do nothing and leave theRes as it was.
                    switch (item.Key)
                    {
                        case EBatchDataType.PlanAdd:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = CreatePlanBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.GroupAdd:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = EditGroupBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.GroupUpdate:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = EditGroupItemBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.IdeaAdd:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = CreateIdeaBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.IdeaUpdate:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = EditIdeaItemBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.KeywordAdd:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = CreateKeywordBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.KeywordUpdate:
                            {
                                if (_Command.IsCancel == false)
                                {
                                    if (theRes == true)
                                    {
                                        theRes = EditKeywordItemBatch();
                                    }
                                }
                            }
                            break;
                        case EBatchDataType.Ignore:
                            break;
                        default:
                            break;
                    }
                }

                // Cancellation or any worker failure rolls back the whole transaction, so a partly
                // applied batch is not kept, and the factories' Commit is not called.
                if (_Command.IsCancel == true || theRes == false)
                {
                    _DBHelp.Rollback();
                    // The caller gets theRes as it stood when the loop stopped.
                    return theRes;
                }

                // The database is committed first, so the in-memory structures are updated only
                // after the rows are stored.
                _DBHelp.Commit();
                // In replace mode the workers never call Add on these factories, so only
                // non-replace runs commit the index, tree and edit status.
                if (_CheckResult.SelectInfo.Replace == false)
                {
                    _GridIndex.Commit();
                    _GridTree.Commit();
                    _TreeEditStatus.Commit();
                }

                return true;
            }
            catch (Exception ex)
            {
                // Workers catch and log their own exceptions, so this handler sees failures of
                // BatchWork's own steps, such as the factories' construction or the commit. It
                // rolls back, logs and returns false instead of rethrowing.
                _DBHelp.Rollback();
                ServiceLocator.GetLogParent().Print.Error("批量修改-批量修改出错:", ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early return for an empty batch, to
                // release the writer of _DBHelp.
                _DBHelp.ReleaseWriter();
            }
        }

        /// <summary>
        /// 修改推广组
        /// </summary>
        /// <returns></returns>
        private bool EditGroupBatch()
        {
            // Inserts one new group per GroupAdd item. Plan UUID, plan ID and group UUID come from
            // the item and the check result. When the selection holds groups, name, price and
            // pause state are read from the item's document line; otherwise only the name comes
            // from DicGroupName and the other fields keep the defaults set by SetAddDefault.
            // Returns false on cancellation, on a failed replace deletion or on any exception.
            try
            {
                EBatchDataType aDataType = EBatchDataType.GroupAdd;
                // The list must exist under this key; BatchWork only calls this method while
                // enumerating that key.
                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];

                // Distinct plan UUIDs of the inserted groups, used as a set, so duplicate checking
                // runs once per plan after the loop instead of once per row.
                Dictionary<long, long> theListRepeatPlanUUID = new Dictionary<long, long>();

                foreach (var tmpEditData in theListData)
                {
                    // A cancel stops mid-list with false; BatchWork then rolls back what this list
                    // already inserted.
                    if (_Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Group)
                    {
                        // Replace mode clears the target plan's existing groups before its first
                        // new group is written. DeleteRowByParentUUID skips plans it has already
                        // cleared, so later items of the same plan go straight to the insert.
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Group, tmpEditData.PlanUuid) == false)
                            {
                                // A failed clearing ends the list at once; the error was already
                                // logged by DeleteRowByParentUUID.
                                return false;
                            }
                        }
                    }

                    MGroup theTableModel = new MGroup();
                    // Defaults are applied first, so the fields set next override them.
                    BGroup.SetAddDefault(this._Command.Key, theTableModel);

                    theTableModel.PlanUUID = tmpEditData.PlanUuid;
                    // DicPlanUuid must contain the item's plan UUID; a missing key throws, and the
                    // catch turns that into false for the whole list.
                    theTableModel.PlanID = this._CheckResult.DicPlanUuid[tmpEditData.PlanUuid];
                    // The item index is used directly as the new row's UUID, and the index, tree
                    // and edit-status entries use the same value.
                    theTableModel.UUID = tmpEditData.ItemIndex;

                    //从文档读取推广组名称
                    if (_CheckResult.SelectInfo.DataType == EDataType.Group)
                    {
                        // Line indexes the document lines kept by the selection info; GetBatchLine
                        // splits that line into column texts.
                        string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                        string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                        int theBeginIndex = 0;
                        // The Select layout starts at column 0 and other layouts at column 1, and
                        // the fields follow as name, price and pause. Example: in a non-Select
                        // layout, the columns [a, Group1, 0.5, x] give the name Group1, a price
                        // read from 0.5 and a pause state read from x.
                        if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                        {
                            //推广组模式 0单选 1全选
                            //单选 序号|推广组|出价|状态|操作
                            //全选 选择|序列|推广组|出价|状态
                            theBeginIndex = 0;
                        }
                        else
                        {
                            theBeginIndex = 1;
                        }

                        string theValue;

                        // Missing trailing columns become empty strings instead of throwing, and
                        // the helpers receive that empty text.
                        if (theArrText.Length <= theBeginIndex)
                        {
                            theValue = "";
                        }
                        else
                        {
                            theValue = theArrText[theBeginIndex];
                        }
                        theTableModel.Name = theValue;

                        // Moves to the price column, which follows the name.
                        theBeginIndex++;   
                        if (theArrText.Length <= theBeginIndex)
                        {
                            theValue = "";
                        }
                        else
                        {
                            theValue = theArrText[theBeginIndex];
                        }
                        // Price text goes through ToCachedDoubleOrDefault; an empty column still
                        // reaches it as an empty string.
                        theTableModel.Price = _BatchWorkHelper.ToCachedDoubleOrDefault(theValue);

                        theBeginIndex++;
                        if (theArrText.Length <= theBeginIndex)
                        {
                            theValue = "";
                        }
                        else
                        {
                            theValue = theArrText[theBeginIndex];
                        }
                        // The last field read for a group; any further columns on the line are
                        // ignored.
                        theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);
                    }
                    else
                    {
                        // For other selections the name comes from DicGroupName, keyed by the item
                        // index, which must be present.
                        theTableModel.Name = this._CheckResult.DicGroupName[tmpEditData.ItemIndex];
                    }

                    //修改数据
                    BGroup.UpdateRepeat(theTableModel);
                    // UpdateRepeat and UpdateBak run on the filled model before validation and the
                    // insert; what they set is defined in BGroup.
                    BGroup.UpdateBak(theTableModel);

                    // A null column list is passed for new rows, while the update workers pass
                    // only the columns they change.
                    List<ValidResult> theListValidRes = BGroup.ToValid(this._Command.Key, theTableModel, null, true);

                    List<LocalStatusModel> theListLine = null;
                    // Each validation error becomes a LocalStatusModel with its column and code.
                    // The list is stored as JSON in LocalStatus, or as an empty string when there
                    // are no errors, and the row is inserted either way.
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    if (theListLine == null || theListLine.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(theListLine);
                    }

                    // The insert runs on the shared connection of _DBHelp, inside the batch
                    // transaction.
                    DbCommand theCmd = DalFactory.EditorDB.Group.GetInsertCommand(_DBHelp.Conn);
                    DalFactory.EditorDB.Group.SetParameter(theCmd, theTableModel);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(theCmd);

                    // Outside replace mode, the new group is queued in the grid index under its
                    // plan, in the tree with 0, its name and pause state, and in the plan's edit
                    // status. BatchWork commits these only if the whole batch succeeds.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        //变更HashMap
                        _GridIndex.Add(EDataType.Group, theTableModel.PlanUUID, theTableModel.UUID);
                        //变更推广树
                        _GridTree.Add(EDataType.Group, theTableModel.PlanUUID, theTableModel.UUID, 0,
                            theTableModel.Name, theTableModel.Pause);

                        _TreeEditStatus.Add(EDataType.Group, theTableModel.PlanUUID);
                    }

                    // The first group of each plan records the plan and leaves its progress tick
                    // until after RepeatValid; each further group of the same plan ticks here.
                    // Example: 5 groups in 2 plans give 3 ticks in the loop and 2 after it, 5 in
                    // all.
                    if (theListRepeatPlanUUID.ContainsKey(theTableModel.PlanUUID) == false)
                    {
                        theListRepeatPlanUUID[theTableModel.PlanUUID] = theTableModel.PlanUUID;
                    }
                    else
                    {
                        ReportProgress(aDataType);
                    }
                }

                if(theListRepeatPlanUUID.Count > 0)
                {
                    // Duplicate validation runs once per distinct plan on the shared connection,
                    // so it sees the rows inserted above inside the open transaction.
                    BGroup.RepeatValid(_DBHelp.Conn, theListRepeatPlanUUID.Values.ToList());

                    // One delayed tick per distinct plan, so every item in the list has ticked
                    // exactly once.
                    foreach (var item in theListRepeatPlanUUID.Values)
                    {
                        ReportProgress(aDataType);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false; BatchWork then rolls back the transaction.
                ServiceLocator.GetLogParent().Print.Error("批量修改-替换推广组出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 修改推广组的项目
        /// </summary>
        /// <returns></returns>
        private bool EditGroupItemBatch()
        {
            // Updates existing groups named by GroupUpdate items. Only LocalStatus and Tag are
            // requested from the stored row. Price and pause come from the document line only
            // where their column text is non-empty, and only those columns, plus LocalStatus,
            // LastUpdateTime and Tag when it changes, are written back. An item with no non-empty
            // value column is skipped with a progress tick.
            try
            {
                EBatchDataType aDataType = EBatchDataType.GroupUpdate;

                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];
                foreach (var tmpEditData in theListData)
                {
                    // Cancel ends the list with false, and the batch is rolled back.
                    if (this._Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Group)
                    {
                        // The same replace-mode clearing as in the insert path, done once per plan
                        // before the row is loaded.
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Group, tmpEditData.PlanUuid) == false)
                            {
                                return false;
                            }
                        }
                    }

                    // Only these two columns are requested, because only the stored error list and
                    // sync state are needed to build the update.
                    SqlColumn[] theSelected = new SqlColumn[]
                    {
                        new SqlColumn() { ColumnName = JW_Group.LocalStatus,TableName = JW_Group.TableName},
                        new SqlColumn() { ColumnName = JW_Group.Tag, TableName = JW_Group.TableName },
                    };

                    MGroup theTableModel = BGroup.GetByIndex(_DBHelp.Conn, tmpEditData.ItemIndex, theSelected);

                    //修改列
                    List<string> theUpdateColumns = new List<string>();

                    //从文档读取推广组项目
                    string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                    // The item's document line is split the same way as for inserts.
                    string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                    int theBeginIndex = 0;
                    // Price and pause are at the same column positions as in the GroupAdd layout,
                    // with the name column skipped: 1 and 2 in Select, 2 and 3 otherwise. Example:
                    // the Select columns [1, 0.8, ''] update the price only, because empty pause
                    // text is ignored.
                    if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                    {
                        //推广组项目模式 0比选中行多0 1全选
                        //单选 序号|推广组项目|出价|操作
                        //全选 选择|序列|推广组项目|出价
                        theBeginIndex = 1;
                    }
                    else
                    {
                        theBeginIndex = 2;
                    }

                    string theValue;
                    // An absent or empty column leaves the stored value unchanged, because that
                    // column is then never added to theUpdateColumns.
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Group.Price);
                            theTableModel.Price = _BatchWorkHelper.ToCachedDoubleOrDefault(theValue);
                        }
                    }

                    // Moves to the pause column, right after price.
                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Group.Pause);
                            theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);
                        }
                    }

                    // Nothing to write: the row is left alone, but the item still ticks, so the
                    // count reaches the total.
                    if (theUpdateColumns.Count == 0)
                    {
                        //没有变更
                        ReportProgress(aDataType);
                        continue;
                    }

                    //检验数据
                    List<ValidResult> theListValidRes = BGroup.ToValid(this._Command.Key, theTableModel, theUpdateColumns, true);
                    // Validation covers only the changed columns, so errors found here replace
                    // only those columns' entries in the stored LocalStatus.
                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    // 获取原有标签信息
                    List<LocalStatusModel> tmpOldTagInfo = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(theTableModel.LocalStatus);
                    // Merges with the stored errors: entries for the updated columns are removed
                    // and the new errors appended, while entries for other columns stay. Example:
                    // with stored errors on Price and Pause, an update of Price alone that
                    // validates cleanly leaves only the Pause entry.
                    if (theListLine != null && theListLine.Count > 0)
                    {
                        // 修改本地检验标签
                        if (tmpOldTagInfo == null)
                            tmpOldTagInfo = new List<LocalStatusModel>();
                        else
                            tmpOldTagInfo.RemoveAll(r => theUpdateColumns.Contains(r.ColumnName));
                        tmpOldTagInfo.AddRange(theListLine);
                    }
                    else if(tmpOldTagInfo != null)
                    {
                        //修改本地检验标签
                        tmpOldTagInfo.RemoveAll(r => theUpdateColumns.Contains(r.ColumnName));
                    }

                    // An empty result is stored as an empty string, as on the insert path.
                    if (tmpOldTagInfo == null || tmpOldTagInfo.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(tmpOldTagInfo);
                    }

                    // LocalStatus is always written back, even when unchanged, so a cleared error
                    // reaches the database.
                    theUpdateColumns.Add(JW_Group.LocalStatus);

                    // Only rows in the Default state switch to Update; rows in any other state
                    // keep it, and Tag is not written for them.
                    if (theTableModel.Tag == ETagType.Default)
                    {
                        //已同步的数据需要标记为修改
                        theTableModel.Tag = ETagType.Update;
                        theUpdateColumns.Add(JW_Group.Tag);
                    }

                    // Local time, written on every real update.
                    theTableModel.LastUpdateTime = DateTime.Now;
                    theUpdateColumns.Add(JW_Group.LastUpdateTime);

                    List<SqlWhere> theWhereList = new List<SqlWhere>();
                    // The WHERE clause matches the row whose UUID equals the item index, and that
                    // UUID is bound as a parameter before the model's column values.
                    SqlWhere theWhere = DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And,
                        JW_Group.UUID, tmpEditData.ItemIndex);
                    theWhereList.Add(theWhere);

                    DbCommand theCmd = DalFactory.EditorDB.Group.GetUpdateCommand(_DBHelp.Conn, theWhereList,
                        theUpdateColumns.ToArray());

                    //设置参数
                    DalFactory.EditorDB.Group.SetParameter(theCmd, JW_Group.UUID, tmpEditData.ItemIndex);
                    // Only the listed columns are bound from the model, so fields the select did
                    // not load are never written.
                    DalFactory.EditorDB.Group.SetParameter(theCmd, theTableModel, theUpdateColumns.ToArray());
                    DalFactory.EditorDB.Group.ExecuteNonQuery(theCmd);

                    //修改类型，将编辑中修改成已修改后同步
                    if (CommonConfig.IgnoreTagCheck == 0)
                    {
                        // When IgnoreTagCheck is 0, a second command built by GetDefaultTagCommand
                        // with 0 runs for this row's UUID after the update, inside the same
                        // transaction.
                        DbCommand cmdDefTag = DalFactory.EditorDB.Group.GetDefaultTagCommand(this._DBHelp.Conn, 0);
                        DalFactory.EditorDB.Group.SetParameter(cmdDefTag, JW_Group.UUID, theTableModel.UUID);
                        DalFactory.EditorDB.Group.ExecuteNonQuery(cmdDefTag);
                    }

                    // Outside replace mode, the plan's edit status is queued; updates never touch
                    // the grid index or the tree.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        _TreeEditStatus.Add(EDataType.Group, tmpEditData.PlanUuid);
                    }

                    // One tick per updated item.
                    ReportProgress(aDataType);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends this item type with false; rows already updated are undone by
                // BatchWork's rollback.
                ServiceLocator.GetLogParent().Print.Error("批量修改-修改推广组项目出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 创意数据
        /// </summary>
        /// <returns></returns>
        private bool CreateIdeaBatch()
        {
            // Inserts one new idea per IdeaAdd item under its group and plan, whose IDs are looked
            // up in DicGroupUuid and DicPlanUuid. All text fields come from the document line
            // whatever the selection's data type. Replace clearing, validation, insert, queued
            // index changes and per-group duplicate checking follow the pattern of EditGroupBatch,
            // with groups as the parent.
            try
            {
                EBatchDataType aDataType = EBatchDataType.IdeaAdd;
                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];

                // Distinct group UUIDs of the inserted ideas, used as a set for the duplicate
                // check after the loop.
                Dictionary<long, long> theListRepeatGroupUUID = new Dictionary<long, long>();

                foreach (var tmpEditData in theListData)
                {
                    if (_Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Idea)
                    {
                        // In replace mode, a group's ideas are cleared once, on its first item.
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Idea, tmpEditData.GroupUuid) == false)
                            {
                                return false;
                            }
                        }
                    }

                    MIdea theTableModel = new MIdea();
                    BIdea.SetAddDefault(this._Command.Key, theTableModel);

                    theTableModel.GroupUUID = tmpEditData.GroupUuid;
                    // Both lookups must succeed; a missing key throws and fails the whole IdeaAdd
                    // list.
                    theTableModel.GroupID = this._CheckResult.DicGroupUuid[tmpEditData.GroupUuid];
                    theTableModel.PlanUUID = tmpEditData.PlanUuid;
                    theTableModel.PlanID = this._CheckResult.DicPlanUuid[tmpEditData.PlanUuid];

                    // The item index becomes the new idea's UUID, also used for its grid index
                    // entry.
                    theTableModel.UUID = tmpEditData.ItemIndex;

                    //从文档读取创意标题、创意描述1、创意描述2、访问URL、显示URL、移动访问URL、移动显示URL、状态
                    string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                    string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                    int theBeginIndex = 0;
                    // The Select layout starts at column 0 and other layouts at column 2. Eight
                    // fields follow in this order: title, description 1, description 2, visit URL,
                    // show URL, mobile visit URL, mobile show URL, pause. Example: a non-Select
                    // line with only 5 columns fills the title and both descriptions and leaves
                    // every field after them empty.
                    if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                    {
                        //创意模式 0单选 1全选
                        //推广组项目模式 0单选 1全选
                        //单选 序号|创意标题|创意描述1|创意描述2|显示URL|访问URL|移动显示URL|移动访问URL|出价|状态
                        //全选 选择|序列|推广组|推广组项目|创意标题|创意描述1|创意描述2|显示URL|访问URL|移动显示URL|移动访问URL|出价|状态
                        theBeginIndex = 0;
                    }
                    else
                    {
                        theBeginIndex = 2;
                    }

                    string theValue;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                        // Strips one pair of surrounding double quotes from the title and
                        // description texts. Example: "abc" with its quotes (5 characters) becomes
                        // abc; a lone quote (1 character) is kept, and two quotes alone become an
                        // empty string.
                        if (theValue.Length >= 2 && theValue.IndexOf('"') == 0 && theValue.LastIndexOf('"') == theValue.Length - 1)
                        {
                            int theLenght = theValue.Length;
                            theValue = theValue.Substring(1, theLenght - 2);
                        }
                    }
                    theTableModel.Title = theValue;

                    // Each field advances one column; a missing column gives an empty string.
                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                        if (theValue.Length >= 2 && theValue.IndexOf('"') == 0 && theValue.LastIndexOf('"') == theValue.Length - 1)
                        {
                            int theLenght = theValue.Length;
                            theValue = theValue.Substring(1, theLenght - 2);
                        }
                    }
                    theTableModel.Desc1 = theValue;

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                        if (theValue.Length >= 2 && theValue.IndexOf('"') == 0 && theValue.LastIndexOf('"') == theValue.Length - 1)
                        {
                            int theLenght = theValue.Length;
                            theValue = theValue.Substring(1, theLenght - 2);
                        }
                    }
                    theTableModel.Desc2 = theValue;

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // Visit URLs pass through NormalizeLink, while show URLs are stored as read;
                    // no URL column has quotes stripped.
                    theTableModel.VisitUrl = _BatchWorkHelper.NormalizeLink(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    theTableModel.ShowUrl = theValue;

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // Mobile visit URL is normalized the same way as the desktop visit URL.
                    theTableModel.MobileVisitUrl = _BatchWorkHelper.NormalizeLink(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    theTableModel.MobileShowUrl = theValue;

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // GetPauseState is called even when the column is missing, with an empty
                    // string.
                    theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);

                    //修改数据
                    BIdea.UpdateRepeat(theTableModel);
                    BIdea.UpdateBak(theTableModel);

                    // New ideas are validated on all columns; errors go into LocalStatus, and the
                    // row is still inserted.
                    List<ValidResult> theListValidRes = BIdea.ToValid(this._Command.Key, theTableModel, null, true);

                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    if (theListLine == null || theListLine.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(theListLine);
                    }

                    // The insert joins the batch transaction through the shared connection.
                    DbCommand theCmd = DalFactory.EditorDB.Idea.GetInsertCommand(_DBHelp.Conn);
                    DalFactory.EditorDB.Idea.SetParameter(theCmd, theTableModel);
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(theCmd);

                    // Ideas are queued in the grid index and edit status under their group, but
                    // not in the tree.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        //变更HashMap
                        _GridIndex.Add(EDataType.Idea, theTableModel.GroupUUID, theTableModel.UUID);

                        _TreeEditStatus.Add(EDataType.Idea, theTableModel.GroupUUID);
                    }

                    // Progress is delayed as for groups, counted per group: the first idea of a
                    // group ticks after RepeatValid, the others tick here.
                    if (theListRepeatGroupUUID.ContainsKey(theTableModel.GroupUUID) == false)
                    {
                        theListRepeatGroupUUID[theTableModel.GroupUUID] = theTableModel.GroupUUID;
                    }
                    else
                    {
                        ReportProgress(aDataType);
                    }
                }

                if (theListRepeatGroupUUID.Count > 0)
                {
                    // One duplicate check per distinct group, run after all inserts so it sees the
                    // complete set inside the transaction.
                    BIdea.RepeatValid(this._DBHelp.Conn, theListRepeatGroupUUID.Values.ToList());

                    foreach (var item in theListRepeatGroupUUID.Values)
                    {
                        ReportProgress(aDataType);
                    }
                }

                // Reached only when every item was inserted and checked.
                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false to BatchWork, which rolls back.
                ServiceLocator.GetLogParent().Print.Error("批量修改-替换创意出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 创意数据
        /// </summary>
        /// <returns></returns>
        private bool EditIdeaItemBatch()
        {
            // Updates existing ideas from IdeaUpdate items. Title and descriptions are never
            // changed here; only visit URL, show URL, mobile visit URL, mobile show URL and pause
            // are taken, each from a non-empty column. The LocalStatus merge, Tag switch,
            // timestamp, UUID-keyed update and default-tag command work as in EditGroupItemBatch.
            try
            {
                EBatchDataType aDataType = EBatchDataType.IdeaUpdate;

                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];
                foreach (var tmpEditData in theListData)
                {
                    if (this._Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Idea)
                    {
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Idea, tmpEditData.GroupUuid) == false)
                            {
                                return false;
                            }
                        }
                    }

                    SqlColumn[] theSelected = new SqlColumn[]
                    {
                        new SqlColumn() { ColumnName = JW_Idea.LocalStatus,TableName = JW_Idea.TableName},
                        new SqlColumn() { ColumnName = JW_Idea.Tag, TableName = JW_Idea.TableName },
                    };

                    // Only LocalStatus and Tag are requested; every value column written below is
                    // first set from the document.
                    MIdea theTableModel = BIdea.GetByIndex(_DBHelp.Conn, tmpEditData.ItemIndex, theSelected);

                    //从文档读取访问URL、显示URL、移动访问URL、移动显示URL、状态
                    List<string> theUpdateColumns = new List<string>();

                    string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                    string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                    int theBeginIndex = 0;
                    // The Select layout begins at column 3 and other layouts at column 5, so the
                    // five editable columns are 3 to 7 or 5 to 9. Example: a Select line whose
                    // only non-empty value is at column 7 updates the pause state alone.
                    if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                    {
                        //创意项目模式 0比选中行多3 1全选
                        //单选 序号|创意描述1|创意描述2|显示URL|访问URL|移动显示URL|移动访问URL|出价|状态
                        //全选 选择|序列|推广组|推广组项目|创意描述1|创意描述2|显示URL|访问URL|移动显示URL|移动访问URL|出价|状态
                        theBeginIndex = 3;
                    }
                    else
                    {
                        theBeginIndex = 5;
                    }

                    string theValue;
                    // Empty or absent columns keep the stored value, and no quote stripping is
                    // applied on this path.
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Idea.VisitUrl);
                            // Visit URLs are normalized, as on insert.
                            theTableModel.VisitUrl = _BatchWorkHelper.NormalizeLink(theValue);
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Idea.ShowUrl);
                            // Show URLs are stored as read.
                            theTableModel.ShowUrl = theValue;
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Idea.MobileVisitUrl);
                            theTableModel.MobileVisitUrl = _BatchWorkHelper.NormalizeLink(theValue);
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Idea.MobileShowUrl);
                            theTableModel.MobileShowUrl = theValue;
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Idea.Pause);
                            // Pause is the last editable column for ideas.
                            theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);
                        }
                    }

                    // No non-empty column: nothing is written, but progress still advances.
                    if (theUpdateColumns.Count == 0)
                    {
                        //没有变更
                        ReportProgress(aDataType);
                        continue;
                    }

                    //检验数据
                    List<ValidResult> theListValidRes = BIdea.ToValid(this._Command.Key, theTableModel, theUpdateColumns, true);
                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    // 获取原有标签信息
                    List<LocalStatusModel> tmpOldTagInfo = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(theTableModel.LocalStatus);
                    // Keeps error entries of columns not edited now and swaps in fresh results for
                    // the edited ones; the anonymous-method form behaves like the lambda used for
                    // groups.
                    if (theListLine != null && theListLine.Count > 0)
                    {
                        // 修改本地检验标签
                        if (tmpOldTagInfo == null)
                            tmpOldTagInfo = new List<LocalStatusModel>();
                        else
                            tmpOldTagInfo.RemoveAll(delegate(LocalStatusModel e) { return theUpdateColumns.Contains(e.ColumnName); });
                        tmpOldTagInfo.AddRange(theListLine);
                    }
                    else if (tmpOldTagInfo != null)
                    {
                        //修改本地检验标签
                        tmpOldTagInfo.RemoveAll(delegate(LocalStatusModel e) { return theUpdateColumns.Contains(e.ColumnName); });
                    }

                    if (tmpOldTagInfo == null || tmpOldTagInfo.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(tmpOldTagInfo);
                    }

                    // Always written back, so a resolved error is cleared in the database.
                    theUpdateColumns.Add(JW_Idea.LocalStatus);

                    // Synced rows in the Default state become Update; other Tag values are left as
                    // they are and not written.
                    if (theTableModel.Tag == ETagType.Default)
                    {
                        //已同步的数据需要标记为修改
                        theTableModel.Tag = ETagType.Update;
                        theUpdateColumns.Add(JW_Idea.Tag);
                    }

                    theTableModel.LastUpdateTime = DateTime.Now;
                    theUpdateColumns.Add(JW_Idea.LastUpdateTime);

                    List<SqlWhere> theWhereList = new List<SqlWhere>();
                    // The update is limited to the idea whose UUID equals the item index.
                    SqlWhere theWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And,
                        JW_Idea.UUID, tmpEditData.ItemIndex);
                    theWhereList.Add(theWhere);

                    DbCommand theCmd = DalFactory.EditorDB.Idea.GetUpdateCommand(_DBHelp.Conn,
                        theWhereList, theUpdateColumns.ToArray());

                    //设置参数
                    DalFactory.EditorDB.Idea.SetParameter(theCmd, JW_Idea.UUID, tmpEditData.ItemIndex);
                    // Binds values only for the columns in the update list.
                    DalFactory.EditorDB.Idea.SetParameter(theCmd, theTableModel, theUpdateColumns.ToArray());
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(theCmd);

                    //修改类型，将编辑中修改成已修改后同步
                    if (CommonConfig.IgnoreTagCheck == 0)
                    {
                        // Runs only when IgnoreTagCheck is 0, for the UUID on the loaded model.
                        DbCommand cmdDefTag = DalFactory.EditorDB.Idea.GetDefaultTagCommand(this._DBHelp.Conn, 0);
                        DalFactory.EditorDB.Idea.SetParameter(cmdDefTag, JW_Idea.UUID, theTableModel.UUID);
                        DalFactory.EditorDB.Idea.ExecuteNonQuery(cmdDefTag);
                    }

                    // Queues the parent group's edit status outside replace mode.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        _TreeEditStatus.Add(EDataType.Idea, tmpEditData.GroupUuid);
                    }

                    ReportProgress(aDataType);
                }

                return true;
            }
            catch (Exception ex)
            {
                // A failure stops the idea updates; BatchWork rolls back the earlier writes of the
                // whole batch.
                ServiceLocator.GetLogParent().Print.Error("批量修改-修改创意项目出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 创建关键词
        /// </summary>
        /// <returns></returns>
        private bool CreateKeywordBatch()
        {
            // Inserts one new keyword per KeywordAdd item under its group and plan. Word, match
            // type, price, visit URL, mobile visit URL and pause come from the document line, and
            // the word's byte length is stored with it. Replace clearing, validation, insert,
            // queued index changes and per-group duplicate checking follow the idea insert path.
            try
            {
                EBatchDataType aDataType = EBatchDataType.KeywordAdd;
                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];

                // Distinct group UUIDs of the inserted keywords, used as a set.
                Dictionary<long, long> theListRepeatGroupUUID = new Dictionary<long, long>();

                foreach (var tmpEditData in theListData)
                {
                    if (_Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Keyword)
                    {
                        // In replace mode, a group's keywords are cleared once, before its first
                        // new keyword.
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Keyword, tmpEditData.GroupUuid) == false)
                            {
                                return false;
                            }
                        }
                    }

                    MKeyword theTableModel = new MKeyword();
                    BKeyword.SetAddDefault(this._Command.Key, theTableModel);

                    theTableModel.GroupUUID = tmpEditData.GroupUuid;
                    // Group and plan IDs are looked up by UUID; a missing key fails the whole
                    // list.
                    theTableModel.GroupID = this._CheckResult.DicGroupUuid[tmpEditData.GroupUuid];
                    theTableModel.PlanUUID = tmpEditData.PlanUuid;
                    theTableModel.PlanID = this._CheckResult.DicPlanUuid[tmpEditData.PlanUuid];

                    theTableModel.UUID = tmpEditData.ItemIndex;

                    //从文档读取关键词、匹配模式、出价、访问URL、移动访问URL、状态
                    string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                    // Splits the item's line into column texts.
                    string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                    int theBeginIndex = 0;
                    // The Select layout starts at column 0 and other layouts at column 2, with six
                    // fields: word, match type, price, visit URL, mobile visit URL, pause.
                    // Example: the non-Select columns [s, n, shoes, x, 1.2] give the word shoes, a
                    // match type from x, a price from 1.2, and empty text for the last three
                    // fields.
                    if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                    {
                        //创意模式 0单选 1全选
                        //推广组项目模式 0单选 1全选
                        //单选 序号|关键词|匹配模式|出价|访问URL|移动访问URL|状态
                        //全选 选择|序列|推广组|推广组项目|关键词|匹配模式|出价|访问URL|移动访问URL|状态
                        theBeginIndex = 0;
                    }
                    else
                    {
                        theBeginIndex = 2;
                    }

                    string theValue;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    theTableModel.Word = theValue;
                    // WordLength is the byte count of the word in Encoding.Default, the platform's
                    // default encoding; an ASCII word such as shoes gives 5.
                    theTableModel.WordLength = Encoding.Default.GetByteCount(theTableModel.Word);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // Match type text is converted by GetMatchType; a missing column passes an
                    // empty string.
                    theTableModel.MatchType = _BatchWorkHelper.GetMatchType(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // Keyword prices use ToCachedDouble, a different helper from the one used for
                    // group prices.
                    theTableModel.Price = _BatchWorkHelper.ToCachedDouble(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    // Both URL fields are normalized through NormalizeLink.
                    theTableModel.VisitUrl = _BatchWorkHelper.NormalizeLink(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    theTableModel.MobileVisitUrl = _BatchWorkHelper.NormalizeLink(theValue);

                    theBeginIndex++;
                    if (theArrText.Length <= theBeginIndex)
                    {
                        theValue = "";
                    }
                    else
                    {
                        theValue = theArrText[theBeginIndex];
                    }
                    theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);

                    //修改数据
                    BKeyword.UpdateRepeat(theTableModel);
                    BKeyword.UpdateBak(theTableModel);

                    // Validation errors are recorded in LocalStatus; an invalid keyword is still
                    // inserted.
                    List<ValidResult> theListValidRes = BKeyword.ToValid(this._Command.Key, theTableModel, null, true);

                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    if (theListLine == null || theListLine.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(theListLine);
                    }

                    // The insert joins the batch transaction.
                    DbCommand theCmd = DalFactory.EditorDB.Keyword.GetInsertCommand(_DBHelp.Conn);
                    DalFactory.EditorDB.Keyword.SetParameter(theCmd, theTableModel);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(theCmd);

                    // Keywords are queued in the grid index and their group's edit status, not in
                    // the tree.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        //变更HashMap
                        _GridIndex.Add(EDataType.Keyword, theTableModel.GroupUUID, theTableModel.UUID);

                        _TreeEditStatus.Add(EDataType.Keyword, theTableModel.GroupUUID);
                    }

                    // The first keyword of each group waits for that group's duplicate check
                    // before it ticks; later keywords tick at once.
                    if (theListRepeatGroupUUID.ContainsKey(theTableModel.GroupUUID) == false)
                    {
                        theListRepeatGroupUUID[theTableModel.GroupUUID] = theTableModel.GroupUUID;
                    }
                    else
                    {
                        ReportProgress(aDataType);
                    }
                }

                if (theListRepeatGroupUUID.Count > 0)
                {
                    // One duplicate check per distinct group, after all keywords of the list are
                    // inserted.
                    BKeyword.RepeatValid(this._DBHelp.Conn, theListRepeatGroupUUID.Values.ToList());

                    foreach (var item in theListRepeatGroupUUID.Values)
                    {
                        ReportProgress(aDataType);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false; the batch is rolled back.
                ServiceLocator.GetLogParent().Print.Error("批量修改-替换关键词出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 修改关键词项目
        /// </summary>
        /// <returns></returns>
        private bool EditKeywordItemBatch()
        {
            // Updates existing keywords from KeywordUpdate items. The word itself is never
            // changed; match type, price, visit URL, mobile visit URL and pause are written only
            // from non-empty columns, together with LocalStatus, LastUpdateTime and, for Default
            // rows, Tag. Skipped items, error merging and the default-tag command work as in
            // EditGroupItemBatch.
            try
            {
                EBatchDataType aDataType = EBatchDataType.KeywordUpdate;

                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];
                foreach (var tmpEditData in theListData)
                {
                    if (this._Command.IsCancel == true)
                    {
                        return false;
                    }

                    //复制替换时需要先删除原来的数据
                    if (_CheckResult.SelectInfo.DataType == EDataType.Keyword)
                    {
                        if (_CheckResult.SelectInfo.Replace == true)
                        {
                            //修改并操作老数据，返回错误
                            if (DeleteRowByParentUUID(EDataType.Keyword, tmpEditData.GroupUuid) == false)
                            {
                                return false;
                            }
                        }
                    }

                    SqlColumn[] theSelected = new SqlColumn[]
                    {
                        new SqlColumn() { ColumnName = JW_Keyword.LocalStatus,TableName = JW_Keyword.TableName},
                        new SqlColumn() { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                    };

                    // Only LocalStatus and Tag are requested from the stored row.
                    MKeyword theTableModel = BKeyword.GetByIndex(_DBHelp.Conn, tmpEditData.ItemIndex, theSelected);

                    //从文档读取匹配模式、出价、访问URL、移动访问URL、状态
                    List<string> theUpdateColumns = new List<string>();

                    string theLineText = _CheckResult.SelectInfo.Document[tmpEditData.Line];
                    string[] theArrText = _BatchWorkHelper.GetBatchLine(theLineText);

                    int theBeginIndex = 0;
                    // The Select layout begins at column 1 and other layouts at column 3, and the
                    // columns follow as match type, price, visit URL, mobile visit URL, pause.
                    // Example: in the Select layout, the line [7, '', 2.5] updates only the price.
                    if (_CheckResult.SelectInfo.BatchType == EBatchEditSelectType.Select)
                    {
                        //关键词项目模式 0比选中行多1 1全选
                        //单选 序号|匹配模式|出价|访问URL|移动访问URL|状态
                        //全选 选择|序列|推广组|推广组项目|匹配模式|出价|访问URL|移动访问URL|状态
                        theBeginIndex = 1;
                    }
                    else
                    {
                        theBeginIndex = 3;
                    }

                    string theValue;
                    // An empty or absent column leaves its stored value unchanged.
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Keyword.MatchType);
                            theTableModel.MatchType = _BatchWorkHelper.GetMatchType(theValue);

                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Keyword.Price);
                            // The same price helper as on the keyword insert path.
                            theTableModel.Price = _BatchWorkHelper.ToCachedDouble(theValue);
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Keyword.VisitUrl);
                            // URLs are normalized as on insert.
                            theTableModel.VisitUrl = _BatchWorkHelper.NormalizeLink(theValue);
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Keyword.MobileVisitUrl);
                            theTableModel.MobileVisitUrl = _BatchWorkHelper.NormalizeLink(theValue);
                        }
                    }

                    theBeginIndex++;
                    if (theArrText.Length > theBeginIndex)
                    {
                        theValue = theArrText[theBeginIndex];
                        if (string.IsNullOrEmpty(theValue) == false)
                        {
                            theUpdateColumns.Add(JW_Keyword.Pause);
                            theTableModel.Pause = _BatchWorkHelper.GetPauseState(theValue);
                        }
                    }

                    // Unchanged keyword: skipped with a progress tick, so the count still reaches
                    // the total.
                    if (theUpdateColumns.Count == 0)
                    {
                        //没有变更
                        ReportProgress(aDataType);
                        continue;
                    }

                    //检验数据
                    List<ValidResult> theListValidRes = BKeyword.ToValid(this._Command.Key, theTableModel,theUpdateColumns, true);
                    // Errors here cover only the edited columns.
                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    // 获取原有标签信息
                    List<LocalStatusModel> tmpOldTagInfo = Editor.Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(theTableModel.LocalStatus);
                    // Replaces the stored error entries of the edited columns only, keeping those
                    // of untouched columns.
                    if (theListLine != null && theListLine.Count > 0)
                    {
                        // 修改本地检验标签
                        if (tmpOldTagInfo == null)
                            tmpOldTagInfo = new List<LocalStatusModel>();
                        else
                            tmpOldTagInfo.RemoveAll(delegate(LocalStatusModel e) { return theUpdateColumns.Contains(e.ColumnName); });
                        tmpOldTagInfo.AddRange(theListLine);
                    }
                    else if (tmpOldTagInfo != null)
                    {
                        //修改本地检验标签
                        tmpOldTagInfo.RemoveAll(delegate(LocalStatusModel e) { return theUpdateColumns.Contains(e.ColumnName); });
                    }

                    // An empty error list is stored as an empty string.
                    if (tmpOldTagInfo == null || tmpOldTagInfo.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(tmpOldTagInfo);
                    }

                    // LocalStatus is always in the column list, so cleared errors are saved.
                    theUpdateColumns.Add(JW_Keyword.LocalStatus);

                    // Only Default rows become Update; Tag is written only in that case.
                    if (theTableModel.Tag == ETagType.Default)
                    {
                        //已同步的数据需要标记为修改
                        theTableModel.Tag = ETagType.Update;
                        theUpdateColumns.Add(JW_Keyword.Tag);
                    }

                    theTableModel.LastUpdateTime = DateTime.Now;
                    theUpdateColumns.Add(JW_Keyword.LastUpdateTime);

                    List<SqlWhere> theWhereList = new List<SqlWhere>();
                    // Keyed by the keyword whose UUID equals the item index; the same value is
                    // bound as the UUID parameter.
                    SqlWhere theWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And,
                        JW_Keyword.UUID, tmpEditData.ItemIndex);
                    theWhereList.Add(theWhere);

                    DbCommand theCmd = DalFactory.EditorDB.Keyword.GetUpdateCommand(_DBHelp.Conn,
                        theWhereList, theUpdateColumns.ToArray());

                    //设置参数
                    DalFactory.EditorDB.Keyword.SetParameter(theCmd, JW_Keyword.UUID, tmpEditData.ItemIndex);
                    DalFactory.EditorDB.Keyword.SetParameter(theCmd, theTableModel, theUpdateColumns.ToArray());
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(theCmd);

                    //修改类型，将编辑中修改成已修改后同步
                    if (CommonConfig.IgnoreTagCheck == 0)
                    {
                        // Default-tag command for this UUID, run when IgnoreTagCheck is 0.
                        DbCommand cmdDefTag = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(this._DBHelp.Conn, 0);
                        DalFactory.EditorDB.Keyword.SetParameter(cmdDefTag, JW_Keyword.UUID, theTableModel.UUID);
                        DalFactory.EditorDB.Keyword.ExecuteNonQuery(cmdDefTag);
                    }

                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        // Queues the group's edit status outside replace mode.
                        _TreeEditStatus.Add(EDataType.Keyword, tmpEditData.GroupUuid);
                    }

                    ReportProgress(aDataType);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Logged, and false makes BatchWork roll back.
                ServiceLocator.GetLogParent().Print.Error("批量修改-修改关键词项目出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 创建计划
        /// </summary>
        /// <returns></returns>
        private bool CreatePlanBatch()
        {
            // Inserts one new plan per PlanAdd item, with the name from DicPlanName and the UUID
            // from the item index; all other fields keep SetAddDefault's values. Plans have no
            // replace clearing and no parent. Progress ticks once per plan inside the loop, and a
            // single RepeatValid on the connection runs afterwards when at least one plan was
            // inserted.
            try
            {
                EBatchDataType aDataType = EBatchDataType.PlanAdd;
                List<BatchEditCheckItem> theListData = _CheckResult.DicCheckItem[aDataType];

                Dictionary<long, long> theListRepeatPlanUUID = new Dictionary<long, long>();

                foreach (var tmpEditData in theListData)
                {
                    if (_Command.IsCancel == true)
                    {
                        return false;
                    }

                    MPlan theTableModel = new MPlan();
                    BPlan.SetAddDefault(this._Command.Key, theTableModel);

                    // DicPlanName must contain the item index; a missing key throws and fails the
                    // list.
                    theTableModel.Name = this._CheckResult.DicPlanName[tmpEditData.ItemIndex];

                    theTableModel.UUID = tmpEditData.ItemIndex;

                    //修改数据
                    BPlan.UpdateRepeat(theTableModel);
                    BPlan.UpdateBak(theTableModel);

                    // New plans are validated on all columns; errors are kept in LocalStatus, and
                    // the row is still inserted.
                    List<ValidResult> theListValidRes = BPlan.ToValid(this._Command.Key, theTableModel, null, true);

                    List<LocalStatusModel> theListLine = null;
                    if (theListValidRes != null && theListValidRes.Count > 0)
                    {
                        //有错误
                        theListLine = new List<LocalStatusModel>();

                        foreach (var itemValidRes in theListValidRes)
                        {
                            LocalStatusModel theTable = new LocalStatusModel();
                            theTable.ColumnName = itemValidRes.ColumnName;
                            theTable.ErrorCode = itemValidRes.ErrorCode;
                            theListLine.Add(theTable);
                        }
                    }

                    if (theListLine == null || theListLine.Count == 0)
                    {
                        theTableModel.LocalStatus = "";
                    }
                    else
                    {
                        theTableModel.LocalStatus = JsonHelper.SerializeObject(theListLine);
                    }

                    // Used only to learn whether any plan was inserted; RepeatValid takes no list
                    // of plans.
                    theListRepeatPlanUUID[theTableModel.UUID] = theTableModel.UUID;

                    // The insert runs inside the batch transaction.
                    DbCommand theCmd = DalFactory.EditorDB.Plan.GetInsertCommand(_DBHelp.Conn);
                    DalFactory.EditorDB.Plan.SetParameter(theCmd, theTableModel);
                    DalFactory.EditorDB.Plan.ExecuteNonQuery(theCmd);

                    // Outside replace mode, the plan is queued in the grid index, the tree and the
                    // edit status, with -1 in the slot where groups pass their PlanUUID.
                    if (this._CheckResult.SelectInfo.Replace == false)
                    {
                        //变更HashMap
                        _GridIndex.Add(EDataType.Plan, -1, theTableModel.UUID);
                        //变更推广树
                        _GridTree.Add(EDataType.Plan, -1, theTableModel.UUID, 0, theTableModel.Name, theTableModel.Pause);

                        _TreeEditStatus.Add(EDataType.Plan, -1);
                    }

                    // Unlike the other insert paths, progress ticks here for every plan instead of
                    // waiting for the duplicate check.
                    ReportProgress(aDataType);
                }

                if (theListRepeatPlanUUID.Count > 0)
                {
                    // Runs once for all plans, after every insert of this list.
                    BPlan.RepeatValid(this._DBHelp.Conn);
                }

                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("批量修改-创建计划出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// 替换前删除新增数据，其余数据标记为删除
        /// </summary>
        /// <param name="aDataType"></param>
        /// <param name="aParentUUID"></param>
        /// <returns></returns>
        private bool DeleteRowByParentUUID(EDataType aDataType, long aParentUUID)
        {
            // Each parent is cleared at most once per run: the first call for a UUID deletes and
            // re-tags its children and records the UUID, and later calls return true at once.
            // Without this, a second item of the same parent would run the delete and re-tag again
            // over rows inserted earlier in the batch.
            if (_completePlanUUID.ContainsKey(aParentUUID) == true)
            {
                return true;
            }

            try
            {
                // The data type picks the child table and its parent column: groups by PlanUUID,
                // ideas and keywords by GroupUUID. Other types run no command but are still
                // recorded as cleared.
                switch (aDataType)
                {
                    case EDataType.Group:
                        {
                            List<SqlWhere> theWhere = new List<SqlWhere>();

                            // First step: children of this parent whose Tag equals 1 are deleted
                            // outright.
                            SqlWhere theSqlWhere = DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Group.PlanUUID, aParentUUID);
                            theWhere.Add(theSqlWhere);

                            theSqlWhere = DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Group.Tag, 1);
                            theWhere.Add(theSqlWhere);

                            DbCommand theCmd = DalFactory.EditorDB.Group.GetDeleteCommand(_DBHelp.Conn, theWhere);
                            
                            DalFactory.EditorDB.Group.ExecuteNonQuery(theCmd);

                            // Second step: every child left under the parent gets Tag set to
                            // Delete, so those rows are marked instead of removed. Running it
                            // after the delete limits it to the rows the delete left.
                            List<SqlWhere> theWhereUpdate = new List<SqlWhere>();
                            theSqlWhere = DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Group.PlanUUID, aParentUUID);
                            theWhereUpdate.Add(theSqlWhere);
                            DbCommand cmdUpdate = DalFactory.EditorDB.Group.GetUpdateCommand(_DBHelp.Conn, theWhereUpdate, JW_Group.Tag);

                            // Binds the parent UUID for the WHERE clause and the new Tag value for
                            // the SET clause.
                            DalFactory.EditorDB.Group.SetParameter(cmdUpdate, JW_Group.PlanUUID, aParentUUID);
                            DalFactory.EditorDB.Group.SetParameter(cmdUpdate, JW_Group.Tag, (int)ETagType.Delete);
                            DalFactory.EditorDB.Group.ExecuteNonQuery(cmdUpdate);                          
                        }
                        break;
                    case EDataType.Idea:
                        {
                            List<SqlWhere> theWhere = new List<SqlWhere>();

                            // Ideas: the same two steps, keyed by GroupUUID.
                            SqlWhere theSqlWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Idea.GroupUUID, aParentUUID);
                            theWhere.Add(theSqlWhere);

                            theSqlWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Idea.Tag, 1);
                            theWhere.Add(theSqlWhere);

                            DbCommand theCmd = DalFactory.EditorDB.Idea.GetDeleteCommand(_DBHelp.Conn, theWhere);

                            DalFactory.EditorDB.Idea.ExecuteNonQuery(theCmd);

                            List<SqlWhere> theWhereUpdate = new List<SqlWhere>();
                            theSqlWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Idea.GroupUUID, aParentUUID);
                            theWhereUpdate.Add(theSqlWhere);
                            // Marks the remaining ideas of the group as Delete.
                            DbCommand cmdUpdate = DalFactory.EditorDB.Idea.GetUpdateCommand(_DBHelp.Conn, theWhereUpdate, JW_Idea.Tag);

                            DalFactory.EditorDB.Idea.SetParameter(cmdUpdate, JW_Idea.GroupUUID, aParentUUID);
                            DalFactory.EditorDB.Idea.SetParameter(cmdUpdate, JW_Idea.Tag, (int)ETagType.Delete);
                            DalFactory.EditorDB.Idea.ExecuteNonQuery(cmdUpdate);
                        }
                        break;
                    case EDataType.Keyword:
                        {
                            List<SqlWhere> theWhere = new List<SqlWhere>();

                            // Keywords: the same two steps, keyed by GroupUUID.
                            SqlWhere theSqlWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Keyword.GroupUUID, aParentUUID);
                            theWhere.Add(theSqlWhere);

                            theSqlWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Keyword.Tag, 1);
                            theWhere.Add(theSqlWhere);

                            DbCommand theCmd = DalFactory.EditorDB.Keyword.GetDeleteCommand(_DBHelp.Conn, theWhere);

                            DalFactory.EditorDB.Keyword.ExecuteNonQuery(theCmd);

                            List<SqlWhere> theWhereUpdate = new List<SqlWhere>();
                            theSqlWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And,
                                JW_Keyword.GroupUUID, aParentUUID);
                            theWhereUpdate.Add(theSqlWhere);
                            // Marks the remaining keywords of the group as Delete.
                            DbCommand cmdUpdate = DalFactory.EditorDB.Keyword.GetUpdateCommand(_DBHelp.Conn, theWhereUpdate, JW_Keyword.Tag);

                            DalFactory.EditorDB.Keyword.SetParameter(cmdUpdate, JW_Keyword.GroupUUID, aParentUUID);
                            DalFactory.EditorDB.Keyword.SetParameter(cmdUpdate, JW_Keyword.Tag, (int)ETagType.Delete);
                            DalFactory.EditorDB.Keyword.ExecuteNonQuery(cmdUpdate);
                        }
                        break;
                    default:
                        break;
                }

                // Recorded only after both commands succeed, so a parent whose clearing failed is
                // not marked as cleared.
                _completePlanUUID[aParentUUID] = aParentUUID;

                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and returned as false; the calling worker passes it up,
                // and BatchWork rolls back.
                ServiceLocator.GetLogParent().Print.Error("批量修改-计划如果已经完成验重则将计划改成待验重出错:", ex);
                return false;
            }
        }

        /// <summary>
        /// Advances the shared counter and sends it, with the total and the item type, to the
        /// command. Every worker path ticks once per item, so a full run ends with the count equal
        /// to _AllItemCount.
        /// </summary>
        private void ReportProgress(EBatchDataType aDataType)
        {
            _ItemCount++;
            _Command.ReportValue(_ItemCount, _AllItemCount, aDataType);
        }
    }
}
