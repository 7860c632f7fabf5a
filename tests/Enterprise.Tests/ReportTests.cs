using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Report.Bll.ReportDB;
using Report.Bll.ReportDownload.Report;
using Report.Model;
using Report.Model.CommEnum;
using Report.Model.Common;
using Report.Model.ReportDB;
using Xunit;
using EditorKey = Editor.Domain.Common.DBKey;

namespace Enterprise.Tests
{
    /// <summary>
    /// The report downloaders: figures seeded in the platform stand-in's store (temp folder), rows read back from the
    /// account's report database under EditorConfig paths (shared statics, hence the EditorDb collection).
    /// </summary>
    [Collection("EditorDb")]
    public class ReportTests : IDisposable
    {
        private const long AccountID = 7101;
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N"));
        private readonly DBKey _Key = new DBKey() { DBType = EDBType.Report, Key = AccountID.ToString() };

        public ReportTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            AccountManager.GetAccountByID = aAccID => aAccID == AccountID ? new ResGetAccList() { AccID = AccountID, AccessToken = "tok" } : null;
        }

        public void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorReport, Key = AccountID.ToString() });
            Directory.Delete(this._Dir, true);
        }

        /// <summary>
        /// The account's figures in the store: one keyword and search word, each figure (date, device, views, clicks, cost)
        /// </summary>
        private static void Seed(params (DateTime Date, string Device, long Views, long Clicks, double Cost)[] aFigures)
        {
            AccountData _Data = AccountStore.Load(AccountID);
            _Data.accessToken = "tok";
            _Data.objects["campaign"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 11, name = "plan" }) };
            _Data.objects["group"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 12, campaignId = 11, name = "group" }) };
            _Data.objects["keyword"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 13, campaignId = 11, groupId = 12, word = "w" }) };
            _Data.figures = aFigures.Select(aFigure => new FigureItem() { date = aFigure.Date.ToString("yyyy-MM-dd"), device = aFigure.Device, keywordId = 13, queryword = "q", views = aFigure.Views, clicks = aFigure.Clicks, totalCost = aFigure.Cost }).ToList();
            AccountStore.Save(_Data);
        }

        private static TaskCommand NewTask()
        {
            return new TaskCommand() { Key = new DBKey() { DBType = EDBType.Report, Key = AccountID.ToString() } };
        }

        private List<MAccountRpt> AccountRows()
        {
            return BAccountRpt.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RDate).ThenBy(aRow => aRow.RType).ToList();
        }

        [Fact]
        public void AccountReport_StartMission_StoresEachDayPerDevice()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 200, 5, 10), (_Day1, "mobile", 100, 2, 3), (_Day1.AddDays(1), "pc", 50, 0, 0), (_Day1.AddDays(3), "pc", 10, 1, 1));

            new AccountReportManager(NewTask()).StartMission(_Day1, _Day1.AddDays(2));

            List<MAccountRpt> _Rows = this.AccountRows();
            Assert.Equal(3, _Rows.Count);
            Assert.Equal((_Day1, DeviceType.PC, 200L, 5L, 10d, 2d, 250L), (_Rows[0].RDate, _Rows[0].RType, _Rows[0].RImpression, _Rows[0].RClick, _Rows[0].RCost, _Rows[0].RCpc, _Rows[0].RCtr));
            Assert.Equal((_Day1, DeviceType.Mobile, 100L, 2L, 3d, 1.5d, 200L), (_Rows[1].RDate, _Rows[1].RType, _Rows[1].RImpression, _Rows[1].RClick, _Rows[1].RCost, _Rows[1].RCpc, _Rows[1].RCtr));
            Assert.Equal((_Day1.AddDays(1), DeviceType.PC, 0d, 0L), (_Rows[2].RDate, _Rows[2].RType, _Rows[2].RCpc, _Rows[2].RCtr));
            Assert.Equal(AccountID, _Rows[2].AccountID);
        }

        [Fact]
        public void AccountReport_StoredDaysAreNotFetchedAgain()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 100, 1, 1));
            new AccountReportManager(NewTask()).StartMission(_Day1, _Day1);

            Seed((_Day1, "pc", 100, 9, 9), (_Day1.AddDays(1), "pc", 100, 4, 4));
            new AccountReportManager(NewTask()).StartMission(_Day1, _Day1.AddDays(1));

            Assert.Equal(new long[] { 1, 4 }, this.AccountRows().Select(aRow => aRow.RClick));
        }

        [Fact]
        public void AccountReport_TodayIsKeptUnderBlankDateAndReplacedOnNextRun()
        {
            Seed((DateTime.Today, "pc", 100, 1, 1));
            new AccountReportManager(NewTask()).StartMission(DateTime.Today, DateTime.Today);
            Seed((DateTime.Today, "pc", 100, 7, 7));
            new AccountReportManager(NewTask()).StartMission(DateTime.Today, DateTime.Today);

            MAccountRpt _Row = Assert.Single(this.AccountRows());
            Assert.Equal((new DateTime(1900, 1, 1), 7L), (_Row.RDate, _Row.RClick));
        }

        [Fact]
        public void PlanReport_ReachesBackNinetyDaysAtMost()
        {
            DateTime _Oldest = DateTime.Today.AddDays(-89);
            Seed((_Oldest.AddDays(-5), "pc", 100, 1, 1), (_Oldest.AddDays(-1), "pc", 100, 2, 2), (_Oldest, "pc", 100, 3, 3));

            new PlanReportManager(NewTask()).StartMission(_Oldest.AddDays(-6), _Oldest.AddDays(-4));
            Assert.Empty(BReport<MPlan>.GetList(this._Key, null, null, null));

            new PlanReportManager(NewTask()).StartMission(_Oldest.AddDays(-6), _Oldest);
            MPlan _Row = Assert.Single(BReport<MPlan>.GetList(this._Key, null, null, null));
            Assert.Equal((_Oldest, 11L, "plan", 3L), (_Row.RDate, _Row.PlanID, _Row.PlanName, _Row.RClick));
        }

        [Fact]
        public void SingleQueryword_DaysInTheDownloadLogAreNotFetchedAgain()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 100, 1, 1));

            new SingleQuerywordReportManager(NewTask()).StartMission(_Day1, _Day1);
            new SingleQuerywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            MSingleQueryword _Row = Assert.Single(BReport<MSingleQueryword>.GetList(this._Key, null, null, null));
            Assert.Equal(("q", "w", _Day1, 1L), (_Row.Queryword, _Row.Keyword, _Row.RDate, _Row.RClick));
        }
    }
}
