namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元的计划、单元 ID 与名称（报表补名称用）
    /// </summary>
    public class CommonGroupModel
    {
        public long PlanID { get; set; }

        public long GroupID { get; set; }

        public string PlanName { get; set; }

        public string GroupName { get; set; }
    }
}
