/*
 * Runs batch jobs over group rows: a general column edit, a price edit, and a paste that moves
 * groups into another plan. Each job gets a list of plan UUIDs and selects the group rows whose
 * JW_Plan.UUID column matches any of them. It handles one row at a time through commands built
 * once per batch, updates grid, tree and status indexes, and advances shared progress and success
 * counters. A shared _TaskResult flag ties batches together: each job checks it and aComm.IsCancel
 * before starting and again on every row, and any caught exception sets the flag to false. Paste
 * also runs per-group child paste steps in parallel, and any of them can clear the same flag.
 */
using Pro.Common;
using System;
using Bootstrap2;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BGroup
    {
        #region 编辑

        private sealed partial class SaveGroupContext
        {
            /// <summary>
            /// Reads every group of the given plans and applies the common-word edit to each one.
            /// With NeedBackup it inserts a whole row; without it, it updates only _UpdateColumns.
            /// It merges validation errors into LocalStatus and refreshes the indexes. If the flag
            /// is already false or the task is cancelled, it returns without changing the flag.
            /// </summary>
            internal void ProcessUpdateBatch(List<long> taskUuid)
            {
                try
                {
                    // Checked before any command is built, so a batch that starts after another
                    // batch failed does no database work.
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (Owner.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _WhereList = new List<SqlWhere>();
                    SqlWhere _SqlWhereLeft = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _WhereList.Add(_SqlWhereLeft);

                    DbCommand _SqlQueryCommand = groupDal.GetSelectCommand(Owner._DBHelper.Conn, _WhereList, null, null, null);

                    DbCommand _SqlSaveCommand;
                    // The backup path inserts the entire model. The update path writes only the
                    // columns in _UpdateColumns, keyed by UUID.
                    if (Owner.aData.NeedBackup)
                    {
                        _SqlSaveCommand = groupDal.GetInsertCommand(Owner._DBHelper.Conn);
                    }
                    else
                    {
                        _SqlSaveCommand = groupDal.GetUpdateCommand(Owner._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }

                    // Built once and reused for every row; only its UUID parameter changes between
                    // executions.
                    DbCommand _SqlDefaultTagCommand = groupDal.GetDefaultTagCommand(Owner._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = groupDal.ExecuteReader(_SqlQueryCommand))
                    {
                        // A null reader means no rows are processed, and the method returns
                        // without marking a failure.
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Re-checked on every row, so a failure elsewhere or a cancel
                                // stops this loop at the next row. Rows already executed stay
                                // written.
                                if (!_TaskResult)
                                {
                                    return;
                                }

                                if (Owner.aComm.IsCancel)
                                {
                                    return;
                                }

                                MGroup _Model = new MGroup();

                                ReaderToModel(_Reader, _Model, null);

                                // When the edit does not apply, the row still advances progress
                                // but is neither written nor counted as a success, so SuccessCount
                                // can end up lower than _TaskCurrentCount.
                                if (!ApplyCommonWordEdit(_Model, Owner.aData))
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    continue;
                                }

                                if (Owner.aData.NeedBackup)
                                {
                                    // Order on the backup path: add-defaults with the key, then
                                    // repeat handling when _NeedRepeat is set, then UpdateBak. The
                                    // insert further down writes the model as these calls leave
                                    // it.
                                    SetAddDefault(Owner.aKey, _Model);
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                    UpdateBak(_Model);
                                }
                                else
                                {
                                    // Every updated row gets the same shared _UpdateTime, not its
                                    // own clock reading.
                                    _Model.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(_Model);
                                    }
                                }

                                // Each ValidResult becomes a LocalStatusModel that keeps only the
                                // column name and the error code.
                                List<ValidResult> _ValidResults = ToValid(Owner.aKey, _Model, Owner.aData.Coloums, true);

                                List<LocalStatusModel> _LocalStatus = null;
                                if (_ValidResults != null && _ValidResults.Count > 0)
                                {
                                    _LocalStatus = new List<LocalStatusModel>();
                                    foreach (ValidResult _ValidResult in _ValidResults)
                                    {
                                        LocalStatusModel _Status = new LocalStatusModel();
                                        _Status.ColumnName = _ValidResult.ColumnName;
                                        _Status.ErrorCode = _ValidResult.ErrorCode;
                                        _LocalStatus.Add(_Status);
                                    }
                                }

                                // Merge rule: when there are new errors, stored entries matching
                                // IsCommonEditColumn are dropped and the new ones are appended.
                                // When there are none, entries matching IsCommonEditColumnMatch
                                // are dropped. Example: stored [Name:E1, Price:E2] with new
                                // [Name:E3], where the predicate picks Name, gives [Price:E2,
                                // Name:E3].
                                List<LocalStatusModel> _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_LocalStatus != null && _LocalStatus.Count > 0)
                                {
                                    if (_ExistLocalStatus == null)
                                    {
                                        _ExistLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _ExistLocalStatus.RemoveAll(Owner.IsCommonEditColumn);
                                    }
                                    _ExistLocalStatus.AddRange(_LocalStatus);
                                }
                                else
                                {
                                    if (_ExistLocalStatus != null)
                                    {
                                        _ExistLocalStatus.RemoveAll(Owner.IsCommonEditColumnMatch);
                                    }
                                }

                                // A missing or empty list is stored as an empty string rather than
                                // as serialized empty JSON.
                                if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);
                                }

                                // Only the Default tag is promoted to Update; any other tag on the
                                // row is kept.
                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                // Key and value are both the plan UUID, and the indexer overwrites
                                // repeats, so the dictionary acts as a set of touched plans.
                                if (_NeedRepeat || Owner.aData.NeedBackup)
                                {
                                    _ParentDic[_Model.PlanUUID] = _Model.PlanUUID;
                                }

                                if (Owner.aData.NeedBackup)
                                {
                                    groupDal.SetParameter(_SqlSaveCommand, _Model);
                                    groupDal.ExecuteNonQuery(_SqlSaveCommand);
                                }
                                else
                                {
                                    // The UUID parameter selects the row; the second call fills in
                                    // the values for _UpdateColumns from the model.
                                    groupDal.SetParameter(_SqlSaveCommand, JW_Group.UUID, _Model.UUID);
                                    groupDal.SetParameter(_SqlSaveCommand, _Model, _UpdateColumns.ToArray());
                                    groupDal.ExecuteNonQuery(_SqlSaveCommand);

                                    // The default-tag command runs only when IgnoreTagCheck is 0;
                                    // it is never run on the backup path.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        groupDal.SetParameter(_SqlDefaultTagCommand, JW_Group.UUID, _Model.UUID);
                                        groupDal.ExecuteNonQuery(_SqlDefaultTagCommand);
                                    }
                                }

                                // Backup rows are new, so they are added to both the grid and tree
                                // indexes. On the update path, the tree only needs refreshing when
                                // the Name column was edited.
                                if (Owner.aData.NeedBackup)
                                {
                                    //网格索引
                                    Owner._GridAgent.Add(EDataType.Group, _Model.PlanUUID, _Model.UUID);

                                    //树节点索引
                                    Owner._TreeAgent.Add(EDataType.Group, _Model.PlanUUID, _Model.UUID, 0, _Model.Name, _Model.Pause);
                                }
                                else if (Owner.aData.Coloums.Contains(JW_Group.Name))
                                {
                                    //修改计划树中节点名称
                                    Owner._TreeAgent.UpdateName(_Model.UUID, _Model.Name);
                                }

                                // CountIncrement takes the shared fields by ref, so every batch
                                // advances the same progress and success counters.
                                Owner._TreeStatus.Add(EDataType.Group, _Model.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Owner.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref Owner._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and not rethrown. Setting _TaskResult to false makes
                    // this batch and any batch sharing the context stop at its next check.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Services shared by every price batch: cancel and progress reporting, the connection, the
        /// edit data holding the new price, the tree status collector and the result counters.
        /// </summary>
        private sealed class PriceEditContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public PriceEditModel aData;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// Per-run state for the price edit. It holds the failure flag, the read and write column
        /// lists, one update time and the progress counters; the shared services come from
        /// EditContext.
        /// </summary>
        private sealed class PriceUpdateContext
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public DateTime _UpdateTime;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PriceEditContext EditContext;

            /// <summary>
            /// Sets each selected group's Price to aData.Price, validates only that value, and
            /// replaces any Price entry in LocalStatus. It then writes _UpdateColumns by UUID.
            /// </summary>
            internal void ApplyPrice(List<long> taskUuid)
            {
                try
                {
                    if (!_TaskResult)
                    {
                        return;
                    }

                    if (EditContext.aComm.IsCancel)
                    {
                        return;
                    }

                    List<SqlWhere> _WhereList = new List<SqlWhere>();
                    SqlWhere _SqlWhereLeft = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _WhereList.Add(_SqlWhereLeft);

                    DbCommand _SqlQueryCommand = groupDal.GetSelectCommand(EditContext._DBHelper.Conn, _WhereList, null, null, _SelectColumns);
                    DbCommand _SqlUpdateCommand = groupDal.GetUpdateCommand(EditContext._DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _SqlDefaultTagCommand = groupDal.GetDefaultTagCommand(EditContext._DBHelper.Conn, 0);

                    using (DbDataReader _Reader = groupDal.ExecuteReader(_SqlQueryCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A fresh filter per row holds the column name that the RemoveAll
                                // predicates below compare against.
                                ValidColumnFilter _Filter = new ValidColumnFilter();

                                if (!_TaskResult)
                                {
                                    return;
                                }

                                if (EditContext.aComm.IsCancel)
                                {
                                    return;
                                }

                                MGroup _Model = new MGroup();

                                // Only _SelectColumns are read. Any other field keeps MGroup's
                                // initial value, so each update column should either be read here
                                // or be set below.
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // The new price is the edit's price, then checked on its own. Only the Price column is
                                // validated here.
                                _Model.Price = EditContext.aData.Price;

                                _Filter.ValidColumn = JW_Group.Price;
                                ValidResult _ValidResult = GroupPriceValidate.Validate(_Model.Price);

                                LocalStatusModel _LocalStatus = null;

                                // Example: if Price fails, stored [Price:A, Name:B] becomes
                                // [Name:B, Price:new]. If Price passes, it becomes [Name:B]. In
                                // both cases existing Price entries are removed first.
                                if (_ValidResult.IsError)
                                {
                                    _LocalStatus = new LocalStatusModel();
                                    _LocalStatus.ColumnName = _Filter.ValidColumn;
                                    _LocalStatus.ErrorCode = _ValidResult.ErrorCode;
                                }

                                List<LocalStatusModel> _ExistLocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_Model.LocalStatus);
                                if (_LocalStatus != null)
                                {
                                    if (_ExistLocalStatus == null)
                                    {
                                        _ExistLocalStatus = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        _ExistLocalStatus.RemoveAll(_Filter.MatchesValidColumnForError);
                                    }
                                    _ExistLocalStatus.Add(_LocalStatus);
                                }
                                else
                                {
                                    if (_ExistLocalStatus != null)
                                    {
                                        _ExistLocalStatus.RemoveAll(_Filter.MatchesValidColumnForClear);
                                    }
                                }

                                // Same storage rule as the general edit: no entries means an empty
                                // string.
                                if (_ExistLocalStatus == null || _ExistLocalStatus.Count == 0)
                                {
                                    _Model.LocalStatus = "";
                                }
                                else
                                {
                                    _Model.LocalStatus = JsonHelper.SerializeObject(_ExistLocalStatus);
                                }

                                if (_Model.Tag == ETagType.Default)
                                {
                                    _Model.Tag = ETagType.Update;
                                }

                                // Stamped after the tag promotion, with the single time shared by
                                // the whole run.
                                _Model.LastUpdateTime = _UpdateTime;

                                groupDal.SetParameter(_SqlUpdateCommand, JW_Group.UUID, _Model.UUID);
                                groupDal.SetParameter(_SqlUpdateCommand, _Model, _UpdateColumns);
                                groupDal.ExecuteNonQuery(_SqlUpdateCommand);

                                // Runs only when IgnoreTagCheck is 0, just like the update path of
                                // the general edit.
                                if (EditorConfig.IgnoreTagCheck == 0)
                                {
                                    groupDal.SetParameter(_SqlDefaultTagCommand, JW_Group.UUID, _Model.UUID);
                                    groupDal.ExecuteNonQuery(_SqlDefaultTagCommand);
                                }

                                EditContext._TreeStatus.Add(EDataType.Group, _Model.PlanUUID);
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                EditContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                MyTools.CountIncrement(ref EditContext._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Both methods return true for status entries whose ColumnName exactly equals ValidColumn.
        /// They serve as RemoveAll predicates when an error is added and when errors are cleared.
        /// </summary>
        private sealed class ValidColumnFilter
        {
            public string ValidColumn;

            internal bool MatchesValidColumnForError(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }

            internal bool MatchesValidColumnForClear(LocalStatusModel e)
            {
                return e.ColumnName == ValidColumn;
            }
        }

        #endregion

        #region 粘贴

        /// <summary>
        /// Services shared by a paste run: cancel and progress reporting, the connection, the key
        /// for new ids, and the grid, tree and tree-status indexes.
        /// </summary>
        private sealed class PasteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        /// <summary>
        /// Batch state for a paste. The flag stops all batches and child steps. _ParentDic is a
        /// concurrent set of source plan UUIDs, keyed and valued alike. The counters track
        /// progress.
        /// </summary>
        private sealed class PasteBatchContext
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public PasteContext PasteContext;
        }

        /// <summary>
        /// Binds a target plan to the batch state; each group read by PasteGroups is copied under
        /// _ParentPlan.
        /// </summary>
        private sealed class PasteIntoPlanContext
        {
            public MPlan _ParentPlan;
            public PasteBatchContext BatchContext;

            /// <summary>
            /// For each source group it gets a new id, copies the row into the target plan, and
            /// indexes the copy. It then moves the children in parallel and finally removes the
            /// source. If a child step fails, the loop returns before removing the source, so the
            /// copy and its index entries stay while the source remains.
            /// </summary>
            internal void PasteGroups(List<long> taskUuid)
            {
                try
                {
                    if (!BatchContext._TaskResult)
                    {
                        return;
                    }

                    if (BatchContext.PasteContext.aComm.IsCancel)
                    {
                        return;
                    }

                    var _Conn = BatchContext.PasteContext._DBHelper.Conn;

                    List<SqlWhere> _WhereList = new List<SqlWhere>();
                    SqlWhere _SqlWhereLeft = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    _WhereList.Add(_SqlWhereLeft);

                    DbCommand _SqlQueryCommand = groupDal.GetSelectCommand(_Conn, _WhereList, null, null, BatchContext._SelectColumns);
                    // The update command is used only for sources that are not tagged Add; it
                    // writes _UpdateColumns after the tag is set to Delete.
                    DbCommand _SqlUpdateCommand = groupDal.GetUpdateCommand(_Conn, 0, BatchContext._UpdateColumns);
                    //用于快速删除
                    DbCommand _SqlDeleteCommand = groupDal.GetDeleteCommand(_Conn, 0);

                    using (DbDataReader _Reader = groupDal.ExecuteReader(_SqlQueryCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A new item per row keeps the model and new id separate for the
                                // parallel steps of each group.
                                GroupPasteItem _Item = new GroupPasteItem();
                                _Item.ItemsContext = this;

                                if (!BatchContext._TaskResult)
                                {
                                    return;
                                }

                                if (BatchContext.PasteContext.aComm.IsCancel)
                                {
                                    return;
                                }

                                _Item.model = new MGroup();
                                ReaderToModel(_Reader, _Item.model, BatchContext._SelectColumns);

                                //新的Id
                                _Item._newGuid = GuidFactory.GetGuid(BatchContext.PasteContext.aKey);

                                //创建副本
                                DbCommand _SqlCopyCommand = groupDal.GetCopyCommand(_Conn, _Item.model.UUID, _ParentPlan.UUID, _ParentPlan.ID, _Item._newGuid);
                                // Built per row because it embeds the source UUID, the target plan
                                // UUID and ID, and the new id.
                                groupDal.ExecuteNonQuery(_SqlCopyCommand);

                                //网格索引
                                BatchContext.PasteContext._GridAgent.Add(EDataType.Group, _ParentPlan.UUID, _Item._newGuid);

                                //树节点索引
                                BatchContext.PasteContext._TreeAgent.Add(EDataType.Group, _ParentPlan.UUID, _Item._newGuid, 0, _Item.model.Name, EPause.enable);

                                // Marks the target plan in tree status; the source plan is marked
                                // after the source is handled.
                                BatchContext.PasteContext._TreeStatus.Add(EDataType.Group, _ParentPlan.UUID);

                                // Parallel.Invoke blocks until every step ends. PasteKeywordGroup
                                // and the other steps below check _TaskResult first and set it to
                                // false when ParentPaste returns false, so a step that starts
                                // after a failure is skipped. An exception from any step arrives
                                // as an AggregateException in the catch below.
                                Parallel.Invoke(
                                    _Item.PasteKeywordGroup,
                                    _Item.PasteIdeaGroup,
                                    _Item.PastePhoneGroup,
                                    _Item.PasteWindowsGroup,
                                    _Item.PasteGuidesGroup,
                                    _Item.PasteListsGroup,
                                    _Item.PasteLinks,
                                    _Item.PasteShortSublinks,
                                    _Item.PasteMobileShortSublinks,
                                    _Item.PasteShortGuides,
                                    _Item.PasteSublink);

                                // A failed child step stops the loop before the source row is
                                // touched.
                                if (!BatchContext._TaskResult)
                                {
                                    return;
                                }

                                // A source tagged Add is deleted outright, including its grid and
                                // tree entries. Any other source stays in the table, tagged Delete
                                // with the current time.
                                if (_Item.model.Tag == ETagType.Add)
                                {
                                    //网格索引
                                    BatchContext.PasteContext._GridAgent.Delete(EDataType.Group, _Item.model.UUID);

                                    //树节点索引
                                    BatchContext.PasteContext._TreeAgent.Remove(_Item.model.UUID);

                                    //数据
                                    groupDal.SetParameter(_SqlDeleteCommand, JW_Group.UUID, _Item.model.UUID);
                                    groupDal.ExecuteNonQuery(_SqlDeleteCommand);
                                }
                                else
                                {
                                    _Item.model.Tag = ETagType.Delete;
                                    // Uses DateTime.Now for each row, unlike the single shared
                                    // time in the edit jobs.
                                    _Item.model.LastUpdateTime = DateTime.Now;

                                    //修改
                                    groupDal.SetParameter(_SqlUpdateCommand, JW_Group.UUID, _Item.model.UUID);
                                    groupDal.SetParameter(_SqlUpdateCommand, _Item.model, BatchContext._UpdateColumns);
                                    groupDal.ExecuteNonQuery(_SqlUpdateCommand);
                                }

                                BatchContext.PasteContext._TreeStatus.Add(EDataType.Group, _Item.model.PlanUUID);

                                // Records the source plan; repeated plans overwrite the same key.
                                BatchContext._ParentDic[_Item.model.PlanUUID] = _Item.model.PlanUUID;

                                MyTools.CountIncrement(ref BatchContext._TaskCurrentCount);

                                BatchContext.PasteContext.aComm.ReportValue(BatchContext._TaskCurrentCount, BatchContext._TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception and clears the flag shared by all batches and child
                    // steps, without rethrowing.
                    ServiceLocator.GetLogParent().Print.Error(ex);
                    BatchContext._TaskResult = false;
                }
            }
        }

        private sealed partial class GroupPasteItem
        {
            /// <summary>
            /// model holds the source row as read with _SelectColumns, _newGuid is the id of the
            /// copy, and ItemsContext supplies the target plan and the batch state.
            /// </summary>
            public MGroup model;
            public long _newGuid;
            public PasteIntoPlanContext ItemsContext;

            //关键词
            internal void PasteKeywordGroup()
            {
                // Every step follows one pattern. It skips if the flag is already false, then
                // calls the child type's ParentPaste in Cut mode with the source group UUID, the
                // target plan UUID and ID, and the new group id. A false result clears the flag;
                // the flag is only ever set to false here, never back to true.
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BKeyword.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }

            //创意
            internal void PasteIdeaGroup()
            {
                // Same pattern for ideas; a false result from BIdea.ParentPaste stops the rest of
                // the batch.
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BIdea.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }

            //推广附加-手机
            internal void PastePhoneGroup()
            {
                // Same pattern for phone entries, through BPhone.ParentPaste.
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BPhone.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }

            /// <summary>
            /// Same pattern through BWindows.ParentPaste, with the same Cut mode, ids and trailing
            /// 0 argument.
            /// </summary>
            internal void PasteWindowsGroup()
            {
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BWindows.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }

            //推广附加-行动指引
            internal void PasteGuidesGroup()
            {
                // Same pattern for action guides, through BGuides.ParentPaste.
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BGuides.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }

            //推广附加-列表
            internal void PasteListsGroup()
            {
                // Same pattern for lists, through BLists.ParentPaste; like the others, it reads
                // the flag without locking while other steps may be setting it.
                PasteContext _Context = ItemsContext.BatchContext.PasteContext;
                if (ItemsContext.BatchContext._TaskResult
                    && !BLists.ParentPaste(_Context.aComm, _Context._DBHelper.Conn, _Context.aKey, _Context._GridAgent, _Context._TreeStatus,
                        CopyCutPasteType.Cut, model.UUID, ItemsContext._ParentPlan.UUID, ItemsContext._ParentPlan.ID, _newGuid, 0))
                {
                    ItemsContext.BatchContext._TaskResult = false;
                }
            }
        }

        #endregion
    }
}
