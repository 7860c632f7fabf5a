// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): what every service call shares.
using System;
using Privonex.MainSDK.Config;
using Privonex.MainSDK.Local;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 服务的公共部分：读用户文件、要求已登录、出错时给失败结果
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// 未登录
        /// </summary>
        public const int CodeUnauthorized = 401;

        /// <summary>
        /// 用户文件不存在或读不出
        /// </summary>
        public const int CodeNoUserFile = 1001;

        /// <summary>
        /// 请求无效或找不到对象
        /// </summary>
        public const int CodeInvalid = 1002;

        /// <summary>
        /// 没有权限或超出限额
        /// </summary>
        public const int CodeNoPermission = 1003;

        /// <summary>
        /// 可绑定的帐户数已满（主程序按此码显示帐户数限制窗口）
        /// </summary>
        public const int CodeAccountLimit = 10007;

        /// <summary>
        /// 替身里没有这项服务
        /// </summary>
        public const int CodeUnavailable = 1004;

        /// <summary>
        /// 以登录用户的身份读文件并执行；未登录、文件缺失、用户不在文件中都返回失败
        /// </summary>
        internal static Result<T> AsUser<T>(Func<StoreData, StoreUser, Result<T>> aAction)
        {
            try
            {
                if (!SUser.SUserInfo.IsLogon)
                {
                    return Result<T>.Fail(EResutStatus.Unauthorized, CodeUnauthorized, "未登录");
                }
                StoreData _Data = LocalStore.Load();
                if (_Data == null)
                {
                    return Result<T>.Fail(EResutStatus.Failure, CodeNoUserFile, "用户文件不存在：" + SdkSettings.UserFile);
                }
                StoreUser _User = LocalStore.CurrentUser(_Data);
                if (_User == null)
                {
                    return Result<T>.Fail(EResutStatus.Unauthorized, CodeUnauthorized, "用户不存在");
                }
                return aAction(_Data, _User);
            }
            catch (Exception ex)
            {
                SdkLog.Write(ex.ToString());
                return Result<T>.Fail(EResutStatus.Error, 0, ex.Message);
            }
        }

        /// <summary>
        /// 以登录用户的身份改文件；aAction 在文件锁内执行，返回 null 表示成功并写回
        /// </summary>
        internal static Result<T> ChangeAsUser<T>(Func<StoreData, StoreUser, Result<T>> aAction)
        {
            Result<T> _Result = null;
            Result<T> _Check = AsUser<T>((aData, aUser) => Result<T>.Ok(default(T)));
            if (_Check.Status != EResutStatus.Success)
            {
                return _Check;
            }
            try
            {
                bool _Saved = LocalStore.Update(aData =>
                {
                    StoreUser _User = LocalStore.CurrentUser(aData);
                    _Result = _User == null ? Result<T>.Fail(EResutStatus.Unauthorized, CodeUnauthorized, "用户不存在") : aAction(aData, _User);
                });
                if (!_Saved)
                {
                    return Result<T>.Fail(EResutStatus.Failure, CodeNoUserFile, "用户文件不存在：" + SdkSettings.UserFile);
                }
                return _Result;
            }
            catch (Exception ex)
            {
                SdkLog.Write(ex.ToString());
                return Result<T>.Fail(EResutStatus.Error, 0, ex.Message);
            }
        }
    }
}
