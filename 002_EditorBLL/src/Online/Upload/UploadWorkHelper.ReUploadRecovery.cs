using Editor.BLL.Factory;
using Editor.Domain;
#if UPLOAD_WORK_TABLE
using Editor.Domain.Common.Tips;
#endif
using Editor.Domain.Common.Upload;
#if UPLOAD_WORK_TABLE
using Editor.Domain.Enum;
using Editor.Domain.Online.Update.LocalUpdate.UpdateCommon;
#endif
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
#if UPLOAD_WORK_TABLE
using Editor.Domain.SQL.Table;
using Privonex.Common.Collections;
using Privonex.Common.SystemOut;
using Privonex.Common.Time;
using Privonex.Language;
using Pro.Common.Basic;
using Pro.Common.EditorWork;
using Pro.Common.Entity;
using Pro.Common.EventSign;
using Pro.Common.Intent;
using Pro.Common.Net;
using Pro.Common.TableDefine.Basic;
using Pro.Common.TableDefine.Latitude.Works;
using Pro.Common.Tips;
using Pro.Common.Work;
using Pro.Common.WorkBasic.FliePathComponent;
using Pro.Config.Solution;
#endif
using Pro.Launcher;
#if UPLOAD_WORK_TABLE
using Pro.Option;
using Pro.Option.Upload;
using QH360.Common.Tools;
using Solution.Net.Basic;
#endif
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Documents;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 直接上传
    /// </summary>
    public partial class UploadWorkHelper
    {
#if UPLOAD_WORK_TABLE
        /// <summary>
        /// 预上传服务器
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="taskUuids">传入的uuid数组:task</param>
        /// <returns></returns>
        public bool UploadBeforeToServer(DbConnection aConn, List<long> taskUuids)
        {
            // The recovery write runs only after the copy into the recovery table has succeeded. A
            // failed copy returns false without recording any task UUIDs.
            if (UploadBeforeToServerTable(aConn))
            {
                // The result of this call is the overall result, so a failure while saving the
                // UUIDs also makes the whole pre-upload report false.
                return UploadToServerSuccessRecovery(aConn, taskUuids);
            }
            return false;
        }
        /// <summary>
        /// 预备用于上传到远端的恢复表中
        /// </summary>
        /// <param name="aConn"></param>
        /// <returns></returns>
        public bool UploadBeforeToServerTable(DbConnection aConn)
        {
            // Any exception from clearing or copying is shown to the user through MsgError and
            // turned into false. Callers therefore never see it thrown.
            try
            {
                //　删除当前数据，复制
                DateTimeHelper dateTimeBefore = new DateTimeHelper();

                // Full is called once before and once after the copy, bracketing it with two time
                // readings. The copy does not depend on the values read.
                dateTimeBefore.Full();
                // The target is always the SuccessRecovery table. Its current contents are deleted
                // first, then refilled from the success work table.
                Result All = TableAllCopy(aConn, ETableName.SuccessRecovery);

                dateTimeBefore.Full();
                // TableAllCopy always sets Value to true when it returns. This cast therefore
                // yields true unless an exception was raised, and that path is handled by the
                // catch below.
                return (bool)All.Value;
            }
            catch (Exception ex)
            {
                // Only the message text reaches the user. The stack trace is dropped at this
                // point.
                MsgError(new string[] { ex.Message });
                return false;
            }

        }
        /// <summary>
        /// 指定的任务UUID->将其写入恢复表，用于上传到服务器
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="taskUuids">任务uuid</param>
        /// <returns></returns>
        public bool UploadToServerSuccessRecovery(DbConnection aConn, List<long> taskUuids)
        {
            try
            {
                // The Result returned by the write is not inspected, so this method returns true
                // whenever no exception is raised, whatever Save reported.
                WriteToSuccessRecovery(aConn, taskUuids);
                return true;
            }
            catch (Exception ex)
            {
                // A null taskUuids list throws inside WriteToSuccessRecovery and ends up here as
                // false.
                MsgError(new string[] { ex.Message });
                return false;
            }
        }
        /// <summary>
        /// 写入恢复表：记录上传数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="taskUuids">写入恢复表：上传到服务器的任务uuid</param>
        /// <returns></returns>
        private Result WriteToSuccessRecovery(DbConnection aConn, List<long> taskUuids)
        {
            //恢复表
            UploadWorkSuccessRecoveryTable uploadWorkSuccessRecoveryTable = new UploadWorkSuccessRecoveryTable();
            // The list is copied to an array because the recovery table's Add takes an array. A
            // null list throws at this point.
            long[] items = taskUuids.ToArray();
            // Every UUID passed in is added as given. Duplicates are not filtered here.
            uploadWorkSuccessRecoveryTable.Add(items);//输入数组

            Result result = new Result();
            // Save's return value is carried back in Value. The caller in this file ignores it.
            result.Value = uploadWorkSuccessRecoveryTable.Save(aConn);

            return result;
        }
        /// <summary>
        /// 程序的工作表：复制程序关联的所有表中的数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="toTable">复制的目的表</param>
        /// <returns></returns>
        public Result TableAllCopy(DbConnection aConn, ETableName toTable)
        {
            // TableAllDelete takes a list but only reads its first entry, so a single-element list
            // is built here.
            List<ETableName> DESTines = new List<ETableName>();
            ETableName DEST = toTable;
            DESTines.Add(DEST);
            // The destination must be cleared before the copy. Otherwise the copied rows would be
            // appended to any recovery rows already there.
            Result result = TableAllDelete(aConn, DESTines);
            UploadWorkSuccessTable SUCCESS = new UploadWorkSuccessTable();
            // The instance for the destination comes from the factory and is cast with "as". A
            // table type other than UploadWorkSuccessTable yields null here.
            UploadWorkSuccessTable table = FliePathProWorkAllHelper.HandleCreateInstanceIfIsTable(DEST) as UploadWorkSuccessTable;
            // The copy runs from the success work table into the destination instance. The
            // direction is fixed: SUCCESS is the source.
            SUCCESS.COPY(aConn, table);
            // Value is forced to true, overwriting whatever the delete step reported. A failed
            // delete therefore still reports success unless it threw.
            result.Value = true;
            return result;
        }
        /// <summary>
        /// 程序的工作表：删除程序关联的所有表中的数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="DestList">目的表</param>
        /// <returns></returns>
        private Result TableAllDelete(DbConnection aConn, List<ETableName> DestList)
        {
            //数据表集合
            Hashtable hashtable = new Hashtable();
            // Only DestList[0] is used. An empty list throws ArgumentOutOfRangeException here, and
            // any further entries are ignored. The table cleared is the instance created for that
            // key.
            hashtable.Add(DestList[0], FliePathProWorkAllHelper.HandleCreateInstanceIfIsTable(DestList[0]));


            // The result starts as true, so a table with no matching rows counts as successfully
            // cleared without running any delete.
            Result result = new Result();
            result.Value = true;
            //遍历集合，指定实体表是否存在数据，若果存在数据
            foreach (DictionaryEntry entry in hashtable)
            {
                //destination table instance
                ProWorkTableBase currWorkSuccessTable = (ProWorkTableBase)hashtable[entry.Key];

                // The delete is attempted only when at least one row with TaskUUid>0 exists,
                // because RemoveWhere raises an error on an empty match.
                Result ifIfresult = IfIfResultTable(aConn, currWorkSuccessTable);
                if (ifIfresult.IsSuccess)//RemoveWhere会报错
                {
                    // The where text is parsed once here. Its outcome decides which delete path is
                    // used, and its parsed conditions feed RemoveWhere.
                    Result whereResult = WhereMisillustrationTable(aConn, currWorkSuccessTable);
                    if ((bool)whereResult.Value)//非默认插入数据
                    {
                        // The parsed conditions from the previous step drive the delete, limited
                        // to the SelectWork range.
                        result = RemoveWhereTable(aConn, currWorkSuccessTable, whereResult);
                    }
                    else//默认插入数据 DeepClear 会报错
                    {
                        // An empty where clause is passed, so DeleteByWhere gets no row filter.
                        // DeepClear is avoided on this path because it raises an error for
                        // default-inserted data.
                        result.Value = currWorkSuccessTable.DeleteByWhere(aConn, "");
                    }
                }
            }

            // With one entry in the table, this is the outcome of the single delete, or the
            // initial true when there were no rows.
            return result;

        }
        /// <summary>
        /// 指定一个表实体，并且有数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="currWorkSuccessTable"></param>
        /// <returns></returns>
        private Result IfIfResultTable(DbConnection aConn, ProWorkTableBase currWorkSuccessTable)
        {
            // Value and IsSuccess always agree here. Callers test IsSuccess.
            Result ifResult = new Result();
            // The trailing 1 is passed as the last argument together with the TaskUUid>0 filter
            // for the existence check. A null first argument is passed as given.
            ifResult.Value = currWorkSuccessTable.IfIfResult(null, aConn, "TaskUUid>0", 1);
            // The cast assumes IfIfResult returns a boxed bool. Any other type throws
            // InvalidCastException.
            ifResult.IsSuccess = (bool)ifResult.Value;
            return ifResult;
        }
        /// <summary>
        /// 更新指定一个表实体，并判断where 表达式是否为插入语句（非插入）
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="currWorkSuccessTable"></param>
        /// <returns></returns>
        private Result WhereMisillustrationTable(DbConnection aConn, ProWorkTableBase currWorkSuccessTable)
        {
            // The filter must match the one used in the existence check, so both test TaskUUid>0.
            OperatorData operatorData = new OperatorData();
            string where = "TaskUUid>0";
            Result whereResult = new Result();
            // Named arguments are used to bind the connection, the filter text and the target
            // table explicitly.
            whereResult.Value = operatorData.WhereMisillustration(aConn: aConn, lines: where, sqlTable: currWorkSuccessTable);
            // IsSuccess mirrors the boolean. The parsed conditions, if any, travel in Datas for
            // RemoveWhereTable.
            whereResult.IsSuccess = (bool)whereResult.Value;
            return whereResult;
        }
        /// <summary>
        /// 指定一个插入的表，有删除数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="currWorkSuccessTable"></param>
        /// <param name="whereResult"></param>
        /// <returns></returns>
        private Result RemoveWhereTable(DbConnection aConn, ProWorkTableBase currWorkSuccessTable, Result whereResult)
        {
            // Datas is cast with "as". If WhereMisillustration did not store a List<SqlWhere>,
            // null is passed on to RemoveWhere.
            List<SqlWhere> currSqlWhereList = whereResult.Datas as List<SqlWhere>;
            // The result from RemoveWhere replaces the caller's running result unchanged.
            Result result = currWorkSuccessTable.RemoveWhere(aConn, EffectiveRange.SelectWork, currSqlWhereList);
            return result;
        }

        /// <summary>
        /// 设置选中的任务重新上传
        /// </summary>
        /// <param name="planIDs"></param>
        public void SetTasksReUpload(List<long> planIDs, bool login = true)
        {
            // The connection is disposed when the using block ends. The early return after a
            // failed login check disposes it too, before any transaction has started.
            using (DbConnection aConn = this.GetDBConnection())
            {
                // Passing login false skips the login check, so callers that have already verified
                // the session can go straight to the deletes.
                if (login)
                {
                    // The check runs before BeginTransaction, so a user who is not logged in gets
                    // only the message and no data is touched.
                    if (ThisIsLogin() == false)
                    {
                        MessageTipHelper.ShowMessage("您未登录,请打开批量发布中的登录界面！");
                        return;
                    }
                }
                //自建作战SQL事务，独立执行
                aConn.BeginTransaction();
                // The catch below covers only exceptions raised while starting the tasks and
                // committing. Errors inside the delete helpers are caught and logged there and
                // never reach it.
                try
                {
                    // The IDs are stored as a comma-separated string for later steps of the
                    // upload. For example, [3, 17] gives "3,17".
                    WorkCopyHelper.Instance.PlanUUIDs = (from t in planIDs select t.ToString()).JoinToString(",");
                    // Each of the three deletes waits 500 ms here and 1000 ms inside the helper,
                    // so it begins about 1.5 s after it is started.
                    Task taskEdit = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        // This delete, the keyword delete and the idea delete are started together
                        // and run concurrently on the same connection.
                        DataAll_EditByUID(aConn, planIDs);
                    });
                    Task taskKeyWord = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        DataAll_KeyWordByUID(aConn, planIDs);
                    });
                    Task taskIdea = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        DataAll_IdeaByUID(aConn, planIDs);
                    });
                    var ts = new Task[]
                                  {
                                      taskEdit,
                                      taskKeyWord,
                                      taskIdea,
                                  };
                    // The group delete is registered to run after all three deletes have finished.
                    // The lines that follow wait for it to finish.
                    Task.Factory.ContinueWhenAll(ts, delegate
                    {
                        DataGroupByUID(aConn, planIDs);
                    }).Wait();
                    // Commit is reached once the deletes have finished.
                    aConn.Commit();
                    // The log record and the three upload stages run inside the callback handed to
                    // BuildEditorID, so any ID it builds exists before the stages start.
                    WorkCopyHelper.Instance.BuildEditorID(delegate
                    {
                        LogRecord logRecord = new LogRecord(EOperationObject.Work.DescriptionInt(), EOperationMeans.Upload.DescriptionInt(), EServerModule.Editor.DescriptionInt());
                        logRecord.AddClew("上传任务");
                        logRecord.AddClew("批量发布");
                        // The task count is the number of IDs passed in, written as text.
                        logRecord.AddRecord("任务数", planIDs.Count + "");
                        logRecord.AddRecord("账户ID", EditorHelper.instance.EditorUserText + "");
                        WorkCopyHelper.Instance.LogBuildRecordEvent.Invoke(logRecord);
                        // Exactly 1000 IDs still takes this branch. The per-stage progress style
                        // is switched only from 1001 upward.
                        if (planIDs.Count <= 1000)
                        {
                            // The stages always run in the order Generate, Enqueue, Send, and each
                            // one consumes what the previous stage produced.
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Generate);
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Enqueue);
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Send);
                        }
                        else
                        {
                            // For large batches each stage gets its own progress style: text for
                            // Generate, graphical for Enqueue, and NULL for Send. The style must
                            // be set before the stage it applies to.
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.Textual;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Generate);
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.Graphical;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Enqueue);
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.NULL;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Send);
                        }
                    });
                }
                catch
                {
                    // RollBack is called only while the connection is still open, since calling it
                    // on a closed connection would itself throw.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    // A bare throw rethrows the same exception with its original stack after the
                    // rollback.
                    throw;
                }
            }
        }
        /// <summary>
        /// true->登录判断
        /// </summary>
        /// <param name="login"></param>
        public void SetTasksReUpload(bool login)
        {
            // This overload has no ID list. It clears using an empty list and reports a task count
            // of 0.
            using (DbConnection aConn = this.GetDBConnection())
            {
                // With login false the session check is skipped, as in the list overload.
                if (login)
                {
                    if (ThisIsLogin() == false)
                    {
                        MessageTipHelper.ShowMessage("您未登录,请打开批量发布中的登录界面！");
                        return;
                    }
                }
                //自建作战SQL事务，独立执行
                aConn.BeginTransaction();
                try
                {
                    // The stored ID string is cleared, so later upload steps get no specific plan
                    // IDs.
                    WorkCopyHelper.Instance.PlanUUIDs = string.Empty;
                    //onception：异常
                    List<long> onception = new List<long>();
                    Task taskEdit = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        // The three deletes start concurrently, each after the same 500 ms plus
                        // 1000 ms delay as in the list overload.
                        DataAll_EditByUID(aConn, onception);
                    });
                    Task taskKeyWord = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        DataAll_KeyWordByUID(aConn, onception);
                    });
                    Task taskIdea = Task.Factory.StartNew(delegate
                    {
                        Thread.Sleep(500);
                        DataAll_IdeaByUID(aConn, onception);
                    });
                    var ts = new Task[]
                                  {
                                      taskEdit,
                                      taskKeyWord,
                                      taskIdea,
                                  };

                    // The group delete is queued to run after the three deletes. The call waits
                    // for it.
                    Task.Factory.ContinueWhenAll(ts, delegate
                    {

                          DataGroupByUID(aConn, onception);
                    }).Wait();
                    // Commit is reached once the deletes have finished, as in the list overload.
                    aConn.Commit();
                    WorkCopyHelper.Instance.BuildEditorID(delegate
                    {
                        LogRecord logRecord = new LogRecord(EOperationObject.Work.DescriptionInt(), EOperationMeans.Upload.DescriptionInt(), EServerModule.Editor.DescriptionInt());
                        logRecord.AddClew("上传任务");
                        logRecord.AddClew("批量发布");
                        // Count is always 0 here, so the log records zero tasks.
                        logRecord.AddRecord("任务数", onception.Count + "");
                        logRecord.AddRecord("账户ID", EditorHelper.instance.EditorUserText + "");
                        WorkCopyHelper.Instance.LogBuildRecordEvent.Invoke(logRecord);
                        // With an empty list this branch is always taken, so the per-stage
                        // progress styles are never set.
                        if (onception.Count <= 1000)
                        {
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Generate);
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Enqueue);
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Send);
                        }
                        else
                        {
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.Textual;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Generate);
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.Graphical;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Enqueue);
                            WorkCopyHelper.Instance.UploadWorkSuccessProgress.ProcessStyle = EProcessStyle.NULL;
                            WorkCopyHelper.Instance.RunWebUpdate(true, false, false, false, EDifferUpdateRun.Send);
                        }
                    });
                }
                catch
                {
                    // RollBack runs only on an open connection, and the exception is then rethrown
                    // unchanged.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// Unlike the re-upload variant, the deletes run one after another: edit, then keyword,
        /// then idea, then group.
        /// </summary>
        public void SetTasksNoUpload(List<long> planIDs, bool login = true)
        {
            // An early return after a failed login check disposes the connection before any
            // transaction begins.
            using (DbConnection aConn = this.GetDBConnection())
            {
                // Passing login false skips the session check.
                if (login)
                {
                    if (ThisIsLogin() == false)
                    {
                        MessageTipHelper.ShowMessage("您未登录,请打开批量发布中的登录界面！");
                        return;
                    }
                }
                // The transaction is committed only at the end of the continuation chain, after
                // all stages have run.
                aConn.BeginTransaction();
                try
                {
                    // JoinToString is applied to the long values directly. For example, [5, 9]
                    // gives "5,9".
                    WorkCopyHelper.Instance.PlanUUIDs = planIDs.JoinToString(",");
                    // Each ContinueWith runs after the previous step finishes, including when that
                    // step faulted, because no continuation options are given.
                    Task.Factory.StartNew(
                        delegate
                            {
                                Thread.Sleep(500);
                                DataAll_EditByUID(aConn, planIDs);
                            }).ContinueWith(
                                delegate
                                    {
                                        // The 500 ms pause here adds to the 1000 ms inside the
                                        // helper, so each step starts about 1.5 s after the
                                        // previous one ends.
                                        Thread.Sleep(500);
                                        DataAll_KeyWordByUID(aConn, planIDs);
                                    }).ContinueWith(delegate
                                                        {
                                                            Thread.Sleep(500);
                                                            DataAll_IdeaByUID(aConn, planIDs);
                                                        }).ContinueWith(delegate
                                                                            {
                                                                                // The group delete runs last, after the edit,
                                                                                // keyword and idea deletes.
                                                                                DataGroupByUID(aConn, planIDs);
                                                                                // Exactly 1000 IDs still takes the plain branch.
                                                                                // Only larger batches switch progress styles per
                                                                                // stage.
                                                                                if (planIDs.Count <= 1000)
                                                                                {
                                                                                    // The order Generate, Enqueue, Send is required
                                                                                    // because each stage works on the previous stage's
                                                                                    // output.
                                                                                    WorkCopyHelper.Instance.RunWebUpdate(
                                                                                        true, false, false, false,
                                                                                        EDifferUpdateRun.Generate);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // This style applies to the Generate stage that
                                                                                    // follows.
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Textual;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Generate);
                                                                                    // This style applies to the Enqueue stage that
                                                                                    // follows.
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Graphical;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    // This style applies to the Send stage that follows.
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            NULL;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                // Commit runs on the continuation thread after the
                                                                                // Send stage returns. The method waits for it before
                                                                                // it returns.
                                                                                aConn.Commit();
                                                                            }).Wait();
                }
                catch
                {
                    // Exceptions raised while building the chain, or by the final continuation,
                    // arrive here.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// The item-list overload of re-upload does nothing apart from NoneAction.
        /// </summary>
        public void SetTasksReUpload(List<UploadWorkSuccessItem> planIDs)
        {
            NoneAction();
        }

        /// <summary>
        /// The item overload has no login check, and the transaction starts right away.
        /// </summary>
        public void SetTasksNoUpload(List<UploadWorkSuccessItem> planIDs)
        {
            using (DbConnection aConn = this.GetDBConnection())
            {
                // The transaction stays open until the final continuation commits it.
                aConn.BeginTransaction();
                try
                {
                    // The UUID of each item becomes one entry in the comma-separated string.
                    WorkCopyHelper.Instance.PlanUUIDs = (from t in planIDs select t.UUID.ToString()).JoinToString(",");
                    // The same UUIDs, as longs, are what the delete helpers filter on.
                    List<long> taskUuids = (from t in planIDs select t.UUID).ToList();
                    // The steps run strictly in sequence: edit, keyword, idea, group, then upload.
                    Task.Factory.StartNew(
                        delegate
                            {
                                Thread.Sleep(500);
                                DataAll_EditByUID(aConn, taskUuids);
                            }).ContinueWith(
                                delegate
                                    {
                                        // Each step after the first also waits 500 ms plus the
                                        // helper's own 1000 ms.
                                        Thread.Sleep(500);
                                        DataAll_KeyWordByUID(aConn, taskUuids);
                                    }).ContinueWith(delegate
                                                        {
                                                            Thread.Sleep(500);
                                                            DataAll_IdeaByUID(aConn, taskUuids);
                                                        }).ContinueWith(
                                                            delegate
                                                                {
                                                                    // The group delete uses the projected UUIDs, not the
                                                                    // item objects.
                                                                    DataGroupByUID(aConn, taskUuids);
                                                                    // The threshold counts items. This equals the UUID
                                                                    // count, since every item yields one UUID.
                                                                    if (planIDs.Count <= 1000)
                                                                    {
                                                                        // The stage order Generate, Enqueue, Send is fixed.
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Generate);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Enqueue);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Send);
                                                                    }
                                                                    else
                                                                    {
                                                                        // For more than 1000 items, the progress style is
                                                                        // switched before each stage as in the other
                                                                        // variants.
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.Textual;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Generate);
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.Graphical;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Enqueue);
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.NULL;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Send);
                                                                    }
                                                                    // Commit runs only after all three stages have
                                                                    // returned.
                                                                    aConn.Commit();
                                                                }).Wait();
                }
                catch
                {
                    // The rollback on an open connection, followed by a rethrow, covers
                    // scheduling errors and those of the final continuation.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }


        /// <summary>
        /// The sequence is the same as for plans, except that the final step is DataPlanByGroupUID
        /// instead of DataGroupByUID.
        /// </summary>
        public void ReUploadGroups(List<long> GroupIDs, bool login)
        {
            // A failed login check returns before the transaction starts, and the connection is
            // disposed by the using block.
            using (DbConnection aConn = this.GetDBConnection())
            {
                if (login)
                {
                    if (ThisIsLogin() == false)
                    {
                        MessageTipHelper.ShowMessage("您未登录,请打开批量发布中的登录界面！");
                        return;
                    }
                }
                // The commit happens inside the last continuation.
                aConn.BeginTransaction();
                try
                {
                    // Group IDs are stored in the same PlanUUIDs string that the plan variants
                    // use.
                    WorkCopyHelper.Instance.PlanUUIDs = (from t in GroupIDs select t.ToString()).JoinToString(",");
                    Task.Factory.StartNew(
                        delegate
                            {
                                // Each sequential step begins about 1.5 s after the previous one,
                                // because of this pause plus the helper's own.
                                Thread.Sleep(500);
                                DataAll_EditByUID(aConn, GroupIDs);
                            }).ContinueWith(
                                delegate
                                    {
                                        Thread.Sleep(500);
                                        DataAll_KeyWordByUID(aConn, GroupIDs);
                                    }).ContinueWith(delegate
                                                        {
                                                            Thread.Sleep(500);
                                                            DataAll_IdeaByUID(aConn, GroupIDs);
                                                        }).ContinueWith(delegate
                                                                            {
                                                                                // DataPlanByGroupUID schedules its own chain and
                                                                                // returns at once. The upload stages below start
                                                                                // without waiting for that chain.
                                                                                DataPlanByGroupUID(aConn, GroupIDs);
                                                                                // Exactly 1000 group IDs still takes the plain
                                                                                // branch.
                                                                                if (GroupIDs.Count <= 1000)
                                                                                {
                                                                                    // The stages always run as Generate, Enqueue, Send.
                                                                                    WorkCopyHelper.Instance.RunWebUpdate(
                                                                                        true, false, false, false,
                                                                                        EDifferUpdateRun.Generate);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Above 1000 IDs, each stage gets its own progress
                                                                                    // style, set just before it.
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Textual;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Generate);
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Graphical;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            NULL;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                // This commit runs after the stages, on the
                                                                                // continuation thread.
                                                                                aConn.Commit();
                                                                            }).Wait();
                }
                catch
                {
                    // An open connection is rolled back and the exception is rethrown.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }
        /// <summary>
        /// 5.单元暂停生效
        /// </summary>
        /// <param name="GroupIDs"></param>
        /// <param name="login"></param>
        public void GroupNoUpload(List<long> GroupIDs, bool login)
        {
            // Apart from the method name, this behaves the same as ReUploadGroups with a list of
            // IDs.
            using (DbConnection aConn = this.GetDBConnection())
            {
                // Passing login false skips the session check.
                if (login)
                {
                    if (ThisIsLogin() == false)
                    {
                        MessageTipHelper.ShowMessage("您未登录,请打开批量发布中的登录界面！");
                        return;
                    }
                }
                // The transaction opens after the login check and is committed by the last
                // continuation.
                aConn.BeginTransaction();
                try
                {
                    // The IDs are stored as a comma-separated string. For example, [40, 41] gives
                    // "40,41".
                    WorkCopyHelper.Instance.PlanUUIDs = (from t in GroupIDs select t.ToString()).JoinToString(",");
                    Task.Factory.StartNew(
                        delegate
                            {
                                Thread.Sleep(500);
                                // The edit delete filters the detail rows on GroupUUid, using
                                // these group IDs.
                                DataAll_EditByUID(aConn, GroupIDs);
                            }).ContinueWith(
                                delegate
                                    {
                                        Thread.Sleep(500);
                                        DataAll_KeyWordByUID(aConn, GroupIDs);
                                    }).ContinueWith(delegate
                                                        {
                                                            Thread.Sleep(500);
                                                            DataAll_IdeaByUID(aConn, GroupIDs);
                                                        }).ContinueWith(delegate
                                                                            {
                                                                                // The plan-level deletes are scheduled from here and
                                                                                // continue in the background.
                                                                                DataPlanByGroupUID(aConn, GroupIDs);
                                                                                // The branch is chosen by the number of group IDs.
                                                                                // 1000 or fewer takes the plain path.
                                                                                if (GroupIDs.Count <= 1000)
                                                                                {
                                                                                    WorkCopyHelper.Instance.RunWebUpdate(
                                                                                        true, false, false, false,
                                                                                        EDifferUpdateRun.Generate);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                else
                                                                                {
                                                                                    // The progress style for each stage is set before
                                                                                    // that stage runs.
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Textual;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Generate);
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            Graphical;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Enqueue);
                                                                                    WorkCopyHelper.Instance.
                                                                                        UploadWorkSuccessProgress.
                                                                                        ProcessStyle =
                                                                                        EProcessStyle.
                                                                                            NULL;
                                                                                    WorkCopyHelper.Instance.
                                                                                        RunWebUpdate(true, false, false,
                                                                                                     false,
                                                                                                     EDifferUpdateRun.
                                                                                                         Send);
                                                                                }
                                                                                // Commit comes after the Send stage.
                                                                                aConn.Commit();
                                                                            }).Wait();
                }
                catch
                {
                    // The rollback runs only for an open connection, and the exception is then
                    // rethrown.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// The item-list overload of group re-upload does nothing apart from NoneAction.
        /// </summary>
        public void ReUploadGroups(List<UploadWorkSuccessItem> GroupIDs)
        {
            NoneAction();
        }

        /// <summary>
        /// This overload has no login check, unlike the ID-list overload.
        /// </summary>
        public void GroupNoUpload(List<UploadWorkSuccessItem> GroupIDs)
        {
            using (DbConnection aConn = this.GetDBConnection())
            {
                // The transaction is committed by the final continuation.
                aConn.BeginTransaction();
                try
                {
                    // The UUID of each item becomes one comma-separated entry.
                    WorkCopyHelper.Instance.PlanUUIDs = (from t in GroupIDs select t.UUID.ToString()).JoinToString(",");
                    // The delete helpers filter on these UUIDs, projected from the items.
                    List<long> groupUuids = (from t in GroupIDs select t.UUID).ToList();
                    // The steps run in sequence: edit, keyword, idea, then the plan-level chain.
                    Task.Factory.StartNew(
                        delegate
                            {
                                Thread.Sleep(500);
                                DataAll_EditByUID(aConn, groupUuids);
                            }).ContinueWith(
                                delegate
                                    {
                                        Thread.Sleep(500);
                                        DataAll_KeyWordByUID(aConn, groupUuids);
                                    }).ContinueWith(delegate
                                                        {
                                                            Thread.Sleep(500);
                                                            DataAll_IdeaByUID(aConn, groupUuids);
                                                        }).ContinueWith(
                                                            delegate
                                                                {
                                                                    // The plan-level chain is started here and is not
                                                                    // awaited.
                                                                    DataPlanByGroupUID(aConn, groupUuids);
                                                                    // The threshold counts items, and 1000 still takes
                                                                    // the plain branch.
                                                                    if (GroupIDs.Count <= 1000)
                                                                    {
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Generate);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Enqueue);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Send);
                                                                    }
                                                                    else
                                                                    {
                                                                        // The per-stage progress style is set only for
                                                                        // batches over 1000.
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.Textual;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Generate);
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.Graphical;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Enqueue);
                                                                        WorkCopyHelper.Instance.UploadWorkSuccessProgress
                                                                            .ProcessStyle =
                                                                            EProcessStyle.NULL;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(
                                                                            true, false, false, false,
                                                                            EDifferUpdateRun.Send);
                                                                    }
                                                                    // Commit runs after Send has returned.
                                                                    aConn.Commit();
                                                                }).Wait();
                }
                catch
                {
                    // Errors raised while scheduling or by the final continuation reach this
                    // rollback.
                    if (aConn.State == System.Data.ConnectionState.Open)
                    {
                        aConn.RollBack();
                    }
                    throw;
                }
            }
        }
#endif

        #region DataAllByUID单元+关键词+创意
        /// <summary>
        /// 6. 按UUID进行单元预发布（上传前置处理）。7.idea预发布。8.关键词预发布
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataAll_EditByUID(DbConnection aConn, List<long> GroupIDs)
        {
            // The 1000 ms pause here comes on top of the caller's 500 ms before the progress text
            // is shown.
            Thread.Sleep(1000);
            // The status text is reported with the value 1 before the delete runs.
            taskCommand.ReportMessage("任务预发布...");

            // The action is invoked synchronously below, so the delete finishes before the method
            // returns.
            Action<List<long>> Task_edit = new Action<List<long>>((taskUuid) =>
             {
                 try
                 {
#if UPLOAD_WORK_TABLE
                     DbCommand creater;

                     //推广单元上传详情
                     List<SqlWhere> sqlWheresResult;
                     // Only this helper filters on GroupUUid. The idea, keyword and group helpers
                     // filter on TaskUUid.
                     SqlWhere whereResult = DalFactory.EditorDB.ResultDetails.GetWhereContain(ESqlConnectionSign.And, "GroupUUid", taskUuid);
                     sqlWheresResult = new List<SqlWhere>();
                     sqlWheresResult.Add(whereResult);
                     // The delete command is disposed after execution. The other helpers do not
                     // wrap theirs in using.
                     using (creater = DalFactory.EditorDB.ResultDetails.GetDeleteCommand(aConn, sqlWheresResult))
                     {
                         DalFactory.EditorDB.ResultDetails.ExecuteNonQuery(creater);
                     }
#endif

                 }
                 catch (Exception ex)
                 {
                     // Errors are logged and swallowed, so the caller's rollback is never
                     // triggered by a failed delete.
                     Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                 }
             });
            Task_edit.Invoke(GroupIDs);
        }
        /// <summary>
        /// 7.idea预发布。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataAll_IdeaByUID(DbConnection aConn, List<long> GroupIDs)
        {
            // There is a 1000 ms pause before the status text, as in the other delete helpers.
            Thread.Sleep(1000);
            taskCommand.ReportMessage("idea预发布...");
            Action<List<long>> Task_idea = new Action<List<long>>((taskUuid) =>
            {
                try
                {
                    DbCommand creater;
                    List<SqlWhere> sqlWheres;
                    // Idea rows are selected by TaskUUid against every ID in the list.
                    SqlWhere where = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);
                    sqlWheres = new List<SqlWhere>();
                    sqlWheres.Add(where);
                    creater = DalFactory.EditorDB.Idea.GetDeleteCommand(aConn, sqlWheres);
                    // The command runs on the shared connection, inside whatever transaction the
                    // caller opened.
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(creater);
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the next step in the caller's chain still runs.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            });
            Task_idea.Invoke(GroupIDs);
        }
        /// <summary>
        /// 8.关键词预发布
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataAll_KeyWordByUID(DbConnection aConn, List<long> GroupIDs)
        {
            // There is a 1000 ms pause before the status text.
            Thread.Sleep(1000);
            taskCommand.ReportMessage("关键词预发布...");
            Action<List<long>> Task_keyword = new Action<List<long>>((taskUuid) =>
            {
                try
                {
                    DbCommand creater;
                    List<SqlWhere> sqlWheres;
                    // Keyword rows are selected by TaskUUid against every ID in the list.
                    SqlWhere where = DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);
                    sqlWheres = new List<SqlWhere>();
                    sqlWheres.Add(where);
                    creater = DalFactory.EditorDB.Keyword.GetDeleteCommand(aConn, sqlWheres);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(creater);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            });
            Task_keyword.Invoke(GroupIDs);
        }
        #endregion
        #region DataGroupByUID
        /// <summary>
        /// 4. 任务：端推广表 
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataGroupByUID(DbConnection aConn, List<long> GroupIDs)
        {
            // In SetTasksReUpload this runs only after the three concurrent deletes have
            // completed.
            Thread.Sleep(1000);
            taskCommand.ReportMessage("单元预发布...");
            Action<List<long>> Task_group = new Action<List<long>>((taskUuid) =>
            {
                try
                {
                    DbCommand creater;
                    List<SqlWhere> sqlWheres;
                    // Group rows are selected by TaskUUid against the given IDs.
                    SqlWhere where = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);
                    sqlWheres = new List<SqlWhere>();
                    sqlWheres.Add(where);
                    creater = DalFactory.EditorDB.Group.GetDeleteCommand(aConn, sqlWheres);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(creater);
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            });
            Task_group.Invoke(GroupIDs);
        } 
        #endregion
        #region DataPlanByGroupUID
        /// <summary>
        /// 1. 任务：pc链接表 2. 任务：移动链接表 
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataPlanByGroupUID(DbConnection aConn, List<long> GroupIDs)
        {
            // The later deletes and the recovery call all read this variable.
            List<long> _PlanIDs = null;
            // There is a 1000 ms pause before the status text and before the chain starts.
            Thread.Sleep(1000);
            taskCommand.ReportMessage("任务预发布...");
            // The method returns as soon as this first task is scheduled. The rest of the chain
            // runs in the background.
            Task.Factory.StartNew(delegate

            {

                Action<List<long>> Task_links = new Action<List<long>>((taskUuid) =>

                {

                    try
                    {

                        DbCommand creater;

                        List<SqlWhere> sqlWheres;

                        // The first table in the chain is Links, filtered on TaskUUid.
                        SqlWhere where = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                        sqlWheres = new List<SqlWhere>();

                        sqlWheres.Add(where);

                        creater = DalFactory.EditorDB.Links.GetDeleteCommand(aConn, sqlWheres);
                        DalFactory.EditorDB.Links.ExecuteNonQuery(creater);
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });

                Task_links.Invoke(_PlanIDs);

            }

            ).ContinueWith(delegate

            {

                // Each table in the chain starts 1000 ms after the previous one finishes.
                Thread.Sleep(1000);

                // Each step starts a new task inside a continuation. A later step is chained to
                // that inner task, not to the outer continuation.
                Task.Factory.StartNew(

                delegate

                {

                    Action<List<long>> Task_lists = new Action<List<long>>((taskUuid) =>

                    {

                        try
                        {

                            DbCommand creater;

                            List<SqlWhere> sqlWheres;

                            // The second table is Lists.
                            SqlWhere where = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                            sqlWheres = new List<SqlWhere>();

                            sqlWheres.Add(where);

                            creater = DalFactory.EditorDB.Lists.GetDeleteCommand(aConn, sqlWheres);

                            DalFactory.EditorDB.Lists.ExecuteNonQuery(creater);

                        }

                        catch (Exception ex)

                        {

                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                        }

                    });

                    Task_lists.Invoke(_PlanIDs);

                }

                ).ContinueWith(delegate

                {

                    Thread.Sleep(1000);

                    Task.Factory.StartNew(

                    delegate

                    {

                        Action<List<long>> Task_phone = new Action<List<long>>((taskUuid) =>
                        {

                            try

                            {

                                DbCommand creater;

                                List<SqlWhere> sqlWheres;

                                // The third table is Phone.
                                SqlWhere where = DalFactory.EditorDB.Phone.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                sqlWheres = new List<SqlWhere>();

                                sqlWheres.Add(where);

                                creater = DalFactory.EditorDB.Phone.GetDeleteCommand(aConn, sqlWheres);

                                DalFactory.EditorDB.Phone.ExecuteNonQuery(creater);

                            }

                            catch (Exception ex)

                            {

                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                            }

                        });

                        Task_phone.Invoke(_PlanIDs);

                    }

                    ).ContinueWith(delegate

                    {

                        Thread.Sleep(1000);

                        Task.Factory.StartNew(

                       delegate

                       {

                           Action<List<long>> Task_sublink = new Action<List<long>>((taskUuid) =>

                           {

                               try

                               {

                                   DbCommand creater;

                                   List<SqlWhere> sqlWheres;

                                   // The fourth table is Sublink.
                                   SqlWhere where = DalFactory.EditorDB.Sublink.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                   sqlWheres = new List<SqlWhere>();

                                   sqlWheres.Add(where);

                                   creater = DalFactory.EditorDB.Sublink.GetDeleteCommand(aConn, sqlWheres);

                                   DalFactory.EditorDB.Sublink.ExecuteNonQuery(creater);

                               }

                               catch (Exception ex)

                               {

                                   Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                               }

                           });

                           Task_sublink.Invoke(_PlanIDs);

                       }

                       ).ContinueWith(delegate

                       {

                           Thread.Sleep(1000);

                           Task.Factory.StartNew(

                          delegate

                          {

                              Action<List<long>> Task_windows = new Action<List<long>>((taskUuid) =>

                              {

                                  try

                                  {

                                      DbCommand creater;

                                      List<SqlWhere> sqlWheres;

                                      // The fifth table is Windows.
                                      SqlWhere where = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                      sqlWheres = new List<SqlWhere>();

                                      sqlWheres.Add(where);

                                      creater = DalFactory.EditorDB.Windows.GetDeleteCommand(aConn, sqlWheres);

                                      DalFactory.EditorDB.Windows.ExecuteNonQuery(creater);

                                  }

                                  catch (Exception ex)

                                  {

                                      Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                                  }

                              });

                              Task_windows.Invoke(_PlanIDs);

                          }

                          ).ContinueWith(delegate

                          {

                              Thread.Sleep(1000);

                              Task.Factory.StartNew(

                             delegate

                             {

                                 Action<List<long>> Task_guides = new Action<List<long>>((taskUuid) =>

                                 {

                                     try

                                     {

                                         DbCommand creater;

                                         List<SqlWhere> sqlWheres;

                                         // The sixth table is Guides.
                                         SqlWhere where = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                         sqlWheres = new List<SqlWhere>();

                                         sqlWheres.Add(where);

                                         creater = DalFactory.EditorDB.Guides.GetDeleteCommand(aConn, sqlWheres);

                                         DalFactory.EditorDB.Guides.ExecuteNonQuery(creater);

                                     }

                                     catch (Exception ex)

                                     {

                                         Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                                     }

                                 });

                                 Task_guides.Invoke(_PlanIDs);

                             }

                             ).ContinueWith(delegate

                             {

                                 Thread.Sleep(1000);

                                 Task.Factory.StartNew(

                                delegate

                                {

                                    Action<List<long>> Task_shortguides = new Action<List<long>>((taskUuid) =>

                                    {

                                        try

                                        {

                                            DbCommand creater;

                                            List<SqlWhere> sqlWheres;

                                            // The seventh table is ShortGuides.
                                            SqlWhere where = DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                            sqlWheres = new List<SqlWhere>();

                                            sqlWheres.Add(where);

                                            creater = DalFactory.EditorDB.ShortGuides.GetDeleteCommand(aConn, sqlWheres);

                                            DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(creater);

                                        }

                                        catch (Exception ex)

                                        {

                                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                                        }

                                    });

                                    Task_shortguides.Invoke(_PlanIDs);

                                }

                                ).ContinueWith(delegate

                               {

                                   Thread.Sleep(1000);

                                   Task.Factory.StartNew(

                                delegate

                                {

                                    Action<List<long>> Task_pcshortlink = new Action<List<long>>((taskUuid) =>

                                    {

                                        try

                                        {

                                            DbCommand creater;

                                            List<SqlWhere> sqlWheres;

                                            // The eighth table is PCShortSublinks.
                                            SqlWhere where = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                            sqlWheres = new List<SqlWhere>();

                                            sqlWheres.Add(where);

                                            creater = DalFactory.EditorDB.PCShortSublinks.GetDeleteCommand(aConn, sqlWheres);

                                            DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(creater);

                                        }

                                        catch (Exception ex)

                                        {

                                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                                        }

                                    });

                                    Task_pcshortlink.Invoke(_PlanIDs);

                                }

                                ).ContinueWith(delegate

                                {

                                    Thread.Sleep(1000);

                                    Task.Factory.StartNew(

                                    delegate

                                    {

                                        Action<List<long>> Task_mobileshortlink = new Action<List<long>>((taskUuid) =>

                                        {

                                            try

                                            {

                                                DbCommand creater;

                                                List<SqlWhere> sqlWheres;

                                                // The last table deleted is MobileShortSublinks.
                                                SqlWhere where = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And, "TaskUUid", taskUuid);

                                                sqlWheres = new List<SqlWhere>();

                                                sqlWheres.Add(where);

                                                creater = DalFactory.EditorDB.MobileShortSublinks.GetDeleteCommand(aConn, sqlWheres);

                                                DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(creater);

                                            }

                                            catch (Exception ex)

                                            {

                                                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                                            }

                                        });

                                        Task_mobileshortlink.Invoke(_PlanIDs);

                                    }

                                    ).ContinueWith(delegate
                                    {
                                        // Commit comes after the last table delete and before the
                                        // recovery copy, so the recovery step sees the committed
                                        // state.
#if UPLOAD_WORK_TABLE
                                        aConn.Commit();
#endif
                                        //passageway
#if UPLOAD_WORK_TABLE
                                        if (!ChlHelper.IsChangeChunnel(_PlanIDs))
                                        {
                                            // The recovery upload is skipped when ChlHelper
                                            // reports a channel change.
                                            WorkCopyHelper.Instance.UploadPlanWorkSuccessRecovery(_PlanIDs);
                                        }                                        
#endif
                                    }).ContinueWith(
                                                            delegate
                                                            {
                                                                // The log record and the upload stages run only
                                                                // after the commit and the recovery step.
#if UPLOAD_WORK_TABLE
                                                                WorkCopyHelper.Instance.BuildEditorID(delegate
                                                                {
                                                                    LogRecord logRecord = new LogRecord(EOperationObject.Work.DescriptionInt(), EOperationMeans.Upload.DescriptionInt(), EServerModule.Editor.DescriptionInt());
                                                                    logRecord.AddClew("上传任务");
                                                                    logRecord.AddClew("批量发布");
                                                                    // The count logged is the number of group IDs passed
                                                                    // in, not the number of plans.
                                                                    logRecord.AddRecord("任务数", GroupIDs.Count + "");
                                                                    logRecord.AddRecord("账户ID", EditorHelper.instance.EditorUserText + "");
                                                                    WorkCopyHelper.Instance.LogBuildRecordEvent.Invoke(logRecord);
                                                                    // Exactly 1000 group IDs still takes the plain
                                                                    // branch.
                                                                    if (GroupIDs.Count <= 1000)
                                                                    {
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Generate);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Enqueue);
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Send);
                                                                    }
                                                                    else
                                                                    {
                                                                        // For large batches the progress style is set before
                                                                        // each of the three stages.
                                                                        WorkCopyHelper.Instance.
                                                                            UploadWorkSuccessProgress.ProcessStyle =
                                                                            EProcessStyle.Textual;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Generate);
                                                                        WorkCopyHelper.Instance.
                                                                            UploadWorkSuccessProgress.ProcessStyle =
                                                                            EProcessStyle.Graphical;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Enqueue);
                                                                        WorkCopyHelper.Instance.
                                                                            UploadWorkSuccessProgress.ProcessStyle =
                                                                            EProcessStyle.NULL;
                                                                        WorkCopyHelper.Instance.RunWebUpdate(true,
                                                                                                             false,
                                                                                                             false,
                                                                                                             false,
                                                                                                             EDifferUpdateRun.
                                                                                                                 Send);
                                                                    }
                                                                });
#endif
                                                            });

                                }

                                );

                               }

                               );
                             
                             }

                             );
                          
                          }

                          );
                       
                       }

                       );
                    
                    }

                    );
                 
                 }

                 );


            });

        }
        #endregion
        /// <summary>
        /// 3. 任务：端显示推广表 
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="GroupIDs"></param>
        public void DataMobileShortSublinkByGroupUID(DbConnection aConn, List<long> GroupIDs)
        {
            // There is a 1000 ms pause before the delete task is started. The method returns once
            // it is scheduled.
            Thread.Sleep(1000);
            Task.Factory.StartNew(

                delegate
                    {
                        // Only the MobileShortSublinks table is cleared here, filtered on
                        // TaskUUid.
                        Action<List<long>> Task_mobileshortlink = new Action<List<long>>((taskUuid) =>
                            {
                                try
                                {
                                    DbCommand creater;
                                    List<SqlWhere> sqlWheres;
                                    SqlWhere where = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(
                                        ESqlConnectionSign.And, "TaskUUid", taskUuid);
                                    sqlWheres = new List<SqlWhere>();
                                    sqlWheres.Add(where);
                                    creater = DalFactory.EditorDB.MobileShortSublinks.GetDeleteCommand(aConn, sqlWheres);
                                    DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(creater);
                                }
                                catch (Exception ex)
                                {
                                    // A failed delete is logged, and the recovery and upload steps
                                    // still run.
                                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                                }
                            });
                        Task_mobileshortlink.Invoke(GroupIDs);
                    }
                ).ContinueWith(delegate
                                   {
                                       // Recovery runs for the same IDs right after the delete,
                                       // before the log record and stages.
#if UPLOAD_WORK_TABLE
                                       WorkCopyHelper.Instance.UploadPlanWorkSuccessRecovery(GroupIDs);
                                       WorkCopyHelper.Instance.BuildEditorID(
                                           delegate
                                               {
                                                   LogRecord logRecord =
                                                       new LogRecord(
                                                       EOperationObject.Work.DescriptionInt(),
                                                       EOperationMeans.Upload.DescriptionInt(),
                                                       EServerModule.Editor.DescriptionInt());
                                                   logRecord.AddClew("上传任务");
                                                   logRecord.AddClew("批量发布");
                                                   // The count logged is the number of IDs passed in.
                                                   logRecord.AddRecord("任务数", GroupIDs.Count + "");
                                                   logRecord.AddRecord("账户ID", EditorHelper.instance.EditorUserText + "");
                                                   WorkCopyHelper.Instance.LogBuildRecordEvent.Invoke(logRecord);
                                                   // Exactly 1000 IDs still takes the plain branch.
                                                   if (GroupIDs.Count <= 1000)
                                                   {
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Generate);
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Enqueue);
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Send);
                                                   }
                                                   else
                                                   {
                                                       // Above 1000 IDs, each stage gets its own progress
                                                       // style, set just before it runs.
                                                       WorkCopyHelper.Instance.UploadWorkSuccessProgress.
                                                           ProcessStyle =
                                                           EProcessStyle.Textual;
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Generate);
                                                       WorkCopyHelper.Instance.UploadWorkSuccessProgress.
                                                           ProcessStyle =
                                                           EProcessStyle.Graphical;
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Enqueue);
                                                       WorkCopyHelper.Instance.UploadWorkSuccessProgress.
                                                           ProcessStyle =
                                                           EProcessStyle.NULL;
                                                       WorkCopyHelper.Instance.RunWebUpdate(true, false,
                                                                                            false,
                                                                                            false,
                                                                                            EDifferUpdateRun.Send);
                                                   }
                                                   // Commit happens inside the BuildEditorID callback,
                                                   // after the Send stage has returned.
                                                   aConn.Commit();
                                               });
#endif
                                   });
        }
    }
}
