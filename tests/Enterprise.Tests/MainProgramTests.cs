using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using Editor.BLL.EditorUser;
using Editor.BLL.UpdateDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Setting;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Config;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.EditorQH360Enterprise.Common;
using Pro.EditorQH360Enterprise.Config;
using Pro.EditorQH360Enterprise.Controls.Account.Model;
using Pro.EditorQH360Enterprise.Controls.Account.Report;
using Pro.EditorQH360Enterprise.Manager;
using Pro.PlatformQH360;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using MAccountRpt = Report.Model.ReportDB.MAccountRpt;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The main program (008): sign-in and the user's data, accounts, the account report and payment, through the
    /// non-UI code its screens call, over the sign-in stand-in's user file and the ad platform stand-in's store.
    /// </summary>
    [Collection("EditorDb")]
    public class MainProgramTests : IDisposable
    {
        private const long UserID = 28001;
        private const long CloudID = 28011;
        private const long LocalID = 28012;
        private const long NewLocalID = 28013;
        private const long AgentCustomerA = 28021;
        private const long AgentCustomerB = 28022;

        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "mainprogram-" + Guid.NewGuid().ToString("N"));
        private readonly string _UserIndex = DBKey.UserIndex;

        public MainProgramTests()
        {
            Directory.CreateDirectory(this._Dir);
            DeleteUserDatabase();
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            SdkSettings.UserFile = Path.Combine(this._Dir, "users.json");
            ProductConfig.InitEnterprise();
            UserManager.UserAccounts = new List<ResGetAccList>();
            UserManager.IgnoreAccounts = new List<ResGetAccList>();
            File.WriteAllText(SdkSettings.UserFile, "{\"Users\":[{\"Id\":" + UserID + ",\"UName\":\"jmain\",\"PwdHash\":\"" + Sha256("secret") + "\",\"Mobile\":\"13800000000\","
                + "\"Accounts\":[{\"AccID\":" + CloudID + ",\"AccName\":\"cloud\",\"LName\":\"cloud\",\"Platform\":\"QH360\"}]}],"
                + "\"Goods\":[{\"GoodsId\":" + PaymentManager.PayGoodsID + ",\"ProId\":" + (int)EProduct.EditorDianjing + ",\"GoodsName\":\"vip\",\"DisPrice\":100,\"DisYearPrice\":960}]}");
            AccountStore.Save(new AccountData() { uid = CloudID, userName = "cloud", password = "pw", status = 1 });
        }

        public void Dispose()
        {
            new UserService().Logout();
            Grants.Permissions.Clear();
            Grants.AccountLimits.Clear();
            UserManager.CurrrentPermission = null;
            DeleteUserDatabase();
            DBKey.UserIndex = this._UserIndex;
            Directory.Delete(this._Dir, true);
        }

        /// <summary>
        /// Drops the cached connection to the user's local-account database (its path follows the signed-in user).
        /// </summary>
        private static void DeleteUserDatabase()
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorUser, Key = EDBType.EditorUser.ToString() };
            Editor.BLL.Factory.DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            Editor.BLL.Factory.DalFactory.DBManager.DBConn.CloseConn(_Key);
        }

        private static string Sha256(string aText)
        {
            using (SHA256 _Sha = SHA256.Create())
            {
                return string.Concat(_Sha.ComputeHash(Encoding.UTF8.GetBytes(aText)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// What MainWindow.Login does once the sign-in window has signed the user in (the part before the windows).
        /// </summary>
        private static ResGetInfo SignIn()
        {
            Result<ResGetInfo> _Login = new UserService().Login("jmain", "secret");
            DBKey.UserIndex = _Login.Body.Id.ToString();
            UserManager.CurrrentUser = _Login.Body;
            return _Login.Body;
        }

        private static APIResult CallLogin(string aName, ClientLoginModel aModel)
        {
            return (APIResult)typeof(LoginManager).GetMethod(aName, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { aModel });
        }

        private static ClientLoginModel PlatformLogin(string aName, string aPassword)
        {
            GetInfoType _Info;
            string _Token;
            new OAuthService().login(aName, aPassword, out _Info, out _Token);
            return new ClientLoginModel() { accountinfo = _Info, access_token = _Token, login_name = aName, login_password = aPassword };
        }

        [Fact]
        public void StartSignsInLoadsCloudAndLocalAccountsAndUpgradesTheirDatabases()
        {
            ResGetInfo _User = SignIn();
            Assert.True(BUser.AddUserData(new ResGetAccList() { AccID = LocalID, AccName = "local", LName = "local", AccessToken = "t", PA_Name = "" }));
            Assert.True(BUser.AddUserData(new ResGetAccList() { AccID = CloudID, AccName = "cloud-local", LName = "cloud", AccessToken = "t", PA_Name = "" }));

            Assert.Equal(EResutStatus.Success, UserManager.ToInitialization().Status);
            Assert.Equal(new[] { CloudID, LocalID }, MianManager.GetAccountList().Select(c => c.AccID).OrderBy(c => c));
            Assert.Equal("cloud", MianManager.GetAccountByOID(CloudID).AccName);
            Assert.Equal(CloudID, UserManager.IgnoreAccounts.Single().AccID);
            Assert.Same(_User, UserManager.CurrrentUser);

            Assert.True(UpdateDBHelper.ToUpdateDB(UserManager.UserAccounts));

            // no permission unless granted: the local-account trial stays closed
            Assert.False(PaymentManager.CheckLocalAccount(false));
        }

        [Fact]
        public void AccountsAddLocalAndAgentAccountsReloginDeleteAndRemarkUnderTheAccountLimit()
        {
            SignIn();
            Assert.Equal(EResutStatus.Success, UserManager.InitAccounts().Status);
            AccountStore.Save(new AccountData() { uid = NewLocalID, userName = "newlocal", password = "pw2", status = 1 });

            // a local account is kept in the user's local table under its login name
            APIResult _Local = CallLogin("AddJoLogin", PlatformLogin("newlocal", "pw2"));
            Assert.Equal(ResultStatus.Success, _Local.Status);
            Assert.Equal("newlocal", BUser.GetList().Single(c => c.ID == NewLocalID).LoginName);

            // an agent's customers: refused while unpaid, bound once the test grants room
            Directory.CreateDirectory(Path.GetDirectoryName(ManagerService.ManagerFile("agent")));
            File.WriteAllText(ManagerService.ManagerFile("agent"), "{\"password\":\"apw\",\"customers\":[" + AgentCustomerA + "," + AgentCustomerB + "]}");
            AccountStore.Save(new AccountData() { uid = AgentCustomerA, userName = "ca", status = 1 });
            AccountStore.Save(new AccountData() { uid = AgentCustomerB, userName = "cb", status = 1 });
            UserAccAdds _Agent = new UserAccAdds() { AgentName = "agent", AgentPwd = "apw", Platform = EPlatform.QH360, PT = ProductConfig.ExecProductType, Accs = new List<UserAccAddItem>() { new UserAccAddItem() { AccID = AgentCustomerA, AccName = "ca" }, new UserAccAddItem() { AccID = AgentCustomerB, AccName = "cb" } } };
            Result<List<ResGetAccList>> _Refused = UserAccComp.AddUserAccs(_Agent);
            Assert.Equal(Privonex.MainSDK.Api.ServiceBase.CodeAccountLimit, _Refused.Header.Falures[0].Code);
            Grants.AccountLimits[EPlatform.QH360] = 5;
            Assert.Equal(EResutStatus.Success, UserAccComp.AddUserAccs(_Agent).Status);

            UserManager.UserAccounts = new List<ResGetAccList>();
            Assert.Equal(EResutStatus.Success, UserManager.InitAccounts().Status);
            ResGetAccList _Customer = MianManager.GetAccountByOID(AgentCustomerA);
            Assert.Equal("agent", _Customer.PA_Name);
            Assert.Equal(AccountStore.Load(AgentCustomerA).accessToken, _Customer.AccessToken);

            // relogin: the account's token is checked with the platform and the account is then held as signed in
            ResGetAccList _Cloud = MianManager.GetAccountByOID(CloudID);
            _Cloud.AccessToken = PlatformLogin("cloud", "pw").access_token;
            Assert.Null(LoginManager.GetLoginStatus(CloudID));
            Assert.Equal(LoginResultType.Success, LoginManager.CheckLoginStatus(CloudID, false).ResultType);
            Assert.True(LoginManager.GetLoginStatus(CloudID));

            // delete (ToDeleteAccount's server call; the rest of it tells the WPF modules): gone from the user's accounts,
            // also once the accounts are loaded again at the next start
            object[] _Args = new object[] { new List<long>() { AgentCustomerB }, null };
            Assert.True((bool)typeof(MianManager).GetMethod("DataToServer", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, _Args));
            Assert.Null(MianManager.GetAccountByOID(AgentCustomerB));
            UserManager.UserAccounts = new List<ResGetAccList>();
            Assert.Equal(EResutStatus.Success, UserManager.InitAccounts().Status);
            Assert.Null(MianManager.GetAccountByOID(AgentCustomerB));
            Assert.NotNull(MianManager.GetAccountByOID(AgentCustomerA));

            // remark
            SettingManager.SaveRemarkSetting(new List<RemarkSetting>() { new RemarkSetting() { AccountID = CloudID, Remark = "main" } });
            Assert.Equal("main", SettingManager.LoadRemarkSetting().Single(c => c.AccountID == CloudID).Remark);
        }

        [Fact]
        public void AccountDailyReportAndComparisonAndTheirExportTexts()
        {
            SignIn();
            Assert.Equal(EResutStatus.Success, UserManager.InitAccounts().Status);
            ResGetAccList _Cloud = MianManager.GetAccountByOID(CloudID);
            _Cloud.AccessToken = PlatformLogin("cloud", "pw").access_token;
            AccountStore.Use(CloudID, true, aData =>
            {
                aData.figures.Add(new FigureItem() { date = "2026-11-02", device = "PC", keywordId = 1, views = 200, clicks = 3, totalCost = 9 });
                aData.figures.Add(new FigureItem() { date = "2026-11-02", device = "Mobile", keywordId = 1, views = 100, clicks = 2, totalCost = 1 });
                aData.figures.Add(new FigureItem() { date = "2026-10-26", device = "PC", keywordId = 1, views = 50, clicks = 0, totalCost = 0 });
                return true;
            });

            List<MAccountRpt> _Select = MianManager.GetAccountReport(_Cloud, new DateTime(2026, 11, 1), new DateTime(2026, 11, 3));
            MAccountRpt _Day = _Select.Single(c => c.RDate == new DateTime(2026, 11, 2));
            Assert.Equal(300, _Day.RImpression);
            Assert.Equal(5, _Day.RClick);
            Assert.Equal(10, _Day.RCost);
            Assert.Equal(2, _Day.RCpc);
            Assert.Equal(166, _Day.RCtr);
            List<MAccountRpt> _Compared = MianManager.GetAccountReport(_Cloud, new DateTime(2026, 10, 25), new DateTime(2026, 10, 27));
            Assert.Equal(0, _Compared.Single().RCtr);

            AccountReportData _Data = new AccountReportData()
            {
                SelectRange = new DateRange() { StartDte = new DateTime(2026, 11, 1), EndDte = new DateTime(2026, 11, 3) },
                SelectReport = _Select,
                ComparedRange = new DateRange() { StartDte = new DateTime(2026, 10, 25), EndDte = new DateTime(2026, 10, 27) },
                ComparedReport = _Compared
            };
            var _Series = ReportChartData.Compared(new List<AccountReportData>() { _Data, _Data });
            Assert.Equal(new List<double>() { 0, 20, 0 }, _Series[0].Value);
            Assert.Equal(new List<double>() { 0, 0, 0 }, _Series[1].Value);

            // the row the account list shows and exports
            AccountItemViewModel _Row = new AccountItemViewModel()
            {
                RStartDate = _Data.SelectRange.StartDte, REndDate = _Data.SelectRange.EndDte,
                RClick = 5, RCost = 10, RImpression = 300, RCtr = _Day.RCtr, RCpc = 2, Status = EOnlineStatus.Audit
            };
            _Row.SetViewValue();
            Assert.Equal("2026-11-01 ~ 2026-11-03", _Row.VRDateRange);
            Assert.Equal("10.00", _Row.VRCost);
            Assert.Equal("1.66%", _Row.VRCtr);
            Assert.Equal("-", _Row.VRClickCompared);
            Assert.Equal(EOnlineStatus.Audit.GetAttachBinderData(), _Row.VStatus);
        }

        [Fact]
        public void PermissionStaysOffUntilTheTestGrantsIt()
        {
            SignIn();
            Assert.True(PaymentManager.CheckPayment());
            MianManager.RefreshPermission();
            Assert.False(PaymentManager.HasPermission(ProductConfig.ExecProductType));

            Grants.Permissions.Add(new ResPermissions() { ProId = EProduct.EditorDianjing, PerName = "vip", EDate = DateTime.Now.AddYears(1) });
            MianManager.RefreshPermission();
            Assert.True(PaymentManager.HasPermission(ProductConfig.ExecProductType));
            Assert.True(PaymentManager.CheckLocalAccount(false));
        }

        [Fact]
        public void BuildHoldsThePicturesTheMainWindowAndTheQrCodesNameByPackAddress()
        {
            List<string> _Names = new List<string>();
            using (Stream _Pack = typeof(MianManager).Assembly.GetManifestResourceStream("Pro.EditorQH360Enterprise.g.resources"))
            using (ResourceReader _Reader = new ResourceReader(_Pack))
            {
                IDictionaryEnumerator _Entry = _Reader.GetEnumerator();
                while (_Entry.MoveNext())
                {
                    _Names.Add((string)_Entry.Key);
                }
            }
            Assert.Contains("skins/system-close.ico", _Names);
            Assert.Contains("resources/weixin1.png", _Names);
            Assert.Contains("resources/weixin2.png", _Names);
            Assert.Contains("resources/weixin3.png", _Names);
        }

        [Fact]
        public void PermissionIsRefusedWhenExpiredOrForAnotherProduct()
        {
            SignIn();
            Grants.Permissions.Add(new ResPermissions() { ProId = EProduct.EditorDianjing, EDate = DateTime.Now.AddDays(-1) });
            Grants.Permissions.Add(new ResPermissions() { ProId = EProduct.QH360Report, EDate = DateTime.Now.AddDays(30) });
            MianManager.RefreshPermission();
            Assert.False(PaymentManager.HasPermission(EProduct.EditorDianjing));
            Assert.True(PaymentManager.HasPermission(EProduct.QH360Report));
            Assert.False(PaymentManager.HasPermission(EProduct.Bidding));
        }
    }
}
