/*
 * Displays one legal-service product as a card and handles its buy and advice buttons. Each Set*
 * dependency property has a change callback that copies its value into a named element of the XAML
 * layout, so assigning a property is how text and images reach the screen. On Loaded the control
 * looks up its ProductType in MianManager.GoodsLegals and passes the found Goods_Legal's name,
 * description and price through those properties. Both button handlers map ProductType to a
 * tracking label and report a click. The buy handler then opens a modal PayLegalWindow, and the
 * advice handler calls OpenFileHelper.OpenLegalQQ. Failures in either path are logged rather than
 * thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Manager;
using Pro.EditorQH360Enterprise.Module;
using Pro.EditorQH360Enterprise.Module.LegalModule;

namespace Pro.EditorQH360Enterprise.Controls
{
    public partial class LegalServicelItem : UserControl
    {
        #region Public properties.
        /// <summary>
        /// The three text properties default to an empty string. WPF runs a change callback only
        /// when the new value differs from the current one, so assigning "" to a fresh control
        /// skips the callback and the matching TextBlock keeps whatever text the XAML gave it.
        /// </summary>
        public static readonly DependencyProperty SetTitleProperty =
            DependencyProperty.Register("SetTitle", typeof(string), typeof(LegalServicelItem), 
            new PropertyMetadata("", OnSetTitleChanged));
        public static readonly DependencyProperty SetExplainProperty =
            DependencyProperty.Register("SetExplain", typeof(string), typeof(LegalServicelItem), 
            new PropertyMetadata("", OnSetExplainChanged));
        public static readonly DependencyProperty SetPriceProperty =
            DependencyProperty.Register("SetPrice", typeof(string), typeof(LegalServicelItem),
            new PropertyMetadata("", OnSetPriceChanged));
        /// <summary>
        /// These three identifier fields are private, so outside code cannot bind to them or call
        /// SetValue on them directly. The public CLR wrappers below still route through SetValue
        /// and therefore still trigger the callbacks.
        /// </summary>
        private static readonly DependencyProperty SetImage_BaseMapProperty =
            DependencyProperty.Register("SetImage_BaseMap", typeof(ImageSource), typeof(LegalServicelItem),
            new PropertyMetadata(null, OnSetImage_BaseMapChanged));
        private static readonly DependencyProperty SetImage_CornerMarkProperty =
            DependencyProperty.Register("SetImage_CornerMark", typeof(ImageSource), typeof(LegalServicelItem),
            new PropertyMetadata(null, OnSetImage_CornerMarkChanged));
        private static readonly DependencyProperty SetTextBlock_UnitProperty =
            DependencyProperty.Register("SetTextBlock_Unit", typeof(string), typeof(LegalServicelItem),
            new PropertyMetadata("", OnSetTextBlock_UnitChanged));
        /// <summary>
        /// Registered under the name ProductType rather than the field's name, and with no change
        /// callback, so changing it refreshes nothing by itself. Its value is read only when Loaded
        /// runs and when a button is clicked. It must be set before the control loads for the
        /// card's texts to match it.
        /// </summary>
        public static readonly DependencyProperty SetButton_ProductTypeProperty =
            DependencyProperty.Register("ProductType", typeof(ELegalProductType), typeof(LegalServicelItem),
            new PropertyMetadata(ELegalProductType.None));

        /// <summary>
        /// The cast guard returns silently if the callback receives an object of another type; for
        /// this control d is the instance whose property changed. The callback reads the value back
        /// through the CLR property, which at this point already holds e.NewValue.
        /// </summary>
        private static void OnSetTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.TextBlock_Title.Text = item.SetTitle;
        }
        private static void OnSetExplainChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.TextBlock_Explain.Text = item.SetExplain;
        }
        private static void OnSetPriceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.TextBlock_Price.Text = item.SetPrice;
        }
        /// <summary>
        /// The image callbacks pass the ImageSource through unchanged, so assigning null clears the
        /// displayed image.
        /// </summary>
        private static void OnSetImage_BaseMapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.Image_BaseMap.Source = item.SetImage_BaseMap;
        }
        private static void OnSetImage_CornerMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.Image_CornerMark.Source = item.SetImage_CornerMark;
        }
        private static void OnSetTextBlock_UnitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as LegalServicelItem;
            if (item == null)
            {
                return;
            }
            item.TextBlock_Unit.Text = item.SetTextBlock_Unit;
        }
        /// <summary>
        /// 标题：字段内容展示
        /// </summary>
        public string SetTitle
        {
            // Both accessors go through GetValue and SetValue, so bindings, styles and code share
            // one stored value, and the change callback above runs on every effective change.
            get { return (string)GetValue(SetTitleProperty); }
            set { SetValue(SetTitleProperty, value); }
        }
        /// <summary>
        /// 解释：字段内容展示
        /// </summary>
        public string SetExplain
        {
            get { return (string)GetValue(SetExplainProperty); }
            set { SetValue(SetExplainProperty, value); }
        }
        /// <summary>
        /// 价格
        /// </summary>
        public string SetPrice
        {
            get { return (string)GetValue(SetPriceProperty); }
            set { SetValue(SetPriceProperty, value); }
        }
        /// <summary>
        /// 底图
        /// </summary>
        public ImageSource SetImage_BaseMap
        {
            get { return (ImageSource)GetValue(SetImage_BaseMapProperty); }
            set { SetValue(SetImage_BaseMapProperty, value); }
        }
        /// <summary>
        /// 角标
        /// </summary>
        public ImageSource SetImage_CornerMark
        {
            get { return (ImageSource)GetValue(SetImage_CornerMarkProperty); }
            set { SetValue(SetImage_CornerMarkProperty, value); }
        }
        /// <summary>
        /// 单位
        /// </summary>
        public string SetTextBlock_Unit
        {
            get { return (string)GetValue(SetTextBlock_UnitProperty); }
            set { SetValue(SetTextBlock_UnitProperty, value); }
        }
        /// <summary>
        /// 法律商品类型
        /// </summary>
        public ELegalProductType ProductType
        {
            get { return (ELegalProductType)GetValue(SetButton_ProductTypeProperty); }
            set { SetValue(SetButton_ProductTypeProperty, value); }
        }
        #endregion

        /// <summary>
        /// Holds the catalogue entry for ProductType once Loaded finds one. If a later load finds
        /// no entry, the earlier value is kept.
        /// </summary>
        private Goods_Legal CurrentGoodsLegal;

        /// <summary>
        /// 构造函数
        /// </summary>
        public LegalServicelItem()
        {
            InitializeComponent();
            #region 事件绑定处理
            // These subscriptions come after InitializeComponent because that call loads the XAML
            // that creates Button_Buy and Button_Advice.
            Loaded += LegalServicelItem_Loaded;
            Button_Buy.Click += Button_Buy_Click;
            Button_Advice.Click += Button_Advice_Click;
            #endregion
        }

        /// <summary>
        /// 类加载后处理
        /// </summary>
        private void LegalServicelItem_Loaded(object sender, RoutedEventArgs e)
        {
            // WPF may raise Loaded each time the control rejoins a visual tree, so this lookup can
            // run more than once per instance.
            try
            {
                // The dictionary is keyed by the enum's integer value. This check covers a null
                // dictionary, an empty one, and a product type with no entry; in all three cases
                // nothing is assigned here.
                if (MianManager.GoodsLegals != null && MianManager.GoodsLegals.Count > 0
                                                    && MianManager.GoodsLegals.ContainsKey((int)ProductType))
                {
                    CurrentGoodsLegal = MianManager.GoodsLegals[(int) ProductType];
                }
                // When no entry is found on a first load, the method stops here and the card keeps
                // the XAML's default texts.
                if (CurrentGoodsLegal == null)
                {
                    return;
                }

                // Each assignment goes through a dependency property, whose callback copies the
                // value into the matching TextBlock.
                SetTitle = CurrentGoodsLegal.ProName;
                SetExplain = CurrentGoodsLegal.ProDes; 
                // "f2" formats the price in fixed-point with exactly two decimals, using the
                // current culture's separator. For example, 99.5 becomes "99.50" and 12 becomes
                // "12.00", and the result goes to TextBlock_Price through SetPrice's callback.
                SetPrice = CurrentGoodsLegal.Price.ToString("f2");
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }


        /// <summary>
        /// 需要做的事情：
        ///     1. 创建订单
        ///     2. 打开支付窗口
        /// </summary>
        private void Button_Buy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // For any product type not listed in the switch, including None, the label stays
                // empty and is still sent to tracking and to PayLegalWindow.
                string labelValue = string.Empty;
                // Each product type maps to its own click label. The advice handler uses a
                // parallel switch with the same cases, so adding a product type means extending
                // both.
                switch (ProductType)
                {
                    case ELegalProductType.PersonalLegalAdvice:
                        labelValue = "a_pay_click_flbyhflzx";
                        break;
                    case ELegalProductType.CompanyLegalAdvice:
                        labelValue = "a_pay_click_flbyqyflzx";
                        break;
                    case ELegalProductType.CompnaySetupPapersScrutiny:
                        labelValue = "a_pay_click_flbyqysl2tck";
                        break;
                    case ELegalProductType.CompnaySetupPapersDaixie:
                        labelValue = "a_pay_click_flbyqysl2dbl";
                        break;
                    case ELegalProductType.ExecutiveUsePapersScrutiny:
                        labelValue = "a_pay_click_flbyzxsl2tck";
                        break;
                    case ELegalProductType.ExecutiveUsePapersDaixie:
                        labelValue = "a_pay_click_flbyzxsl2dbl";
                        break;
                    case ELegalProductType.PersonnelSystemScrutiny:
                        labelValue = "a_pay_click_flbyrszdtck";
                        break;
                    case ELegalProductType.PersonnelSystemDaixie:
                        labelValue = "a_pay_click_flbyrszddbl";
                        break;
                    case ELegalProductType.LaborContractScrutiny:
                        labelValue = "a_pay_click_flbyldhttck";
                        break;
                    case ELegalProductType.LaborContractDaixie:
                        labelValue = "a_pay_click_flbyldhtdbl";
                        break;
                    case ELegalProductType.RegulationsScrutiny:
                        labelValue = "a_pay_click_flbygztck";
                        break;
                    case ELegalProductType.RegulationsDaixie:
                        labelValue = "a_pay_click_flbygzdbl";
                        break;
                    case ELegalProductType.ContractsScrutiny:
                        labelValue = "a_pay_click_flbyjjhttck";
                        break;
                    case ELegalProductType.ContractsDaixie:
                        labelValue = "a_pay_click_flbyjjhtdbl";
                        break;
                    case ELegalProductType.BorrowingContractsScrutiny:
                        labelValue = "a_pay_click_flbyjkhttck";
                        break;
                    case ELegalProductType.BorrowingContractsDaixie:
                        labelValue = "a_pay_click_flbyjkhtdbl";
                        break;
                    case ELegalProductType.AttorneyLetter:
                        labelValue = "a_pay_click_flbywshl";
                        break;
                    case ELegalProductType.CompanyStatement:
                        labelValue = "a_pay_click_flbyqyshl";
                        break;
                    case ELegalProductType.PlanA:
                        labelValue = "a_pay_click_flbyja";
                        break;
                    case ELegalProductType.PlanB:
                        labelValue = "a_pay_click_flbyjb";
                        break;
                    case ELegalProductType.PlanC:
                        labelValue = "a_pay_click_flbyjc";
                        break;
                }
                // The click is reported before the payment window opens, using the code 2002000L
                // rather than the 2001000L the advice handler sends. If this call throws, the
                // catch below logs it and the window is never shown.
                Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.Legal, 2002000L, labelValue, "", Privonex.Tracking.EDepth.Branch);
                int productType = (int)ProductType;
                // PayLegalWindow receives the product type as its integer value, together with the
                // same label that was just tracked.
                var payLiegalAdviceWindow = new PayLegalWindow(productType,labelValue)
                {
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // ShowDialog blocks this handler until the window closes. Setting Owner to the
                // main window keeps the dialog centred over it and above it.
                payLiegalAdviceWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                // Errors from tracking, window creation or the dialog are logged and swallowed, so
                // a click never passes an exception up to WPF's event dispatch.
                Log.Print.Error(ex);
            }
        }
        /// <summary>
        /// 咨询按钮点击操作
        /// 1. 教企业客户端打开窗口，进入客服QQ
        /// </summary>
        private void Button_Advice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same mapping as in Button_Buy_Click but with refer labels; an unlisted product
                // type again leaves the label empty.
                string labelValue = string.Empty;
                switch (ProductType)
                {
                    case ELegalProductType.PersonalLegalAdvice:
                        labelValue = "a_pay_refer_flbyhflzx";
                        break;
                    case ELegalProductType.CompanyLegalAdvice:
                        labelValue = "a_pay_refer_flbyqyflzx";
                        break;
                    case ELegalProductType.CompnaySetupPapersScrutiny:
                        labelValue = "a_pay_refer_flbyqysl2tck";
                        break;
                    case ELegalProductType.CompnaySetupPapersDaixie:
                        labelValue = "a_pay_refer_flbyqysl2dbl";
                        break;
                    case ELegalProductType.ExecutiveUsePapersScrutiny:
                        labelValue = "a_pay_refer_flbyzxsl2tck";
                        break;
                    case ELegalProductType.ExecutiveUsePapersDaixie:
                        labelValue = "a_pay_refer_flbyzxsl2dbl";
                        break;
                    case ELegalProductType.PersonnelSystemScrutiny:
                        labelValue = "a_pay_refer_flbyrszdtck";
                        break;
                    case ELegalProductType.PersonnelSystemDaixie:
                        labelValue = "a_pay_refer_flbyrszddbl";
                        break;
                    case ELegalProductType.LaborContractScrutiny:
                        labelValue = "a_pay_refer_flbyldhttck";
                        break;
                    case ELegalProductType.LaborContractDaixie:
                        labelValue = "a_pay_refer_flbyldhtdbl";
                        break;
                    case ELegalProductType.RegulationsScrutiny:
                        labelValue = "a_pay_refer_flbygztck";
                        break;
                    case ELegalProductType.RegulationsDaixie:
                        labelValue = "a_pay_refer_flbygzdbl";
                        break;
                    case ELegalProductType.ContractsScrutiny:
                        labelValue = "a_pay_refer_flbyjjhttck";
                        break;
                    case ELegalProductType.ContractsDaixie:
                        labelValue = "a_pay_refer_flbyjjhtdbl";
                        break;
                    case ELegalProductType.BorrowingContractsScrutiny:
                        labelValue = "a_pay_refer_flbyjkhttck";
                        break;
                    case ELegalProductType.BorrowingContractsDaixie:
                        labelValue = "a_pay_refer_flbyjkhtdbl";
                        break;
                    case ELegalProductType.AttorneyLetter:
                        labelValue = "a_pay_refer_flbywshl";
                        break;
                    case ELegalProductType.CompanyStatement:
                        labelValue = "a_pay_refer_flbyqyshl";
                        break;
                    case ELegalProductType.PlanA:
                        labelValue = "a_pay_refer_flbyja";
                        break;
                    case ELegalProductType.PlanB:
                        labelValue = "a_pay_refer_flbyjb";
                        break;
                    case ELegalProductType.PlanC:
                        labelValue = "a_pay_refer_flbyjc";
                        break;
                }
                // Tracking runs before OpenLegalQQ inside the same try block, so an exception here
                // means OpenLegalQQ is never called.
                Privonex.Tracking.TrackingManager.ClickV2(Privonex.Tracking.model.EModuleCodeV2.Legal, 2001000L, labelValue, "", Privonex.Tracking.EDepth.Branch);
                OpenFileHelper.OpenLegalQQ();
            }
            catch (Exception exp)
            {
                // The log message text is fixed whichever call failed, so only the logged
                // exception tells a tracking failure apart from an OpenLegalQQ failure.
                Log.Print.Error("关闭窗口时异常：OpenLegalQQ:", exp);
            }
        }

    }
}
