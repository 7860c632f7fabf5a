using System.Text.Json.Serialization;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 计划投放时段：一周中的一天（1-7）及其24个小时的投放标记（计划 Schedule 列的 JSON 项）
    /// </summary>
    public class PlanScheduleModel
    {
        public int week { get; set; }

        public int[] hour { get; set; }

        // 以下三项只用于 BPlan.GetSchedule 的结果，为空时不写出，计划 Schedule 列的形式不变
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? ScheduleType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public int? BaseScheduleType { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public object Schedule { get; set; }
    }
}
