using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Newtonsoft.Json;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Config;
using Privonex.MainSDK.Models;
using Pro.PlatformQH360;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Pro.ReportQH360Client.Manager;
using Report.Bll.BReportClient;
using Report.MainReport.Command;
using Report.Model.Search;
using System.Threading;
using Report.Bll.BReportFactory.OptimizeReport;
using Report.Bll.ReportDB;
using Report.Model.Common;
using Report.Model.CommonEnum;
using Report.Model.Config;
using Report.Model.MReportClient;
using Report.Model.ReportDB;
using Report.Model.SQL.Model;
using Xunit;
using EditorKey = Editor.Domain.Common.DBKey;

namespace Enterprise.Tests
{
    /// <summary>
    /// The report client (009) and the report creation it starts (010): a user of the sign-in stand-in's user file with
    /// two bound accounts, each with figures in the ad platform stand-in's store (temp folder).
    /// </summary>
    [Collection("EditorDb")]
    public class ReportClientTests : IDisposable
    {
        private static readonly long[] Accounts = { 27001, 27002 };
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "reportclient-" + Guid.NewGuid().ToString("N"));
        private readonly DateTime _Start = DateTime.Today.AddDays(-7);

        public ReportClientTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            Directory.CreateDirectory(this._Dir);
            SdkSettings.UserFile = Path.Combine(this._Dir, "users.json");
            ReportFileCreate.ReportFolder = Path.Combine(this._Dir, "ReportFile");
            File.WriteAllText(SdkSettings.UserFile, JsonConvert.SerializeObject(new
            {
                Users = new[] { new { Id = 27000, UName = "reporter", PwdHash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes("secret"))).ToLowerInvariant(),
                    Accounts = Accounts.Select(aID => new { AccID = aID, AccName = "acc" + aID, AccessToken = "tok" + aID, Platform = "QH360" }) } }
            }));
            foreach (long _ID in Accounts)
            {
                AccountData _Data = new AccountData() { uid = _ID, userName = "acc" + _ID, accessToken = "tok" + _ID };
                for (int i = -14; i < 0; i++)
                {
                    _Data.figures.Add(new FigureItem() { date = DateTime.Today.AddDays(i).ToString("yyyy-MM-dd"), device = "pc", keywordId = 1, views = 100, clicks = _ID - 27000, totalCost = 2 });
                }
                AccountStore.Save(_Data);
            }
        }

        public void Dispose()
        {
            new UserService().Logout();
            Grants.Permissions.Clear();
            DalFactory.DBManager.DBConn.DeleteDatabase(new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorUser, Key = Editor.Domain.CommEnum.EDBType.EditorUser.ToString() });
            foreach (long _ID in Accounts)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorReport, Key = _ID.ToString() });
            }
            Directory.Delete(this._Dir, true);
        }

        private static OptimizeReportConfig Config(long aID, DateTime aStart, DateTime aEnd, FileExtension aExtension)
        {
            int _Days = (aEnd - aStart).Days + 1;
            return new OptimizeReportConfig() { AccountID = aID, AccountName = "acc" + aID, CurrentStartDate = aStart, CurrentEndDate = aEnd, RelativeStartDate = aStart.AddDays(-_Days), RelativeEndDate = aEnd.AddDays(-_Days), Extension = aExtension, FileName = "report_" + aID + ".", IsTotalView = true, IsCostView = true, IsTopData = true };
        }

        private static List<MReportFile> Files(long aID)
        {
            return BReportFile.GetList(new DBKey() { DBType = Report.Model.CommEnum.EDBType.ReportClientDB, Key = aID.ToString() }, new List<SqlWhere>(), null, null);
        }

        [Fact]
        public void SignIn_ThenCreateReportForTwoAccounts_DownloadsAndWritesTheFiles()
        {
            Result<ResGetInfo> _Login = new UserService().Login("reporter", "secret");
            UserManager.CurrrentUser = _Login.Body;
            Assert.Equal(EResutStatus.Success, UserManager.ToInitialization().Status);
            Assert.Equal(Accounts, Report.Bll.BLLManager.AccountManager.D_GetAccountList().Select(aAcc => aAcc.AccID).OrderBy(aID => aID));

            foreach (long _ID in Accounts)
            {
                TaskMate _Mate = new TaskMate() { TaskUuid = Guid.NewGuid().ToString("N"), TaskAccountID = _ID, TaskReportConfig = Config(_ID, this._Start, this._Start.AddDays(6), _ID == 27001 ? FileExtension.xlsx : FileExtension.xls) };
                Assert.True(new ReportFileCreate(new TaskCommand()).Create(_Mate));
                Assert.Equal(ReportTaskState.Stop, _Mate.TaskState);

                DBKey _Key = new DBKey() { DBType = Report.Model.CommEnum.EDBType.Report, Key = _ID.ToString() };
                List<MAccountRpt> _Days = BAccountRpt.GetList(_Key, new List<SqlWhere>(), null, null);
                Assert.Equal(14, _Days.Count(aDay => aDay.RType == Report.Model.DeviceType.PC && aDay.RClick == _ID - 27000));
                MReportFile _File = Assert.Single(Files(_ID));
                Assert.Equal((byte)2, _File.FileStatus);
                Assert.True(File.Exists(_File.FilePath));
            }
            MReportFile _Xlsx = Files(27001).Single();
            Assert.EndsWith("report_27001.xlsx", _Xlsx.FilePath);
            using (ZipArchive _Zip = ZipFile.OpenRead(_Xlsx.FilePath))
            using (StreamReader _Reader = new StreamReader(_Zip.GetEntry("xl/worksheets/sheet1.xml").Open()))
            {
                // the total view: 7 days of 100 views, 1 click and 2 cost a day, in both periods
                Assert.Contains("<v>700</v></c><c><v>7</v></c><c><v>14</v></c><c><v>2</v></c>", _Reader.ReadToEnd());
            }
            Assert.Contains("<Row><Cell><Data ss:Type=\"String\">" + this._Start.ToString("yyyy-MM-dd") + "~" + this._Start.AddDays(6).ToString("yyyy-MM-dd") + "</Data></Cell><Cell><Data ss:Type=\"Number\">700</Data></Cell><Cell><Data ss:Type=\"Number\">14</Data></Cell>", File.ReadAllText(Files(27002).Single().FilePath));
        }
        private void SignIn()
        {
            UserManager.CurrrentUser = new UserService().Login("reporter", "secret").Body;
            Assert.Equal(EResutStatus.Success, UserManager.ToInitialization().Status);
        }

        [Fact]
        public void ReportPermission_OffUntilGranted_AndOffAgainOnceExpired()
        {
            this.SignIn();
            Assert.False(UserManager.GetReportPermission().IsShowMonth);
            Grants.Permissions.Add(new ResPermissions() { ProId = EProduct.QH360Report, EDate = DateTime.Now.AddDays(30) });
            UserManager.InitPermissions();
            PermissionConfig _Granted = UserManager.GetReportPermission();
            Assert.True(_Granted.IsShowMonth && _Granted.IsShowWeek && _Granted.IsShowCustom && _Granted.IsShowAccountReport);
            Grants.Permissions[0].EDate = DateTime.Now.AddDays(-1);
            UserManager.InitPermissions();
            Assert.False(UserManager.GetReportPermission().IsShowAccountReport);
        }

        [Fact]
        public void CheckLoginStatus_StoreChecksTheToken_StaleOneTakenFromTheService_EmptyOrUnknownRefusedWithoutDialog()
        {
            this.SignIn();
            Assert.Equal(LoginResultType.Success, LoginManager.CheckLoginStatus(27001, false).ResultType);
            ResGetAccList _Stale = UserManager.UserAccounts.Find(aAcc => aAcc.AccID == 27002);
            _Stale.AccessToken = "stale";
            Assert.Equal(LoginResultType.ChangeUser, LoginManager.CheckLoginStatus(27002, false).ResultType);
            Assert.Equal("tok27002", _Stale.AccessToken);
            UserManager.UserAccounts.Find(aAcc => aAcc.AccID == 27001).AccessToken = "";
            Assert.Equal(LoginResultType.Error, LoginManager.CheckLoginStatus(27001, false).ResultType);
            Assert.Equal(LoginResultType.Error, LoginManager.CheckLoginStatus(27099, false).ResultType);
        }

        [Fact]
        public void AgentRelogin_GivesEachCustomerTheNewTokenFromTheAgentLogin()
        {
            AccountStore.Save(new AccountData() { uid = 27003, userName = "acc27003", accessToken = "tok27003" });
            new UserService().Login("reporter", "secret");
            Grants.AccountLimits[EPlatform.QH360] = 3;
            UserAccComp.AddUserAccs(new UserAccAdds() { AgentName = "agent", AgentPwd = "apw", Platform = EPlatform.QH360, Accs = new List<UserAccAddItem>() { new UserAccAddItem() { AccID = 27003 } } });
            Grants.AccountLimits.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(Pro.QH360API.Services.ManagerService.ManagerFile("agent")));
            File.WriteAllText(Pro.QH360API.Services.ManagerService.ManagerFile("agent"), "{\"password\":\"apw\",\"customers\":[27003]}");
            this.SignIn();
            ResGetAccList _Customer = UserManager.UserAccounts.Find(aAcc => aAcc.AccID == 27003);
            _Customer.AccessToken = "expired";

            typeof(LoginManager).GetMethod("ReLoadLoginStatusByAgentId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { 1 });
            Assert.Equal("tok27003", _Customer.AccessToken);
            Assert.True(LoginManager.GetLoginStatus(27003));
        }

        [Fact]
        public void AccountAnalysis_DownloadsBothRangesOfEachChosenAccount()
        {
            this.SignIn();
            DateFilter _Filter = new DateFilter() { CurrentDate = new DateRange() { StartDate = this._Start, EndDate = this._Start.AddDays(6) }, RefDate = new DateRange() { StartDate = this._Start.AddDays(-7), EndDate = this._Start.AddDays(-1) } };
            Assert.False(ReportCommand.DownloadAccountsReport(new List<long>(), _Filter, Report.Model.DeviceType.All, aAccounts => { }));
            List<ResGetAccList> _Done = null;
            ManualResetEventSlim _Finished = new ManualResetEventSlim();
            Assert.True(ReportCommand.DownloadAccountsReport(Accounts.ToList(), _Filter, Report.Model.DeviceType.All, aAccounts => { _Done = aAccounts; _Finished.Set(); }));
            Assert.True(_Finished.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(Accounts, _Done.Select(aAcc => aAcc.AccID).OrderBy(aID => aID));
            foreach (ResGetAccList _Account in _Done)
            {
                AccountReportData _Data = (AccountReportData)_Account.QH360Data.ReportData;
                Assert.Equal((_Account.AccID - 27000) * 7, _Data.SelectReport.Sum(aDay => aDay.RClick));
                Assert.Equal(7, _Data.ComparedReport.Count);
            }
        }

        [Fact]
        public void CreateReport_CancelledTask_WritesNoFileAndRecordsTheFailure()
        {
            this.SignIn();
            TaskMate _Mate = new TaskMate() { TaskUuid = Guid.NewGuid().ToString("N"), TaskReportConfig = Config(27001, this._Start, this._Start.AddDays(6), FileExtension.xlsx) };
            Assert.False(new ReportFileCreate(new TaskCommand() { IsCancel = true }).Create(_Mate));
            MReportFile _File = Assert.Single(Files(27001));
            Assert.Equal((byte)3, _File.FileStatus);
            Assert.False(Directory.Exists(ReportFileCreate.ReportFolder));
        }

        [Fact]
        public void CreateReport_DownloadRefused_EndsTheFileFailed()
        {
            this.SignIn();
            AccountData _Data = AccountStore.Load(27001);
            _Data.accessToken = "revoked";
            AccountStore.Save(_Data);
            TaskMate _Mate = new TaskMate() { TaskUuid = Guid.NewGuid().ToString("N"), TaskReportConfig = Config(27001, this._Start, this._Start.AddDays(6), FileExtension.xlsx) };
            Assert.False(new ReportFileCreate(new TaskCommand()).Create(_Mate));
            Assert.Equal((byte)3, Assert.Single(Files(27001)).FileStatus);
        }
    }
}
