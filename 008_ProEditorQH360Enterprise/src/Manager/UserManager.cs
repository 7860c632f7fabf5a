/*
 * Loads the signed-in user's data at startup and keeps it in static members for the rest of the
 * app: the profile, per-product permissions, a merged list of server-bound and locally stored
 * accounts, the about data and a set of QR code images. ToInitialization loads permissions first
 * and loads accounts only if that succeeds. It stores its outcome in InitResult and starts a
 * background thread that fills CurrntWeixinCode in parallel. Each QR entry first gets a bundled
 * placeholder image, which is replaced only when the service answers within two seconds. Most
 * methods catch their own exceptions, log them and return a Result with Error status instead of
 * throwing.
 */
using Privonex.MainSDK;
using Privonex.Tracking;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Config;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Drawing;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Pro.QH360API.Model.Response;
using Pro.PlatformQH360;
using Privonex.Tracking.model;
using Privonex.MainSDK.Models.Soft;
using ZXing;
namespace Pro.EditorQH360Enterprise.Manager
{
    public class UserManager
    {
        /// <summary>
        /// Set only by InitUserInfo. Every GetWeixinCode method reads its Id while building the
        /// request, so it must be set before ToInitialization starts the QR thread; otherwise those
        /// methods end in their catch block before any entry is added.
        /// </summary>
        public static ResGetInfo CurrrentUser { get; set; }
        /// <summary>
        /// Created once by InitPermissions with an empty ResPermissions for each product in
        /// ProductConfig.ContainProducts, so lookups by those keys find an entry even when the
        /// server returns nothing for a product.
        /// </summary>
        public static ConcurrentDictionary<EProduct, ResPermissions> CurrrentPermission;
        /// <summary>
        /// Holds the server-bound accounts plus the local ones whose AccID the server did not
        /// return; InitAccounts only appends to it.
        /// </summary>
        public static List<ResGetAccList> UserAccounts = new List<ResGetAccList>();
        /// <summary>
        /// Holds local accounts left out of UserAccounts because the server returned the same
        /// AccID.
        /// </summary>
        public static List<ResGetAccList> IgnoreAccounts = new List<ResGetAccList>();
        /// <summary>
        /// QR images keyed by the request's mid followed by fid, joined as plain strings, so
        /// "10000" and "10500" give "1000010500". It is written from several parallel methods,
        /// which is why a concurrent dictionary is used.
        /// </summary>
        public static ConcurrentDictionary<string, BitmapImage> CurrntWeixinCode;
        /// <summary>
        /// Set by InitSoftAboutUs, and null after a non-success reply.
        /// </summary>
        public static List<AboutData> SoftAboutUs;
        /// <summary>
        /// 初始化帐户
        /// </summary>
        public static Result<object> InitAccounts()
        {
            //回调信息
            try
            {
                // The result starts as Warn and becomes Success only after both sources are
                // merged. If either source fails, its own status and header are returned at once,
                // and UserAccounts and IgnoreAccounts are left untouched.
                Result<object> result = new Result<object>() { Status = EResutStatus.Warn };
                // Maps AccID to server account; used below to find which local accounts duplicate
                // a server one.
                Dictionary<long, ResGetAccList> bindedAccount = new Dictionary<long, ResGetAccList>();
                //获取绑定、历史帐户
                var bindeds = GetBindeds();
                if (bindeds.Status != EResutStatus.Success)
                {
                    return new Result<object>() { Status = bindeds.Status, Header = bindeds.Header };
                }
                var localbindeds = GetLocalAccountBinded();
                if (localbindeds.Status != EResutStatus.Success)
                {
                    return new Result<object>() { Status = localbindeds.Status, Header = localbindeds.Header };
                }
                // Recreated if something set them to null, because the merge below appends to the
                // lists rather than assigning them.
                if (UserAccounts == null)
                {
                    UserAccounts = new List<ResGetAccList>();
                }
                if (IgnoreAccounts == null)
                {
                    IgnoreAccounts = new List<ResGetAccList>();
                }
                // All server accounts go in first, so when IDs clash the server entry is the one
                // kept in UserAccounts.
                if (bindeds.Body != null && bindeds.Body.Count > 0)
                {
                    foreach (var item in bindeds.Body)
                    {
                        bindedAccount[item.AccID] = item;
                    }
                    UserAccounts.AddRange(bindeds.Body);
                }
                if (localbindeds.Body != null && localbindeds.Body.Count > 0)
                {
                    // Example: server AccIDs {1, 2} and local {2, 3} leave UserAccounts as [1, 2,
                    // 3], with 2 taken from the server, and IgnoreAccounts as [2], holding the
                    // local copy.
                    foreach (var item in localbindeds.Body)
                    {
                        if (bindedAccount.ContainsKey(item.AccID))
                        {
                            IgnoreAccounts.Add(item);
                        }
                        else
                        {
                            UserAccounts.Add(item);
                        }

                    }
                }
                // Runs after the merge because the tracking events count the final UserAccounts
                // list.
                TrackingLocalAccount();
                result.Status = EResutStatus.Success;
                return result;
            }
            catch (Exception ex) { Log.Print.Error("初始化帐户异常", ex); return new Result<object>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } }; }
        }
        /// <summary>
        /// Fetches the server's account list and refreshes tokens and company data on it before
        /// returning it. The dictionary below maps AccID to the same objects held in items, so
        /// every update made through it shows up in the returned list. If the list call fails, Warn
        /// is returned with the service header. If the later token or info calls fail, this is
        /// ignored, and those accounts keep the values from the list call.
        /// </summary>
        private static Result<List<ResGetAccList>> GetBindeds()
        {
            Result<List<ResGetAccList>> result = new Result<List<ResGetAccList>>() { Status = EResutStatus.Warn };
            try
            {
                Result<List<ResGetAccList>> ResGetAccList = new UserService().GetAccList();
                if (ResGetAccList.Status != EResutStatus.Success)
                {
                    result.Header = ResGetAccList.Header;
                    return result;
                }
                List<ResGetAccList> items = ResGetAccList.Body;
                if (items != null && items.Count > 0)
                {
                    // If two items share an AccID, only the later one is kept here and receives
                    // the updates.
                    Dictionary<long, ResGetAccList> resGetAccList = new Dictionary<long, ResGetAccList>();
                    List<long> nagents = new List<long>();
                    Dictionary<int, int> agents = new Dictionary<int, int>();
                    foreach (var item in items)
                    {
                        // Accounts with an empty PA_Name get tokens in one batch below; the rest
                        // are grouped by PA_ID.
                        if (string.IsNullOrEmpty(item.PA_Name))//非管家的帐户需要获取授权
                        {
                            nagents.Add(item.AccID);
                        }
                        else
                        {
                            // Keyed by PA_ID so each agent is looked up and logged in once; for
                            // example, three accounts under PA_ID 7 cause a single GetAgent call.
                            agents[item.PA_ID] = item.PA_ID;
                        }
                        resGetAccList[item.AccID] = item;
                    }
                    #region 更新点金的Token
                    if (nagents != null && nagents.Count > 0)
                    {
                        // One request covers every account without PA_Name. Reply entries are
                        // matched back by Aid, and any Aid not in the list is skipped.
                        AccountDJTokens dJTokens = new AccountDJTokens() { Accids = nagents, Type = ETokenTypeDJ.Account };
                        Result<List<ResDJToken>> DJTokens = new AccountService().DianjingTokens(dJTokens);
                        if (DJTokens.Status == EResutStatus.Success && DJTokens.Body != null)
                        {
                            var ResDJTokens = DJTokens.Body;
                            if (ResDJTokens != null && ResDJTokens.Count > 0)
                            {
                                foreach (var item in ResDJTokens)
                                {
                                    if (resGetAccList.ContainsKey(item.Aid))
                                    {
                                        resGetAccList[item.Aid].AccessToken = item.AT;
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    #region 更新管家账户的Token
                    if (agents != null && agents.Count > 0)
                    {
                        // For each distinct agent, this fetches the stored name and password and
                        // logs in with them. Agents missing either value are skipped without a
                        // login.
                        foreach (var item in agents.Values)
                        {
                            UserAgent rep = new UserAgent() { Plat = EPlatform.QH360, AgentId = item };
                            Result<ResUserAgent> ResUserAgents = new UserService().GetAgent(rep);
                            if (ResUserAgents.Status == EResutStatus.Success
                                && ResUserAgents.Body != null
                                && !string.IsNullOrEmpty(ResUserAgents.Body.PA_Name)
                                && !string.IsNullOrEmpty(ResUserAgents.Body.PA_Pwd)
                                )
                            {
                                Pro.QH360API.Model.Response.AccountResponse.ManagerLoginType managerToken;
                                var ManagerLogin = LoginHelper.ManagerLogin(ResUserAgents.Body.PA_Name, ResUserAgents.Body.PA_Pwd, out managerToken);
                                if (ManagerLogin.Status == QH360API.Common.ResultStatus.Success && managerToken.customerList != null
                                    && managerToken.customerList != null
                                    && managerToken.customerList.Count > 0)
                                {
                                    //更新管家账户
                                    foreach (var itemAtt in managerToken.customerList)
                                    {
                                        // The login's customerList carries one token per uid; uids
                                        // not among the listed accounts are ignored.
                                        if (resGetAccList.ContainsKey(itemAtt.uid))
                                        {
                                            resGetAccList[itemAtt.uid].AccessToken = itemAtt.accessToken;
                                        }
                                    }

                                }
                            }
                        }
                    }
                    #endregion
                    #region 更新点金信息

                    if (items != null && items.Count > 0)
                    {
                        // Company and industry data are requested for all accounts, with or
                        // without PA_Name, and written into each matching account's QH360Data.
                        AccountDJInfo dJInfoReq = new AccountDJInfo() { Accids = items.Select(c => c.AccID).ToList() };
                        Result<List<ResDJInfo>> djInfoResult = new AccountService().DianjingInfo(dJInfoReq);
                        if (djInfoResult.Status == EResutStatus.Success && djInfoResult.Body != null)
                        {
                            foreach (var item in djInfoResult.Body)
                            {
                                if (resGetAccList.ContainsKey(item.aid))
                                {
                                    resGetAccList[item.aid].QH360Data.CompanyName = item.company;
                                    resGetAccList[item.aid].QH360Data.Industry1 = item.industry1;
                                    resGetAccList[item.aid].QH360Data.Industry2 = item.industry2;
                                }
                            }
                        }
                    }

                    #endregion
                }
                // When the list call succeeded, Success is returned even if items is null or
                // empty.
                result.Body = items;
                result.Status = EResutStatus.Success;
                return result;
            }
            catch (Exception ex) { Log.Print.Error("获取绑定帐户异", ex); return new Result<List<ResGetAccList>>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } }; }

        }
        /// <summary>
        /// Turns rows from the local user store into the same account type the server returns. Each
        /// account gets Platform QH360 and a fresh QH360Data with IsCloud 0, which
        /// TrackingLocalAccount later counts in its first list. With no local rows, Body stays null
        /// under Success, and InitAccounts treats that as nothing to merge.
        /// </summary>
        private static Result<List<ResGetAccList>> GetLocalAccountBinded()
        {
            Result<List<ResGetAccList>> result = new Result<List<ResGetAccList>>() { Status = EResutStatus.Warn };
            try
            {
                List<ResGetAccList> ResGetAccList = null;
                var localBinded = Editor.BLL.EditorUser.BUser.GetList();
                if (localBinded != null && localBinded.Count > 0)
                {
                    ResGetAccList = new List<ResGetAccList>();
                    foreach (var item in localBinded)
                    {
                        ResGetAccList account = new ResGetAccList();
                        account.AccessToken = item.AccessToken;
                        account.AccID = item.ID;
                        account.AccName = item.AccountName;
                        account.LName = item.LoginName;
                        account.PA_Name = item.AgentName;
                        account.Platform = EPlatform.QH360;
                        account.QH360Data = new QH360AttachData();
                        account.QH360Data.IsCloud = 0;
                        ResGetAccList.Add(account);
                    }
                }
                result.Body = ResGetAccList;
                result.Status = EResutStatus.Success;
                return result;
            }
            catch (Exception ex) { Log.Print.Error("获取绑定帐户异", ex); return new Result<List<ResGetAccList>>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } }; }

        }
        /// <summary>
        /// 初始化资格
        /// </summary>
        public static Result<object> InitPermissions()
        {
            // Preset to Warn with code 3, so any early return reports failure; a failed service
            // call sets the same error again below.
            Result<object> result = new Result<object>();
            result.SetErro(EResutStatus.Warn, 3, "获取权限出现错误");
            try
            {
                //初始化权限记录表
                if (CurrrentPermission == null)
                {
                    // Done only on the first call. Later calls keep the earlier entries and
                    // overwrite just the ones the server returns.
                    CurrrentPermission = new ConcurrentDictionary<EProduct, ResPermissions>();
                    foreach (var item in ProductConfig.ContainProducts)
                    {
                        CurrrentPermission[item] = new ResPermissions();
                    }
                }
                // A single request covers every product in ContainProducts.
                Result<List<ResPermissions>> ResPermissions = new UserService().GetPermissions(ProductConfig.ContainProducts.ToArray());
                if (ResPermissions.Status != EResutStatus.Success)
                {
                    result.Header = ResPermissions.Header;
                    result.SetErro(EResutStatus.Warn, 3, "获取权限出现错误");
                    return result;
                }

                if (ResPermissions.Body != null && ResPermissions.Body.Count > 0)
                {
                    #region 分别取出各个模块的权限
                    // Four products are picked out of the reply by ProId, and any other entries
                    // are not stored. Details is turned into its string form and parsed into the
                    // product's own permission type before the entry is stored.
                    var shellPermission = ResPermissions.Body.Find(c => c.ProId == ProductConfig.ShellProductType);//取出外壳权限
                    if (shellPermission != null)
                    {
                        if (shellPermission.Details != null)
                        {
                            var tempDetailStr = shellPermission.Details.ToString();
                            shellPermission.Details = Pro.Common.MyJson.Deserialize<Privonex.MainSDK.Models.DetailPermission.PermissionQH360Enterprise>(tempDetailStr);
                        }
                        CurrrentPermission[ProductConfig.ShellProductType] = shellPermission;
                    }

                    // The assistant permission is stored as received; its Details is not
                    // converted.
                    var assistantPermission = ResPermissions.Body.Find(c => c.ProId == Privonex.MainSDK.EProduct.QH360Assistant);//取出助手权限

                    if (assistantPermission != null)
                    {
                        CurrrentPermission[Privonex.MainSDK.EProduct.QH360Assistant] = assistantPermission;
                    }

                    var editPermission = ResPermissions.Body.Find(c => c.ProId == ProductConfig.EditType); //取出编辑器权限
                    if (editPermission != null)
                    {
                        if (editPermission.Details != null)
                        {
                            var tempStr = editPermission.Details.ToString();
                            editPermission.Details = Pro.Common.MyJson.Deserialize<Privonex.MainSDK.Models.DetailPermission.PermissionQH360Edit>(tempStr);
                        }
                        CurrrentPermission[ProductConfig.EditType] = editPermission;
                    }

                    var reportPermission = ResPermissions.Body.Find(c => c.ProId == Privonex.MainSDK.EProduct.QH360Report);//取出报表权限
                    if (reportPermission != null)
                    {
                        if (reportPermission.Details != null)
                        {
                            var tempStr = reportPermission.Details.ToString();
                            reportPermission.Details = Pro.Common.MyJson.Deserialize<Privonex.MainSDK.Models.DetailPermission.PermissionQH360Report>(tempStr);
                        }
                        CurrrentPermission[Privonex.MainSDK.EProduct.QH360Report] = reportPermission;
                    }
                    #endregion
                }
                // Also returns Success when the reply body is empty; the map then keeps its empty
                // or earlier entries.
                result.Status = EResutStatus.Success;
                return result;
            }
            catch (Exception ex) { Log.Print.Error("获取权限出现错误", ex); return new Result<object>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } }; }
        }
        /// <summary>
        /// 初始化用户信息
        /// </summary>
        public static Result<object> InitUserInfo()
        {
            // On success, CurrrentUser is replaced with the server profile. On failure it keeps
            // its previous value, and the Warn result carries the service header. ToInitialization
            // does not call this, so it has to run first for the QR methods to build their
            // requests.
            try
            {
                Result<object> result = new Result<object>() { Status = EResutStatus.Warn };
                Result<ResGetInfo> ResGetInfo = new UserService().GetInfo();
                if (ResGetInfo.Status != EResutStatus.Success)
                {
                    result.Header = ResGetInfo.Header;
                    return result;
                }
                CurrrentUser = ResGetInfo.Body;
                result.Status = EResutStatus.Success;
                return result;
            }
            catch (Exception ex) { Log.Print.Error("获取权限出现错误", ex); return new Result<object>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } }; }
        }
        #region 初始化应用
        /// <summary>
        /// Set before any work starts, so a second call returns InitResult as it stands at that
        /// moment instead of running again. This holds even if the second call arrives while the
        /// first is still running.
        /// </summary>
        private static bool isToInitialization = false;
        /// <summary>
        /// One service instance, shared by all the parallel QR methods.
        /// </summary>
        private static WeixinService CurrentWeixinService = new WeixinService();
        /// <summary>
        /// Read once, when the class is first initialized, and sent as sv with every QR request.
        /// </summary>
        private static string Version = Utils.Version();
        /// <summary>
        /// Stays Warn until the first ToInitialization completes without an exception; if that call
        /// throws, every later call still gets Warn.
        /// </summary>
        public static Result<object> InitResult = new Result<object>() { Status = EResutStatus.Warn };
        /// <summary>
        /// 初始化应用
        /// </summary>
        public static Result<object> ToInitialization()
        {

            Result<object> result = new Result<object>() { Status = EResutStatus.Warn };
            try
            {
                #region 验证是否已经
                if (isToInitialization)
                {
                    return InitResult;
                }
                #endregion
                // Accounts load only when permissions succeeded. The about data result is ignored,
                // and the QR thread runs on its own, so neither affects the status returned here.
                isToInitialization = true;
                #region 数据初始化
                //初始化权限信息
                result = InitPermissions();
                //初始化帐户和历史记录（立即执行）
                result = result.Status == EResutStatus.Success ? InitAccounts() : result;
                //初始化关于我们
                InitSoftAboutUs();
                //获取二维码
                new Thread(new ThreadStart(GetGroudInfo)) { IsBackground = true }.Start();
                #endregion
                // A successful chain is reported as a fresh Success result with no body or header;
                // a failure keeps the result of the step that failed.
                result = result.Status == EResutStatus.Success ? new Result<Object>() { Status = EResutStatus.Success } : result;
                InitResult = result;
                return InitResult;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
                return new Result<object>() { Status = EResutStatus.Error, Header = new ResutHeader() { Falures = new ResutHeader.ResutFalure[] { new ResutHeader.ResutFalure() { Mess = ex.Message } } } };
            }


        }
        #endregion
        /// <summary>
        /// 初始化关于我们
        /// </summary>
        public static Result<List<AboutData>> InitSoftAboutUs()
        {
            // Starts as Warn, so an exception thrown by the service call still returns Warn, and
            // SoftAboutUs is left unchanged in that case. Otherwise SoftAboutUs takes the reply
            // body, or null when the reply is not Success.
            Result<List<AboutData>> ResAbout = new Result<List<AboutData>>() { Status = EResutStatus.Warn };
            try
            {
                ResAbout = new SoftService().About(new About() { proid = (int)ProductConfig.ExecProductType });
                if (ResAbout.Status == EResutStatus.Success)
                {
                    SoftAboutUs = ResAbout.Body;
                }
                else
                {
                    SoftAboutUs = null;
                }
                return ResAbout;
            }
            catch (Exception ex) { Log.Print.Error("初始化关于我们失败", ex); }
            return ResAbout;
        }
        #region 并行初始化应用
        /// <summary>
        /// Runs on the background thread started by ToInitialization and blocks it until all four
        /// QR requests finish. Each request handles its own errors, so one failing request does not
        /// stop the others.
        /// </summary>
        private static void GetGroudInfo()
        {
            #region 设置属性
            try
            {
                Parallel.Invoke(
                () => { GetWeixinCode5v1000(); },
                () => { GetWeixinCode10000v10500(); },//10000<9.0.0
                () => { GetWeixinCode10000v20300(); },//10000>=9.0.0
                () => { GetWeixinCodeQH360(); }
                );
            }
            catch (Exception ex) { Log.Print.Error("初始化获取群二维码信息失败", ex); }
            #endregion
        }
        #endregion
        #region 获取Hard信息
        /// <summary>
        /// Passes hardware values (CPU id, processor count, physical memory, MAC and primary screen
        /// size) through ComputerInfo.GetId; the resulting string is sent as cid in every QR
        /// request.
        /// </summary>
        private static string GetMachineId()
        {
            return new ComputerInfo()
            {
                c = Utils.GetCPUId(),
                cc = System.Environment.ProcessorCount,
                m = Utils.GetPhysicalMemory(),
                mac = Utils.GetHostPhyMACString(),
                rh = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight),
                rw = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth),
            }.GetId();
        }
        /// <summary>
        /// Does the same for the operating system (platform, machine name, service pack and version
        /// strings); the result is sent as osid.
        /// </summary>
        private static string GetSysId()
        {
            return new SystemInfo()
            {
                p = Environment.OSVersion.Platform,
                sn = Environment.MachineName,
                sp = Environment.OSVersion.ServicePack,
                v = Environment.OSVersion.Version.ToString(),
                vf = Environment.OSVersion.VersionString
            }.GetId();
        }
        #endregion
        /// <summary>
        /// Every GetWeixinCode method follows the same steps with its own mid, fid and placeholder.
        /// It builds the request and puts the placeholder under key mid+fid. It then calls the
        /// service up to twice inside a task and waits at most 2000 ms. Here the key is "300167".
        /// </summary>
        private static void GetWeixinCode5v1000()
        {
            try
            {
                #region 获取至尊账户-管理员-V5V100V167
                var rep = new getWeixinCodeLinkReq()
                {
                    uid = CurrrentUser.Id,
                    pid = 119,
                    mid = 300.ToString(),
                    fid = "167",
                    cid = GetMachineId(),
                    osid = GetSysId(),
                    sv = Version
                };
                // Created lazily, because any of the parallel methods may be the first to need it.
                if (CurrntWeixinCode == null)
                {
                    CurrntWeixinCode = new ConcurrentDictionary<string, BitmapImage>();
                }
                var key = rep.mid + rep.fid;
                // The placeholder is created through InvokeHelper at Normal dispatcher priority;
                // the entry shows this bundled image until a real code arrives.
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    CurrntWeixinCode[key] = new BitmapImage(new Uri("pack://application:,,,/Pro.EditorQH360Enterprise;component/Resources/weixin3.png", UriKind.RelativeOrAbsolute));

                }, DispatcherPriority.Normal);
                Result<getWeixinCodeLinkRsp> Result = null;
                // If the wait times out, Wait returns false, the condition stops there, and the
                // placeholder stays. The task is not cancelled and may finish later, but then
                // nothing updates the dictionary. On success, the returned url is rendered locally
                // as a QR image that replaces the placeholder; if conversion fails, null is
                // stored.
                if (Task.Factory.StartNew(() =>
                {

                    // At most two attempts. The loop stops at the first Success, and Result keeps
                    // the last reply either way.
                    for (int i = 0; i < 2; i++)
                    {
                        Result = CurrentWeixinService.getWeixinImage(rep);
                        if (Result.Status == EResutStatus.Success)
                            break;
                    }
                }).Wait(2000) && Result.Status == EResutStatus.Success && Result.Body != null)
                {
                    BitmapImage img = ConvertBitmapImage(Result.Body.url);
                    CurrntWeixinCode[key] = img;
                }
                #endregion

            }
            catch (Exception ex) { Log.Print.Error("获取至尊账户-管理员-V5V100V167", ex); }
        }
        /// <summary>
        /// Same steps as above, with key "1000010500" and the weixin1 placeholder.
        /// </summary>
        private static void GetWeixinCode10000v10500()
        {
            try
            {
                #region 非cpc管理
                var rep = new getWeixinCodeLinkReq()
                {
                    uid = CurrrentUser.Id,
                    pid = 119,
                    mid = 10000.ToString(),
                    fid = 10500.ToString(),
                    cid = GetMachineId(),
                    osid = GetSysId(),
                    sv = Version
                };
                if (CurrntWeixinCode == null)
                {
                    CurrntWeixinCode = new ConcurrentDictionary<string, BitmapImage>();
                }
                var key = rep.mid + rep.fid;
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    CurrntWeixinCode[key] = new BitmapImage(new Uri("pack://application:,,,/Pro.EditorQH360Enterprise;component/Resources/weixin1.png", UriKind.RelativeOrAbsolute));

                }, DispatcherPriority.Normal);
                Result<getWeixinCodeLinkRsp> Result = null;
                if (Task.Factory.StartNew(() =>
                {

                    for (int i = 0; i < 2; i++)
                    {
                        Result = CurrentWeixinService.getWeixinImage(rep);
                        if (Result.Status == EResutStatus.Success)
                            break;
                    }
                }).Wait(2000) && Result.Status == EResutStatus.Success && Result.Body != null)
                {
                    BitmapImage img = ConvertBitmapImage(Result.Body.url);
                    CurrntWeixinCode[key] = img;
                }
                #endregion

            }
            catch (Exception ex) { Log.Print.Error("获取至尊账户-管理员-V5V100V167", ex); }
        }
        /// <summary>
        /// Same steps, with key "1000020300". It uses the same weixin1 image as the method above
        /// but keeps its own entry.
        /// </summary>
        private static void GetWeixinCode10000v20300()
        {
            try
            {
                #region 非cpc管理
                var rep = new getWeixinCodeLinkReq()
                {
                    uid = CurrrentUser.Id,
                    pid = 119,
                    mid = 10000.ToString(),
                    fid = 20300.ToString(),
                    cid = GetMachineId(),
                    osid = GetSysId(),
                    sv = Version
                };
                if (CurrntWeixinCode == null)
                {
                    CurrntWeixinCode = new ConcurrentDictionary<string, BitmapImage>();
                }
                var key = rep.mid + rep.fid;
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    CurrntWeixinCode[key] = new BitmapImage(new Uri("pack://application:,,,/Pro.EditorQH360Enterprise;component/Resources/weixin1.png", UriKind.RelativeOrAbsolute));

                }, DispatcherPriority.Normal);
                Result<getWeixinCodeLinkRsp> Result = null;
                if (Task.Factory.StartNew(() =>
                {

                    for (int i = 0; i < 2; i++)
                    {
                        Result = CurrentWeixinService.getWeixinImage(rep);
                        if (Result.Status == EResutStatus.Success)
                            break;
                    }
                }).Wait(2000) && Result.Status == EResutStatus.Success && Result.Body != null)
                {
                    BitmapImage img = ConvertBitmapImage(Result.Body.url);
                    CurrntWeixinCode[key] = img;
                }
                #endregion

            }
            catch (Exception ex) { Log.Print.Error("获取至尊账户-管理员-V5V100V167", ex); }
        }
        /// <summary>
        /// Same steps, with key "52001004" and the weixin2 placeholder.
        /// </summary>
        private static void GetWeixinCodeQH360()
        {
            try
            {
                var rep = new getWeixinCodeLinkReq()
                {
                    uid = CurrrentUser.Id,
                    pid = 119,
                    mid = 5.ToString(),
                    fid = 2001004.ToString(),
                    cid = GetMachineId(),
                    osid = GetSysId(),
                    sv = Version
                };
                if (CurrntWeixinCode == null)
                {
                    CurrntWeixinCode = new ConcurrentDictionary<string, BitmapImage>();
                }
                var key = rep.mid + rep.fid;
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    CurrntWeixinCode[key] = new BitmapImage(new Uri("pack://application:,,,/Pro.EditorQH360Enterprise;component/Resources/weixin2.png", UriKind.RelativeOrAbsolute));

                }, DispatcherPriority.Normal);
                Result<getWeixinCodeLinkRsp> Result = null;
                if (Task.Factory.StartNew(() =>
                {

                    for (int i = 0; i < 2; i++)
                    {
                        Result = CurrentWeixinService.getWeixinImage(rep);
                        if (Result.Status == EResutStatus.Success)
                            break;
                    }
                }).Wait(2000) && Result.Status == EResutStatus.Success && Result.Body != null)
                {
                    BitmapImage img = ConvertBitmapImage(Result.Body.url);
                    CurrntWeixinCode[key] = img;
                }

            }
            catch (Exception ex) { Log.Print.Error("获取360投放管理微信二维码", ex); }
        }
        /// <summary>
        /// Same steps, with key "51017009" and the weixin2 placeholder.
        /// </summary>
        private static void GetWeixinCode5v1017009()
        {
            try
            {
                var rep = new getWeixinCodeLinkReq()
                {
                    uid = CurrrentUser.Id,
                    pid = 119,
                    mid = 5.ToString(),
                    fid = 1017009.ToString(),
                    cid = GetMachineId(),
                    osid = GetSysId(),
                    sv = Version
                };
                if (CurrntWeixinCode == null)
                {
                    CurrntWeixinCode = new ConcurrentDictionary<string, BitmapImage>();
                }
                var key = rep.mid + rep.fid;
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    CurrntWeixinCode[key] = new BitmapImage(new Uri("pack://application:,,,/Pro.EditorQH360Enterprise;component/Resources/weixin2.png", UriKind.RelativeOrAbsolute));

                }, DispatcherPriority.Normal);
                Result<getWeixinCodeLinkRsp> Result = null;
                if (Task.Factory.StartNew(() =>
                {

                    for (int i = 0; i < 2; i++)
                    {
                        Result = CurrentWeixinService.getWeixinImage(rep);
                        if (Result.Status == EResutStatus.Success)
                            break;
                    }
                }).Wait(2000) && Result.Status == EResutStatus.Success && Result.Body != null)
                {
                    BitmapImage img = ConvertBitmapImage(Result.Body.url);
                    CurrntWeixinCode[key] = img;
                }

            }
            catch (Exception ex) { Log.Print.Error("获取至尊账户-管理员-V5V100V167", ex); }
        }
        #region 数据转换工具


        /// <summary>
        /// Encodes aText as a 100 by 100 pixel QR code with zero margin using ZXing, then converts
        /// the bitmap into a BitmapImage. The work runs inside InvokeHelper, and the image is read
        /// from the captured variable after Invoke returns. Null is returned when encoding or
        /// conversion fails.
        /// </summary>
        private static BitmapImage ConvertBitmapImage(string aText)
        {
            BitmapImage _iamge = null;
            try
            {
                Editor.Domain.Common.InvokeHelper.Invoke(null, () =>
                {
                    BarcodeWriter barcodeWriter = new BarcodeWriter();
                    barcodeWriter.Format = BarcodeFormat.QR_CODE;
                    barcodeWriter.Options = new ZXing.Common.EncodingOptions
                    {
                        Width = 100,
                        Height = 100,
                        Margin = 0
                    };
                    Bitmap bmap = barcodeWriter.Write(aText);
                    _iamge = ConvertBitmapImage(bmap);

                }, DispatcherPriority.Normal);
            }
            catch (Exception ex) { Log.Print.Error("生成二维码图片失败", ex); _iamge = null; }

            return _iamge;
        }
        /// <summary>
        /// Saves the bitmap as BMP into memory and decodes it back as a BitmapImage; returns null
        /// on any exception.
        /// </summary>
        private static BitmapImage ConvertBitmapImage(Bitmap bmp)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                    // Saving leaves the stream positioned at its end; rewinding lets the decoder
                    // read from the first byte.
                    ms.Position = 0;
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = ms;
                    // OnLoad makes EndInit read every pixel at once, so the image stays usable
                    // after the using block disposes the stream.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
            }
            catch (Exception ex) { Log.Print.Error("转换图片失败", ex); return null; }
        }
        #endregion
        #region  跟踪本地帐户
        /// <summary>
        /// Splits UserAccounts by QH360Data.IsCloud. Entries with IsCloud 0 go to bindedCount;
        /// entries with another value, or with no QH360Data, go to localCount. Five tracking events
        /// follow: the serialized bindedCount through the old and the new API, its size, then the
        /// serialized localCount and its size. Example: three accounts, two of them with IsCloud 0,
        /// send sizes "2" and "1".
        /// </summary>
        public static void TrackingLocalAccount()
        {
            try
            {
                List<long> bindedCount = new List<long>();
                List<long> localCount = new List<long>();
                if (UserAccounts != null && UserAccounts.Count > 0)
                {
                    foreach (var item in UserAccounts)
                    {
                        if (item.QH360Data != null && item.QH360Data.IsCloud == 0)
                        {
                            bindedCount.Add(item.AccID);
                        }
                        else
                        {
                            localCount.Add(item.AccID);
                        }
                    }
                }
                TrackingManager.Click(EModuleCode.Account, 10, Pro.Common.MyJson.SerializeObject(bindedCount), EDepth.DEPTH_0);
                TrackingManager.ClickV2(EModuleCodeV2.Tool, 3001000, Pro.Common.MyJson.SerializeObject(bindedCount), "");
                TrackingManager.ClickV2(EModuleCodeV2.Tool, 3002000, bindedCount.Count.ToString(), "");
                TrackingManager.ClickV2(EModuleCodeV2.Tool, 3003000, Pro.Common.MyJson.SerializeObject(localCount), "");
                TrackingManager.ClickV2(EModuleCodeV2.Tool, 3004000, localCount.Count.ToString(), "");
            }
            catch (Exception ex) { Log.Print.Error("跟踪本地帐户错误", ex); }
        }
        #endregion

    }

}
