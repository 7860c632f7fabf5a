using System.Windows.Controls;

namespace Editor.Application.CustomControls.JwButton
{
    /// <summary>
    /// 一排操作按钮的容器（内容为按钮面板；IsEnabled 同时启用或停用全部按钮）
    /// </summary>
    public class ListBoxButton : ContentControl
    {
    }
}
