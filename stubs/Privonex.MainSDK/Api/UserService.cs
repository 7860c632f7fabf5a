// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use,
// plus Login/Logout for the sign-in window. Users, their accounts and agents live in the local user file (SdkSettings.UserFile).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Privonex.MainSDK.Config;
using Privonex.MainSDK.Local;
using Privonex.MainSDK.Models;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 用户服务：登录、用户信息、权限、帐户、商品与支付、短信与密码
    /// </summary>
    public class UserService : ServiceBase
    {
        /// <summary>
        /// 发出的短信验证码，按手机号
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> smsCodes = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 下过的订单（订单号 → 用户号），付款与否只看 Grants.PaidOrders
        /// </summary>
        internal static readonly ConcurrentDictionary<string, long> Orders = new ConcurrentDictionary<string, long>();

        #region 登录
        /// <summary>
        /// 用本地用户文件登录：文件或用户不存在、密码不对时拒绝
        /// </summary>
        public Result<ResGetInfo> Login(string aUserName, string aPassword)
        {
            try
            {
                StoreData _Data = LocalStore.Load();
                if (_Data == null)
                {
                    return Result<ResGetInfo>.Fail(EResutStatus.Failure, CodeNoUserFile, "用户文件不存在：" + SdkSettings.UserFile);
                }
                StoreUser _User = _Data.Users.FirstOrDefault(c => string.Equals(c.UName, aUserName, StringComparison.OrdinalIgnoreCase)
                    || (!string.IsNullOrEmpty(c.Mobile) && c.Mobile == aUserName));
                if (_User == null)
                {
                    return Result<ResGetInfo>.Fail(EResutStatus.Failure, CodeInvalid, "用户不存在");
                }
                if (string.IsNullOrEmpty(_User.PwdHash) || _User.PwdHash != LocalStore.HashPassword(aPassword))
                {
                    return Result<ResGetInfo>.Fail(EResutStatus.Failure, CodeInvalid, "密码错误");
                }
                ResGetInfo _Info = ToInfo(_User);
                SUser.SUserInfo.SetUser(_Info);
                SdkLog.Write("登录：" + _User.UName);
                return Result<ResGetInfo>.Ok(_Info);
            }
            catch (Exception ex)
            {
                SdkLog.Write(ex.ToString());
                return Result<ResGetInfo>.Fail(EResutStatus.Error, 0, ex.Message);
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public void Logout()
        {
            SUser.SUserInfo.SetUser(null);
        }

        /// <summary>
        /// 登录用户的信息
        /// </summary>
        public Result<ResGetInfo> GetInfo()
        {
            return AsUser((aData, aUser) => Result<ResGetInfo>.Ok(ToInfo(aUser)));
        }

        private static ResGetInfo ToInfo(StoreUser aUser)
        {
            ResGetInfo _Info = new ResGetInfo() { Id = aUser.Id, UName = aUser.UName, Mobile = aUser.Mobile, Email = aUser.Email };
            foreach (EPlatform item in Enum.GetValues(typeof(EPlatform)))
            {
                int _Limit;
                Grants.AccountLimits.TryGetValue(item, out _Limit);
                _Info.Pers.Add(new ResPlatformPermission() { PT = item, AccTotal = _Limit, Acc = aUser.Accounts.Count(c => c.Platform == item) });
            }
            return _Info;
        }
        #endregion

        #region 权限
        /// <summary>
        /// 所问产品的权限：只有 Grants.Permissions 里的（默认没有）
        /// </summary>
        public Result<List<ResPermissions>> GetPermissions(EProduct[] aProducts)
        {
            return AsUser((aData, aUser) =>
            {
                List<ResPermissions> _List = Grants.Permissions.Where(c => c != null && (aProducts == null || aProducts.Contains(c.ProId))).ToList();
                return Result<List<ResPermissions>>.Ok(_List);
            });
        }
        #endregion

        #region 帐户
        /// <summary>
        /// 绑定的全部帐户
        /// </summary>
        public Result<List<ResGetAccList>> GetAccList()
        {
            return GetAccList(null);
        }

        /// <summary>
        /// 绑定的帐户（按平台）
        /// </summary>
        public Result<List<ResGetAccList>> GetAccList(EPlatform[] aPlatforms)
        {
            return AsUser((aData, aUser) => Result<List<ResGetAccList>>.Ok(aUser.Accounts.Where(c => aPlatforms == null || aPlatforms.Contains(c.Platform)).Select(c => c.ToRes()).ToList()));
        }

        /// <summary>
        /// 解绑过的帐户（按平台）
        /// </summary>
        public Result<List<ResGetAccList>> GetAccListHistory(EPlatform[] aPlatforms)
        {
            return AsUser((aData, aUser) => Result<List<ResGetAccList>>.Ok(aUser.History.Where(c => aPlatforms == null || aPlatforms.Contains(c.Platform)).Select(c => c.ToRes()).ToList()));
        }

        /// <summary>
        /// 代理帐户的登录名和密码
        /// </summary>
        public Result<ResUserAgent> GetAgent(UserAgent aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                ResUserAgent _Agent = aRequest == null ? null : aUser.Agents.FirstOrDefault(c => c.PA_ID == aRequest.AgentId);
                if (_Agent == null)
                {
                    return Result<ResUserAgent>.Fail(EResutStatus.Failure, CodeInvalid, "代理帐户不存在");
                }
                return Result<ResUserAgent>.Ok(_Agent);
            });
        }

        /// <summary>
        /// 帐户是否已被绑定：0 未绑定，1 已被当前用户绑定，2 已被其他用户绑定
        /// </summary>
        public Result<ResAccCheck> AccCheck(ReqAccCheck aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                if (aRequest == null)
                {
                    return Result<ResAccCheck>.Fail(EResutStatus.Failure, CodeInvalid, "请求为空");
                }
                int _Status = 0;
                foreach (StoreUser user in aData.Users)
                {
                    if (user.Accounts.Any(c => c.AccID == aRequest.AccId && c.Platform == aRequest.Platform))
                    {
                        _Status = user.Id == aUser.Id ? 1 : 2;
                        break;
                    }
                }
                return Result<ResAccCheck>.Ok(new ResAccCheck() { Status = _Status });
            });
        }

        /// <summary>
        /// 绑定一个帐户
        /// </summary>
        public Result<ResGetAccList> AccAdd(UserAccAdd aAccount)
        {
            return ChangeAsUser((aData, aUser) => AddAccount(aData, aUser, aAccount));
        }

        /// <summary>
        /// 绑定或修改一个帐户
        /// </summary>
        public Result<ResGetAccList> AddOrEdit(UserAccAdd aAccount)
        {
            return ChangeAsUser((aData, aUser) =>
            {
                StoreAccount _Exist = aAccount == null ? null : aUser.Accounts.FirstOrDefault(c => c.AccID == aAccount.AccID && c.Platform == aAccount.Platform);
                if (_Exist == null)
                {
                    return AddAccount(aData, aUser, aAccount);
                }
                _Exist.AccName = aAccount.AccName;
                _Exist.LName = aAccount.LName;
                _Exist.Pwd = aAccount.Pwd;
                _Exist.PT = aAccount.PT;
                return Result<ResGetAccList>.Ok(_Exist.ToRes());
            });
        }

        /// <summary>
        /// 绑定一个代理下的多个帐户
        /// </summary>
        public Result<List<ResGetAccList>> AccAdds(UserAccAdds aAccounts)
        {
            return ChangeAsUser((aData, aUser) => AddAccounts(aData, aUser, aAccounts));
        }

        /// <summary>
        /// 修改绑定的帐户
        /// </summary>
        public Result<object> AccEdit(UserAccEdit aAccount)
        {
            return ChangeAsUser<object>((aData, aUser) =>
            {
                StoreAccount _Exist = aAccount == null ? null : aUser.Accounts.FirstOrDefault(c => c.AccID == aAccount.AccID && c.Platform == aAccount.Platform);
                if (_Exist == null)
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "帐户未绑定");
                }
                _Exist.AccName = aAccount.AccName ?? _Exist.AccName;
                _Exist.LName = aAccount.LName ?? _Exist.LName;
                _Exist.Pwd = aAccount.Pwd ?? _Exist.Pwd;
                return Result<object>.Ok(null);
            });
        }

        /// <summary>
        /// 解绑帐户（移到历史记录）：按帐户号，不论所给的平台
        /// </summary>
        public Result<object> AccDeletes(UserAccDeletes aAccounts)
        {
            return ChangeAsUser<object>((aData, aUser) => DeleteAccounts(aUser, aAccounts));
        }

        internal static Result<ResGetAccList> AddAccount(StoreData aData, StoreUser aUser, UserAccAdd aAccount)
        {
            if (aAccount == null || aAccount.AccID == 0)
            {
                return Result<ResGetAccList>.Fail(EResutStatus.Failure, CodeInvalid, "帐户为空");
            }
            StoreAccount _Exist = aUser.Accounts.FirstOrDefault(c => c.AccID == aAccount.AccID && c.Platform == aAccount.Platform);
            if (_Exist != null)
            {
                return Result<ResGetAccList>.Ok(_Exist.ToRes());
            }
            if (aData.Users.Any(c => c.Id != aUser.Id && c.Accounts.Any(a => a.AccID == aAccount.AccID && a.Platform == aAccount.Platform)))
            {
                return Result<ResGetAccList>.Fail(EResutStatus.Failure, CodeInvalid, "帐户已被其他用户绑定");
            }
            if (!HasRoom(aUser, aAccount.Platform, 1))
            {
                return Result<ResGetAccList>.Fail(EResutStatus.Failure, CodeAccountLimit, "可绑定的帐户数已满");
            }
            StoreAccount _New = new StoreAccount() { AccID = aAccount.AccID, AccName = aAccount.AccName, LName = aAccount.LName, Pwd = aAccount.Pwd, Platform = aAccount.Platform, PT = aAccount.PT };
            aUser.Accounts.Add(_New);
            aUser.History.RemoveAll(c => c.AccID == _New.AccID && c.Platform == _New.Platform);
            return Result<ResGetAccList>.Ok(_New.ToRes());
        }

        internal static Result<List<ResGetAccList>> AddAccounts(StoreData aData, StoreUser aUser, UserAccAdds aAccounts)
        {
            if (aAccounts == null || aAccounts.Accs == null || aAccounts.Accs.Count == 0)
            {
                return Result<List<ResGetAccList>>.Fail(EResutStatus.Failure, CodeInvalid, "帐户为空");
            }
            int _NewCount = aAccounts.Accs.Count(c => !aUser.Accounts.Any(a => a.AccID == c.AccID && a.Platform == aAccounts.Platform));
            if (!HasRoom(aUser, aAccounts.Platform, _NewCount))
            {
                return Result<List<ResGetAccList>>.Fail(EResutStatus.Failure, CodeAccountLimit, "可绑定的帐户数已满");
            }
            ResUserAgent _Agent = aUser.Agents.FirstOrDefault(c => c.PA_Name == aAccounts.AgentName);
            if (_Agent == null)
            {
                _Agent = new ResUserAgent() { PA_ID = aUser.Agents.Count == 0 ? 1 : aUser.Agents.Max(c => c.PA_ID) + 1, PA_Name = aAccounts.AgentName };
                aUser.Agents.Add(_Agent);
            }
            _Agent.PA_Pwd = aAccounts.AgentPwd;
            List<ResGetAccList> _List = new List<ResGetAccList>();
            foreach (UserAccAddItem item in aAccounts.Accs)
            {
                Result<ResGetAccList> _One = AddAccount(aData, aUser, new UserAccAdd() { AccID = item.AccID, AccName = item.AccName, LName = item.LName, Platform = aAccounts.Platform, PT = aAccounts.PT });
                if (_One.Status != EResutStatus.Success)
                {
                    return Result<List<ResGetAccList>>.Fail(_One.Status, CodeInvalid, _One.GetFirstErroMsg());
                }
                StoreAccount _Stored = aUser.Accounts.First(c => c.AccID == item.AccID && c.Platform == aAccounts.Platform);
                _Stored.PA_ID = _Agent.PA_ID;
                _Stored.PA_Name = _Agent.PA_Name;
                _List.Add(_Stored.ToRes());
            }
            return Result<List<ResGetAccList>>.Ok(_List);
        }

        internal static Result<object> DeleteAccounts(StoreUser aUser, UserAccDeletes aAccounts)
        {
            if (aAccounts == null || aAccounts.AccIds == null)
            {
                return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "帐户为空");
            }
            List<StoreAccount> _Removed = aUser.Accounts.Where(c => aAccounts.AccIds.Contains(c.AccID)).ToList();
            foreach (StoreAccount item in _Removed)
            {
                aUser.Accounts.Remove(item);
                aUser.History.RemoveAll(c => c.AccID == item.AccID && c.Platform == item.Platform);
                aUser.History.Add(item);
            }
            return Result<object>.Ok(_Removed.Count);
        }

        private static bool HasRoom(StoreUser aUser, EPlatform aPlatform, int aAdding)
        {
            int _Limit;
            Grants.AccountLimits.TryGetValue(aPlatform, out _Limit);
            return aUser.Accounts.Count(c => c.Platform == aPlatform) + aAdding <= _Limit;
        }
        #endregion

        #region 商品与支付
        /// <summary>
        /// 法务服务商品（用户文件的 LegalGoods）
        /// </summary>
        public Result<List<Goods_Legal>> GetGoodsLegal(object aRequest)
        {
            return AsUser((aData, aUser) => Result<List<Goods_Legal>>.Ok(aData.LegalGoods.ToList()));
        }

        /// <summary>
        /// 商品（用户文件的 Goods），按商品号、产品号或商品号列表
        /// </summary>
        public Result<List<ResUserGetGoods>> GetGoods(UserGetGoods aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                IEnumerable<StoreGoods> _Goods = aData.Goods;
                if (aRequest != null && aRequest.goodid != 0)
                {
                    _Goods = _Goods.Where(c => c.GoodsId == aRequest.goodid);
                }
                if (aRequest != null && aRequest.proid != 0)
                {
                    _Goods = _Goods.Where(c => c.ProId == aRequest.proid);
                }
                if (aRequest != null && aRequest.goodids != null && aRequest.goodids.Count > 0)
                {
                    _Goods = _Goods.Where(c => aRequest.goodids.Contains(c.GoodsId));
                }
                return Result<List<ResUserGetGoods>>.Ok(_Goods.Select(c => c.ToRes()).ToList());
            });
        }

        /// <summary>
        /// 下单：为目录里的商品记一个未付的订单；付款只在 Grants.PaidOrders 里记（默认没有）
        /// </summary>
        public Result<ResUserPayment> Payment(UserPayment aPayment, int aTimeout)
        {
            return AsUser((aData, aUser) =>
            {
                if (aPayment == null || !aData.Goods.Any(c => c.GoodsId == aPayment.goodsid) && !aData.LegalGoods.Any(c => c.GoodsId == aPayment.goodsid))
                {
                    return Result<ResUserPayment>.Fail(EResutStatus.Failure, CodeInvalid, "商品不存在");
                }
                string _OrderId = Guid.NewGuid().ToString("N");
                Orders[_OrderId] = aUser.Id;
                SdkLog.Write(string.Format("下单（未付）：用户 {0} 商品 {1} 金额 {2} 订单 {3}", aUser.UName, aPayment.goodsid, aPayment.price, _OrderId));
                return Result<ResUserPayment>.Ok(new ResUserPayment() { uniqueid = _OrderId, code_url = "order:" + _OrderId });
            });
        }
        #endregion

        #region 短信与密码
        /// <summary>
        /// 发短信验证码：只记日志，验证码在结果里返回
        /// </summary>
        public Result<ResSendSms> SendSms(UserSendSms aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                if (aRequest == null || string.IsNullOrEmpty(aRequest.M) || aRequest.M != aUser.Mobile)
                {
                    return Result<ResSendSms>.Fail(EResutStatus.Failure, CodeInvalid, "手机号与用户不符");
                }
                string _Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                smsCodes[aRequest.M] = _Code;
                SdkLog.Write(string.Format("短信（{0}）发往 {1}：验证码 {2}", aRequest.ST, aRequest.M, _Code));
                return Result<ResSendSms>.Ok(new ResSendSms() { Code = _Code });
            });
        }

        /// <summary>
        /// 用手机验证码改密码
        /// </summary>
        public Result<object> EditPwdME(UserEditPwdME aRequest)
        {
            return ChangeAsUser<object>((aData, aUser) =>
            {
                string _Code;
                if (aRequest == null || string.IsNullOrEmpty(aRequest.M) || aRequest.M != aUser.Mobile
                    || !smsCodes.TryGetValue(aRequest.M, out _Code) || _Code != aRequest.C)
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "验证码错误");
                }
                if (string.IsNullOrEmpty(aRequest.Pwd))
                {
                    return Result<object>.Fail(EResutStatus.Failure, CodeInvalid, "密码为空");
                }
                aUser.PwdHash = LocalStore.HashPassword(aRequest.Pwd);
                smsCodes.TryRemove(aRequest.M, out _Code);
                return Result<object>.Ok(null);
            });
        }
        #endregion
    }
}
