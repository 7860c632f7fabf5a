using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pro.EditorQH360Enterprise.Common
{
    /// <summary>
    /// 在控件右上角显示 "新" 标记（按名称记录，同名只显示一个）
    /// </summary>
    public static class AdornerManager
    {
        private static readonly Dictionary<string, Adorner> mAdorners = new Dictionary<string, Adorner>();

        public static void ShowNewAdorner(string aName, UIElement aElement)
        {
            if (aElement == null || mAdorners.ContainsKey(aName))
                return;
            AdornerLayer _Layer = AdornerLayer.GetAdornerLayer(aElement);
            if (_Layer == null)
                return;
            NewAdorner _Adorner = new NewAdorner(aElement);
            _Layer.Add(_Adorner);
            mAdorners[aName] = _Adorner;
        }

        public static void HideNewAdorner(string aName, UIElement aElement)
        {
            Adorner _Adorner;
            if (!mAdorners.TryGetValue(aName, out _Adorner))
                return;
            mAdorners.Remove(aName);
            AdornerLayer _Layer = AdornerLayer.GetAdornerLayer(aElement ?? _Adorner.AdornedElement);
            if (_Layer != null)
                _Layer.Remove(_Adorner);
        }

        private class NewAdorner : Adorner
        {
            public NewAdorner(UIElement aElement) : base(aElement)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext aContext)
            {
                aContext.DrawEllipse(Brushes.Red, null, new Point(AdornedElement.RenderSize.Width - 4, 4), 4, 4);
            }
        }
    }
}
