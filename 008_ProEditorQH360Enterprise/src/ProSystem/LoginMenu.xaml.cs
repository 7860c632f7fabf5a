/*
 * Bottom menu of the login window, holding the options, update and online-contact buttons. It
 * keeps remember-password and auto-login flags in memory. The options button opens
 * LoginOptionWindow modally, owned by the window given to the constructor. On OK it copies the two
 * checkboxes into the flags and raises Setting_Changed so the host can read them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;
using Pro.EditorQH360Enterprise.Update;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// LoginMenu.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMenu : UserControl
    {
        #region 变量定义
       
        /// <summary>
        /// Defaults to false; changed only by the options dialog or the RemeberPWD setter.
        /// </summary>
        private bool blnRemeberPWD = false;  //是否记住密码        
        private bool blnAutoLogin = false;   //是否自动登录

        /// <summary>
        /// Owner for the options dialog, so it opens modal over the login window.
        /// </summary>
        private Window MySelf = null;//自身
        #endregion

        #region 事件定义
        /// <summary>
        /// 设置改变时
        /// </summary>
        public event RoutedEventHandler Setting_Changed;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginMenu(Window owner)
        {
            InitializeComponent();
            MySelf = owner;

            //注册事件
            //选项
            Button_Option.Click += new RoutedEventHandler(Button_Option_Click);
            //更新
            Button_Update.Click += new RoutedEventHandler(Button_Update_Click);
            //联系
            Button_Online.Click += new RoutedEventHandler(Button_Online_Click);

        }
        #endregion

        #region 按钮事件
        /// <summary>
        /// 升级
        /// </summary>
        private void Button_Update_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Update-check failures are logged only, with nothing shown here.
                UpdateManager.CheckUpdate();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Update_Click", ex);
            }
        }
        /// <summary>
        /// 打开QQ
        /// </summary>
        private void Button_Online_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures opening the contact are logged only.
                FileManager.OpenOfficerQQ();
            }
            catch (Exception ex)
            {
                Log.Print.Error("Button_Online_Click", ex);
            }
        }
       /// <summary>
        /// 打开设置
       /// </summary>
        private void Button_Option_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other handlers this one has no try block, so an exception propagates to
            // the caller.
            LoginOptionWindow LoginOptionWindow = new LoginOptionWindow();
            LoginOptionWindow.Owner = MySelf;            
            // ShowDialog returns bool?; Cancel or closing gives false, which leaves both flags
            // unchanged and raises no event.
            if (LoginOptionWindow.ShowDialog().Value == true)
            {
                if (LoginOptionWindow.CheckBox_AutoLogin.IsChecked.Value)
                {
                    AutoLogin = true;
                }
                else
                {
                    AutoLogin = false;
                }
                if (LoginOptionWindow.CheckBox_RemeberPWD.IsChecked.Value)
                {
                    RemeberPWD = true;
                }
                else
                {
                    RemeberPWD = false;
                }
                // Skipped when nothing is subscribed; the event args carry no data, so subscribers
                // read AutoLogin and RemeberPWD themselves.
                if (Setting_Changed != null)
                {
                    Setting_Changed(this, new RoutedEventArgs() );
                }
            }
        }
        #endregion

        #region 操作方法

        /// <summary>
        /// 记住密码设置
        /// </summary>
        public bool RemeberPWD
        {
            get
            {
                return blnRemeberPWD;
            }
            set
            {
                // Plain storage with no notification; setting the property directly does not raise
                // Setting_Changed.
                blnRemeberPWD = value;       
            }
        }
        /// <summary>
        /// 自动登录设置
        /// </summary>
        public bool AutoLogin
        {
            get
            {
                return blnAutoLogin;
            }
            set
            {
                blnAutoLogin = value;
            }
        }
         
        #endregion

 
    }
}
