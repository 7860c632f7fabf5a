using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Editor.Application.CustomControls
{
    /// <summary>
    /// 表格单元格：以文字显示行的一个字段（计划、组表格的各列单元格在此之上）
    /// </summary>
    public abstract class GridTextCell : UserControl
    {
        private readonly TextBlock mText = new TextBlock() { Padding = new Thickness(3, 0, 3, 0), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };

        protected GridTextCell(string aPath)
        {
            this.mText.SetBinding(TextBlock.TextProperty, new Binding(aPath) { Mode = BindingMode.OneWay });
            this.Content = this.mText;
        }

        /// <summary>
        /// 单元格宽度（"auto" 即随内容）
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double PropWidth
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double PropHeight
        {
            get { return this.Height; }
            set { this.Height = value; }
        }
    }

    /// <summary>标签列</summary>
    public class TagColorTemplate : GridTextCell { public TagColorTemplate() : base("Tag") { } }

    /// <summary>计划名称列</summary>
    public class PlanTextboxCell : GridTextCell { public PlanTextboxCell() : base("Name") { } }

    /// <summary>投放（在线状态）列</summary>
    public class CenterProgCell : GridTextCell { public CenterProgCell() : base("OnlineStatus") { } }

    /// <summary>暂停列</summary>
    public class CenterPlanPause : GridTextCell { public CenterPlanPause() : base("Pause") { } }

    /// <summary>预算列</summary>
    public class TextBoxBudgetCell : GridTextCell { public TextBoxBudgetCell() : base("Budget") { } }

    /// <summary>出价比例列</summary>
    public class CenterBidCell : GridTextCell { public CenterBidCell() : base("PriceRatio") { } }

    /// <summary>地域列</summary>
    public class CenterArea : GridTextCell { public CenterArea() : base("Regions") { } }

    /// <summary>搜索意图列</summary>
    public class PlanSearchWordCell : GridTextCell { public PlanSearchWordCell() : base("SearchIntention") { } }

    /// <summary>终端类型列</summary>
    public class PlanMobileCell : GridTextCell { public PlanMobileCell() : base("DeviceType") { } }

    /// <summary>时段列</summary>
    public class EditorTimeGridCell : GridTextCell
    {
        public EditorTimeGridCell() : base("Schedule") { }

        public double PropGridHeight
        {
            get { return this.Height; }
            set { this.Height = value; }
        }
    }
}
