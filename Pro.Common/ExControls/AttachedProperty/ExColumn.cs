using System.Windows;

namespace Pro.ExControls.AttachedProperty
{
    /// <summary>
    /// 表格列附加属性
    /// </summary>
    public static class ExColumn
    {
        /// <summary>
        /// 列是否可在列设置中显示/隐藏（未设置为 false）
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.RegisterAttached("Visible", typeof(bool), typeof(ExColumn), new PropertyMetadata(false));

        public static bool GetVisible(DependencyObject aColumn)
        {
            return (bool)aColumn.GetValue(VisibleProperty);
        }

        public static void SetVisible(DependencyObject aColumn, bool aValue)
        {
            aColumn.SetValue(VisibleProperty, aValue);
        }
    }
}
