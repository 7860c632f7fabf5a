/*
 * Fills the ProgramsCloud image with a bitmap taken from UserManager when the control is
 * constructed. A failed lookup is logged and leaves the image empty.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// ModulePrograms.xaml 的交互逻辑
    /// </summary>
    public partial class ModulePrograms : UserControl
    {
        public ModulePrograms()
        {
            InitializeComponent();
            InitCloud();
        }

        private void InitCloud()
        {
            try
            {
                // Concatenating the two numbers gives the string key "1000010500".
                string key = 10000L.ToString() + 10500L.ToString();
                BitmapImage bitmap = UserManager.CurrntWeixinCode[key];
                ProgramsCloud.Source = bitmap;
            }
            catch (Exception ex)
            {
                Log.Print.Error("InitCloud", ex);
            }
        }
    }
}
