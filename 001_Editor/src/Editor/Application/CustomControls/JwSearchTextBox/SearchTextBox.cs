using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Editor.Application.CustomControls.JwSearchTextBox
{
    /// <summary>
    /// 搜索框：文字变化或回车时以文字通知
    /// </summary>
    public class SearchTextBox : TextBox
    {
        /// <summary>
        /// 搜索（框中的文字）
        /// </summary>
        public Action<string> SearchEvent;

        public SearchTextBox()
        {
            this.TextChanged += (aSender, aArgs) => this.SearchEvent?.Invoke(this.Text);
            this.KeyDown += (aSender, aArgs) =>
            {
                if (aArgs.Key == Key.Enter)
                {
                    this.SearchEvent?.Invoke(this.Text);
                }
            };
        }

        /// <summary>
        /// 去掉首尾空白的文字
        /// </summary>
        public string GetSearchTextTrim()
        {
            return (this.Text ?? string.Empty).Trim();
        }
    }
}
