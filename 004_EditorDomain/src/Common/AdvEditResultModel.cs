using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 按条件批量编辑的返回：代码（0 完成，2 输入不全）、说明文字、改动所在的单元
    /// </summary>
    public class advEditResultModel
    {
        public advEditResultModel(int aCode, string aMessage, List<long> aParentUuids = null)
        {
            this.Code = aCode;
            this.Message = aMessage;
            this.ParentUuids = aParentUuids ?? new List<long>();
        }

        public int Code { get; private set; }

        public string Message { get; private set; }

        public List<long> ParentUuids { get; private set; }
    }
}
