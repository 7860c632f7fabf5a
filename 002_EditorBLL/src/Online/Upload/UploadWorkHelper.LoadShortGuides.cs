/*
 * Loads short guide rows for an upload task and queues each one alone on uploadQueue for
 * ApplyGuideAddResult. A row whose plan or group uuid is in blockedUuids is not queued; it only
 * advances currentIndex and reports progress. The reader delegate filters by the uuid list it
 * receives and is passed with the data type to getTaskAndOperate, and taskCommand's cancel and
 * complete flags are checked before the query and before every row.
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
        /// 加载短降落页数据
        /// </summary>
        private void UploadShortGuides_LoadFromDataBase(EUploadDataType _UploadDataType)
        {
            try
            {
                ExecuteSqlDataReader getdatareaderfun = delegate(List<long> taskUuid)
                {
                    // Errors inside the delegate are logged and swallowed, so one failing uuid
                    // list does not raise out of it.
                    try
                    {
                        if (taskCommand.IsCancel || taskCommand.IsComplate) return;

                        List<SqlWhere> wheres = new List<SqlWhere>();
                        SqlWhere where1 = DalFactory.EditorDB.ShortGuides.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, Domain.EditorDB.JW_ShortGuides.UUID, taskUuid);
                        wheres.Add(where1);
                        BLL.EditorDB.BShortGuides.GetDataReaderUnion(taskCommand.Key, wheres, null, null, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // Returning here ends only the reader callback; guides already
                                // queued stay on uploadQueue.
                                if (taskCommand.IsCancel || taskCommand.IsComplate) return;
                                var _ShortGuides = new MShortGuides();
                                // Unlike the link loaders, no PName or GName columns are read
                                // here; the model holds only what ReaderToModel fills.
                                BLL.EditorDB.BShortGuides.ReaderToModel(_Reader, _ShortGuides);

                                // Skipped guides still count toward progress, so the reported
                                // total covers every row read.
                                if (blockedUuids.ContainsKey(_ShortGuides.PlanUUID) || blockedUuids.ContainsKey(_ShortGuides.GroupUUID))
                                {
                                    MyTools.CountIncrement(ref currentIndex);
                                    ReportProgressChanged(_UploadDataType);
                                }
                                else
                                {
                                    //检查服务器是否存在PlanUUID对应的数据
                                    if (SuccessIds.ContainsKey(_ShortGuides.PlanUUID)) _ShortGuides.PlanID = SuccessIds[_ShortGuides.PlanUUID];
                                    //检查服务器是否存在GroupUUID对应的数据
                                    if (SuccessIds.ContainsKey(_ShortGuides.GroupUUID)) _ShortGuides.GroupID = SuccessIds[_ShortGuides.GroupUUID];
                                    // Plan and group server ids come from
                                    // SuccessIds when present; each row is queued
                                    // alone.
                                    uploadQueue.AsynAddTask(ApplyGuideAddResult, new List<MShortGuides>() { _ShortGuides });
                                }
                            }

                        });
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                };
                // getTaskAndOperate decides which uuid lists reach the delegate.
                getTaskAndOperate(_UploadDataType, getdatareaderfun);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
