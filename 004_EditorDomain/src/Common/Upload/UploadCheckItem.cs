namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 通过检查的一条待上传数据：本身及所属推广组、计划的UUID
    /// </summary>
    public class UploadCheckItem
    {
        public long Uuid { get; set; }

        public long GroupUuid { get; set; }

        public long PlanUuid { get; set; }
    }
}
