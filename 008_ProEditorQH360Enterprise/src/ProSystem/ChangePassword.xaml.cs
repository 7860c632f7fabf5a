/*
 * Lets the signed-in user set a new password after proving they own their phone with an SMS code.
 * The constructor reads the current user's mobile number, and Init wires the three buttons and a
 * one-second countdown timer. The send button starts the countdown while a background thread asks
 * UserService.SendSms for a code, which is then stored in strValidateCode. The save button checks
 * the typed code against that stored value and checks both password boxes locally. It then runs
 * ChangePwd on a background thread, and every UI update made from a worker thread here goes back
 * through Dispatcher.Invoke.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Api;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Manager;
using Pro.ExControls.Windows;

namespace Pro.EditorQH360Enterprise.ProSystem
{
    /// <summary>
    /// ChangePassword.xaml 的交互逻辑
    /// </summary>
    public partial class ChangePassword : PopupWindow
    {
        #region 变量定义
        
        /// <summary>
        /// An empty value means no number is known, and both button handlers then stop with an
        /// error instead of calling the service.
        /// </summary>
        private string strPhone = "";//手机号码
        /// <summary>
        /// Starts as the result of MyTools.NewGuid() rather than empty, and is overwritten by the
        /// send thread when a code arrives; Button_Save_Click compares the typed code against it
        /// and passes it on to ChangePwd.
        /// </summary>
        private string strValidateCode = Pro.Common.MyTools.NewGuid();
        /// <summary>
        /// Value _NowTime is reset to when the countdown ends, so each later send runs a full
        /// countdown again.
        /// </summary>
        private int _TotalTime = 60;//验证码倒计时时间
        /// <summary>
        /// Decremented once per tick before display, so the first tick after a send shows 59.
        /// </summary>
        private int _NowTime = 60;//验证码倒计时当前时间
        /// <summary>
        /// Created in Init with a one-second interval; only Button_SendSMS_Click starts it and only
        /// timer_Tick stops it.
        /// </summary>
        private DispatcherTimer timer;//连接倒计时
        #endregion

        public ChangePassword()
        {
            // The number is read before InitializeComponent and Init so that Init can show it in
            // Label_Phone; with no current user it stays empty.
            strPhone = "";
            if (UserManager.CurrrentUser != null)
            {
                strPhone = UserManager.CurrrentUser.Mobile;
            }
            
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Any setup exception is logged and swallowed, so the window still opens, possibly
            // with some handlers not wired.
            try
            {
                //设置值
                Label_Phone.Content = strPhone;
               
                //注册事件
                Button_SendSMS.Click += new RoutedEventHandler(Button_SendSMS_Click);
                Button_Save.Click += new RoutedEventHandler(Button_Save_Click);
                Button_Cancel.Click += new RoutedEventHandler(Button_Cancel_Click);
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0,0,0,1);
                timer.Tick += new EventHandler(timer_Tick);
                timer.Stop();
            }
            catch (Exception ex)
            {
                Log.Print.Error("ChangePassword:Init", ex);
            }
        }

        /// <summary>
        /// 倒计时
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Trace: after a send, ticks show 59 down to 1; on the 60th tick _NowTime reaches 0,
            // the button shows the resend text, is re-enabled, and the counter returns to 60.
            _NowTime--;
            if (_NowTime > 0)
            {
                Button_SendSMS.Content = "还剩"+_NowTime+"秒";
            }
            else
            {
                Button_SendSMS.Content = "重发验证码";
                _NowTime = _TotalTime;
                timer.Stop();
                Button_SendSMS.IsEnabled = true;
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Button_Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation runs in a fixed order and stops at the first failure, which leaves
                // its message in Label_Error; clearing it first drops any earlier message.
                Label_Error.Content = "";

                if (string.IsNullOrEmpty(strPhone))
                {
                    Label_Error.Content = "未获取到您的手机号";
                    return;
                }

                string strCode = TextBox_SMS.Text.Trim();
                if (string.IsNullOrEmpty(strCode))
                {
                    Label_Error.Content = "验证码不能为空";
                    TextBox_SMS.Focus();
                    return;
                }
                // string.Compare here is case-sensitive and culture-aware, so the typed code must
                // match the stored code exactly after trimming.
                if (string.Compare(strValidateCode, strCode) != 0)
                {
                    Label_Error.Content = "验证码不正确";
                    return;
                }
                
                string strPassword1 = Textbox_Password.Password;
                if (string.IsNullOrEmpty(strPassword1))
                {
                    Label_Error.Content = "密码不能为空";
                    Textbox_Password.Focus();
                    return;
                }
                
                // Length limits are 6 to 16 characters inclusive: 17 fails here, 5 fails below, 6
                // and 16 pass, and both failures show the same message.
                if (strPassword1.Length > 16)
                {
                    Label_Error.Content = "密码长度为6-16位，请重新输入";
                    Textbox_Password.Focus();
                    return;
                }
                if (strPassword1.Length < 6)
                {
                    Label_Error.Content = "密码长度为6-16位，请重新输入";
                    Textbox_Password.Focus();
                    return;
                }

                string strPassword2 = Textbox_RePassword.Password;
                if (string.IsNullOrEmpty(strPassword2))
                {
                    Label_Error.Content = "确认密码不能为空";
                    Textbox_RePassword.Focus();
                    return;
                }
                // The confirmation must equal the first password exactly; no focus change is made
                // on a mismatch.
                if (string.Compare(strPassword1, strPassword2) != 0)
                {
                    Label_Error.Content = "两次输入的密码不一致，请重新输入";
                    return;
                }
               
                // The service call runs off the UI thread so the window stays responsive; Save is
                // disabled while it runs.
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Button_Save.IsEnabled = false;
                        }));
                        string strError = "";
                        // The stored code is passed, which at this point equals the code the user
                        // typed because of the check above.
                        if (ChangePwd(strPhone, strPassword1, strValidateCode, out strError))
                        {
                            Dispatcher.Invoke(new Action(() => 
                            {
                                // On success a dialog is shown and the window closes, both on the
                                // UI thread.
                                Pro.ExControls.Windows.MessageDialog.Show("密码修改成功！");
                                this.Close();
                            }));
                            
                        }
                        else
                        {
                            Dispatcher.Invoke(new Action(() => 
                            {
                                Label_Error.Content = strError;
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error( "线程ChangePwd：", ex);
                    }
                    finally
                    {
                        // Runs on success, failure and exception alike, so Save is always
                        // re-enabled once the attempt ends.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Button_Save.IsEnabled = true;
                        }));
                    }
                });
                // A background thread does not keep the process alive if the application exits
                // during the call.
                thread.IsBackground = true;
                thread.Start();

            }
            catch (Exception ex)
            {
                Log.Print.Error("BtnOk_Click", ex);
            }
        }
        private void Button_SendSMS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(strPhone))
                {
                    Label_Error.Content = "未获取到您的手机号";
                    return;
                }
                // The countdown and disabling start before the request, so the button stays locked
                // for the full 60 seconds even if the request fails.
                timer.Start();
                Button_SendSMS.IsEnabled = false;
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        string validateCode = string.Empty;
                        string strError = string.Empty;
                        if (GetPhoneCode(strPhone, out validateCode, out strError))
                        {
                            // Assigned directly from the worker thread; only Label_Error updates
                            // go through the dispatcher.
                            strValidateCode = validateCode;
                        }
                        else
                        {
                            Dispatcher.Invoke(new Action(() =>
                            {
                                Label_Error.Content = strError;
                            }));
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Print.Error( "线程获取验证码：", ex);
                        // Any exception in the request is logged and replaced by a generic retry
                        // message for the user.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            Label_Error.Content = "获取验证码失败，请重试";
                        }));
                    }
                   
                });
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                Log.Print.Error("BtnGetPhoneCode_Click", ex);
            }
        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="strPhone">手机号码</param>
        /// <param name="strValidateCode">返回的验证码</param>
        /// <param name="strError">错误信息</param>
        private bool GetPhoneCode(string strPhone, out string strValidateCode, out string strError)
        {
            // The error is preset so that every false return carries a message even when no branch
            // sets a specific one.
            strValidateCode = string.Empty;
            strError = "获取验证码失败，请重试";
            try
            {
                UserService api = new UserService();
                // The request carries only the phone number and the SMS type ESmsType.ET6.
                UserSendSms model = new UserSendSms()
                {
                    M = strPhone,
                    ST = ESmsType.ET6
                };
                Result<ResSendSms> info = api.SendSms(model);

                if (info.Status == EResutStatus.Success)
                {
                    // A success status with a null body or an empty code is still treated as
                    // failure.
                    if (info.Body != null && !string.IsNullOrEmpty(info.Body.Code))
                    {
                        strValidateCode = info.Body.Code;
                        return true;
                    }
                    else
                    {
                        Log.Print.Error("SendSms：ChangePwd:" + strPhone + " 返回空");
                        strError = "获取验证码失败，请重试";
                        return false;
                    }
                }
                else
                {
                    // Only the first entry in Falures is examined; codes 10015 and 10016 get their
                    // own messages, any other code gets the generic one, and the code and Mess are
                    // logged.
                    if (info.Header != null && info.Header.Falures != null && info.Header.Falures.Length > 0)
                    {
                        if (info.Header.Falures[0].Code == 10015)
                        {
                            strError = "用户不存在，请下次尝试";
                        }
                        else if (info.Header.Falures[0].Code == 10016)
                        {
                            strError = "手机号码不正确，请下次尝试";
                        }
                        else
                        {
                            strError = "获取验证码失败，请重试";
                        }
                        Log.Print.Error("SendSms：ChangePwd:" + strPhone + ":" + info.Header.Falures[0].Code + ":" + info.Header.Falures[0].Mess);
                    }
                    else
                    {
                        // With no failure details in the header, only the status is logged.
                        Log.Print.Error("SendSms：ChangePwd:" + strPhone + " 失败" + info.Status);
                    }
                    return false;
                }

            }
            catch (Exception ex)
            {
                strError = "获取验证码失败，请重试";
                Log.Print.Error("GetPhoneCode", ex);
                return false;
            }
        }
       
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="strPhone">手机号码</param>
        /// <param name="strPassword">新密码</param>
        /// <param name="strCode">验证码</param>
        /// <param name="strError">错误信息</param>
        /// <returns>是否成功</returns>
        private bool ChangePwd(string strPhone,string strPassword,string strCode, out string strError)
        {
            // The caller always receives this message on failure, because no later path changes
            // strError.
            strError = "修改密码失败，请重试";
            try
            {
                UserService api = new UserService();
                // Besides phone, code and new password, the request carries the user type from
                // ProductConfig.ProductUserType.
                UserEditPwdME model = new UserEditPwdME()
                {
                    M = strPhone,
                    C =strCode,
                    Pwd =strPassword,
                    T = ProductConfig.ProductUserType
                };
                Result<object> info = api.EditPwdME(model);

                if (info.Status == EResutStatus.Success)
                {
                    return true; 
                }
                else
                {
                    // Server failure details go only to the log, never to the user.
                    if (info.Header != null && info.Header.Falures != null && info.Header.Falures.Length > 0)
                    {
                        Log.Print.Error("ChangePwd:Phone:" + strPhone + ":" + info.Header.Falures[0].Code + ":" + info.Header.Falures[0].Mess);
                    }
                    else
                    {
                        Log.Print.Error("ChangePwd:Phone:" + strPhone);
                    }
                    return false;
                }

            }
            catch (Exception ex)
            {
                Log.Print.Error("ChangePwd", ex);
                return false;
            }
        }
    }
}
