using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 一次上传调用的结果：成功项与失败项
    /// </summary>
    public class UploadDataResult
    {
        public EUploadDataType UploadDataType { get; set; }

        public List<UploadWorkSuccessItem> SuccessItems { get; set; } = new List<UploadWorkSuccessItem>();

        public List<UploadWorkErrorItem> ErrorItems { get; set; } = new List<UploadWorkErrorItem>();

        public UploadDataResult(EUploadDataType aUploadDataType)
        {
            this.UploadDataType = aUploadDataType;
        }
    }

    /// <summary>
    /// 上传成功项：本地UUID与线上ID
    /// </summary>
    public class UploadWorkSuccessItem
    {
        public long UUID { get; set; }

        public long ID { get; set; }

        public long PlanUUID { get; set; }

        public long PlanID { get; set; }

        public long GroupUUID { get; set; }

        public long GroupID { get; set; }
    }

    /// <summary>
    /// 上传失败项
    /// </summary>
    public class UploadWorkErrorItem
    {
        public long Uuid { get; set; }

        public long Code { get; set; }

        public string DataType { get; set; }

        public string Name { get; set; }

        public string Desc { get; set; }
    }

    /// <summary>
    /// 待保存的上传结果
    /// </summary>
    public class UploadSaveItem
    {
        public EUploadDataType UploadDataType { get; set; }

        public ETagType TagType { get; set; }

        public List<UploadWorkSuccessItem> Items { get; set; }
    }
}
