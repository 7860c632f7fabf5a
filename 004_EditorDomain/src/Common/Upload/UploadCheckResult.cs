using System.Collections.Concurrent;
using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传前检查的结果：按上传数据类型与修改标记分组的待上传项
    /// </summary>
    public class UploadCheckResult
    {
        public ConcurrentDictionary<EUploadDataType, ConcurrentDictionary<ETagType, List<UploadCheckItem>>> Result { get; set; } = new ConcurrentDictionary<EUploadDataType, ConcurrentDictionary<ETagType, List<UploadCheckItem>>>();
    }
}
