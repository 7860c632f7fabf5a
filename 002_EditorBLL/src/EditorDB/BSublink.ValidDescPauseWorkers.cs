/*
 * Nested helpers for BSublink that each hold their state in fields and do one job on sublink rows:
 * ordering by grid position, column validation, repeat and conflict checks per parent group, and
 * batched column updates. A ColumnValidator adds errors to a shared result list under a lock, and
 * it stops after its first error unless every error is wanted. Each batch updater reads the rows
 * whose UUIDs are in the given batch and changes one column. It writes each row back through
 * commands prepared once per batch, marks the row's group in the tree status and reports progress.
 * An exception is logged and clears _TaskResult, after which later calls on the same worker return
 * at once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
   public partial class BSublink
   {
      #region - - - - - - 排序 - - - - - -
      #region SublinkOrderComparer 按格线位置排序
      private sealed partial class SublinkOrderComparer
      {
         /// <summary>
         /// 按格线位置比较,没有位置的排在前面
         /// </summary>
         internal int CompareOrder(MSublink xm, MSublink ym)
         {
            // Both positions start at -1, so a UUID with no entry in dicpost compares as -1. For
            // example, x absent and y at 3 gives -1 < 3, so x sorts first, and two absent items
            // compare equal.
            int post = -1;
            int xPost = post;
            int yPost = post;
            // post is reused as the out variable, and only a successful lookup copies it into
            // xPost or yPost.
            if (dicpost.TryGetValue(xm.UUID, out post)) {
               xPost = post;
            }
            if (dicpost.TryGetValue(ym.UUID, out post)) {
               yPost = post;
            }

            // Returns only the sign, compared directly instead of subtracting, so very large
            // positions cannot overflow the result.
            if (xPost > yPost) {
               return 1;
            } else if (xPost < yPost) {
               return -1;
            } else {
               return 0;
            }
         }
      }
      #endregion
      #endregion



      #region - - - - - - 校验 - - - - - -
      #region SublinkValidationContext
      /// <summary>
      /// Shared input and output for ColumnValidator: the row being checked, the key used for
      /// DescUrl validation, the collected errors and the stop-at-first-error switch.
      /// </summary>
      private sealed class SublinkValidationContext
      {
         public MSublink aItem;
         public DBKey aKey;
         /// <summary>
         /// ColumnValidator locks on this list object itself before adding, so any other writer
         /// must lock the same object.
         /// </summary>
         public List<ValidResult> ValidationResultList;
         /// <summary>
         /// When false, the first error found sets needBreak on the validator that found it.
         /// </summary>
         public bool aValidAll;
      }
      #endregion

      #region ColumnValidator 单列校验
      private sealed class ColumnValidator
      {
         /// <summary>
         /// Once set, every later ValidateColumn call on this instance returns immediately; it is
         /// set only on an error while aValidAll is false.
         /// </summary>
         public bool needBreak;
         public SublinkValidationContext Context;

         /// <summary>
         /// 校验指定列
         /// </summary>
         /// <param name="column">列名</param>
         internal void ValidateColumn(string column)
         {
            try {
               if (needBreak) {
                  return;
               }
               ValidResult validResult = null;
               // Only Desc and DescUrl are checked; any other column name leaves validResult null,
               // so nothing is added.
               if (column == "Desc") {
                  validResult = Editor.BLL.Validate.SublinkDescValidate.Validate(Context.aItem.DeviceType, Context.aItem.Desc);
               } else if (column == "DescUrl") {
                  validResult = Editor.BLL.Validate.SublinkDescUrlValidate.Validate(Context.aKey, Context.aItem.DescUrl);
               }
               // Checked again after the validate call, so a result is dropped if needBreak was
               // set while that call ran.
               if (needBreak) {
                  return;
               }
               if (validResult != null && validResult.IsError) {
                  // Stamps the row UUID and column name so each collected result shows where the
                  // error is.
                  validResult.UUID = Context.aItem.UUID;
                  validResult.ColumnName = column;
                  lock (Context.ValidationResultList) {
                     Context.ValidationResultList.Add(validResult);
                  }
                  // With aValidAll true, the validator keeps going and collects every error for
                  // the row.
                  if (!Context.aValidAll) {
                     needBreak = true;
                  }
               }
            } catch (Exception ex) {
               // Logged and not rethrown, so a failing column adds no result and does not stop
               // other columns.
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
         }
      }
      #endregion

      #region RepeatValidationRunner 重复值校验
      private sealed class RepeatValidationRunner
      {
         public DbConnection aConn;

         /// <summary>
         /// 按父组执行重复值校验
         /// </summary>
         /// <param name="ParentUuidList">父组UUID列表</param>
         internal void RunRepeatValidation(List<long> ParentUuidList)
         {
            // Any exception ends the loop, so parent groups after the failing one are not checked;
            // it is logged, not rethrown.
            try {
               foreach (long parentUuid in ParentUuidList) {
                  // The repeat check runs once for each parent group.
                  RepeatValid(aConn, new List<long> { parentUuid });
               }
            } catch (Exception ex) {
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
         }
      }
      #endregion

      #region ConflictValidationRunner 冲突值校验
      private sealed class ConflictValidationRunner
      {
         public DbConnection aConn;

         /// <summary>
         /// 按父组执行冲突值校验
         /// </summary>
         /// <param name="ParentUuid">父UUID</param>
         internal void RunConflictValidation(long ParentUuid)
         {
            try {
               // The single parent is wrapped in a one-item list to call the list-based
               // ConflictValid.
               ConflictValid(aConn, new List<long> { ParentUuid });
            } catch (Exception ex) {
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
         }
      }
      #endregion
      #endregion



      #region - - - - - - Task批量修改 - - - - - -
      #region DefaultTagUpdater 批量初始化标记
      private sealed class DefaultTagUpdater
      {
         public DbConnection aConn;
         public List<long> aIndexs;

         /// <summary>
         /// Builds one default-tag command for the rows in aIndexs on aConn and runs it; a failure
         /// is only logged.
         /// </summary>
         internal void ApplyDefaultTags(List<long> taskUuid)
         {
            try {
               IBasic basic = sublinkDal;
               DbCommand command = sublinkDal.GetDefaultTagCommand(aConn, aIndexs);
               basic.ExecuteNonQuery(command);
            } catch (Exception ex) {
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
         }
      }
      #endregion

      #region DescriptionUpdateWorker 批量更新通讯描述
      /// <summary>
      /// Shared input for DescriptionUpdateWorker: aComm gives cancel state and progress, _DBHelper
      /// gives the connection, aData is the new description text.
      /// </summary>
      private sealed class DescriptionUpdateContext
      {
         public TaskCommand aComm;
         public DBHelper _DBHelper;
         public string aData;
         public TreeEditStatusFactory _TreeStatus;
      }

      private sealed class DescriptionUpdateWorker
      {
         /// <summary>
         /// Must be true before the first call; once any call fails it is false, and every later
         /// call and row loop returns without writing.
         /// </summary>
         public bool _TaskResult;
         public SqlColumn[] _SelectColumns;
         public string[] _UpdateColumns;
         /// <summary>
         /// Used as a set of touched group UUIDs, with key and value both the group UUID, so a
         /// group seen in many rows or batches is stored once.
         /// </summary>
         public ConcurrentDictionary<long, long> _ParentDic;
         public DateTime _UpdateTime;
         /// <summary>
         /// Passed by ref to MyTools.CountIncrement after each written row and reported against
         /// _TaskTotalCount.
         /// </summary>
         public int _TaskCurrentCount;
         public int _TaskTotalCount;
         public DescriptionUpdateContext Context;

         /// <summary>
         /// 批量更新通讯描述
         /// </summary>
         /// <param name="taskUuid">需要更新的ID</param>
         internal void UpdateDescriptions(List<long> taskUuid)
         {
            try {
               // Skips the whole batch if an earlier batch failed or the task was cancelled.
               if (!_TaskResult) {
                  return;
               }
               if (Context.aComm.IsCancel) {
                  return;
               }
               IBasic basic = sublinkDal;
               List<SqlWhere> sqlWheres = new List<SqlWhere>();
               // Selects only the rows whose UUID is in this batch, with the values joined by OR.
               SqlWhere taskUuidWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.OR, "UUID", taskUuid);
               sqlWheres.Add(taskUuidWhere);
               DbCommand selectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, sqlWheres, null, null, _SelectColumns);
               // The update and default-tag commands are built once per batch and reused for every
               // row; their UUID and column parameters are set again for each row before
               // execution.
               DbCommand updateComm = sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
               DbCommand updateFileComm = sublinkDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

               using (DbDataReader reader = basic.ExecuteReader(selectComm)) {
                  if (reader != null) {
                     while (reader.Read()) {
                        // ValidColumn is set to Desc so the matcher's predicates pick out this
                        // column's status entries.
                        ValidColumnMatcher matcher = new ValidColumnMatcher();
                        // Checked for each row, so a cancel or failure stops mid-batch; rows
                        // already written stay written.
                        if (!_TaskResult) {
                           return;
                        }
                        if (Context.aComm.IsCancel) {
                           return;
                        }
                        MSublink subModel = new MSublink();
                        ReaderToModel(reader, subModel, _SelectColumns);
                        matcher.ValidColumn = "Desc";
                        // Validates the new text, not the stored one, against each row's own
                        // device type, so the same description can be valid on one row and an
                        // error on another.
                        ValidResult validResult = Editor.BLL.Validate.SublinkDescValidate.Validate(subModel.DeviceType, Context.aData);
                        LocalStatusModel errorModel = null;
                        if (validResult.IsError) {
                           errorModel = new LocalStatusModel();
                           errorModel.ColumnName = matcher.ValidColumn;
                           errorModel.ErrorCode = validResult.ErrorCode;
                        }
                        // LocalStatus holds a JSON list of per-column errors. Example: the stored
                        // list has Desc and DescUrl entries and the new text is valid; the Desc
                        // entry is removed and one entry is serialized back. If the text were
                        // invalid, the old Desc entry is replaced, so Desc keeps at most one
                        // entry.
                        List<LocalStatusModel> localList = JsonHelper.Deserialize<List<LocalStatusModel>>(subModel.LocalStatus);
                        if (errorModel != null) {
                           if (localList == null) {
                              localList = new List<LocalStatusModel>();
                           } else {
                              localList.RemoveAll(matcher.MatchesColumnForAdd);
                           }
                           localList.Add(errorModel);
                        } else {
                           if (localList != null) {
                              localList.RemoveAll(matcher.MatchesColumnForRemove);
                           }
                        }
                        // An empty list is stored as an empty string, not as an empty JSON array.
                        if (localList == null || localList.Count == 0) {
                           subModel.LocalStatus = "";
                        }else {
                           subModel.LocalStatus = JsonHelper.SerializeObject(localList);
                        }
                        // A row tagged Delete becomes Update when it is edited.
                        if (subModel.Tag == ETagType.Delete) {
                           subModel.Tag = ETagType.Update;
                        }
                        subModel.Desc = Context.aData;
                        // UpdateRepeat runs after Desc is set, so it sees the new description.
                        UpdateRepeat(subModel);
                        _ParentDic[subModel.GroupUUID] = subModel.GroupUUID;

                        // All rows of the task share one _UpdateTime.
                        subModel.LastUpdateTime = _UpdateTime;

                        basic.SetParameter(updateComm, "UUID", subModel.UUID);
                        sublinkDal.SetParameter(updateComm, subModel, _UpdateColumns);
                        basic.ExecuteNonQuery(updateComm);
                        // The default-tag command runs only when IgnoreTagCheck is 0.
                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0) {
                           basic.SetParameter(updateFileComm, "UUID", subModel.UUID);
                           basic.ExecuteNonQuery(updateFileComm);
                        }
                        // Marks the row's group as edited for the tree view.
                        Context._TreeStatus.Add(EDataType.Sublink, subModel.GroupUUID);
                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                     }
                  }
               }
            } catch (Exception ex) {
               // Clears _TaskResult, so the current batch stops and later batches on this worker
               // return at once.
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
               _TaskResult = false;
            }
         }
      }

      /// <summary>
      /// Both predicates test the same column name. One is used with RemoveAll before an error
      /// entry is added, and the other when the column has become valid.
      /// </summary>
      private sealed class ValidColumnMatcher
      {
         public string ValidColumn;

         internal bool MatchesColumnForAdd(LocalStatusModel e)
         {
            return e.ColumnName == ValidColumn;
         }

         internal bool MatchesColumnForRemove(LocalStatusModel e)
         {
            return e.ColumnName == ValidColumn;
         }
      }
      #endregion

      #region DescriptionUrlUpdateWorker 批量更新描述链接
      private sealed class DescriptionUrlUpdateContext
      {
         public TaskCommand aComm;
         public DBHelper _DBHelper;
         public string aData;
         public TreeEditStatusFactory _TreeStatus;
      }

      /// <summary>
      /// Same batch pattern as DescriptionUpdateWorker, but one error entry in _ErrorModel is
      /// applied to every row, and no repeat update or parent tracking is done.
      /// </summary>
      private sealed class DescriptionUrlUpdateWorker
      {
         public bool _TaskResult;
         public SqlColumn[] _SelectColumns;
         public string[] _UpdateColumns;
         /// <summary>
         /// Null means the new URL is valid, and the ValidColumn entry is removed from each row.
         /// Otherwise this same instance replaces that entry in every row's list.
         /// </summary>
         public LocalStatusModel _ErrorModel;
         /// <summary>
         /// Column name whose status entries are replaced or removed; it must be set before
         /// UpdateDescriptionUrls is called.
         /// </summary>
         public string ValidColumn;
         public DateTime _UpdateTime;
         public int _TaskCurrentCount;
         public int _TaskTotalCount;
         public DescriptionUrlUpdateContext Context;

         /// <summary>
         /// 批量更新描述链接
         /// </summary>
         /// <param name="taskUuid">需要更新的ID</param>
         internal void UpdateDescriptionUrls(List<long> taskUuid)
         {
            try {
               if (!_TaskResult) {
                  return;
               }
               if (Context.aComm.IsCancel) {
                  return;
               }
               IBasic basic = sublinkDal;
               List<SqlWhere> sqlWheres = new List<SqlWhere>();
               SqlWhere taskUuidWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.OR, "UUID", taskUuid);
               sqlWheres.Add(taskUuidWhere);
               DbCommand selectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, sqlWheres, null, null, _SelectColumns);
               DbCommand updateComm = sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
               DbCommand updateFileComm = sublinkDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

               using (DbDataReader reader = basic.ExecuteReader(selectComm)) {
                  if (reader != null) {
                     while (reader.Read()) {
                        if (!_TaskResult) {
                           return;
                        }
                        if (Context.aComm.IsCancel) {
                           return;
                        }
                        MSublink subModel = new MSublink();
                        ReaderToModel(reader, subModel, _SelectColumns);

                        List<LocalStatusModel> localList = JsonHelper.Deserialize<List<LocalStatusModel>>(subModel.LocalStatus);
                        if (_ErrorModel != null) {
                           if (localList == null) {
                              localList = new List<LocalStatusModel>();
                           } else {
                              // Removing the old entry first keeps at most one entry for
                              // ValidColumn in each row.
                              localList.RemoveAll(MatchesColumnForAdd);
                           }
                           localList.Add(_ErrorModel);
                        } else {
                           if (localList != null) {
                              localList.RemoveAll(MatchesColumnForRemove);
                           }
                        }
                        // As in the description worker, an empty result is stored as an empty
                        // string.
                        if (localList == null || localList.Count == 0) {
                           subModel.LocalStatus = "";
                        }else {
                           subModel.LocalStatus = JsonHelper.SerializeObject(localList);
                        }
                        if (subModel.Tag == ETagType.Delete) {
                           subModel.Tag = ETagType.Update;
                        }
                        // The new URL is written as given; no per-row validation happens here.
                        subModel.DescUrl = Context.aData;
                        subModel.LastUpdateTime = _UpdateTime;

                        basic.SetParameter(updateComm, "UUID", subModel.UUID);
                        sublinkDal.SetParameter(updateComm, subModel, _UpdateColumns);
                        basic.ExecuteNonQuery(updateComm);
                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0) {
                           basic.SetParameter(updateFileComm, "UUID", subModel.UUID);
                           basic.ExecuteNonQuery(updateFileComm);
                        }
                        Context._TreeStatus.Add(EDataType.Sublink, subModel.GroupUUID);
                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                     }
                  }
               }
            } catch (Exception ex) {
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
               _TaskResult = false;
            }
         }

         internal bool MatchesColumnForAdd(LocalStatusModel e)
         {
            return e.ColumnName == ValidColumn;
         }

         internal bool MatchesColumnForRemove(LocalStatusModel e)
         {
            return e.ColumnName == ValidColumn;
         }
      }
      #endregion

      #region PauseTask 批量更新暂时掉线值
      private sealed class PauseContext
      {
         public TaskCommand aComm;
         public DBHelper _DBHelper;
         public EPause aData;
         public TreeEditStatusFactory _TreeStatus;
      }

      /// <summary>
      /// Same batch pattern, but only Pause, Tag and LastUpdateTime change; LocalStatus is written
      /// back as it was read.
      /// </summary>
      private sealed class PauseTask
      {
         public bool _TaskResult;
         public SqlColumn[] _SelectColumns;
         public string[] _UpdateColumns;
         public DateTime _UpdateTime;
         public int _TaskCurrentCount;
         public int _TaskTotalCount;
         public PauseContext Context;

         /// <summary>
         /// 批量更新暂时掉线值
         /// </summary>
         /// <param name="taskUuid">需要更新的ID</param>
         internal void UpdatePauseState(List<long> taskUuid)
         {
            try {
               if (!_TaskResult) {
                  return;
               }
               if (Context.aComm.IsCancel) {
                  return;
               }
               IBasic basic = sublinkDal;
               List<SqlWhere> sqlWheres = new List<SqlWhere>();
               SqlWhere taskUuidWhere = sublinkDal.GetWhereContain(ESqlConnectionSign.OR, "UUID", taskUuid);
               sqlWheres.Add(taskUuidWhere);
               DbCommand selectComm = sublinkDal.GetSelectCommand(Context._DBHelper.Conn, sqlWheres, null, null, _SelectColumns);
               DbCommand updateComm = sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns);
               DbCommand updateFileComm = sublinkDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

               using (DbDataReader reader = basic.ExecuteReader(selectComm)) {
                  if (reader != null) {
                     while (reader.Read()) {
                        if (!_TaskResult) {
                           return;
                        }
                        if (Context.aComm.IsCancel) {
                           return;
                        }
                        MSublink subModel = new MSublink();
                        ReaderToModel(reader, subModel, _SelectColumns);
                        // A Delete tag is turned into Update, as in the other batch updaters.
                        if (subModel.Tag == ETagType.Delete) {
                           subModel.Tag = ETagType.Update;
                        }
                        subModel.Pause = Context.aData;
                        subModel.LastUpdateTime = _UpdateTime;

                        basic.SetParameter(updateComm, "UUID", subModel.UUID);
                        sublinkDal.SetParameter(updateComm, subModel, _UpdateColumns);
                        basic.ExecuteNonQuery(updateComm);
                        // Runs the default-tag command only when IgnoreTagCheck is 0.
                        if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0) {
                           basic.SetParameter(updateFileComm, "UUID", subModel.UUID);
                           basic.ExecuteNonQuery(updateFileComm);
                        }
                        Context._TreeStatus.Add(EDataType.Sublink, subModel.GroupUUID);

                        MyTools.CountIncrement(ref _TaskCurrentCount);
                        Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                     }
                  }
               }
            } catch (Exception ex) {
               Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
               _TaskResult = false;
            }
         }
      }
      #endregion

      #region AddTask 批量添加
      /// <summary>
      /// Shared input for AddTask: the rows to add, the key, and the grid index and tree status
      /// factories it updates.
      /// </summary>
      private sealed class AddContext
      {
         public TaskCommand aComm;
         public DBHelper _DBHelper;
         public List<MSublink> aDatas;
         public DBKey aKey;
         public GridIndexFactory _GridAgent;
         public TreeEditStatusFactory _TreeStatus;
      }

      private sealed partial class AddTask
      {
         /// <summary>
         /// Same role as in the other batch workers: false stops further work, and the counters
         /// feed progress reports.
         /// </summary>
         public bool _TaskResult;
         public int _TaskCurrentCount;
         public int _TaskTotalCount;
         public SqlColumn[] _ParentSelectColumns;
         public AddContext Context;
      }
      #endregion
      #endregion
   }
}
