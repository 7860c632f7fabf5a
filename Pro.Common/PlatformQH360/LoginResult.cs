using Privonex.MainSDK.Models;

namespace Pro.PlatformQH360
{
    /// <summary>
    /// 账户登录结果
    /// </summary>
    public class LoginResult
    {
        /// <summary>
        /// 是否登录成功
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 失败码
        /// </summary>
        public long Code { get; set; }

        /// <summary>
        /// 失败信息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 账户登录检查结果
    /// </summary>
    public class CheckLoginResult
    {
        public LoginResultType ResultType { get; set; }

        /// <summary>
        /// 检查的（或登录后换成的）账户
        /// </summary>
        public ResGetAccList Data { get; set; }
    }

    /// <summary>
    /// 账户登录检查结果类型
    /// </summary>
    public enum LoginResultType
    {
        /// <summary>
        /// 已登录（授权有效，或在登录框登录了该账户）
        /// </summary>
        Success,
        /// <summary>
        /// 未登录（取消登录框、没有该账户或授权无效）
        /// </summary>
        Error,
        /// <summary>
        /// 授权已重新获取，Data 为更新后的账户
        /// </summary>
        ChangeUser,
        /// <summary>
        /// 登录框中登录了另一个账户，Data 为该账户
        /// </summary>
        PasswordChanged,
        /// <summary>
        /// 账户已登录（主程序的登录管理不答此值，调用方按它比较）
        /// </summary>
        AlreadyLogin,
        /// <summary>
        /// 授权出错（主程序的登录管理不答此值，调用方按它比较）
        /// </summary>
        TokenError,
        /// <summary>
        /// 未登录（主程序的登录管理不答此值，调用方按它比较）
        /// </summary>
        NonLogin
    }
}
