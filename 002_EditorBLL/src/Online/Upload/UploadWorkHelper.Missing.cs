using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传操作类中各部分用到而未声明的成员（依调用处写出）
    /// </summary>
    public partial class UploadWorkHelper
    {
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
    }
}
