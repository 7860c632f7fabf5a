using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 一种上传数据类型的检查进度汇总：通过、出错、忽略的条数（以 MyTools.CountIncrement(ref ...) 累加，故为字段）与出错项
    /// </summary>
    public class UploadCheckProgressResult
    {
        public EUploadDataType DataType { get; set; }

        public int SuccessCount;

        public int FailCount;

        public int IgnoreCount;

        public List<UploadCheckErrorItem> Errors { get; set; } = new List<UploadCheckErrorItem>();
    }
}
