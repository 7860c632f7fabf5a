using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace Pro.ExControls.UserControls
{
    /// <summary>
    /// 记录数：显示“选中数/总数”
    /// </summary>
    public class RecordCount : UserControl
    {
        #region 属性
        /// <summary>
        /// 选中数文本
        /// </summary>
        public static readonly DependencyProperty SelectedCountTextStrProperty =
            DependencyProperty.Register("SelectedCountTextStr", typeof(string), typeof(RecordCount), new PropertyMetadata("0"));

        /// <summary>
        /// 选中数文本
        /// </summary>
        public string SelectedCountTextStr
        {
            get { return (string)GetValue(SelectedCountTextStrProperty); }
            set { SetValue(SelectedCountTextStrProperty, value); }
        }

        /// <summary>
        /// 总数文本
        /// </summary>
        public static readonly DependencyProperty RecordCountTextStrProperty =
            DependencyProperty.Register("RecordCountTextStr", typeof(string), typeof(RecordCount), new PropertyMetadata("0"));

        /// <summary>
        /// 总数文本
        /// </summary>
        public string RecordCountTextStr
        {
            get { return (string)GetValue(RecordCountTextStrProperty); }
            set { SetValue(RecordCountTextStrProperty, value); }
        }

        /// <summary>
        /// 刻度（逗号分隔，供样式模板使用）
        /// </summary>
        public static readonly DependencyProperty ScalesProperty =
            DependencyProperty.Register("Scales", typeof(string), typeof(RecordCount), new PropertyMetadata(null));

        /// <summary>
        /// 刻度（逗号分隔，供样式模板使用）
        /// </summary>
        public string Scales
        {
            get { return (string)GetValue(ScalesProperty); }
            set { SetValue(ScalesProperty, value); }
        }

        /// <summary>
        /// 左侧数（供样式模板使用）
        /// </summary>
        public static readonly DependencyProperty LeftCountProperty =
            DependencyProperty.Register("LeftCount", typeof(object), typeof(RecordCount), new PropertyMetadata(null));

        /// <summary>
        /// 左侧数（供样式模板使用）
        /// </summary>
        public object LeftCount
        {
            get { return GetValue(LeftCountProperty); }
            set { SetValue(LeftCountProperty, value); }
        }

        /// <summary>
        /// 右侧数（供样式模板使用）
        /// </summary>
        public static readonly DependencyProperty RightCountProperty =
            DependencyProperty.Register("RightCount", typeof(object), typeof(RecordCount), new PropertyMetadata(null));

        /// <summary>
        /// 右侧数（供样式模板使用）
        /// </summary>
        public object RightCount
        {
            get { return GetValue(RightCountProperty); }
            set { SetValue(RightCountProperty, value); }
        }

        /// <summary>
        /// 数据源（供样式模板使用）
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(RecordCount), new PropertyMetadata(null));

        /// <summary>
        /// 数据源（供样式模板使用）
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 构造函数
        /// </summary>
        public RecordCount()
        {
            Run _Selected = new Run();
            _Selected.SetBinding(Run.TextProperty, new Binding("SelectedCountTextStr") { Source = this });
            Run _Total = new Run();
            _Total.SetBinding(Run.TextProperty, new Binding("RecordCountTextStr") { Source = this });

            TextBlock _Text = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            _Text.Inlines.Add(_Selected);
            _Text.Inlines.Add(new Run("/"));
            _Text.Inlines.Add(_Total);
            Content = _Text;
        }
        #endregion
    }
}
