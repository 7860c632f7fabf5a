/*
 * Loads mobile short sublink rows for an upload task from the local database and passes them on in
 * three modes. The add mode queues each row alone on uploadQueue for HandleAddResultsType17. It
 * skips rows whose plan or group uuid is in blockedUuids and fills server plan and group ids from
 * SuccessIds. The Ok mode buffers rows and deletes them synchronously through
 * HandleDeleteResultsType17 in chunks of FengWuDeleteCount. The FengWuUpdate mode queues chunks of
 * FengWuUpdateCount for RunSublinkUpload. Every mode gives getTaskAndOperate a delegate that reads
 * the rows for one uuid list, and all of them stop when taskCommand reports cancel or completion.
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
        /// 加载手机端短链接数据匹配
        /// </summary>
        private void UploadMobileShortSublinks_LoadFromDataBase(EUploadDataType _UploadDataType)
        {
            try
            {
                // The delegate selects only the sublinks whose UUID is in the given list, reading
                // under taskCommand.Key.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Exceptions in this delegate are logged and swallowed, so one failing uuid
                    // list does not raise out of the call.
                    try
                    {
                        // A cancelled or completed task returns before any query is made.
                        if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where1 = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_MobileShortSublinks.UUID, taskUuid);
                        wheres.Add(where1);
                        // Each row is processed inside the reader callback as soon as it is read;
                        // nothing is kept between rows.
                        BLL.EditorDB.BMobileShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // This return leaves only the reader callback; tasks already put
                                // on uploadQueue are not withdrawn.
                                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                                var _Links = new MMobileShortSublinks();
                                // The plan and group names below are read by column name from the
                                // same row, on top of what ReaderToModel fills.
                                BLL.EditorDB.BMobileShortSublinks.ReaderToModel(_Reader, _Links);
                                //需获取计划名称和组名。否则有2次上传时，显示不对。
                                object respVal = null;
                                respVal = _Reader["PName"];
                                // On DBNull the name keeps the value ReaderToModel gave it.
                                if (respVal != DBNull.Value)
                                {
                                    _Links.PName = respVal.ToString();
                                }
                                respVal = _Reader["GName"];
                                if (respVal != DBNull.Value)
                                {
                                    _Links.GName = respVal.ToString();
                                }

                                // A row whose plan or group uuid is in blockedUuids is not queued;
                                // it only advances currentIndex and reports progress, so the
                                // progress total still counts it.
                                if (blockedUuids.ContainsKey(_Links.PlanUUID) || blockedUuids.ContainsKey(_Links.GroupUUID))
                                {
                                    // currentIndex is passed by ref, so the counter shared by the
                                    // helper is the one changed.
                                    MyTools.CountIncrement(ref currentIndex);
                                    ReportProgressChanged(_UploadDataType);
                                }
                                else
                                {
                                    //检查服务器是否存在PlanUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.PlanUUID)) _Links.PlanID = SuccessIds[_Links.PlanUUID];
                                    //检查服务器是否存在GroupUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.GroupUUID)) _Links.GroupID = SuccessIds[_Links.GroupUUID];
                                    // Uuids with no entry in SuccessIds keep the
                                    // plan and group ids the row already had.
                                    uploadQueue.AsynAddTask(HandleAddResultsType17, new List<MMobileShortSublinks>() { _Links });
                                }
                            }

                        });
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the delegate end here, so getTaskAndOperate does not see
                        // them.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                };
                // getTaskAndOperate takes the data type and the delegate and decides which uuid
                // lists the delegate receives.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors from getTaskAndOperate are logged and the method returns normally.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载手机端短链接数据匹配(处理OK的数据)
        /// </summary>
        private void UploadMobileShortSublinks_LoadFromDataBase_Ok(EUploadDataType _UploadDataType)
        {
            try
            {
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // This delegate has no inner try block, so errors from the query or from
                    // HandleDeleteResultsType17 propagate out of it.
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_MobileShortSublinks.UUID, taskUuid);
                    wheres.Add(where1);
                    // The buffer belongs to one call of the delegate, so chunks never join rows
                    // from different uuid lists.
                    var _DataList = new List<MMobileShortSublinks>();
                    BLL.EditorDB.BMobileShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Leaving the loop here still lets the check after the read delete any
                            // rows already buffered.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MMobileShortSublinks();
                            BLL.EditorDB.BMobileShortSublinks.ReaderToModel(_Reader, _Links);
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
                            // Rows are buffered without any blockedUuids or SuccessIds check in
                            // this mode.
                            _DataList.Add(_Links);
                            // Deletion works in exact chunks of FengWuDeleteCount; for example
                            // with a count of 50 and 120 rows, two chunks of 50 are deleted here
                            // and the last 20 after the read.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuDeleteCount)
                            {
                                // The full chunk is copied and the buffer replaced, so the list
                                // being deleted is never changed by later rows.
                                List<MMobileShortSublinks> _LinksDataList = new List<MMobileShortSublinks>();
                                _LinksDataList.AddRange(_DataList);
                                // The delete happens synchronously between two Read calls, so the
                                // reader stays open while it runs.
                                this.HandleDeleteResultsType17(_LinksDataList);
                                _DataList = new List<MMobileShortSublinks>();
                            }
                        }
                    });
                    // A FengWuDeleteCount of zero or less never equals the buffer size after an
                    // add, so in that case all rows are deleted here in one call.
                    if (_DataList.Count > 0)
                    {
                        this.HandleDeleteResultsType17(_DataList);
                    }
                };
                // Only the delegate differs from the add mode; the call into getTaskAndOperate is
                // the same.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Exceptions from this call are logged, not rethrown.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载手机端短链接数据匹配(疯五进行更新)
        /// </summary>
        private void UploadMobileShortSublinks_LoadFromDataBase_FengWuUpdate(EUploadDataType _UploadDataType)
        {
            try
            {
                // Reads the same rows as the other modes and turns them into chunks for
                // RunSublinkUpload.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Nothing is read once taskCommand is cancelled or complete.
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_MobileShortSublinks.UUID, taskUuid);
                    wheres.Add(where1);
                    // One buffer per call of the delegate keeps each chunk within a single uuid
                    // list.
                    var _DataList = new List<MMobileShortSublinks>();
                    BLL.EditorDB.BMobileShortSublinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // A return here ends the read, but the buffered rows are still queued
                            // after it.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MMobileShortSublinks();
                            BLL.EditorDB.BMobileShortSublinks.ReaderToModel(_Reader, _Links);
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
                            // PlanID and GroupID are not looked up in SuccessIds in this mode;
                            // they stay as stored.
                            _DataList.Add(_Links);
                            // A full chunk is queued for async update and a new buffer is started;
                            // a last partial chunk is queued after the read.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuUpdateCount)
                            {
                                List<MMobileShortSublinks> _LinksDataList = new List<MMobileShortSublinks>();
                                _LinksDataList.AddRange(_DataList);
                                // The queued list is the copy, and RunSublinkUpload runs later
                                // through uploadQueue rather than during the read.
                                uploadQueue.AsynAddTask(RunSublinkUpload, _LinksDataList);
                                _DataList = new List<MMobileShortSublinks>();
                            }
                        }
                    });
                    // With a FengWuUpdateCount of 40 and 90 rows, two chunks of 40 were queued in
                    // the loop and this queues the last 10; an empty read queues nothing.
                    if (_DataList.Count > 0)
                    {
                        uploadQueue.AsynAddTask(RunSublinkUpload, _DataList);
                    }
                };
                // The data type and delegate go to getTaskAndOperate as in the other modes.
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
