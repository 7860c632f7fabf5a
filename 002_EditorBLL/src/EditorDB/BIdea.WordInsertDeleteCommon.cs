/*
 * Applies bulk text edits to the selected idea rows inside one database transaction: WordInsert
 * adds text to chosen fields, WordDelete empties them, and WordCommon hands each row to
 * ApplyWordEdits; ReplaceWords runs a regex replacement over the same fields. Each public method
 * splits the selected ids into batches processed with Parallel.ForEach, and EditUpdate passes each
 * loaded item to a per-item editor that reports whether it changed anything. Changed items get a
 * new Tag, a Repeat update and a shared timestamp, are written back by column list and are
 * recorded in the grid index agent. When a duplicate check or backup is needed, their groups are
 * also collected for RepeatValid. The transaction is then committed or rolled back, the grid
 * record and tree status are committed after the main database, and the finally block releases the
 * writer.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Concurrent;
namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {

        #region word

        /// <summary>
        /// Runs a regex replacement over each column named in d.Coloums and returns true if at
        /// least one field was rewritten. Names outside the seven listed cases are ignored.
        /// VisitUrl and MobileVisitUrl go through WordEditReplaceHttp, and the other fields go
        /// through WordEditReplace. A field is assigned only when the helper reports Result true,
        /// so a non-matching field keeps its value and does not count as a change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool ReplaceWords(MIdea item, Regex reg, Editor.Domain.Common.WordReplaceEditModel d
            )
        {
            // This stays false unless some case assigns a new value, so an empty Coloums list
            // returns false.
            var isChange = false;
            #region UCheck
            {
                var _pattern = reg.ToString();
            }
            #endregion
            // The same replacement text is applied to every selected column.
            var tarstr = d.ReplaceString;
            try
            {
                foreach (var cPar in d.Coloums)
                {
                    switch (cPar)
                    {
                        case "Title":
                            {
                                var result = WordEditHelper.WordEditReplace(item.Title, tarstr, reg);
                                // A false Result leaves the property untouched. The break only
                                // leaves the switch, so the loop moves on to the next column.
                                if (result.Result == false)
                                    break;
                                item.Title = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "Desc1":
                            {
                                var result = WordEditHelper.WordEditReplace(item.Desc1, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.Desc1 = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "Desc2":
                            {
                                var result = WordEditHelper.WordEditReplace(item.Desc2, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.Desc2 = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "VisitUrl":
                            {
                                // URL fields use the Http variant of the helper, unlike the text
                                // fields above.
                                var result = WordEditHelper.WordEditReplaceHttp(item.VisitUrl, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.VisitUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "MobileVisitUrl":
                            {
                                var result = WordEditHelper.WordEditReplaceHttp(item.MobileVisitUrl, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.MobileVisitUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "ShowUrl":
                            {
                                // ShowUrl and MobileShowUrl use the plain helper here, while
                                // InsertWords sends them through the Http variant.
                                var result = WordEditHelper.WordEditReplace(item.ShowUrl, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.ShowUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "MobileShowUrl":
                            {
                                var result = WordEditHelper.WordEditReplace(item.MobileShowUrl, tarstr, reg);
                                if (result.Result == false)
                                    break;
                                item.MobileShowUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is only logged. Fields changed before the failure keep their new
                // values on item, and isChange still reports them.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return isChange;
        }
        /// <summary>
        /// Inserts aData.InsertString into the chosen fields of every selected idea and saves the
        /// result in one transaction. It returns Result false on cancellation, on failure reported
        /// by a batch, or on any exception, and Result true after a full commit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            #region Variables
            // The helper owns the connection and transaction that every parallel batch writes
            // through. Because the transaction begins before the try block, the finally block must
            // still release the writer on every path inside it.
            Editor.BLL.Factory.DBHelper _DBHelper = new Editor.BLL.Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();//开始事务
            // Collects the (group, idea) pairs that were written. They are only persisted if
            // aData.NeedBackup is set.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            // This tracker is committed only on success, after the main database commit.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion
            try
            {
                #region Pre Check
                // A cancellation seen here returns before any row is read or written.
                if (aComm.IsCancel)//判断是否手动停止
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The tag and time columns are always written. GroupUUID is added when a duplicate
                // check or backup is needed, and then the edited field names follow, so the column
                // names must match the names used in the switch statements.
                var _UpdateColumns = new List<string> { JW_Idea.Tag, JW_Idea.LastUpdateTime };
                // NeedRepeat inspects the edited column names. When it is true, or a backup is
                // requested, every item gets rewritten and its group is checked for duplicates
                // afterwards.
                var _NeedRepeat = NeedRepeat(aData.Coloums);//得到哪些字段重复
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.AddRange(new[] { JW_Idea.GroupUUID, JW_Idea.Repeat });
                // The column names in aData.Coloums are appended as-is, so they must be real
                // column names of the idea table.
                _UpdateColumns.AddRange(aData.Coloums);
                // The dictionary is used as a thread-safe set of GroupUUIDs, because parallel
                // batches add to it concurrently.
                var _ParentDic = new ConcurrentDictionary<long, long>();//存储父节点
                // The timestamp is taken once, so every row edited in this run carries the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                // These three locals are captured by the lambda below and passed to EditUpdate by
                // ref from each batch. All batches therefore share the same variables, so a false
                // written to _TaskResult by any batch is seen by the check after the loop.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                #endregion
                #region Parallel Task
                // The selected ids are split into batches based on EditorConfig.TaskCount, and
                // each batch runs on its own thread but against the shared connection.
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_IdCollection) =>
                {
                    #region Variable Define
                    // Declared per batch and overwritten for each item, so a value never carries
                    // over from one item to the next.
                    Boolean isChange;
                    #endregion
                    // EditUpdate loads the items for this batch's ids and calls the lambda once
                    // per item, along with the shared progress counters and the cancel command.
                    EditUpdate(_DBHelper.Conn, _IdCollection, (_Item) =>
                    {
                        // InsertWords changes the item in memory only; nothing reaches the
                        // database until UpdateByColumns.
                        isChange = BIdea.InsertWords(_Item, aData);
                        // With a repeat check or backup, even an unchanged item is written, so its
                        // Tag, Repeat and update time are refreshed and its group joins the
                        // duplicate check.
                        if (_NeedRepeat || aData.NeedBackup)//对于未修改单也需要更新其Version,VersionUser,VersionDate
                            isChange = true;//该遍历为强行置位
                        if (isChange)
                        {
                            #region MainDB
                            #region UpdateVersion
                            // Tag, Repeat and LastUpdateTime must be set before UpdateByColumns,
                            // which writes only the properties named in _UpdateColumns. The Repeat
                            // value set here is saved only when that list contains JW_Idea.Repeat.
                            _Item.Tag = BGroup.EditedTag(_Item.Tag);
                            UpdateRepeat(_Item);
                            _Item.LastUpdateTime = _UpdateTime;
                            #endregion
                            UpdateByColumns(_DBHelper.Conn, _Item, _UpdateColumns.ToArray());
                            #endregion
                            #region Record Update Idea
                            // Every written item is recorded, but the record is only committed
                            // when NeedBackup is set.
                            _GridAgent.Add(EDataType.Idea, _Item.GroupUUID, _Item.UUID);
                            #endregion
                            #region Record Parent for Repeat Valid 
                            // The ContainsKey check is a shortcut. If two batches race past it,
                            // TryAdd simply returns false for the second, so each group is kept
                            // once.
                            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.ContainsKey(_Item.GroupUUID))
                                _ParentDic.TryAdd(_Item.GroupUUID, _Item.GroupUUID);
                            #endregion
                        }
                    }
                        , ref _TaskTotalCount, ref _TaskCurrentCount, ref _TaskResult, aComm);
                });
                #endregion
                #region Repeat Check
                // The duplicate check runs inside the still-open transaction, so its writes are
                // committed or rolled back together with the edits. Setting
                // EditorConfig.IgnoreRepeatCheck to any value other than 0 skips it.
                if ((_NeedRepeat || aData.NeedBackup) && EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion
                #region Save Main DB
                // A cancellation or failed batch after the loop discards all writes, including the
                // duplicate check.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();//手动撤回
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The main database is committed before the grid record and tree status, so those
                // are only committed after the edits are stored.
                _DBHelper.Commit();//提交
                #endregion
                #region Save Update Reocrd
                if (aData.NeedBackup)
                    _GridAgent.Commit();//提交
                #endregion
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown from a parallel batch, undoes the whole
                // transaction; no partial edit is kept.
                _DBHelper.Rollback();//错误撤回
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // This runs on every return path inside the try, including the early cancellation
                // return.
                _DBHelper.ReleaseWriter();
            }
        }


        /// <summary>
        /// Inserts d.InsertString into each column named in d.Coloums, placed according to d.Post
        /// by the helper, and returns true if any field changed. VisitUrl, MobileVisitUrl, ShowUrl
        /// and MobileShowUrl use WordEditInsertHttp, while Title, Desc1 and Desc2 use
        /// WordEditInsert. Unknown column names are ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool InsertWords(MIdea item, Editor.Domain.Common.WordInsertEditModel d)
        {
            var isChange = false;
            try
            {
                foreach (var cPar in d.Coloums)
                {
                    switch (cPar)
                    {
                        case "Title":
                            {
                                // With IsSkipNull set, a null or empty field is left empty instead
                                // of receiving the inserted text. For example, an empty Title
                                // stays empty while a non-empty Desc1 is still edited.
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.Title))
                                    break;
                                var result = WordEditHelper.WordEditInsert(item.Title, d.InsertString, d.Post);
                                // A false Result from the helper means the field keeps its value
                                // and does not count as a change.
                                if (result.Result == false)
                                    break;
                                item.Title = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "Desc1":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.Desc1))
                                    break;
                                var result = WordEditHelper.WordEditInsert(item.Desc1, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.Desc1 = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "Desc2":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.Desc2))
                                    break;
                                var result = WordEditHelper.WordEditInsert(item.Desc2, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.Desc2 = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "VisitUrl":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.VisitUrl))
                                    break;
                                var result = WordEditHelper.WordEditInsertHttp(item.VisitUrl, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.VisitUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "MobileVisitUrl":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.MobileVisitUrl))
                                    break;
                                var result = WordEditHelper.WordEditInsertHttp(item.MobileVisitUrl, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.MobileVisitUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "ShowUrl":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.ShowUrl))
                                    break;
                                var result = WordEditHelper.WordEditInsertHttp(item.ShowUrl, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.ShowUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                        case "MobileShowUrl":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(item.MobileShowUrl))
                                    break;
                                var result = WordEditHelper.WordEditInsertHttp(item.MobileShowUrl, d.InsertString, d.Post);
                                if (result.Result == false)
                                    break;
                                item.MobileShowUrl = result.NewValue;
                                isChange = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is only logged. Changes made before it stay on the item and are
                // still reported through isChange.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return isChange;
        }
        /// <summary>
        /// Empties the chosen fields of every selected idea, using the same batching, column list,
        /// duplicate check and commit order as WordInsert. The only difference is that ClearWords
        /// does the per-item edit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            #region Variables
            Editor.BLL.Factory.DBHelper _DBHelper = new Editor.BLL.Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();//开始事务
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion
            try
            {
                #region Pre Check
                if (aComm.IsCancel)//判断是否手动停止
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // Tag and LastUpdateTime are always written. GroupUUID and Repeat are added for a
                // duplicate check or backup, followed by the cleared column names.
                var _UpdateColumns = new List<string> { JW_Idea.Tag, JW_Idea.LastUpdateTime };
                var _NeedRepeat = NeedRepeat(aData.Coloums);//得到哪些字段重复
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.AddRange(new[] { JW_Idea.GroupUUID, JW_Idea.Repeat });
                _UpdateColumns.AddRange(aData.Coloums);
                var _ParentDic = new ConcurrentDictionary<long, long>();//存储父节点
                // A single timestamp for the whole run gives every written row the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                #endregion
                #region Parallel Task
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_IdCollection) =>
                {
                    #region Variable Define
                    Boolean isChange;
                    #endregion
                    EditUpdate(_DBHelper.Conn, _IdCollection, (_Item) =>
                    {
                        // ClearWords returns false when every chosen field was already empty.
                        // Without a repeat check or backup, such an item is then not written at
                        // all.
                        isChange = BIdea.ClearWords(_Item, aData);
                        if (_NeedRepeat || aData.NeedBackup)//对于未修改单也需要更新其Version,VersionUser,VersionDate
                            isChange = true;//该遍历为强行置位
                        if (isChange)
                        {
                            #region MainDB
                            #region UpdateVersion
                            _Item.Tag = BGroup.EditedTag(_Item.Tag);
                            UpdateRepeat(_Item);
                            _Item.LastUpdateTime = _UpdateTime;
                            #endregion
                            // Only the listed columns are saved, so cleared fields outside
                            // aData.Coloums could not be persisted. ClearWords only touches fields
                            // from that same list.
                            UpdateByColumns(_DBHelper.Conn, _Item, _UpdateColumns.ToArray());
                            #endregion
                            #region Record Update Idea
                            _GridAgent.Add(EDataType.Idea, _Item.GroupUUID, _Item.UUID);
                            #endregion
                            #region Record Parent for Repeat Valid 
                            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.ContainsKey(_Item.GroupUUID))
                                _ParentDic.TryAdd(_Item.GroupUUID, _Item.GroupUUID);
                            #endregion
                        }
                    }
                        , ref _TaskTotalCount, ref _TaskCurrentCount, ref _TaskResult, aComm);
                });
                #endregion
                #region Repeat Check
                // The check is skipped when no item was written, because _ParentDic is then empty.
                if ((_NeedRepeat || aData.NeedBackup) && EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion
                #region Save Main DB
                // Rolling back here also discards RepeatValid's work from the step above.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();//手动撤回
                    _EditResult.Result = false;
                    return _EditResult;
                }
                _DBHelper.Commit();//提交
                #endregion
                #region Save Update Reocrd
                // The grid record is kept only for backup runs, even though every written item was
                // added to it.
                if (aData.NeedBackup)
                    _GridAgent.Commit();//提交
                #endregion
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // The error is logged after the rollback, and the caller only sees Result false.
                _DBHelper.Rollback();//错误撤回
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // The writer is released even after a rollback or an early cancellation return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Sets each non-empty field named in d.Coloums to an empty string and returns true if any
        /// field was cleared. For example, with Title "abc", Desc1 null and Coloums {Title, Desc1},
        /// Title becomes "", Desc1 stays null, and the result is true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool ClearWords(MIdea item, Editor.Domain.Common.WordDeleteEditModel d)
        {
            var isChange = false;
            try
            {
                foreach (var cPar in d.Coloums)
                {
                    switch (cPar)
                    {
                        case "Title":
                            {
                                // Null or empty fields are skipped, so a null stays null rather
                                // than becoming "", and clearing an already empty field is not a
                                // change.
                                if (string.IsNullOrEmpty(item.Title))
                                    break;
                                item.Title = "";
                                isChange = true;
                            }
                            break;
                        case "Desc1":
                            {
                                if (string.IsNullOrEmpty(item.Desc1))
                                    break;
                                item.Desc1 = "";
                                isChange = true;
                            }
                            break;
                        case "Desc2":
                            {
                                if (string.IsNullOrEmpty(item.Desc2))
                                    break;
                                item.Desc2 = "";
                                isChange = true;
                            }
                            break;
                        case "VisitUrl":
                            {
                                if (string.IsNullOrEmpty(item.VisitUrl))
                                    break;
                                item.VisitUrl = "";
                                isChange = true;
                            }
                            break;
                        case "MobileVisitUrl":
                            {
                                if (string.IsNullOrEmpty(item.MobileVisitUrl))
                                    break;
                                item.MobileVisitUrl = "";
                                isChange = true;
                            }
                            break;
                        case "ShowUrl":
                            {
                                if (string.IsNullOrEmpty(item.ShowUrl))
                                    break;
                                item.ShowUrl = "";
                                isChange = true;
                            }
                            break;
                        case "MobileShowUrl":
                            {
                                if (string.IsNullOrEmpty(item.MobileShowUrl))
                                    break;
                                item.MobileShowUrl = "";
                                isChange = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the log records the failure. The method still returns whatever isChange was
                // before the exception.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return isChange;
        }
        /// <summary>
        /// Applies the edits described by a WordCommonEditModel to every selected idea through
        /// ApplyWordEdits. Batching, the column list, the duplicate check and the commit order are
        /// the same as in WordInsert and WordDelete.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            #region Variables
            Editor.BLL.Factory.DBHelper _DBHelper = new Editor.BLL.Factory.DBHelper(aKey);
            _DBHelper.BeginTransaction();//开始事务
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion
            try
            {
                #region Pre Check
                if (aComm.IsCancel)//判断是否手动停止
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The column list must include every property ApplyWordEdits may change, since
                // UpdateByColumns writes only these columns.
                var _UpdateColumns = new List<string> { JW_Idea.Tag, JW_Idea.LastUpdateTime };
                var _NeedRepeat = NeedRepeat(aData.Coloums);//得到哪些字段重复
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.AddRange(new[] { JW_Idea.GroupUUID, JW_Idea.Repeat });
                _UpdateColumns.AddRange(aData.Coloums);
                var _ParentDic = new ConcurrentDictionary<long, long>();//存储父节点
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                #endregion
                #region Parallel Task
                Parallel.ForEach(Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_IdCollection) =>
                {
                    #region Variable Define
                    Boolean isChange;
                    #endregion
                    EditUpdate(_DBHelper.Conn, _IdCollection, (_Item) =>
                    {
                        // The returned flag decides whether the item is written. It is then forced
                        // to true below when a repeat check or backup is needed.
                        isChange = BIdea.ApplyWordEdits(_Item, aData);
                        if (_NeedRepeat || aData.NeedBackup)//对于未修改单也需要更新其Version,VersionUser,VersionDate
                            isChange = true;//该遍历为强行置位
                        if (isChange)
                        {
                            #region MainDB
                            #region UpdateVersion
                            _Item.Tag = BGroup.EditedTag(_Item.Tag);
                            UpdateRepeat(_Item);
                            _Item.LastUpdateTime = _UpdateTime;
                            #endregion
                            // All batches write through the one shared connection inside the
                            // transaction opened at the start.
                            UpdateByColumns(_DBHelper.Conn, _Item, _UpdateColumns.ToArray());
                            #endregion
                            #region Record Update Idea
                            _GridAgent.Add(EDataType.Idea, _Item.GroupUUID, _Item.UUID);
                            #endregion
                            #region Record Parent for Repeat Valid 
                            if ((_NeedRepeat || aData.NeedBackup) && !_ParentDic.ContainsKey(_Item.GroupUUID))
                                _ParentDic.TryAdd(_Item.GroupUUID, _Item.GroupUUID);
                            #endregion
                        }
                    }
                        , ref _TaskTotalCount, ref _TaskCurrentCount, ref _TaskResult, aComm);
                });
                #endregion
                #region Repeat Check
                // RepeatValid receives the distinct groups of all written items at once, after
                // every batch has finished.
                if ((_NeedRepeat || aData.NeedBackup) && EditorConfig.IgnoreRepeatCheck == 0)
                {
                    if (_ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion
                #region Save Main DB
                // A false _TaskResult can come from any batch, because all of them share the
                // variable passed by ref.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();//手动撤回
                    _EditResult.Result = false;
                    return _EditResult;
                }
                _DBHelper.Commit();//提交
                #endregion
                #region Save Update Reocrd
                // Without NeedBackup the collected grid records are never committed.
                if (aData.NeedBackup)
                    _GridAgent.Commit();//提交
                #endregion
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Exceptions thrown from Parallel.ForEach batches arrive here and cancel the whole
                // edit.
                _DBHelper.Rollback();//错误撤回
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // The writer is released only after the commit or rollback has finished.
                _DBHelper.ReleaseWriter();
            }
        }


        #endregion
    }
}
