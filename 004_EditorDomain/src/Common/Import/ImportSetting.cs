namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入选项：重复数据的处理、描述2的处理、凤舞的处理
    /// </summary>
    public class ImportSetting
    {
        public ImportOperat ImportOpt { get; set; }

        public Desc2Operat Desc2Opt { get; set; }

        public FengwuOperat FengwuOpt { get; set; }
    }
}
