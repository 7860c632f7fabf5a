namespace Editor.Application.Center
{
    /// <summary>
    /// 创意库 编辑器交互页面
    /// </summary>
    public partial class CenterIdea
    {
        /// <summary>
        /// 外部构造器
        /// </summary>
        public CenterIdea() { InitializeComponent(); }
    }
}
