using System.Windows.Data;

namespace Pro.ExControls.ValueConverters
{
    /// <summary>
    /// 可空绑定：按路径绑定，源值为 null 时复选框显示不定状态
    /// </summary>
    public class NullableBinding : Binding
    {
        public NullableBinding(string aPath) : base(aPath)
        {
        }
    }
}
