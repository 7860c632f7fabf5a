using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 计划投放地域编辑
    /// </summary>
    public class PlanRegionEditModel
    {
        /// <summary>
        /// 编辑方式：追加（Append）或替换（Replace）
        /// </summary>
        public PlanEditType EditType { get; set; }

        /// <summary>
        /// 替换成的地域（计划地域列的文本）
        /// </summary>
        public string ReplaceRegion { get; set; }

        /// <summary>
        /// 追加的地域（计划地域列的文本）
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// 统一编辑的计划（UUID 列表的文本，见 SelectFactory）
        /// </summary>
        public string CommonPlanAll { get; set; }

        /// <summary>
        /// 统一编辑：增加的地域代码
        /// </summary>
        public List<long> CommonRegionAdd { get; set; }

        /// <summary>
        /// 统一编辑：去掉的地域代码
        /// </summary>
        public List<long> CommonRegionDelete { get; set; }
    }
}
