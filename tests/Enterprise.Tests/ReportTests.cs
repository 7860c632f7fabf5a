using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Editor.BLL.EditorDB;
using Report.Bll.ReportDB;
using Report.Bll.ReportDownload;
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
            DalFactory.DBManager.DBConn.DeleteDatabase(new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorDB, Key = AccountID.ToString() });
            Directory.Delete(this._Dir, true);
        }

        /// <summary>
        /// The account's figures in the store: one keyword and search word, each figure (date, device, views, clicks, cost)
        /// </summary>
        private static void Seed(params (DateTime Date, string Device, long Views, long Clicks, double Cost)[] aFigures)
        {
            SeedFigures(aFigures.Select(aFigure => new FigureItem() { date = aFigure.Date.ToString("yyyy-MM-dd"), device = aFigure.Device, keywordId = 13, queryword = "q", views = aFigure.Views, clicks = aFigure.Clicks, totalCost = aFigure.Cost }).ToArray());
        }

        /// <summary>
        /// The same account objects with the given figures (keyword 13 unless a figure names another)
        /// </summary>
        private static void SeedFigures(params FigureItem[] aFigures)
        {
            AccountData _Data = AccountStore.Load(AccountID);
            _Data.accessToken = "tok";
            _Data.objects["campaign"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 11, name = "plan" }) };
            _Data.objects["group"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 12, campaignId = 11, name = "group" }) };
            _Data.objects["keyword"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 13, campaignId = 11, groupId = 12, word = "w" }) };
            _Data.figures = aFigures.ToList();
            AccountStore.Save(_Data);
        }

        private static FigureItem Figure(DateTime aDate, string aDevice, long aClicks)
        {
            return new FigureItem() { date = aDate.ToString("yyyy-MM-dd"), device = aDevice, keywordId = 13, views = 100, clicks = aClicks, totalCost = aClicks };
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
        public void AccountReport_DatabaseThatCannotOpen_LeavesTheAccountUnlocked()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(EditorConfig.EditorReportDataPath));
            File.WriteAllText(EditorConfig.EditorReportDataPath, "");

            new AccountReportManager(NewTask()).StartMission(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(-1));

            EditorKey _Report = new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorReport, Key = AccountID.ToString() };
            Assert.True(System.Threading.Tasks.Task.Run(() =>
            {
                bool _Got = DalFactory.DBManager.DBLock.AcquireWriter(_Report, 0);
                if (_Got)
                {
                    DalFactory.DBManager.DBLock.ReleaseWriter(_Report);
                }
                return _Got;
            }).Result);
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
        public void IdeaReport_TodayIsKeptUnderThePlaceholderAndReplacedOnNextRun()
        {
            FigureItem _Today = Figure(DateTime.Today, "pc", 1);
            _Today.creativeId = 31;
            SeedFigures(_Today);
            new IdeaReportDownload(NewTask()).StartMission(DateTime.Today, DateTime.Today);
            _Today.clicks = 7;
            SeedFigures(_Today);
            new IdeaReportDownload(NewTask()).StartMission(DateTime.Today, DateTime.Today);

            MIdeaRpt _Row = Assert.Single(BReport<MIdeaRpt>.GetList(this._Key, null, null, null));
            Assert.Equal((new DateTime(2000, 1, 1), 7L), (_Row.RDate, _Row.RClick));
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

        [Fact]
        public void QuerywordReport_RangeRunTwice_KeepsOneRowPerDeviceAndWord()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 100, 1, 1), (_Day1.AddDays(1), "mobile", 100, 2, 2));

            new QuerywordReportManager(NewTask()).StartMission(_Day1, _Day1.AddDays(1));
            new QuerywordReportManager(NewTask()).StartMission(_Day1, _Day1.AddDays(1));

            Assert.Equal(new[] { ((long)DeviceType.PC, 1L), ((long)DeviceType.Mobile, 2L) },
                BReport<MQueryword>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RType).Select(aRow => (aRow.RType, aRow.RClick)));
        }

        [Fact]
        public void QuerywordReport_StoredRangeIsNotFetchedAgain()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 100, 1, 1));
            new QuerywordReportManager(NewTask()).StartMission(_Day1, _Day1);
            Seed((_Day1, "pc", 100, 9, 9));
            new QuerywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            Assert.Equal(1L, Assert.Single(BReport<MQueryword>.GetList(this._Key, null, null, null)).RClick);
        }

        [Fact]
        public void KeywordReport_StartMission_StoresPcAndMobileApart()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            Seed((_Day1, "pc", 200, 5, 10), (_Day1, "mobile", 100, 2, 3));

            new KeywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            List<MKeyword> _Rows = BReport<MKeyword>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RType).ToList();
            Assert.Equal(2, _Rows.Count);
            Assert.Equal((13L, "w", 11L, "plan", 12L, "group", _Day1, (long)DeviceType.PC, 5L, 2d, 250L), (_Rows[0].KeywordID, _Rows[0].KeywordName, _Rows[0].PlanID, _Rows[0].PlanName, _Rows[0].GroupID, _Rows[0].GroupName, _Rows[0].RDate, _Rows[0].RType, _Rows[0].RClick, _Rows[0].RCpc, _Rows[0].RCtr));
            Assert.Equal(((long)DeviceType.Mobile, 100L, 2L, 3d), (_Rows[1].RType, _Rows[1].RImpression, _Rows[1].RClick, _Rows[1].RCost));
        }

        [Fact]
        public void RegionReport_StartMission_StoresEachRegionPerDevice()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            FigureItem _Pc = Figure(_Day1, "pc", 4), _Pc2 = Figure(_Day1, "pc", 1), _Mobile = Figure(_Day1, "mobile", 2);
            (_Pc.regionId, _Pc.regionName, _Pc2.regionId, _Pc2.regionName, _Mobile.regionId, _Mobile.regionName) = (1, "a", 1, "a", 2, "b");
            SeedFigures(_Pc, _Pc2, _Mobile);

            new RegionReportDownload(NewTask()).StartMission(_Day1, _Day1);

            List<MAccountRegion> _Rows = BReport<MAccountRegion>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RType).ToList();
            Assert.Equal(new[] { (1L, (long)DeviceType.PC, 11L, 12L, "group", 5L, _Day1), (2L, (long)DeviceType.Mobile, 11L, 12L, "group", 2L, _Day1) },
                _Rows.Select(aRow => (aRow.RegionID, aRow.RType, aRow.PlanID, aRow.GroupID, aRow.GroupName, aRow.RClick, aRow.RDate)));
        }

        [Fact]
        public void CityReport_StartMission_StoresEachCityPerDevice()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            FigureItem _Pc = Figure(_Day1, "pc", 4), _Mobile = Figure(_Day1, "mobile", 2);
            (_Pc.cityId, _Pc.cityName, _Pc.provinceName, _Mobile.cityId, _Mobile.cityName, _Mobile.provinceName) = (101, "c1", "p1", 101, "c1", "p1");
            SeedFigures(_Pc, _Mobile);

            new CityReportManager(NewTask()).StartMission(_Day1, _Day1);

            List<MCityReport> _Rows = BReport<MCityReport>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RType).ToList();
            Assert.Equal(new[] { (101L, "c1", "p1", (long)DeviceType.PC, "plan", 4L), (101L, "c1", "p1", (long)DeviceType.Mobile, "plan", 2L) },
                _Rows.Select(aRow => (aRow.CityID, aRow.CityName, aRow.ProvinceName, aRow.RType, aRow.PlanName, aRow.RClick)));
        }

        [Fact]
        public void CityReport_CitiesWithoutIdTakeTheirProvinceCode()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            FigureItem _Other = Figure(_Day1, "pc", 1), _Abroad = Figure(_Day1, "pc", 2), _Unlisted = Figure(_Day1, "pc", 3), _Unknown = Figure(_Day1, "pc", 4);
            (_Other.cityName, _Other.provinceName, _Abroad.cityName, _Abroad.provinceName) = ("其他", "天津", "x", "海外");
            (_Unlisted.cityName, _Unlisted.provinceName, _Unknown.cityName, _Unknown.provinceName) = ("y", "北京", "z", "nowhere");
            SeedFigures(_Other, _Abroad, _Unlisted, _Unknown);

            new CityReportManager(NewTask()).StartMission(_Day1, _Day1);

            Assert.Equal(new[] { (1L, "y"), (2000L, "其他"), (99999L, "x") },
                BReport<MCityReport>.GetList(this._Key, null, null, null).Select(aRow => (aRow.CityID, aRow.CityName)).OrderBy(aRow => aRow.CityID));
        }

        [Fact]
        public void KeywordReport_DayStoredForOneDeviceIsFetchedForTheOtherOnly()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            SeedFigures(Figure(_Day1, "pc", 1));
            new KeywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            SeedFigures(Figure(_Day1, "pc", 9), Figure(_Day1, "mobile", 4));
            new KeywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            Assert.Equal(new[] { ((long)DeviceType.PC, 1L), ((long)DeviceType.Mobile, 4L) },
                BReport<MKeyword>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.RType).Select(aRow => (aRow.RType, aRow.RClick)));
        }

        [Fact]
        public void KeywordReport_NamesThePlatformLacksComeFromTheEditorGroupElseUnlabeled()
        {
            DateTime _Day1 = DateTime.Today.AddDays(-5);
            AccountData _Data = AccountStore.Load(AccountID);
            _Data.accessToken = "tok";
            _Data.objects["keyword"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 14, campaignId = 21, groupId = 22, word = "known" }), Newtonsoft.Json.Linq.JObject.FromObject(new { id = 15, campaignId = 21, groupId = 23, word = "unknown" }) };
            _Data.figures = new List<FigureItem>() { Figure(_Day1, "pc", 1), Figure(_Day1, "pc", 2) };
            (_Data.figures[0].keywordId, _Data.figures[1].keywordId) = (14, 15);
            AccountStore.Save(_Data);
            System.Data.Common.DbConnection _Editor = DalFactory.DBManager.DBConn.GetConn(new EditorKey() { DBType = Editor.Domain.CommEnum.EDBType.EditorDB, Key = AccountID.ToString() });
            BPlan.Insert(_Editor, new List<Editor.Domain.EditorDB.MPlan>() { new Editor.Domain.EditorDB.MPlan() { UUID = 1, ID = 21, Name = "eplan" } });
            BGroup.Insert(_Editor, new List<Editor.Domain.EditorDB.MGroup>() { new Editor.Domain.EditorDB.MGroup() { UUID = 2, ID = 22, PlanUUID = 1, Name = "egroup" } });

            new KeywordReportManager(NewTask()).StartMission(_Day1, _Day1);

            Assert.Equal(new[] { (14L, "eplan", "egroup"), (15L, "未标记", "未标记") },
                BReport<MKeyword>.GetList(this._Key, null, null, null).OrderBy(aRow => aRow.KeywordID).Select(aRow => (aRow.KeywordID, aRow.PlanName, aRow.GroupName)));
        }
    }
}
