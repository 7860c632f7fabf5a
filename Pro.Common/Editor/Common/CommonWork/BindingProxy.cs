using System.Windows;

namespace Editor.Common.CommonWork
{
    /// <summary>
    /// 绑定代理：让不在可视树中的元素（如 ContextMenu）取到数据上下文
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// 代理的数据
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        /// <summary>
        /// 代理的数据
        /// </summary>
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }
    }
}
