using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传选择：选中数据的类型与UUID，是否含账户，是否连同下级数据
    /// </summary>
    public class UploadSelectResult
    {
        public EDataType DataType { get; set; }

        public List<long> UuidList { get; set; } = new List<long>();

        public bool HasAccount { get; set; }

        public bool UploadSubset { get; set; }
    }
}
