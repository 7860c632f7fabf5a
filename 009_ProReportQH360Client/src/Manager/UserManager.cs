using System;
using System.Collections.Generic;
using System.Linq;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Pro.ReportQH360Client.Config;
using Report.Model.Config;
using Report.Model.Log;

namespace Pro.ReportQH360Client.Manager
{
    /// <summary>
    /// 登录用户、报告权限与账户（绑定的云账户和本机的单机账户）
    /// </summary>
    public class UserManager
    {
        public static ResGetInfo CurrrentUser { get; set; }

        public static List<ResGetAccList> UserAccounts = new List<ResGetAccList>();

        /// <summary>
        /// 报告产品的权限（没有时为 null）
        /// </summary>
        public static ResPermissions ReportPermission;

        /// <summary>
        /// 初始化权限
        /// </summary>
        public static Result<object> InitPermissions()
        {
            Result<List<ResPermissions>> _Result = new UserService().GetPermissions(new EProduct[] { ProductConfig.ProductType });
            if (_Result.Status != EResutStatus.Success)
            {
                return new Result<object>() { Status = _Result.Status, Header = _Result.Header };
            }
            ReportPermission = _Result.Body == null ? null : _Result.Body.Find(c => c.ProId == ProductConfig.ProductType);
            return new Result<object>() { Status = EResutStatus.Success };
        }

        /// <summary>
        /// 报告界面的权限
        /// </summary>
        public static PermissionConfig GetReportPermission()
        {
            return PermissionConfig.FromPermission(ReportPermission);
        }

        /// <summary>
        /// 初始化用户信息
        /// </summary>
        public static Result<object> InitUserInfo()
        {
            Result<ResGetInfo> _Result = new UserService().GetInfo();
            if (_Result.Status != EResutStatus.Success)
            {
                return new Result<object>() { Status = _Result.Status, Header = _Result.Header };
            }
            CurrrentUser = _Result.Body;
            return new Result<object>() { Status = EResutStatus.Success };
        }

        /// <summary>
        /// 初始化账户：绑定的 360 账户（云），再加上本机的单机账户（同一ID以云账户为准）
        /// </summary>
        public static Result<object> InitAccounts()
        {
            Result<List<ResGetAccList>> _Result = new UserService().GetAccList(new EPlatform[] { EPlatform.QH360 });
            if (_Result.Status != EResutStatus.Success)
            {
                return new Result<object>() { Status = _Result.Status, Header = _Result.Header };
            }
            List<ResGetAccList> _Accounts = new List<ResGetAccList>();
            foreach (ResGetAccList _Item in _Result.Body ?? new List<ResGetAccList>())
            {
                _Item.QH360Data = _Item.QH360Data ?? new QH360AttachData();
                _Item.QH360Data.IsCloud = 1;
                _Accounts.Add(_Item);
            }
            foreach (var _Local in Editor.BLL.EditorUser.BUser.GetList() ?? new List<Editor.Domain.EditorUser.MUser>())
            {
                if (!_Accounts.Any(c => c.AccID == _Local.ID))
                {
                    _Accounts.Add(new ResGetAccList() { AccID = _Local.ID, AccessToken = _Local.AccessToken, AccName = _Local.AccountName, LName = _Local.LoginName, PA_Name = _Local.AgentName, Platform = EPlatform.QH360, QH360Data = new QH360AttachData() { IsCloud = 0 } });
                }
            }
            UserAccounts = _Accounts;
            return new Result<object>() { Status = EResutStatus.Success };
        }

        /// <summary>
        /// 初始化应用：权限、账户，并把账户交给报告界面与报告下载
        /// </summary>
        public static Result<object> ToInitialization()
        {
            try
            {
                Result<object> _Result = InitPermissions();
                if (_Result.Status == EResutStatus.Success)
                {
                    _Result = InitAccounts();
                }
                Report.Bll.BLLManager.AccountManager.D_GetAccountList = () => UserAccounts;
                Report.Bll.BLLManager.AccountManager.CheckClientLoginStatus = LoginManager.CheckLoginStatus;
                Editor.BLL.Factory.AccountManager.GetAccountByID = aID => UserAccounts.Find(c => c.AccID == aID);
                Editor.BLL.Factory.AccountManager.GetAccountList = () => UserAccounts;
                return _Result;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
                return new Result<object>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } };
            }
        }
    }
}
