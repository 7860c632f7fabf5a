/*
 * Shows an About popup that, once loaded, fills in the current product's name and edition, a list
 * of other licensed products with end dates, a grid of version notes built from the AboutData
 * list, and a QR image. All of this runs in one Loaded handler wrapped in a single try, so an
 * exception at any step is logged and the remaining steps are skipped. PModel is the row type
 * bound to the product list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Manager;
using Pro.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Privonex.MainSDK.Models.Soft;

namespace Pro.EditorQH360Enterprise.ProSystem.About
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Pro.ExControls.Windows.PopupWindow
    {
        /// <summary>
        /// Supplied by the caller; null means no version notes, and the QR area is widened instead.
        /// </summary>
        List<AboutData> aSoftAboutUs;

        public AboutWindow(List<AboutData> aSoftAboutUs)
        {
            this.aSoftAboutUs = aSoftAboutUs;
            InitializeComponent();
            Loaded += (a, b) =>
            {
                try
                {
                    #region 当前产品信息

                    // Without a permission entry for the running product, the name falls back to
                    // the product's attached binder data and the version label is hidden rather
                    // than left blank.
                    if (UserManager.CurrrentPermission.ContainsKey(Config.ProductConfig.ExecProductType))
                    {
                        ResPermissions data = UserManager.CurrrentPermission[Config.ProductConfig.ExecProductType];

                        Label_ProductName.Content = data.PName;
                        Label_Version.Content = data.PerName;
                    }
                    else
                    {
                        Label_ProductName.Content = Config.ProductConfig.ExecProductType.GetAttachBinderData();
                        Label_Version.Visibility = System.Windows.Visibility.Hidden;
                    }

                    #endregion

                    #region 已购买产品信息

                    ObservableCollection<PModel> allProducts = new ObservableCollection<PModel>();

                    foreach (EProduct item in Config.ProductConfig.ContainProducts)
                    {
                        // The shell product is excluded even when licensed, and products with no
                        // permission entry are skipped, so the list can be empty.
                        if (UserManager.CurrrentPermission.ContainsKey(item) && item != Config.ProductConfig.ShellProductType)
                        {
                            ResPermissions data = UserManager.CurrrentPermission[item];

                            allProducts.Add(new PModel()
                            {
                                Name = data.PName,
                                Version = data.PerName,
                                EndDate = FormateDate(data.EDate)
                            });
                        }
                    }

                    ListView_Product.ItemsSource = allProducts;
                    #endregion

                    #region 系统版本介绍
                    if (this.aSoftAboutUs != null)
                    {
                        // i is the grid row index shared across all groups, so row numbering
                        // continues from one group to the next.
                        int i = 0;
                        foreach (var item in this.aSoftAboutUs)
                        {
                            if (item.list != null && item.list.Count > 0)
                            {
                                // Each sub-entry gets its own row, with the group title in column
                                // 0 and the entry in column 1, so a group with three entries
                                // repeats its title three times. Groups with a null or empty list
                                // add no rows.
                                foreach(var _item in  item.list)
                                {
                                    MyContainer.RowDefinitions.Add(new RowDefinition());

                                //title
                                    AboutUsTitle title = new AboutUsTitle(item);

                                    title.SetValue(Grid.RowProperty, i);
                                    title.SetValue(Grid.ColumnProperty, 0);
                                    title.HorizontalAlignment = HorizontalAlignment.Left;
                                    title.Margin = new Thickness(0, 0, 0, 5);

                                    MyContainer.Children.Add(title);


                                    //详情
                                    AboutUsItem bb = new AboutUsItem(_item);

                                    bb.SetValue(Grid.RowProperty, i);
                                    bb.SetValue(Grid.ColumnProperty, 1);
                                    bb.HorizontalAlignment = HorizontalAlignment.Left;
                                    bb.Margin = new Thickness(5, 0, 0, 5);

                                    MyContainer.Children.Add(bb);
                                    i++;
                                }
                               
                            }                           

                        }

                    }
                    else
                    {
                        //隐藏当前单元格
                        this.QRCodeContainer.SetValue(Grid.ColumnProperty, 0);
                        this.QRCodeContainer.SetValue(Grid.ColumnSpanProperty, 2);
                    }
                    #endregion
                    // The QR image is read last, after the grid is built, so a failed lookup here
                    // leaves the product and version sections already filled.
                    string str = "10000" + "20300";
                    System.Windows.Media.Imaging.BitmapImage bitmap = UserManager.CurrntWeixinCode[str];
                    Image_QRCode.Source = bitmap;
                }
            

                catch (Exception ex)
                {
                    Log.Print.Error("Load Error:", ex);
                }
            };
        }

        /// <summary>
        /// Dates on or before 1 January 2000 (for example DateTime.MinValue) are treated as unset
        /// and shown as "--". Only the date part is compared, so any time on that day also gives
        /// "--". Later dates are formatted as yyyy-MM-dd.
        /// </summary>
        private string FormateDate(DateTime d)
        {
            DateTime defaultTime = new DateTime(2000, 1, 1);
            if (DateTime.Compare(d.Date, defaultTime) != 1)
            {
                return "--";
            }
            else
            {
                return d.ToString("yyyy-MM-dd");
            }
        }
    }
    /// <summary>
    /// Every setter raises PropertyChanged, even when the value does not change, so a bound
    /// ListView row refreshes on each assignment.
    /// </summary>
    public class PModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        private string version;

        public string Version
        {
            get { return version; }
            set { version = value; OnPropertyChanged("Version"); }
        }

        private string endDate;

        public string EndDate
        {
            get { return endDate; }
            set { endDate = value; OnPropertyChanged("EndDate"); }
        }

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
