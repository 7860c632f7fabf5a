using Pro.UtilHelper.Logs;
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Privonex.MainSDK.Models.Soft;

namespace Pro.EditorQH360Enterprise.ProSystem.About
{
    /// <summary>
    /// AboutUsTitle.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsTitle : UserControl
    {
        private AboutData mAboutData;
        public AboutUsTitle(AboutData aAboutData)
        {
            InitializeComponent();

            mAboutData = aAboutData;
            Init();
        }
        private void Init()
        {
            try
            {
                if (!string.IsNullOrEmpty(mAboutData.img))
                {
                    if (mAboutData.img.StartsWith("http://"))
                    {
                        // The address goes straight to Uri and BitmapImage; a string Uri cannot
                        // parse throws here, and the catch logs it, which also skips setting the
                        // group name below.
                        GroupImage.Source = new BitmapImage(new Uri(mAboutData.img));
                    }
                    else
                    {
                        // Keys are compared after ToLower, so "LOL" and "lol" select the same
                        // resource.
                        switch (mAboutData.img.ToLower())
                        {
                            case "wys":
                                {
                                    // If the resource is missing or is not a BitmapImage, the as
                                    // cast gives null, so the image shows nothing but stays
                                    // visible.
                                    GroupImage.Source = this.Resources["WysResourceImage"] as BitmapImage;
                                    break;
                                }
                            case "wzry":
                                {
                                    GroupImage.Source = this.Resources["WzryResourceImage"] as BitmapImage;
                                    break;
                                }
                            case "lol":
                                {
                                    GroupImage.Source = this.Resources["LolResourceImage"] as BitmapImage;
                                    break;
                                }
                            case "qqsj":
                                {
                                    GroupImage.Source = this.Resources["QQSjResourceImage"] as BitmapImage;
                                    break;
                                }
                            case "group5":
                                {
                                    GroupImage.Source = this.Resources["Group5ResourceImage"] as BitmapImage;
                                    break;
                                }
                            default:
                                {
                                    GroupImage.Visibility = System.Windows.Visibility.Collapsed;
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    GroupImage.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (!string.IsNullOrEmpty(mAboutData.gname))
                {
                    this.GroupName.Content = mAboutData.gname;
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error(AppKey.Start_1, ex);
            }
        }
    }
}
