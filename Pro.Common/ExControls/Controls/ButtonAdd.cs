using System.Windows.Controls;

namespace Pro.ExControls.Controls
{
    /// <summary>
    /// 添加按钮
    /// </summary>
    public class ButtonAdd : Button
    {
        public ButtonAdd()
        {
            Content = "+";
        }
    }
}
