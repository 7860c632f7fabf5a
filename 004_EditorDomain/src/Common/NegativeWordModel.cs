using System.Collections.Generic;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 否定词与精确否定词编辑；词以账户词库 JW_NegativeWord 的 ID 表示
    /// </summary>
    public class NegativeWordModel
    {
        /// <summary>
        /// 否定词的编辑方式：替换（Replace）或统一增删（Common）
        /// </summary>
        public PlanEditType EditType { get; set; }

        /// <summary>
        /// 精确否定词的编辑方式
        /// </summary>
        public PlanEditType ExactEditType { get; set; }

        /// <summary>
        /// 替换成的否定词
        /// </summary>
        public List<long> ReplaceNegative { get; set; }

        /// <summary>
        /// 替换成的精确否定词
        /// </summary>
        public List<long> ReplaceExactNegative { get; set; }

        /// <summary>
        /// 统一增加的否定词
        /// </summary>
        public List<long> CommonNegativeAdd { get; set; }

        /// <summary>
        /// 统一删除的否定词
        /// </summary>
        public List<long> CommonNegativeDelete { get; set; }

        /// <summary>
        /// 统一增加的精确否定词
        /// </summary>
        public List<long> CommonExactNegativeAdd { get; set; }

        /// <summary>
        /// 统一删除的精确否定词
        /// </summary>
        public List<long> CommonExactNegativeDelete { get; set; }

        /// <summary>
        /// 逐条编辑的行（UUID）
        /// </summary>
        public List<long> TaskList { get; set; }
    }
}
