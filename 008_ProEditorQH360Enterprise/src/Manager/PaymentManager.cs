using System;
using System.Collections.Generic;
using System.Windows;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Controls.NoticeWindow;

namespace Pro.EditorQH360Enterprise.Manager
{
    /// <summary>
    /// 付款与权限：权限检查、付款窗口和权限提示窗口（编辑器经 Editor.BLL.Factory.AccountManager 调用）
    /// </summary>
    public static class PaymentManager
    {
        /// <summary>
        /// 付款窗口的商品号（PaymentWindow 取的商品）
        /// </summary>
        public const int PayGoodsID = 117001;

        /// <summary>
        /// 能否在本程序内付款：登录用户取得到付款窗口的商品
        /// </summary>
        public static bool CheckPayment()
        {
            try
            {
                Result<List<ResUserGetGoods>> _Goods = new UserService().GetGoods(new UserGetGoods() { goodid = PayGoodsID });
                return _Goods.Status == EResutStatus.Success && _Goods.Body != null && _Goods.Body.Count > 0;
            }
            catch (Exception ex)
            {
                Log.Print.Error("CheckPayment", ex);
                return false;
            }
        }

        /// <summary>
        /// 产品的权限是否有效：取到了权限且未过期
        /// </summary>
        public static bool HasPermission(EProduct aProduct)
        {
            ResPermissions _Permission = null;
            if (UserManager.CurrrentPermission == null || !UserManager.CurrrentPermission.TryGetValue(aProduct, out _Permission) || _Permission == null)
                return false;
            return _Permission.ProId == aProduct && _Permission.EDate >= DateTime.Now;
        }

        /// <summary>
        /// 本地（单机）帐户的试用权限是否开启；未开启且 aShowTip 时显示权限不足的提示
        /// </summary>
        public static bool CheckLocalAccount(bool aShowTip)
        {
            try
            {
                if (HasPermission(ProductConfig.ExecProductType))
                    return true;
                if (aShowTip)
                {
                    return ShowPermissionDenied("本地帐户", "试用权限未开启，开通后可添加本地帐户。");
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.Print.Error("CheckLocalAccount", ex);
                return false;
            }
        }

        /// <summary>
        /// 显示付款窗口；付款完成后刷新权限并通知各模块
        /// </summary>
        public static bool ShowPaymentWindow(string aSource)
        {
            bool _Paid = false;
            InvokeOnUI(() =>
            {
                PaymentWindow _Window = new PaymentWindow(aSource);
                SetOwner(_Window);
                _Window.ShowDialog();
                _Paid = _Window.ReturnResult;
            });
            if (_Paid)
            {
                MianManager.PaymentComplate();
            }
            return _Paid;
        }

        /// <summary>
        /// 显示权限不足的提示，答出是否已付款
        /// </summary>
        public static bool ShowPermissionDenied(string aSource, string aContent)
        {
            return ShowNotice(aSource, aContent, "");
        }

        /// <summary>
        /// 显示权限已过期的提示，答出是否已付款
        /// </summary>
        public static bool ShowExpiredWindow(string aSource)
        {
            return ShowNotice(aSource, "您的权限已过期，续费后可继续使用。", "权限已过期");
        }

        /// <summary>
        /// 显示权限 7 天内到期的提示
        /// </summary>
        public static void ShowLeft7DaysWindow(string aSource)
        {
            ShowNotice(aSource, "您的权限将在 7 天内到期，请及时续费。", "权限即将到期");
        }

        private static bool ShowNotice(string aSource, string aContent, string aTitle)
        {
            bool _Paid = false;
            InvokeOnUI(() =>
            {
                PermissionDenied _Window = new PermissionDenied(aSource, aContent, aTitle);
                SetOwner(_Window);
                _Window.ShowDialog();
                _Paid = _Window.ReturnResult;
            });
            return _Paid;
        }

        private static void SetOwner(Window aWindow)
        {
            if (MianManager.Main != null && MianManager.Main.IsVisible)
            {
                aWindow.Owner = MianManager.Main;
                aWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                aWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private static void InvokeOnUI(Action aAction)
        {
            if (Application.Current != null && !Application.Current.Dispatcher.CheckAccess())
                Application.Current.Dispatcher.Invoke(aAction);
            else
                aAction();
        }
    }
}
