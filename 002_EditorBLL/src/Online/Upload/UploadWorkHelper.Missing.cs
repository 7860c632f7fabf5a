using Editor.Domain.Common.Upload;
using Editor.Domain.Common;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System.Collections.Generic;
using System.Data.Common;
using System;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传操作类中各部分用到而未声明的成员（依调用处写出）
    /// </summary>
    public partial class UploadWorkHelper
    {
        /// <summary>
        /// 按一批任务UUID读库并处理（UploadWorkHelper.Load* 各加载方法的回调）
        /// </summary>
        private delegate void ExecuteSqlDataReader(List<long> taskUuid);

        /// <summary>
        /// 把检查结果中该数据类型各标记的UUID按 EditorConfig.TaskCount 分批交给回调（UploadWorkHelper.Load* 各加载方法的任务来源）
        /// </summary>
        private void getTaskAndOperate(EUploadDataType aType, ExecuteSqlDataReader aOperate)
        {
            if (!checkResult.Result.ContainsKey(aType) || checkResult.Result[aType] == null)
            {
                return;
            }
            List<long> uuids = new List<long>();
            foreach (var items in checkResult.Result[aType].Values)
            {
                foreach (UploadCheckItem item in items)
                {
                    uuids.Add(item.Uuid);
                }
            }
            foreach (List<long> batch in TaskSplitHelper<long>.SplitCollectionsByPer(uuids, EditorConfig.TaskCount))
            {
                if (taskCommand.IsCancel || taskCommand.IsComplate)
                {
                    return;
                }
                aOperate(batch);
            }
        }

        /// <summary>
        /// 在共用连接上建命令时的锁（.9 的批量删除）
        /// </summary>
        private readonly object objCommand = new object();

        /// <summary>
        /// 短导航删除：读出的行（.10/.13 的另一半）
        /// </summary>
        private sealed partial class FengWuDeleteReader
        {
            public List<MShortGuides> _DataList;
            public UploadWorkHelper Helper;
        }

        /// <summary>
        /// 按任务删除预上传行所用的连接（.16 的另一半）
        /// </summary>
        private sealed partial class ConnectionHolder
        {
            public DbConnection aConn;
        }

        /// <summary>
        /// 读出扩展广告行，满一批交给处理方法（与 ListsDeleteBatcher、GuidesAsyncState 相同的做法）
        /// </summary>
        private abstract class FengWuRowBatch<T> where T : new()
        {
            public List<T> _DataList;
            public UploadWorkHelper Helper;

            protected void Buffer(DbDataReader aReader, Action<DbDataReader, T> aToModel, int aBatchCount, Action<List<T>> aFlush)
            {
                while (aReader.Read())
                {
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    T model = new T();
                    aToModel(aReader, model);
                    _DataList.Add(model);
                    if (_DataList.Count == aBatchCount)
                    {
                        List<T> temp = new List<T>();
                        temp.AddRange(_DataList);
                        aFlush(temp);
                        _DataList = new List<T>();
                    }
                }
            }
        }

        private sealed class LinkBatchDeleteContext : FengWuRowBatch<MLinks>
        {
            internal void BufferAndDeleteLinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BLinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuDeleteCount, l => Helper.ProcessLinkDelete(l));
            }
        }

        private sealed class LinkBatchUpdateContext : FengWuRowBatch<MLinks>
        {
            internal void BufferAndUpdateLinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BLinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuUpdateCount, l => Helper.uploadQueue.AsynAddTask(Helper.ProcessLinkUpdate, l));
            }
        }

        private sealed class PcShortSublinkBatchDeleteContext : FengWuRowBatch<MPCShortSublinks>
        {
            internal void BufferAndDeletePcShortSublinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BPCShortSublinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuDeleteCount, l => Helper.HandleDeleteResults(l));
            }
        }

        private sealed class PcShortSublinkBatchUpdateContext : FengWuRowBatch<MPCShortSublinks>
        {
            internal void BufferAndUpdatePcShortSublinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BPCShortSublinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuUpdateCount, l => Helper.uploadQueue.AsynAddTask(Helper.HandleUpdateResults2, l));
            }
        }

        private sealed class MobileShortSublinkBatchDeleteContext : FengWuRowBatch<MMobileShortSublinks>
        {
            internal void BufferAndDeleteMobileShortSublinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BMobileShortSublinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuDeleteCount, l => Helper.HandleDeleteResultsType17(l));
            }
        }

        private sealed class MobileShortSublinkBatchUpdateContext : FengWuRowBatch<MMobileShortSublinks>
        {
            internal void BufferAndUpdateMobileShortSublinks(DbDataReader aReader)
            {
                Buffer(aReader, (r, m) => BMobileShortSublinks.ReaderToModel(r, m), OnlineConfig.Upload.FengWuUpdateCount, l => Helper.uploadQueue.AsynAddTask(Helper.RunSublinkUpload, l));
            }
        }

        /// <summary>
        /// 短引导新增：按UUID读出本地行，换上本次上传得到的计划、推广组线上ID，交给上传队列
        /// </summary>
        private sealed class ShortGuideQueryContext
        {
            public EUploadDataType _UploadDataType;
            public UploadWorkHelper Helper;

            internal void QueryShortGuides(List<long> aUUIDs)
            {
                try
                {
                    if (Helper.taskCommand.IsCancel || Helper.taskCommand.IsComplate)
                    {
                        return;
                    }
                    DBHelper _DBHelper = new DBHelper(Helper.taskCommand.Key);
                    List<SqlWhere> _Wheres = new List<SqlWhere>() { DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, aUUIDs) };
                    List<MShortGuides> _DataList = new List<MShortGuides>();
                    using (DbCommand _Comm = DalFactory.EditorDB.ShortGuides.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null))
                    using (DbDataReader _Reader = DalFactory.EditorDB.ShortGuides.ExecuteReader(_Comm))
                    {
                        while (_Reader.Read())
                        {
                            MShortGuides _Model = new MShortGuides();
                            BShortGuides.ReaderToModel(_Reader, _Model);
                            if (Helper.blockedUuids.ContainsKey(_Model.PlanUUID) || Helper.blockedUuids.ContainsKey(_Model.GroupUUID))
                            {
                                MyTools.CountIncrement(ref Helper.currentIndex);
                                Helper.ReportProgressChanged(_UploadDataType);
                                continue;
                            }
                            if (Helper.SuccessIds.ContainsKey(_Model.PlanUUID))
                            {
                                _Model.PlanID = Helper.SuccessIds[_Model.PlanUUID];
                            }
                            if (Helper.SuccessIds.ContainsKey(_Model.GroupUUID))
                            {
                                _Model.GroupID = Helper.SuccessIds[_Model.GroupUUID];
                            }
                            _DataList.Add(_Model);
                        }
                    }
                    if (_DataList.Count > 0)
                    {
                        Helper.uploadQueue.AsynAddTask(Helper.ApplyGuideAddResult, _DataList);
                    }
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                }
            }
        }
    
    }
}
