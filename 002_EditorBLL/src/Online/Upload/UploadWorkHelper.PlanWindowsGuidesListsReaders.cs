/*
 * Reads plan, window, guide and list rows from the local editor database and turns each row into a
 * model that is either queued on uploadQueue or handed to a batch handler. Each loader builds a
 * single IN condition over a list of IDs and gives the data layer a callback, which is then called
 * with the open DbDataReader. Every read loop checks taskCommand after each Read and stops as soon
 * as the task is cancelled or complete. The nested classes hold per-operation state that their
 * callback delegates need: the upload data type, the owning helper, a cached callback, or a batch
 * list. Add paths skip rows whose plan or group UUID is in blockedUuids, remap IDs through
 * SuccessIds, and queue one model per task. Delete and update paths collect rows into batches
 * whose sizes come from OnlineConfig.Upload.
 */
using Editor.Domain.Common;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.CommEnum;
using System;
using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Model;
using System.Windows;
using Editor.BLL.EditorDB;
using CsvHelper;
using Editor.DalSQLite;
using Pro.Launcher;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Pro.Common;
using Editor.Domain.SQL.Enum;
using System.Data.Common;
using Privonex.Tracking;
using Editor.BLL.Online.Upload;
namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 工作辅助类
    /// </summary>
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 上传方案时封装
        /// </summary>
        /// <param name="_Reader"></param>
        private void EnqueuePlanRows(DbDataReader _Reader)
        {
            //遍历
            while (_Reader.Read())
            {
                //终止条件
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    // The check runs after Read has advanced, so once the task is cancelled or
                    // complete the row just read is dropped and the rest of the reader is left
                    // unread; tasks queued earlier stay in the queue.
                    return;
                }
                // A new model for every row, because each one becomes the argument of a separate
                // queued task and must not be overwritten by the next row.
                MPlan model = new MPlan();
                //赋值
                BPlan.ReaderToModel(_Reader, model);
                // Each plan row becomes its own task for HandlePlanAddResults, with the model as
                // its object argument; this loop only fills the queue and does not wait for any
                // task to run.
                uploadQueue.AddTask(new Action<object>(this.HandlePlanAddResults), model);
            }
        }

        /// <summary>
        /// 按ID列表读取方案
        /// </summary>
        /// <param name="taskUuid"></param>
        private void LoadPlansByIds(List<long> taskUuid)
        {
            // Selects the plans whose column (named by StringTable entry 12488) holds one of the
            // values in taskUuid, and hands the reader to ProcessPlanRows, which handles each row
            // inline instead of queueing it.
            try
            {
                //终止条件
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    // Returning here skips the query, so the callback never runs.
                    return;
                }
                //创建一个新的where条件
                List<SqlWhere> wh = new List<SqlWhere>();
                //创建一个用IN 连接的SQL语句，把有ID的列表放在IN后面
                SqlWhere w = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                //放到集合中
                wh.Add(w);
                //从本地数据库读出属于所有的数据
                EditorDB.BPlan.GetDataReader(taskCommand.Key, wh, null, null, new IDbDataReaderCallBack(this.ProcessPlanRows));
            }
            catch (Exception ex)
            {
                // Exceptions that reach here are logged and not rethrown, so the caller gets no
                // signal that the read failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 逐条处理方案
        /// </summary>
        /// <param name="_Reader"></param>
        private void ProcessPlanRows(DbDataReader _Reader)
        {
            //遍历
            while (_Reader.Read())
            {
                //终止条件
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                MPlan model = new MPlan();
                //赋值
                BPlan.ReaderToModel(_Reader, model);
                // Unlike EnqueuePlanRows, the row is handled synchronously by HandleDeleteResults2
                // before the next Read, so the reader stays open for as long as the handlers take.
                this.HandleDeleteResults2(model);
            }
        }

        /// <summary>
        /// 按ID列表读取方案，加入任务队列
        /// </summary>
        /// <param name="taskUuid"></param>
        private void LoadPlansByIdsForQueue(List<long> taskUuid)
        {
            // Same condition as LoadPlansByIds, but the callback is EnqueueUnionPlanRows, so
            // matched plans are queued for HandleUpdateResults instead of being handled inside the
            // read loop.
            try
            {
                //终止条件
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                //创建一个新的where条件
                List<SqlWhere> wh = new List<SqlWhere>();
                //创建一个用IN 连接的SQL语句，把有ID的列表放在IN后面
                SqlWhere w = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                //放到集合中
                wh.Add(w);
                //从本地数据库读出属于所有的数据
                EditorDB.BPlan.GetDataReader(taskCommand.Key, wh, null, null, new IDbDataReaderCallBack(this.EnqueueUnionPlanRows));
            }
            catch (Exception ex)
            {
                // Logged and swallowed, as in LoadPlansByIds.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 封装方案并加入任务队列
        /// </summary>
        /// <param name="_Reader"></param>
        private void EnqueueUnionPlanRows(DbDataReader _Reader)
        {
            //遍历
            while (_Reader.Read())
            {
                //终止条件
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                MPlan model = new MPlan();
                //赋值
                BPlan.ReaderToModel(_Reader, model);
                // One queued task per plan row for HandleUpdateResults, using the same AddTask
                // call as the add path.
                uploadQueue.AddTask(new Action<object>(this.HandleUpdateResults), model);
            }
        }

        /// <summary>
        /// 主任务
        /// </summary>
        private void StartPlanSync()
        {
            // Only delegates to QueueAccountTask and does no other work.
            this.QueueAccountTask();
        }

        /// <summary>
        /// 开窗任务
        /// </summary>
        private void StartWindowsSync()
        {
            // Only delegates to ExecuteNoOpA.
            this.ExecuteNoOpA();
        }

        /// <summary>
        /// 导向任务
        /// </summary>
        private void StartGuidesSync()
        {
            // Only delegates to ExecuteNoOpB.
            this.ExecuteNoOpB();
        }

        /// <summary>
        /// 按ID列表读取开窗数据并封装
        /// </summary>
        private sealed class WindowsUnionLoader
        {
            /// <summary>
            /// Passed to ReportProgress for each row skipped because of blockedUuids, so skipped
            /// rows are counted under the data type the caller set.
            /// </summary>
            public EUploadDataType _UploadDataType;
            /// <summary>
            /// Owning helper. It supplies taskCommand, uploadQueue, blockedUuids, SuccessIds and
            /// currentIndex, and must be set before either method runs.
            /// </summary>
            public UploadWorkHelper Helper;
            /// <summary>
            /// Filled on the first LoadWindowsByIds call and reused on later calls, so repeated
            /// loads share one delegate; a value set beforehand replaces EnqueueWindowRows as the
            /// row handler.
            /// </summary>
            public IDbDataReaderCallBack Callback;

            /// <summary>
            /// Selects window rows by the StringTable 12488 column against taskUuid through
            /// GetDataReaderUnion; the rows from that query also carry the PName and GName columns
            /// that EnqueueWindowRows reads.
            /// </summary>
            internal void LoadWindowsByIds(List<long> taskUuid)
            {
                try
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }

                    //创建一个新的where条件
                    List<SqlWhere> wh = new List<SqlWhere>();
                    //创建一个用IN 连接的SQL语句，把有ID的列表放在IN后面
                    SqlWhere w = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    //放到集合中
                    wh.Add(w);

                    //从本地数据库读出属于所有的数据
                    EditorDB.BWindows.GetDataReaderUnion(Helper.taskCommand.Key, wh, null, null, Callback ?? (Callback = new IDbDataReaderCallBack(this.EnqueueWindowRows)));
                }
                catch (Exception ex)
                {
                    // Errors are logged here and not rethrown to the caller.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// 封装数据
            /// </summary>
            /// <param name="_Reader"></param>
            internal void EnqueueWindowRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MWindows model = new MWindows();
                    //赋值
                    BWindows.ReaderToModel(_Reader, model);

                    object value = null;

                    // PName and GName are read from the union query's extra columns, not by
                    // ReaderToModel; a DBNull leaves the model's existing value unchanged.
                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    //判断3中UUID是否存在字典
                    if (Helper.blockedUuids.ContainsKey(model.PlanUUID) || Helper.blockedUuids.ContainsKey(model.GroupUUID))
                    {
                        // A row whose plan or group UUID is blocked is not uploaded, but the
                        // shared currentIndex still advances and progress is reported, so the
                        // progress count can still reach the total when rows are skipped.
                        MyTools.CountIncrement(ref Helper.currentIndex);
                        //加上字典
                        Helper.ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        //判断UUID和ID
                        if (Helper.SuccessIds.ContainsKey(model.PlanUUID))
                        {
                            // PlanID is replaced only when SuccessIds has the UUID. Otherwise the
                            // PlanID read from the row stays as it was.
                            model.PlanID = Helper.SuccessIds[model.PlanUUID];
                        }

                        // GroupID is replaced only when SuccessIds holds the GroupUUID. For
                        // example, if SuccessIds maps the row's GroupUUID to 57, GroupID becomes
                        // 57; the model is then queued alone, in a one-element list, for
                        // SaveType12Tag1Results.
                        if (Helper.SuccessIds.ContainsKey(model.GroupUUID))
                        {
                            model.GroupID = Helper.SuccessIds[model.GroupUUID];
                        }

                        //添加任务
                        Helper.uploadQueue.AsynAddTask(new Action<object>(Helper.SaveType12Tag1Results), new List<MWindows>() { model });
                    }
                }
            }
        }

        /// <summary>
        /// 开窗数据分批删除
        /// </summary>
        private sealed class WindowsDeleteBatcher
        {
            /// <summary>
            /// Rows gathered toward the next delete batch. It must be non-null before
            /// CollectWindowRows runs and is replaced with a new list after each full batch.
            /// </summary>
            public List<MWindows> _DataList;
            public UploadWorkHelper Helper;

            /// <summary>
            /// Groups window rows into delete batches and passes each full batch straight to
            /// SaveType12Tag3Results inside the read loop; unlike the union loader, rows are
            /// neither checked against blockedUuids nor remapped through SuccessIds.
            /// </summary>
            internal void CollectWindowRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MWindows model = new MWindows();
                    //赋值
                    BWindows.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    _DataList.Add(model);
                    // A batch is sent only when the count equals FengWuDeleteCount exactly. With a
                    // threshold of 3 and 5 rows, rows 1–3 go out as one batch and rows 4–5 are
                    // still in _DataList when the reader ends; they are left for the owner of this
                    // object. A threshold of 0 or less never matches, so no batch is sent from
                    // here.
                    if (_DataList.Count == OnlineConfig.Upload.FengWuDeleteCount)
                    {
                        // The handler gets its own list object, separate from _DataList.
                        List<MWindows> temp = new List<MWindows>();
                        temp.AddRange(_DataList);
                        //执行上传
                        Helper.SaveType12Tag3Results(temp);
                        //重新创建对象
                        _DataList = new List<MWindows>();
                    }
                }
            }
        }

        /// <summary>
        /// 按ID列表读取导向数据并封装
        /// </summary>
        private sealed class GuidesUnionLoader
        {
            /// <summary>
            /// Used in ReportProgress for guide rows skipped because of blockedUuids.
            /// </summary>
            public EUploadDataType _UploadDataType;
            /// <summary>
            /// Owning helper that gives access to the shared task state and dictionaries; it must
            /// be set before use.
            /// </summary>
            public UploadWorkHelper Helper;
            /// <summary>
            /// Created lazily in LoadGuidesByIds and reused on later calls; if set in advance, it
            /// takes the place of EnqueueGuideRows.
            /// </summary>
            public IDbDataReaderCallBack Callback;

            /// <summary>
            /// Selects guide rows by the StringTable 12488 column against taskUuid, using the union
            /// query that supplies PName and GName.
            /// </summary>
            internal void LoadGuidesByIds(List<long> taskUuid)
            {
                try
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }

                    //创建一个新的where条件
                    List<SqlWhere> wh = new List<SqlWhere>();
                    //创建一个用IN 连接的SQL语句，把有ID的列表放在IN后面
                    SqlWhere w = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    //放到集合中
                    wh.Add(w);

                    //从本地数据库读出属于所有的数据
                    EditorDB.BGuides.GetDataReaderUnion(Helper.taskCommand.Key, wh, null, null, Callback ?? (Callback = new IDbDataReaderCallBack(this.EnqueueGuideRows)));
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, as in the other loaders.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// 通过封装数据，上传导向数据
            /// </summary>
            /// <param name="_Reader"></param>
            internal void EnqueueGuideRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGuides model = new MGuides();
                    //赋值
                    BGuides.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    //判断3中UUID是否存在字典
                    if (Helper.blockedUuids.ContainsKey(model.PlanUUID) || Helper.blockedUuids.ContainsKey(model.GroupUUID))
                    {
                        // A guide under a blocked plan or group is skipped but still counted
                        // toward progress.
                        MyTools.CountIncrement(ref Helper.currentIndex);
                        //加上字典
                        Helper.ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        //判断UUID和ID
                        if (Helper.SuccessIds.ContainsKey(model.PlanUUID))
                        {
                            // PlanID is taken from SuccessIds only when the UUID is present;
                            // otherwise the value read from the row stays.
                            model.PlanID = Helper.SuccessIds[model.PlanUUID];
                        }

                        if (Helper.SuccessIds.ContainsKey(model.GroupUUID))
                        {
                            // GroupID is remapped the same way; the guide is then queued alone, in
                            // a one-element list, for HandleGuideAddResult.
                            model.GroupID = Helper.SuccessIds[model.GroupUUID];
                        }

                        //添加任务
                        Helper.uploadQueue.AsynAddTask(new Action<object>(Helper.HandleGuideAddResult), new List<MGuides>() { model });
                    }

                }
            }
        }

        /// <summary>
        /// 导向数据分批删除
        /// </summary>
        private sealed class GuidesDeleteBatcher
        {
            /// <summary>
            /// Pending guide delete batch; must be non-null before CollectGuideRows runs, and is
            /// replaced after each full batch.
            /// </summary>
            public List<MGuides> _DataList;
            public UploadWorkHelper Helper;

            /// <summary>
            /// Collects guide rows and calls HandleGuideDeleteResult directly with each batch of
            /// exactly FengWuDeleteCount rows; rows left over when the reader ends remain in
            /// _DataList.
            /// </summary>
            internal void CollectGuideRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGuides model = new MGuides();
                    //赋值
                    BGuides.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.FengWuDeleteCount)
                    {
                        // Copied so the handler receives a list that is distinct from _DataList.
                        List<MGuides> temp = new List<MGuides>();
                        temp.AddRange(_DataList);
                        //执行上传
                        Helper.HandleGuideDeleteResult(temp);
                        //重新创建对象
                        _DataList = new List<MGuides>();
                    }
                }
            }
        }

        /// <summary>
        /// 导向数据分批更新
        /// </summary>
        private sealed class GuidesAsyncState
        {
            /// <summary>
            /// Pending guide update batch; must be non-null before CollectGuideUpdates runs.
            /// </summary>
            public List<MGuides> _DataList;
            public UploadWorkHelper Helper;

            /// <summary>
            /// Like GuidesDeleteBatcher, but the batch size is FengWuUpdateCount and full batches
            /// are queued with AsynAddTask for HandleGuideUpdateResult instead of being handled
            /// inside the read loop.
            /// </summary>
            internal void CollectGuideUpdates(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MGuides model = new MGuides();
                    //赋值
                    BGuides.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    _DataList.Add(model);
                    // With FengWuUpdateCount at 2 and 5 rows, two batches of two are queued and
                    // the fifth row stays in _DataList.
                    if (_DataList.Count == OnlineConfig.Upload.FengWuUpdateCount)
                    {
                        // A separate list is needed because the queued task runs later, while this
                        // loop keeps reading.
                        List<MGuides> temp = new List<MGuides>();
                        temp.AddRange(_DataList);
                        //执行上传
                        Helper.uploadQueue.AsynAddTask(new Action<object>(Helper.HandleGuideUpdateResult), temp);
                        //重新创建对象
                        _DataList = new List<MGuides>();
                    }
                }
            }
        }

        /// <summary>
        /// 按ID列表读取名单数据并封装
        /// </summary>
        private sealed class ListsUnionLoader
        {
            /// <summary>
            /// Used in ReportProgress for list rows skipped because of blockedUuids.
            /// </summary>
            public EUploadDataType _UploadDataType;
            /// <summary>
            /// Owning helper; supplies the task state, queue and UUID dictionaries.
            /// </summary>
            public UploadWorkHelper Helper;
            /// <summary>
            /// Cached on the first LoadListsByIds call; a preset value replaces EnqueueListRows.
            /// </summary>
            public IDbDataReaderCallBack Callback;

            /// <summary>
            /// Selects list rows by the StringTable 12488 column against taskUuid through the union
            /// query of BLists.
            /// </summary>
            internal void LoadListsByIds(List<long> taskUuid)
            {
                try
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    //创建一个新的where条件
                    List<SqlWhere> wh = new List<SqlWhere>();
                    //创建一个用IN 连接的SQL语句，把有ID的列表放在IN后面
                    SqlWhere w = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    //放到集合中
                    wh.Add(w);

                    //从本地数据库读出属于所有的数据
                    EditorDB.BLists.GetDataReaderUnion(Helper.taskCommand.Key, wh, null, null, Callback ?? (Callback = new IDbDataReaderCallBack(this.EnqueueListRows)));
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }

            /// <summary>
            /// 通过封装数据，上传名单数据
            /// </summary>
            /// <param name="_Reader"></param>
            internal void EnqueueListRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MLists model = new MLists();
                    //赋值
                    BLists.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    //判断3中UUID是否存在字典
                    if (Helper.blockedUuids.ContainsKey(model.PlanUUID) || Helper.blockedUuids.ContainsKey(model.GroupUUID))
                    {
                        // A blocked list row still advances currentIndex so progress stays
                        // complete.
                        MyTools.CountIncrement(ref Helper.currentIndex);
                        //加上字典
                        Helper.ReportProgress(_UploadDataType);
                        continue;
                    }
                    else
                    {
                        //判断UUID和ID
                        if (Helper.SuccessIds.ContainsKey(model.PlanUUID))
                        {
                            // PlanID is remapped only when SuccessIds has the plan UUID.
                            model.PlanID = Helper.SuccessIds[model.PlanUUID];
                        }

                        if (Helper.SuccessIds.ContainsKey(model.GroupUUID))
                        {
                            // GroupID follows the same rule; the model is then queued alone, in a
                            // one-element list, for HandleListAddResult.
                            model.GroupID = Helper.SuccessIds[model.GroupUUID];
                        }

                        //添加任务
                        Helper.uploadQueue.AsynAddTask(new Action<object>(Helper.HandleListAddResult), new List<MLists>() { model });
                    }
                }
            }
        }

        /// <summary>
        /// 名单数据分批删除
        /// </summary>
        private sealed class ListsDeleteBatcher
        {
            /// <summary>
            /// Pending list delete batch; must be non-null before CollectListRows runs.
            /// </summary>
            public List<MLists> _DataList;
            public UploadWorkHelper Helper;

            /// <summary>
            /// Sends each batch of exactly FengWuDeleteCount list rows to HandleListDeleteResult
            /// synchronously; no blockedUuids check or ID remapping is done here.
            /// </summary>
            internal void CollectListRows(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MLists model = new MLists();
                    //赋值
                    BLists.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.FengWuDeleteCount)
                    {
                        // Gives the handler its own copy before _DataList is replaced.
                        List<MLists> temp = new List<MLists>();
                        temp.AddRange(_DataList);
                        //执行上传
                        Helper.HandleListDeleteResult(temp);
                        //重新创建对象
                        _DataList = new List<MLists>();
                    }
                }
            }
        }

        /// <summary>
        /// 名单数据分批更新
        /// </summary>
        private sealed class ListsAsyncState
        {
            /// <summary>
            /// Pending list update batch; must be non-null before CollectListUpdates runs.
            /// </summary>
            public List<MLists> _DataList;
            public UploadWorkHelper Helper;

            /// <summary>
            /// Batches list rows by FengWuUpdateCount and queues each full batch for
            /// ProcessListUpload with AsynAddTask, so uploads can run while reading continues.
            /// </summary>
            internal void CollectListUpdates(DbDataReader _Reader)
            {
                //遍历
                while (_Reader.Read())
                {
                    //终止条件
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    MLists model = new MLists();
                    //赋值
                    BLists.ReaderToModel(_Reader, model);

                    object value = null;

                    value = _Reader["PName"];

                    if (value != DBNull.Value)
                    {
                        model.PName = value.ToString();
                    }

                    value = _Reader["GName"];

                    if (value != DBNull.Value)
                    {
                        model.GName = value.ToString();
                    }

                    _DataList.Add(model);
                    if (_DataList.Count == OnlineConfig.Upload.FengWuUpdateCount)
                    {
                        // A separate list, because the queued task uses it after this loop has
                        // moved on.
                        List<MLists> temp = new List<MLists>();
                        temp.AddRange(_DataList);
                        //执行上传
                        Helper.uploadQueue.AsynAddTask(new Action<object>(Helper.ProcessListUpload), temp);
                        //重新创建对象
                        _DataList = new List<MLists>();
                    }
                }
            }
        }

        /// <summary>
        /// 链接数据查询上下文
        /// </summary>
        private sealed partial class LinkQueryContext
        {
            /// <summary>
            /// Same role as in the loader classes: the data type used when reporting progress.
            /// </summary>
            public EUploadDataType _UploadDataType;
            /// <summary>
            /// Owning helper whose shared task state the link query uses.
            /// </summary>
            public UploadWorkHelper Helper;
            /// <summary>
            /// Slot for the reader callback, following the same caching pattern as the other
            /// loaders.
            /// </summary>
            public IDbDataReaderCallBack Callback;
        }
    }
}
