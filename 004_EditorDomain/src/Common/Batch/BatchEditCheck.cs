using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Batch
{
    /// <summary>
    /// 批量编辑（按行文本）选择的内容
    /// </summary>
    public class BatchEditSelectInfo
    {
        /// <summary>
        /// 编辑的数据类型（组、关键词、创意）
        /// </summary>
        public EDataType DataType { get; set; }

        /// <summary>
        /// 按所选对象或按所含内容
        /// </summary>
        public EBatchEditSelectType BatchType { get; set; }

        /// <summary>
        /// 输入的各行文本
        /// </summary>
        public string[] Document { get; set; }

        /// <summary>
        /// 替换父节点下原有的数据（否则追加）
        /// </summary>
        public bool Replace { get; set; }

        /// <summary>
        /// 所选父节点的 UUID
        /// </summary>
        public List<long> SelectParent { get; set; }
    }

    /// <summary>
    /// 批量编辑检测出的一行
    /// </summary>
    public class BatchEditCheckItem
    {
        /// <summary>
        /// 行的处理方式（新增、更新、错误……）
        /// </summary>
        public EBatchDataType DataType { get; set; }

        /// <summary>
        /// 在输入文本中的行号
        /// </summary>
        public int Line { get; set; }

        /// <summary>
        /// 行的 UUID
        /// </summary>
        public long ItemIndex { get; set; }

        /// <summary>
        /// 所属计划的 UUID
        /// </summary>
        public long PlanUuid { get; set; }

        /// <summary>
        /// 所属组的 UUID
        /// </summary>
        public long GroupUuid { get; set; }

        /// <summary>
        /// 错误说明
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 批量编辑的检测结果
    /// </summary>
    public class BatchEditCheckResult
    {
        /// <summary>
        /// 检测是否完成
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 各处理方式的行
        /// </summary>
        public Dictionary<EBatchDataType, List<BatchEditCheckItem>> DicCheckItem { get; set; }

        /// <summary>
        /// 计划名（按计划 UUID）
        /// </summary>
        public Dictionary<long, string> DicPlanName { get; set; }

        /// <summary>
        /// 组名（按组 UUID）
        /// </summary>
        public Dictionary<long, string> DicGroupName { get; set; }

        /// <summary>
        /// 计划 ID（按计划 UUID）
        /// </summary>
        public Dictionary<long, long> DicPlanUuid { get; set; }

        /// <summary>
        /// 组 ID（按组 UUID）
        /// </summary>
        public Dictionary<long, long> DicGroupUuid { get; set; }

        /// <summary>
        /// 检测时选择的内容
        /// </summary>
        public BatchEditSelectInfo SelectInfo { get; set; }
    }
}
