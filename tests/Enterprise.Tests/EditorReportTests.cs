using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Newtonsoft.Json.Linq;
using Privonex.MainSDK.Models;
using Pro.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's report download: figures seeded in the platform stand-in's store, read back through the grid loading
    /// of the account database (JW_*Rpt) and from the account's report database.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorReportTests : TempDatabaseTests
    {
        private const long AccountID = 7201;
        private readonly DBKey _ReportKey = new DBKey() { DBType = EDBType.EditorReport, Key = AccountID.ToString() };
        private readonly DateTime _Day1 = DateTime.Today.AddDays(-5);

        public EditorReportTests()
            : base("editorreport", AccountID.ToString())
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            AccountManager.GetAccountByID = aAccID => aAccID == AccountID ? new ResGetAccList() { AccID = AccountID, AccessToken = "tok" } : null;
            BPlan.Insert(DalFactory.DBManager.DBConn.GetConn(this._Key), new List<MPlan>() { new MPlan() { UUID = 1, ID = 11, Name = "plan" } });
        }

        public override void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(this._ReportKey);
            base.Dispose();
        }

        /// <summary>
        /// The account's store: plan 11, group 12, keyword 13 ("w") and its figures (date, device, views, clicks, cost)
        /// </summary>
        private static void Seed(params (DateTime Date, string Device, long Views, long Clicks, double Cost)[] aFigures)
        {
            AccountData _Data = AccountStore.Load(AccountID);
            _Data.accessToken = "tok";
            _Data.objects["campaign"] = new List<JObject>() { JObject.FromObject(new { id = 11, name = "plan" }) };
            _Data.objects["group"] = new List<JObject>() { JObject.FromObject(new { id = 12, campaignId = 11, name = "group" }) };
            _Data.objects["keyword"] = new List<JObject>() { JObject.FromObject(new { id = 13, campaignId = 11, groupId = 12, word = "w" }) };
            _Data.figures = aFigures.Select(aFigure => new FigureItem() { date = aFigure.Date.ToString("yyyy-MM-dd"), device = aFigure.Device, keywordId = 13, queryword = "q", views = aFigure.Views, clicks = aFigure.Clicks, totalCost = aFigure.Cost }).ToList();
            AccountStore.Save(_Data);
        }

        private TaskCommand NewTask()
        {
            return new TaskCommand() { Key = this._Key };
        }

        private MPlan PlanFigures(DateTime aStart, DateTime aEnd, EDeviceType aDevice)
        {
            GridReportFilter _Filter = new GridReportFilter() { IsShowReport = true, StartDate = aStart, EndDate = aEnd, DeviceType = aDevice };
            return Assert.Single(BPlan.GetListFull(this._Key, new List<long>() { 1 }, _Filter));
        }

        [Fact]
        public void Download_PlanGridSumsDownloadedFigures_PerDevice()
        {
            Seed((this._Day1, "pc", 200, 5, 10), (this._Day1, "mobile", 100, 2, 3), (this._Day1.AddDays(1), "pc", 50, 1, 4));

            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1.AddDays(1));

            MPlan _PC = this.PlanFigures(this._Day1, this._Day1.AddDays(1), EDeviceType.PC);
            Assert.Equal((250L, 6L, 14d), (_PC.RImpression, _PC.RClick, _PC.RCost));
            Assert.Equal(2L, this.PlanFigures(this._Day1, this._Day1.AddDays(1), EDeviceType.Mobile).RClick);
            DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            using (DbCommand _Comm = DalFactory.EditorDB.KeywordRpt.GetSelectCommand(_Conn, null, null, null))
            using (DbDataReader _Reader = _Comm.ExecuteReader())
            {
                int _Rows = 0;
                while (_Reader.Read())
                {
                    _Rows++;
                    Assert.Equal(13L, Convert.ToInt64(_Reader[JW_KeywordRpt.ID]));
                }
                Assert.Equal(3, _Rows);
            }
        }

        [Fact]
        public void Download_SkipsLoggedDays_UnlessForced()
        {
            Seed((this._Day1, "pc", 100, 1, 1));
            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1);

            Seed((this._Day1, "pc", 100, 9, 9), (this._Day1.AddDays(1), "pc", 100, 4, 4));
            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1.AddDays(1));
            Assert.Equal(1L, this.PlanFigures(this._Day1, this._Day1, EDeviceType.PC).RClick);
            Assert.Equal(4L, this.PlanFigures(this._Day1.AddDays(1), this._Day1.AddDays(1), EDeviceType.PC).RClick);

            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1, true);
            Assert.Equal(9L, this.PlanFigures(this._Day1, this._Day1, EDeviceType.PC).RClick);
        }

        [Fact]
        public void DownloadOfToday_IsNotLoggedAsDone_SoALaterDownloadRefreshesIt()
        {
            Seed((DateTime.Today, "pc", 100, 1, 1));
            new BEditorReport(this.NewTask()).Download(DateTime.Today, DateTime.Today);
            Seed((DateTime.Today, "pc", 100, 9, 9));
            new BEditorReport(this.NewTask()).Download(DateTime.Today, DateTime.Today);
            using (DbCommand _Comm = DalFactory.EditorDB.KeywordRpt.GetSelectCommand(DalFactory.DBManager.DBConn.GetConn(this._Key), null, null, null))
            using (DbDataReader _Reader = _Comm.ExecuteReader())
            {
                Assert.True(_Reader.Read());
                Assert.Equal(9L, Convert.ToInt64(_Reader["Click"]));
            }
        }

        [Fact]
        public void ReportFilterAfterDownload_PlanGridShowsFigures_WindowsGridLoadsItsRows()
        {
            Seed((this._Day1, "pc", 200, 5, 10));
            BWindows.Insert(DalFactory.DBManager.DBConn.GetConn(this._Key), new List<MWindows>() { new MWindows() { UUID = 2, ID = 21, PlanUUID = 1, Title1 = "w", Tag = ETagType.Default } });
            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1);

            GridReportFilter _Filter = FilterManager.ReportFilter;
            (_Filter.IsShowReport, _Filter.StartDate, _Filter.EndDate, _Filter.DeviceType) = (true, this._Day1, this._Day1, EDeviceType.All);
            try
            {
                Assert.Equal(5L, ((MPlan)Assert.Single(BPlan.GridLoadData(this._Key, new List<long>() { 1 }, _Filter, null))).RClick);
                // The windows' report read named a table the template lacked and gave no row
                MWindows _Window = (MWindows)Assert.Single(BWindows.GridLoadData(this._Key, new List<long>() { 2 }, _Filter, null));
                Assert.Equal(("w", 0L), (_Window.Title1, _Window.RClick));
            }
            finally
            {
                _Filter.IsShowReport = false;
            }
        }

        [Fact]
        public void ReportSwitchOn_OpeningAnotherAccount_DownloadsItsReport()
        {
            Seed((this._Day1, "pc", 200, 5, 10));
            GridReportFilter _Filter = FilterManager.ReportFilter;
            (_Filter.IsShowReport, _Filter.StartDate, _Filter.EndDate, _Filter.DeviceType) = (true, this._Day1, this._Day1, EDeviceType.All);
            try
            {
                // the account list's choice (EditorWindow.Accounts_SelectionChanged)
                MainManager.OpenAccount(AccountID);
                Assert.Equal(5L, ((MPlan)Assert.Single(BPlan.GridLoadData(this._Key, new List<long>() { 1 }, _Filter, null))).RClick);
            }
            finally
            {
                _Filter.IsShowReport = false;
                MainManager.F_Editor_DeleteAccount(new List<long>() { AccountID });
            }
        }

        [Fact]
        public void Downloads_WhoseServiceCallsFail_KeepTheOldRowsAndLeaveTheDayUnlogged()
        {
            Seed((this._Day1, "pc", 200, 5, 10));
            new BAccountReport(this.NewTask()).Download(this._Day1, this._Day1);
            AccountData _Data = AccountStore.Load(AccountID);
            _Data.accessToken = "other";
            AccountStore.Save(_Data);

            new BAccountReport(this.NewTask()).Download(this._Day1, this._Day1);
            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1);
            Assert.Equal(5L, Assert.Single(BAccountReport.GetDailyList(this._Key)).Click);

            Seed((this._Day1, "pc", 200, 5, 10));
            new BEditorReport(this.NewTask()).Download(this._Day1, this._Day1);
            Assert.Equal(5L, this.PlanFigures(this._Day1, this._Day1, EDeviceType.PC).RClick);
        }

        [Fact]
        public void AccountReport_StoresDailyAndKeywordRowsInReportDatabase()
        {
            Seed((this._Day1, "pc", 200, 5, 10), (this._Day1, "mobile", 100, 2, 3));

            new BAccountReport(this.NewTask()).Download(this._Day1, this._Day1);

            DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._ReportKey);
            List<(long Device, long Click, double Cpc)> _Daily = new List<(long, long, double)>();
            using (DbCommand _Comm = DalFactory.EditorReport.AccountDailyRpt.GetSelectCommand(_Conn, null, null, null))
            using (DbDataReader _Reader = _Comm.ExecuteReader())
            {
                while (_Reader.Read())
                {
                    _Daily.Add((Convert.ToInt64(_Reader["DeviceType"]), Convert.ToInt64(_Reader["Click"]), Convert.ToDouble(_Reader["Cpc"])));
                }
            }
            Assert.Equal(new[] { ((long)EDeviceType.PC, 5L, 2d), ((long)EDeviceType.Mobile, 2L, 1.5d) }, _Daily.OrderBy(aRow => aRow.Device));
            using (DbCommand _Comm = DalFactory.EditorReport.KeywordRpt.GetSelectCommand(_Conn, null, null, null))
            using (DbDataReader _Reader = _Comm.ExecuteReader())
            {
                Assert.True(_Reader.Read());
                Assert.Equal(("w", "plan", "group"), ((string)_Reader["Word"], (string)_Reader["PlanName"], (string)_Reader["GroupName"]));
            }
        }

        [Fact]
        public void TriggerTypes_BroadAndSmartPhraseKeepTheirOwnLabels()
        {
            Assert.Equal(("广泛", "智能短语"), (ETriggerType.Broad.GetAttachBinderData(), ETriggerType.Phrase_intelligence.GetAttachBinderData()));
        }
    }
}
