/*
 * Loads link rows for an upload task from the local database and passes them on in one of three
 * modes. In the add mode, each row whose plan or group uuid is not in blockedUuids gets server ids
 * from SuccessIds and is queued alone on uploadQueue for ProcessLinkAdd. The Ok mode buffers rows
 * and hands them synchronously to ProcessLinkDelete in chunks. The FengWuUpdate mode buffers rows
 * the same way but queues each chunk for ProcessLinkUpdate. Each mode builds a reader delegate
 * over a list of uuids, hands it with the data type to getTaskAndOperate, and checks taskCommand
 * for cancel or completion before the query and before each row.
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
        /// 加载链接数据匹配
        /// </summary>
        private void UploadLinks_LoadFromDataBase(EUploadDataType _UploadDataType)
        {
            try
            {
                // The delegate receives one list of uuids and selects only the links whose UUID is
                // in that list, reading them under the task key from taskCommand.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Errors inside the delegate are logged here and not rethrown, so a failing
                    // uuid list ends only this call of the delegate.
                    try
                    {
                        // A cancelled or finished task skips the query for this uuid list
                        // entirely.
                        if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where1 = DalFactory.EditorDB.Links.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_Links.UUID, taskUuid);
                        wheres.Add(where1);
                        // In this mode rows are handled one at a time inside the reader callback
                        // while the reader is open; nothing is buffered.
                        BLL.EditorDB.BLinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // Returning here ends only the reader callback; rows already
                                // queued on uploadQueue stay queued.
                                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                                var _Links = new MLinks();
                                // ReaderToModel fills the model from the current row; the plan and
                                // group names are read separately below as extra columns of this
                                // query.
                                BLL.EditorDB.BLinks.ReaderToModel(_Reader, _Links);
                                //需获取计划名称和组名。否则有2次上传时，显示不对。
                                object respVal = null;
                                respVal = _Reader["PName"];
                                // A DBNull column leaves PName as ReaderToModel set it, and the
                                // same holds for GName below.
                                if (respVal != DBNull.Value)
                                {
                                    _Links.PName = respVal.ToString();
                                }
                                respVal = _Reader["GName"];
                                if (respVal != DBNull.Value)
                                {
                                    _Links.GName = respVal.ToString();
                                }

                                // A record whose plan or group uuid is in blockedUuids is
                                // not uploaded; it is only counted, so progress still reaches the
                                // total.
                                if (blockedUuids.ContainsKey(_Links.PlanUUID) || blockedUuids.ContainsKey(_Links.GroupUUID))
                                {
                                    // currentIndex is passed by ref, so the helper's shared
                                    // counter itself is changed before ReportProgressChanged
                                    // reports for this data type.
                                    MyTools.CountIncrement(ref currentIndex);
                                    ReportProgressChanged(_UploadDataType);
                                }
                                else
                                {
                                    //检查服务器是否存在PlanUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.PlanUUID)) _Links.PlanID = SuccessIds[_Links.PlanUUID];
                                    //检查服务器是否存在GroupUUID对应的数据
                                    if (SuccessIds.ContainsKey(_Links.GroupUUID)) _Links.GroupID = SuccessIds[_Links.GroupUUID];
                                    // Each link is queued on its own as a one-item list; a uuid
                                    // missing from SuccessIds leaves PlanID or
                                    // GroupID unchanged.
                                    uploadQueue.AsynAddTask(ProcessLinkAdd, new List<MLinks>() { _Links });
                                }
                            }

                        });
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                };
                // getTaskAndOperate receives the data type together with the delegate; which uuid
                // lists reach the delegate is decided there.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors raised by getTaskAndOperate itself are logged and the method returns
                // normally.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载链接数据匹配(处理OK的数据)
        /// </summary>
        private void UploadLinks_LoadFromDataBase_Ok(EUploadDataType _UploadDataType)
        {
            try
            {
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Unlike the add mode, this delegate has no try block of its own, so an
                    // exception from the query or from ProcessLinkDelete leaves the delegate.
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.Links.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_Links.UUID, taskUuid);
                    wheres.Add(where1);
                    // The buffer is created on each call of the delegate, so a chunk never mixes
                    // rows from two uuid lists.
                    var _DataList = new List<MLinks>();
                    BLL.EditorDB.BLinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Returning here ends only the read loop; rows already in _DataList
                            // are still deleted by the check after the read.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MLinks();
                            BLL.EditorDB.BLinks.ReaderToModel(_Reader, _Links);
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
                            // This mode consults neither blockedUuids nor SuccessIds, so every row
                            // read is buffered with the ids it had in the database.
                            _DataList.Add(_Links);
                            // Deletion runs synchronously in chunks of exactly FengWuDeleteCount;
                            // for example with a count of 100 and 250 rows, two chunks of 100 are
                            // handed over here and the last 50 after the read.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuDeleteCount)
                            {
                                // The chunk is copied into a new list and the buffer is then
                                // replaced, so later rows never change the list given to
                                // ProcessLinkDelete.
                                List<MLinks> _LinksDataList = new List<MLinks>();
                                _LinksDataList.AddRange(_DataList);
                                // The delete runs on the reading thread before the next Read, so
                                // the reader stays open while each chunk is deleted.
                                this.ProcessLinkDelete(_LinksDataList);
                                _DataList = new List<MLinks>();
                            }
                        }
                    });
                    // Because the test above is equality after each add, a FengWuDeleteCount of
                    // zero or less never matches and every row of the uuid list arrives here in
                    // one call; no rows means no call.
                    if (_DataList.Count > 0)
                    {
                        this.ProcessLinkDelete(_DataList);
                    }
                };
                // The same getTaskAndOperate entry is used as in the add mode; only the delegate
                // differs.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 加载链接数据匹配(疯五进行更新)
        /// </summary>
        private void UploadLinks_LoadFromDataBase_FengWuUpdate(EUploadDataType _UploadDataType)
        {
            try
            {
                // The query matches the other modes; here the rows become chunks for
                // ProcessLinkUpdate.
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                    List<SqlWhere> wheres = new List<SqlWhere>();
                    SqlWhere where1 = DalFactory.EditorDB.Links.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_Links.UUID, taskUuid);
                    wheres.Add(where1);
                    // A fresh buffer for each uuid list keeps chunks from spanning two calls of
                    // the delegate.
                    var _DataList = new List<MLinks>();
                    BLL.EditorDB.BLinks.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Returning here leaves the loop early, but rows already buffered are
                            // still queued by the check after the read.
                            if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                            var _Links = new MLinks();
                            BLL.EditorDB.BLinks.ReaderToModel(_Reader, _Links);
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
                            // No SuccessIds lookup is done here, so PlanID and GroupID stay as
                            // read from the row.
                            _DataList.Add(_Links);
                            // Chunk size comes from FengWuUpdateCount, which is configured apart
                            // from the delete size; a last partial chunk is queued after the read.
                            if (_DataList.Count == Domain.Config.OnlineConfig.Upload.FengWuUpdateCount)
                            {
                                List<MLinks> _LinksDataList = new List<MLinks>();
                                _LinksDataList.AddRange(_DataList);
                                // AsynAddTask gets the copy, so resetting the buffer below cannot
                                // touch a chunk already queued; the update runs later through
                                // uploadQueue, not during the read.
                                uploadQueue.AsynAddTask(ProcessLinkUpdate, _LinksDataList);
                                _DataList = new List<MLinks>();
                            }
                        }
                    });
                    // With a FengWuUpdateCount of 100 and 230 rows, two chunks of 100 were queued
                    // in the loop and this queues the last 30; zero rows queue nothing.
                    if (_DataList.Count > 0)
                    {
                        uploadQueue.AsynAddTask(ProcessLinkUpdate, _DataList);
                    }
                };
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                // Errors from getTaskAndOperate, including any the delegate lets through to it,
                // are logged here and not rethrown.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
