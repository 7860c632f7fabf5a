/*
 * Reads rows of several record kinds (MPhone, MSublink, MIdea, MKeyword, MGroup and plan rows)
 * from the editor database for a list of long values and hands them to upload steps. Each loader
 * builds one SqlWhere from the values and runs a reader query scoped by taskCommand.Key. The rows
 * become models through ReaderToModel. The models are then queued on uploadQueue, passed straight
 * to a handler, or handled one row at a time as the reader advances. Every loader reads the shared
 * taskCommand flags first and returns at once if the task is cancelled or complete. The
 * parameterless Start and Dispatch methods only forward to another step, and the two Dispatch
 * methods choose their target by an OnlineConfig flag.
 */
using Editor.Domain.Common;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// Collects every MPhone row that matches the values in c into one list. It queues that
        /// list for UploadPhoneInsertBatch through uploadQueue.AsynAddTask, so the query runs here
        /// and the batch work is left to the queue.
        /// </summary>
        private void QueuePhoneUpload(List<long> c)
        {
            try
            {
                // A cancelled or finished task skips the query entirely. The flags are read only
                // here and not again while rows are read, so a cancel that arrives during the read
                // does not stop the list from being queued by this method.
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                // The condition is built from the And sign, a column name taken from the string
                // table and the list c. It is the only entry in sqlWhereList, so it alone filters
                // the query.
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Phone.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MPhone>();
                // The callback drains the whole reader and adds one new MPhone per row, filled by
                // ReaderToModel from the current row.
                IDbDataReaderCallBack readPhoneAddRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MPhone model = new MPhone();
                        Editor.BLL.EditorDB.BPhone.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                // taskCommand.Key scopes the query to this task, and the two null arguments are
                // passed as they are. The list is checked right after this call, so only rows the
                // callback has added by the time the call returns are considered.
                Editor.BLL.EditorDB.BPhone.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readPhoneAddRows); // 电话

                // An empty result, for example when no row matches c, queues nothing, so
                // UploadPhoneInsertBatch is never handed an empty list from here.
                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(UploadPhoneInsertBatch, _DataList); // 电话
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building the condition or from the query are logged and
                // swallowed. The caller gets no signal, and nothing is queued for that call.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs the same load as QueuePhoneUpload, but passes the list straight to
        /// UploadPhoneDeleteBatch instead of going through uploadQueue, so this method returns only
        /// after that call does.
        /// </summary>
        private void ProcessPhoneUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Phone.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MPhone>();
                IDbDataReaderCallBack readPhoneDeleteRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MPhone model = new MPhone();
                        Editor.BLL.EditorDB.BPhone.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BPhone.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readPhoneDeleteRows); // 电话

                if (_DataList != null && _DataList.Count > 0)
                {
                    // Because the call is direct, an exception thrown inside
                    // UploadPhoneDeleteBatch reaches the catch below and is logged there.
                    UploadPhoneDeleteBatch(_DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs the same phone load again and queues the list for UploadPhoneUpdateBatch, the
        /// update counterpart of the insert path in QueuePhoneUpload.
        /// </summary>
        private void QueuePhoneRecords(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Phone.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MPhone>();
                IDbDataReaderCallBack readPhoneUpdateRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MPhone model = new MPhone();
                        Editor.BLL.EditorDB.BPhone.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BPhone.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readPhoneUpdateRows); // 电话

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(UploadPhoneUpdateBatch, _DataList); // 电话
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to DispatchSublinkCheckTypeOne and reads or changes no state itself.
        /// </summary>
        private void StartPhoneQueue()
        {
            DispatchSublinkCheckTypeOne();
        }

        /// <summary>
        /// Forwards to DispatchSublinkCheckTypeTwo and does nothing else.
        /// </summary>
        private void StartPhoneProcess()
        {
            DispatchSublinkCheckTypeTwo();
        }

        /// <summary>
        /// The sublink version of the insert path: matching MSublink rows are gathered into one
        /// list and queued for UploadSublinkInsertBatch.
        /// </summary>
        private void QueueSublinkUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                // The condition comes from the Sublink data access object but uses the same
                // string-table column name as the other loaders.
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MSublink>();
                IDbDataReaderCallBack readSublinkAddRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MSublink model = new MSublink();
                        Editor.BLL.EditorDB.BSublink.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BSublink.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readSublinkAddRows); // 子链

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(UploadSublinkInsertBatch, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Matching MSublink rows are passed directly to UploadSublinkDeleteBatch on the calling
        /// thread, not through the queue.
        /// </summary>
        private void ProcessSublinkUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MSublink>();
                IDbDataReaderCallBack readSublinkDeleteRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MSublink model = new MSublink();
                        Editor.BLL.EditorDB.BSublink.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BSublink.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readSublinkDeleteRows); // 子链

                if (_DataList != null && _DataList.Count > 0)
                {
                    UploadSublinkDeleteBatch(_DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Matching MSublink rows are collected and queued as one task for
        /// HandleUpdateResultsForTypeSeven.
        /// </summary>
        private void QueueSublinkRecords(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MSublink>();
                IDbDataReaderCallBack readSublinkUpdateRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MSublink model = new MSublink();
                        Editor.BLL.EditorDB.BSublink.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BSublink.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readSublinkUpdateRows); // 子链

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(HandleUpdateResultsForTypeSeven, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs the same MSublink query as ProcessSublinkUpload. The only difference is that the
        /// list is passed directly to HandleSublinkRemoveResults.
        /// </summary>
        private void ApplySublinkUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MSublink>();
                IDbDataReaderCallBack readSublinkDeleteBatchRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MSublink model = new MSublink();
                        Editor.BLL.EditorDB.BSublink.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BSublink.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readSublinkDeleteBatchRows); // 子链

                if (_DataList != null && _DataList.Count > 0)
                {
                    HandleSublinkRemoveResults(_DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to CheckAddedSublinks with no checks of its own.
        /// </summary>
        private void StartSublinkRecords()
        {
            CheckAddedSublinks();
        }

        /// <summary>
        /// Forwards to CheckChangedSublinks with no checks of its own.
        /// </summary>
        private void StartSublinkApply()
        {
            CheckChangedSublinks();
        }


        /// <summary>
        /// Loads MIdea rows matching c through BIdea and passes the non-empty list directly to
        /// SaveIdeaDeleteResult.
        /// </summary>
        private void ProcessIdeaUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Idea.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MIdea>();
                IDbDataReaderCallBack readIdeaRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MIdea model = new MIdea();
                        Editor.BLL.EditorDB.BIdea.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BIdea.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readIdeaRows); // 创意

                if (_DataList != null && _DataList.Count > 0)
                {
                    SaveIdeaDeleteResult(_DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Loads MIdea rows matching c and queues them as one task for SaveIdeaUpdateResult through
        /// AsynAddTask.
        /// </summary>
        private void QueueIdeaUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Idea.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MIdea>();
                IDbDataReaderCallBack readIdeaQueueRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MIdea model = new MIdea();
                        Editor.BLL.EditorDB.BIdea.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BIdea.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readIdeaQueueRows); // 创意

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(SaveIdeaUpdateResult, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to DispatchKeywordAddChecks.
        /// </summary>
        private void StartIdeaQueue()
        {
            DispatchKeywordAddChecks();
        }


        /// <summary>
        /// Loads MKeyword rows matching c and passes the non-empty list directly to
        /// TreesItem_UploadKeyword_DeleteAsync. Any result of that call is not used here.
        /// </summary>
        private void ProcessKeywordUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MKeyword>();
                IDbDataReaderCallBack readKeywordRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MKeyword model = new MKeyword();
                        Editor.BLL.EditorDB.BKeyword.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BKeyword.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readKeywordRows); // 关键词

                if (_DataList != null && _DataList.Count > 0)
                {
                    TreesItem_UploadKeyword_DeleteAsync(_DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Loads MKeyword rows matching c and queues them as one task for UploadKeywordUpdates.
        /// </summary>
        private void QueueKeywordUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MKeyword>();
                IDbDataReaderCallBack readKeywordQueueRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MKeyword model = new MKeyword();
                        Editor.BLL.EditorDB.BKeyword.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BKeyword.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readKeywordQueueRows); // 关键词

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(UploadKeywordUpdates, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to DispatchKeywordUpdateChecks.
        /// </summary>
        private void StartKeywordQueue()
        {
            DispatchKeywordUpdateChecks();
        }

        /// <summary>
        /// Only the value 1 of OnlineConfig.IsGroupBatchAdd selects ScheduleGroupAddBatches. Any
        /// other value, such as 0 or 2, falls through to ScheduleGroupAdds, and the early return
        /// keeps the two from both running.
        /// </summary>
        private void DispatchGroupAdd()
        {
            if (Domain.Config.OnlineConfig.IsGroupBatchAdd == 1)
            {
                ScheduleGroupAddBatches();
                return;
            }
            ScheduleGroupAdds(); // 组
        }

        /// <summary>
        /// Groups are not collected into a list here. ReadGroupNames receives the reader and acts
        /// on each row as it is read.
        /// </summary>
        private void QueueGroupNames(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);
                Editor.BLL.EditorDB.BGroup.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, ReadGroupNames); // 组
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// For each row it builds an MGroup, adds PName from an extra column and passes the model
        /// to DeleteGroup at once, so deletes begin before the whole result has been read.
        /// </summary>
        private void ReadGroupNames(System.Data.Common.DbDataReader dbReader)
        {
            while (dbReader.Read())
            {
                // The flags are checked before every row, so a cancel during the read stops
                // further DeleteGroup calls. Groups already passed on stay handled, and the
                // remaining rows are left unread.
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                MGroup model = new MGroup();
                Editor.BLL.EditorDB.BGroup.ReaderToModel(dbReader, model);

                #region 计划名称
                object value = null;
                // PName is set from a column named through the string table after ReaderToModel
                // has run, so a non-null value here replaces whatever the model held.
                value = dbReader[StringTable.StringTable.GetString(18150)];
                // A DBNull value leaves PName as ReaderToModel or the constructor left it. Any
                // other value is stored through ToString.
                if (value != DBNull.Value)
                {
                    model.PName = value.ToString();
                }
                #endregion

                DeleteGroup(model);
            }
        }


        /// <summary>
        /// Uses the same reader-driven pattern as QueueGroupNames, but ReadGroupsForQueue sends
        /// each group to the queue instead of deleting it.
        /// </summary>
        private void QueueGroupPersist(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);
                Editor.BLL.EditorDB.BGroup.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, ReadGroupsForQueue); // 组
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void ReadGroupsForQueue(System.Data.Common.DbDataReader dbReader)
        {
            while (dbReader.Read())
            {
                // The per-row check stops queueing new UpdateGroup tasks once the task is
                // cancelled or complete. Tasks already added stay in uploadQueue.
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                MGroup model = new MGroup();
                Editor.BLL.EditorDB.BGroup.ReaderToModel(dbReader, model);

                #region 计划名称
                object value = null;
                value = dbReader[StringTable.StringTable.GetString(18150)];
                if (value != DBNull.Value)
                {
                    model.PName = value.ToString();
                }
                #endregion

                // AddTask receives one MGroup per row, so three matching rows give three separate
                // UpdateGroup tasks, unlike the list-based loaders that queue one task per batch.
                uploadQueue.AddTask(UpdateGroup, model);
            }
        }

        /// <summary>
        /// Forwards to ProcessAddCheckItems.
        /// </summary>
        private void StartGroupPersist()
        {
            ProcessAddCheckItems();
        }


        /// <summary>
        /// Loads MSublink rows matching c and queues them as one task for
        /// HandleSublinkUpdateResults.
        /// </summary>
        private void QueueSublinkBatch(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Sublink.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MSublink>();
                IDbDataReaderCallBack readSublinkUpdateBatchRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MSublink model = new MSublink();
                        Editor.BLL.EditorDB.BSublink.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BSublink.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readSublinkUpdateBatchRows); // 子链

                if (_DataList != null && _DataList.Count > 0)
                {
                    uploadQueue.AsynAddTask(HandleSublinkUpdateResults, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to DispatchIdeaAddChecks.
        /// </summary>
        private void StartSublinkBatch()
        {
            DispatchIdeaAddChecks();
        }


        /// <summary>
        /// Forwards to DispatchIdeaUpdateChecks.
        /// </summary>
        private void StartIdeaProcess()
        {
            DispatchIdeaUpdateChecks();
        }

        /// <summary>
        /// The value 1 of OnlineConfig.IsGroupBatchUpdate selects ScheduleGroupUpdates. Every other
        /// value runs ScheduleUpdateChecks instead, and never both.
        /// </summary>
        private void DispatchGroupUpdate()
        {
            if (Domain.Config.OnlineConfig.IsGroupBatchUpdate == 1)
            {
                ScheduleGroupUpdates();
                return;
            }
            ScheduleUpdateChecks(); // 单元
        }

        /// <summary>
        /// Collects matching MGroup rows into one list and queues it for UploadGroupUpdates.
        /// </summary>
        private void QueueGroupUpload(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Group.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);

                var _DataList = new List<MGroup>();

                IDbDataReaderCallBack readGroupRows = (dbReader) =>
                {
                    while (dbReader.Read())
                    {
                        MGroup model = new MGroup();
                        Editor.BLL.EditorDB.BGroup.ReaderToModel(dbReader, model);
                        _DataList.Add(model);
                    }
                };
                Editor.BLL.EditorDB.BGroup.GetDataReaderUnion(taskCommand.Key, sqlWhereList, null, null, readGroupRows); // 单元1

                if (_DataList != null && _DataList.Count > 0)
                {
                    // This uses AddTask, the same queue method the per-row group loader uses,
                    // rather than AsynAddTask as the other list-based loaders do.
                    uploadQueue.AddTask(UploadGroupUpdates, _DataList);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Forwards to ProcessUpdateCheckItems.
        /// </summary>
        private void StartPlanQueue()
        {
            ProcessUpdateCheckItems();
        }

        /// <summary>
        /// Queries plans with BPlan.GetDataReader rather than GetDataReaderUnion. It hands the
        /// reader to EnqueuePlanRows, so that callback decides what happens to each plan row and no
        /// list is built here.
        /// </summary>
        private void QueuePlanLoad(List<long> c)
        {
            try
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate) { return; }
                // 查询计划
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere sqlWhere = Editor.BLL.Factory.DalFactory.EditorDB.Plan.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), c);
                sqlWhereList.Add(sqlWhere);
                Editor.BLL.EditorDB.BPlan.GetDataReader(taskCommand.Key, sqlWhereList, null, null, EnqueuePlanRows); // 计划
            }
            catch (Exception ex)
            {
                // As in the other loaders, a failure is only logged, and the caller proceeds as if
                // no rows matched.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
