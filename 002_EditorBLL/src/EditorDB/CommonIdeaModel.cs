namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 创意的 ID、标题、描述与所属计划、单元名称（报表补名称用）
    /// </summary>
    public class CommonIdeaModel
    {
        public long IdeaID { get; set; }

        public string IdeaTitle { get; set; }

        public string IdeaDes1 { get; set; }

        public string IdeaDes2 { get; set; }

        public string PlanName { get; set; }

        public string GroupName { get; set; }
    }
}
