using System.Collections.Generic;
using Editor.Domain.EditorDB;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 计划投放时段编辑
    /// </summary>
    public class ScheduleEditModel
    {
        /// <summary>
        /// 编辑方式：全部替换（All）、清空（Clear）、统一增删（Common）
        /// </summary>
        public PlanEditType EditType { get; set; }

        /// <summary>
        /// 替换成的投放时段
        /// </summary>
        public List<PlanScheduleModel> ReplaceSchedule { get; set; }

        /// <summary>
        /// 统一增加的投放时段
        /// </summary>
        public List<PlanScheduleModel> CommonScheduleAdd { get; set; }

        /// <summary>
        /// 统一删除的投放时段
        /// </summary>
        public List<PlanScheduleModel> CommonScheduleDelete { get; set; }
    }
}
