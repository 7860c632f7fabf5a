namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 计划投放时段：一周中的一天（1-7）及其24个小时的投放标记（计划 Schedule 列的 JSON 项）
    /// </summary>
    public class PlanScheduleModel
    {
        public int week { get; set; }

        public int[] hour { get; set; }
    }
}
