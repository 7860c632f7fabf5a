/*
 * Loads PC short sublink rows for an upload task from the local database and passes them on in
 * three modes. The add mode skips rows whose plan or group uuid is in blockedUuids, counting them
 * for progress. It fills server ids from SuccessIds where the uuid is known and queues each row
 * alone for HandleAddResults. The Ok mode buffers rows and deletes them synchronously through
 * HandleDeleteResults in chunks. The FengWuUpdate mode queues chunks for HandleUpdateResults2 on
 * uploadQueue. Each mode hands getTaskAndOperate a delegate over one uuid list, and each checks
 * taskCommand for cancel or completion before the query and per row.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传附属类，含从数据库获取数据
    /// </summary>
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 加载PC端短链接数据匹配
        /// </summary>
        private void UploadPCShortSublinks_LoadFromDataBase(EUploadDataType _UploadDataType)
        {
            try
            {
                // The delegate reads only the PC short sublinks whose UUID is in the list it
                // receives, using taskCommand.Key.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Exceptions from the query or the per-row work are logged here and go no
                    // further.
                    try
                    {
                        // The query is skipped once the task is cancelled or complete.
                        if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where1 = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_PCShortSublinks.UUID, taskUuid);
                        wheres.Add(where1);
                        // Rows are handled one by one inside the callback while the reader is
                        // open.
                        BLL.EditorDB.BPCShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // This return ends the callback only; add tasks already queued
                                // remain on uploadQueue.
                                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                                var _Links = new MPCShortSublinks();
                                // PName and GName are not filled by ReaderToModel in this flow but
                                // read below by column name from the same row.
                                BLL.EditorDB.BPCShortSublinks.ReaderToModel(_Reader, _Links);
                                //需获取计划名称和组名。否则有2次上传时，显示不对。
                                object respVal = null;
                                respVal = _Reader["PName"];
                                // A DBNull column leaves the field as ReaderToModel left it.
                                if (respVal != DBNull.Value)
                                {
                                    _Links.PName = respVal.ToString();
                                }
                                respVal = _Reader["GName"];
                                if (respVal != DBNull.Value)
                                {
                                    _Links.GName = respVal.ToString();
                                }

                                // A row under a blocked plan or group is not queued; it is only
                                // counted, so progress still reaches the total.
                                if (blockedUuids.ContainsKey(_Links.PlanUUID) || blockedUuids.ContainsKey(_Links.GroupUUID))
                                {
                                    // The ref argument makes the increment act on the helper's
                                    // shared currentIndex field.
                                    MyTools.CountIncrement(ref currentIndex);
                                    ReportProgressChanged(_UploadDataType);
                                }
                                else
                                {
                                    //检查服务器是否存在PlanUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.PlanUUID)) _Links.PlanID = SuccessIds[_Links.PlanUUID];
                                    //检查服务器是否存在GroupUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.GroupUUID)) _Links.GroupID = SuccessIds[_Links.GroupUUID];
                                    // Server ids are filled only where SuccessIds
                                    // has the uuid; each record is queued alone as a one-item
                                    // list.
                                    uploadQueue.AsynAddTask(HandleAddResults, new List<MPCShortSublinks>() { _Links });
                                }
                            }

                        });
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the delegate stop here, so they never reach
                        // getTaskAndOperate.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                };
                // getTaskAndOperate gets the data type with the delegate and supplies the uuid
                // lists it is called with.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors from getTaskAndOperate are logged and the method returns normally.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载PC端短链接数据匹配(处理OK的数据)
        /// </summary>
        private void UploadPCShortSublinks_LoadFromDataBase_Ok(EUploadDataType _UploadDataType)
        {
            try
            {
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // With no inner try block, an exception from the query or from
                    // HandleDeleteResults leaves this delegate.
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_PCShortSublinks.UUID, taskUuid);
                    wheres.Add(where1);
                    // A new buffer for each call keeps every delete chunk inside one uuid list.
                    var _DataList = new List<MPCShortSublinks>();
                    BLL.EditorDB.BPCShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Returning ends the loop, yet the rows already buffered are still
                            // deleted after the read.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MPCShortSublinks();
                            BLL.EditorDB.BPCShortSublinks.ReaderToModel(_Reader, _Links);
                            //需获取计划名称和组名。否则有2次上传时，显示不对。
                            object respVal = null;
                            respVal = _Reader["PName"];
                            if (respVal != DBNull.Value)
                            {
                                _Links.PName = respVal.ToString();
                            }
                            respVal = _Reader["GName"];
                            if (respVal != DBNull.Value)
                            {
                                _Links.GName = respVal.ToString();
                            }
                            // No blockedUuids or SuccessIds check is made here; every row read is
                            // buffered.
                            _DataList.Add(_Links);
                            // When the buffer reaches FengWuDeleteCount rows, a copy is deleted
                            // synchronously and the buffer starts empty again; the rows left at
                            // the end of the read are deleted after it.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuDeleteCount)
                            {
                                // Copying before resetting the buffer means later rows never reach
                                // a list already passed to HandleDeleteResults.
                                List<MPCShortSublinks> _LinksDataList = new List<MPCShortSublinks>();
                                _LinksDataList.AddRange(_DataList);
                                // The delete runs synchronously between reads, so the reader stays
                                // open until it returns.
                                this.HandleDeleteResults(_LinksDataList);
                                _DataList = new List<MPCShortSublinks>();
                            }
                        }
                    });
                    // For example, with a FengWuDeleteCount of 25 and 60 rows, two chunks of 25 go
                    // out in the loop and 10 here; a count of zero or less never matches above, so
                    // all rows go here.
                    if (_DataList.Count > 0)
                    {
                        this.HandleDeleteResults(_DataList);
                    }
                };
                // The same call into getTaskAndOperate as in the add mode, with the delete
                // delegate.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors from this call are logged, not rethrown.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载PC端短链接数据匹配(疯五进行更新)
        /// </summary>
        private void UploadPCShortSublinks_LoadFromDataBase_FengWuUpdate(EUploadDataType _UploadDataType)
        {
            try
            {
                // Selects the same rows as the other modes and turns them into update chunks.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // A cancelled or complete task makes no query.
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_PCShortSublinks.UUID, taskUuid);
                    wheres.Add(where1);
                    // The buffer is created per call of the delegate, so chunks never span uuid
                    // lists.
                    var _DataList = new List<MPCShortSublinks>();
                    BLL.EditorDB.BPCShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Leaving early still lets the check after the read queue the rows
                            // already buffered.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MPCShortSublinks();
                            BLL.EditorDB.BPCShortSublinks.ReaderToModel(_Reader, _Links);
                            //需获取计划名称和组名。否则有2次上传时，显示不对。
                            object respVal = null;
                            respVal = _Reader["PName"];
                            if (respVal != DBNull.Value)
                            {
                                _Links.PName = respVal.ToString();
                            }
                            respVal = _Reader["GName"];
                            if (respVal != DBNull.Value)
                            {
                                _Links.GName = respVal.ToString();
                            }
                            // Ids are not replaced from SuccessIds in this mode; each row keeps
                            // PlanID and GroupID as stored.
                            _DataList.Add(_Links);
                            // Each chunk of FengWuUpdateCount rows, and the last partial one after
                            // the read, is queued as one async update task on uploadQueue.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuUpdateCount)
                            {
                                // The copy is what gets queued, so the buffer reset below does not
                                // affect it; HandleUpdateResults2 runs later through uploadQueue.
                                List<MPCShortSublinks> _LinksDataList = new List<MPCShortSublinks>();
                                _LinksDataList.AddRange(_DataList);
                                uploadQueue.AsynAddTask(HandleUpdateResults2, _LinksDataList);
                                _DataList = new List<MPCShortSublinks>();
                            }
                        }
                    });
                    // With a FengWuUpdateCount of 30 and 75 rows, two chunks of 30 were queued in
                    // the loop and this queues the last 15.
                    if (_DataList.Count > 0)
                    {
                        uploadQueue.AsynAddTask(HandleUpdateResults2, _DataList);
                    }
                };
                // getTaskAndOperate receives the data type and this update delegate.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors from getTaskAndOperate are logged and the method returns normally.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
