using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Editor.BLL.Factory;
using Editor.BLL.ImportExport.Export;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The CSV export of plans with their groups, keywords and creatives (PlanExportCsv) and the export's text rules
    /// (ExportHelper), over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class ExportTests : TempDatabaseTests
    {
        private const long AccID = 29001;

        public ExportTests()
            : base("export", AccID + "_" + Guid.NewGuid().ToString("N"))
        {
            TestRows.Insert(DalFactory.EditorDB.Plan, this._Conn,
                new MPlan() { UUID = 1, ID = 101, Name = "p1", Pause = EPause.enable, Budget = 50, PriceRatio = 120 },
                new MPlan() { UUID = 2, ID = 102, Name = "p2", Pause = EPause.pause, Budget = 0, PriceRatio = 100 });
            TestRows.Insert(DalFactory.EditorDB.Group, this._Conn,
                new MGroup() { UUID = 11, ID = 111, PlanUUID = 1, Name = "g1", Price = 1.5 },
                new MGroup() { UUID = 12, ID = 112, PlanUUID = 2, Name = "g2", Price = 2 });
            TestRows.Insert(DalFactory.EditorDB.Keyword, this._Conn,
                new MKeyword() { UUID = 21, PlanUUID = 1, GroupUUID = 11, Word = "k1", Price = 3 },
                new MKeyword() { UUID = 22, PlanUUID = 1, GroupUUID = 11, Word = "k2", Price = 4 });
            TestRows.Insert(DalFactory.EditorDB.Idea, this._Conn,
                new MIdea() { UUID = 31, PlanUUID = 1, GroupUUID = 11, Title = "t1", VisitUrl = "http://a.example/1" });
        }

        private ExportSelectModel Select(string aFile)
        {
            return new ExportSelectModel() { FilePath = Path.Combine(this._Dir, aFile), ExportType = EExportSelectType.Basic, NeedChild = true };
        }

        private static List<string[]> ReadRows(string aPath)
        {
            return File.ReadAllLines(aPath, Encoding.Default).Select(aLine => aLine.Split(',')).ToList();
        }

        [Fact]
        public void PlanExportCsv_WritesEachPlanThenItsGroupsKeywordsAndCreatives()
        {
            ExportSelectModel _Select = Select("plans.csv");
            Assert.True(new PlanExportCsv(new TaskCommand(), this._Key, new List<long>() { 1, 2 }, _Select).ToPlanExport());

            List<string[]> _Rows = ReadRows(_Select.FilePath);
            string[] _Header = _Rows[0];
            List<string> _Expected = new List<string>() { "行缩进" };
            _Expected.AddRange(ExportColumnConfig.Plan_Basic);
            _Expected.AddRange(ExportColumnConfig.Group_Basic);
            _Expected.AddRange(ExportColumnConfig.Keyword_Basic);
            _Expected.AddRange(ExportColumnConfig.Idea_Basic);
            Assert.Equal(_Expected, _Header);
            int _GroupStart = 1 + ExportColumnConfig.Plan_Basic.Count;
            int _IdeaStart = _GroupStart + ExportColumnConfig.Group_Basic.Count + ExportColumnConfig.Keyword_Basic.Count;

            // p1, g1, its two keywords, its creative; then p2 and g2
            EDataType[] _Types = { EDataType.Plan, EDataType.Group, EDataType.Keyword, EDataType.Keyword, EDataType.Idea, EDataType.Plan, EDataType.Group };
            Assert.Equal(_Types.Select(aType => aType.GetAttachBinderData()).ToArray(), _Rows.Skip(1).Select(aRow => aRow[0]).ToArray());
            Assert.Equal(new[] { "p1", EPause.enable.GetAttachBinderData(), "50.00", "120" }, _Rows[1].Skip(1).Take(4).ToArray());
            Assert.Equal(new[] { "p2", EPause.pause.GetAttachBinderData(), "不限", "100" }, _Rows[6].Skip(1).Take(4).ToArray());
            Assert.Equal("p1", _Rows[2][1]);
            Assert.Equal(new[] { "g1", EPause.enable.GetAttachBinderData(), "1.50" }, _Rows[2].Skip(_GroupStart).Take(3).ToArray());
            Assert.Equal("g2", _Rows[7][_GroupStart]);
            Assert.Equal("g1", _Rows[3][_GroupStart]);
            Assert.Equal(new[] { "t1", "http://a.example/1" }, _Rows[5].Skip(_IdeaStart).Take(2).ToArray());
        }

        [Fact]
        public void KeywordAndIdeaExportCsv_WriteTheChosenRowsUnderTheirPlanAndGroupNames()
        {
            ExportSelectModel _Keywords = Select("keywords.csv");
            Assert.True(new KeywordExportCsv(new TaskCommand(), this._Key, new List<long>() { 21, 22 }, _Keywords).ToKeywordExport());
            List<string[]> _Rows = ReadRows(_Keywords.FilePath);
            Assert.Equal(new[] { MKeyword.cPName, MKeyword.cGName }, _Rows[0].Skip(1).Take(2).ToArray());
            Assert.Equal(3, _Rows.Count);
            Assert.All(_Rows.Skip(1), aRow => Assert.Equal(new[] { EDataType.Keyword.GetAttachBinderData(), "p1", "g1" }, aRow.Take(3).ToArray()));

            ExportSelectModel _Ideas = Select("ideas.csv");
            Assert.True(new IdeaExportCsv(new TaskCommand(), this._Key, new List<long>() { 31 }, _Ideas).ToIdeaExport());
            _Rows = ReadRows(_Ideas.FilePath);
            Assert.Equal(2, _Rows.Count);
            Assert.Contains("t1", _Rows[1]);
            Assert.Contains("http://a.example/1", _Rows[1]);
        }

        [Fact]
        public void PlanExportCsv_WithoutChildrenOrSelection_AndUnwritableFile()
        {
            ExportSelectModel _Select = Select("only.csv");
            _Select.NeedChild = false;
            _Select.NeedID = true;
            Assert.True(new PlanExportCsv(new TaskCommand(), this._Key, new List<long>() { 2 }, _Select).ToPlanExport());
            List<string[]> _Rows = ReadRows(_Select.FilePath);
            Assert.Equal(2, _Rows.Count);
            Assert.Equal(new[] { "行缩进", "ID", "Name" }, _Rows[0].Take(3).ToArray());
            Assert.Equal(new[] { EDataType.Plan.GetAttachBinderData(), "102", "p2" }, _Rows[1].Take(3).ToArray());

            ExportSelectModel _Empty = Select("empty.csv");
            Assert.True(new PlanExportCsv(new TaskCommand(), this._Key, new List<long>(), _Empty).ToPlanExport());
            Assert.Single(ReadRows(_Empty.FilePath));

            ExportSelectModel _Bad = Select(Path.Combine("missing", "bad.csv"));
            TaskCommand _Task = new TaskCommand();
            Assert.False(new PlanExportCsv(_Task, this._Key, new List<long>() { 1 }, _Bad).ToPlanExport());
            Assert.True(_Task.IsCancel);
        }

        [Fact]
        public void GroupAndPCShortSublinksExportCsv_WriteTheRowsOwnIdsAndTypeText_FileCompleteOnReturn()
        {
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn, new MPCShortSublinks() { UUID = 41, ID = 441, PlanUUID = 1, GroupUUID = 11 });
            ExportSelectModel _Groups = Select("groups.csv");
            _Groups.NeedID = true;
            _Groups.NeedChild = false;
            Assert.True(new GroupExportCsv(new TaskCommand(), this._Key, new List<long>() { 11, 12 }, _Groups).ToGroupExport());
            List<string[]> _Rows = ReadRows(_Groups.FilePath);
            Assert.Equal(3, _Rows.Count);
            Assert.Equal(new[] { EDataType.Group.GetAttachBinderData(), "111", "p1", "g1" }, _Rows[1].Take(4).ToArray());
            Assert.Equal(new[] { "112", "p2", "g2" }, _Rows[2].Skip(1).Take(3).ToArray());

            ExportSelectModel _Sublinks = Select("pcshort.csv");
            _Sublinks.NeedID = true;
            Assert.True(new PCShortSublinksExportCsv(new TaskCommand(), this._Key, new List<long>() { 41 }, _Sublinks).ToPCShortSublinksExport());
            _Rows = ReadRows(_Sublinks.FilePath);
            Assert.Equal(2, _Rows.Count);
            Assert.Equal(new[] { EDataType.PCShortSublinks.GetAttachBinderData(), "441" }, _Rows[1].Take(2).ToArray());
        }

        [Fact]
        public void WindowsExportCsv_WithReportShown_WritesTheRowAndItsFigures()
        {
            TestRows.Insert(DalFactory.EditorDB.Windows, this._Conn, new MWindows() { UUID = 51, ID = 551, PlanUUID = 1, GroupUUID = 11, Title1 = "w1" });
            using (DbCommand _Report = this._Conn.CreateCommand())
            {
                _Report.CommandText = "INSERT INTO JW_WindowsRpt (ID, ReportDate, DeviceType, Click, Impression, Cost) VALUES (551, @Date, " + (int)EDeviceType.PC + ", 4, 40, 12)";
                DbParameter _Date = _Report.CreateParameter();
                (_Date.ParameterName, _Date.Value) = ("@Date", new DateTime(2024, 5, 1));
                _Report.Parameters.Add(_Date);
                _Report.ExecuteNonQuery();
            }
            ExportSelectModel _Select = Select("windows.csv");
            _Select.ReportFilter = new GridReportFilter() { IsShowReport = true, StartDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC };

            Assert.True(new WindowsExportCsv(new TaskCommand(), this._Key, new List<long>() { 51 }, _Select).ToWindowsExport());

            List<string[]> _Rows = ReadRows(_Select.FilePath);
            Assert.Equal(2, _Rows.Count);
            Assert.Equal(new[] { "p1", "g1" }, _Rows[1].Skip(1).Take(2).ToArray());
            Assert.Equal("2024-05-01~2024-05-02", _Rows[1][Array.IndexOf(_Rows[0], "报表数据")]);
            // cost, clicks, impressions, cost per click
            Assert.Equal(new[] { "12.00", "4", "40.00", "3.00" }, _Rows[1].Skip(_Rows[0].Length - 5).Take(4).ToArray());
        }

        [Fact]
        public void ExportHelper_ScheduleRegionAndCtrTexts()
        {
            ExportHelper _Helper = new ExportHelper();
            Assert.Equal("全部时间", _Helper.Plan_GetText(this._Key, new MPlan() { Schedule = DafaultValueConfig.ScheduleAll }, "Schedule"));
            Assert.Equal("未设置", _Helper.Plan_GetText(this._Key, new MPlan() { Schedule = "" }, "Schedule"));
            Assert.StartsWith("周一9时-12时", _Helper.Plan_GetText(this._Key, new MPlan() { Schedule = "[{\"week\":2,\"hour\":[0,0,0,0,0,0,0,0,0,1,1,1,0,0,0,0,0,0,0,0,0,0,0,0]}]" }, "Schedule"));
            Assert.Equal(DafaultValueConfig.AreaAllText, _Helper.Plan_GetText(this._Key, new MPlan() { Regions = DafaultValueConfig.AreaAllCode }, "Regions"));
            Assert.Equal("0", _Helper.Keyword_GetText(this._Key, new MKeyword() { RCtr = 0 }, "TotalCTR"));
            Assert.Equal("<0.01", _Helper.Keyword_GetText(this._Key, new MKeyword() { RCtr = 0.5 }, "TotalCTR"));
            Assert.Equal("12.35%", _Helper.Idea_GetText(this._Key, new MIdea() { RCtr = 1234.5 }, "TotalCTR"));
            Assert.Equal("100%", _Helper.Group_GetText(this._Key, new MGroup() { RCtr = 20000 }, "TotalCTR"));
            Assert.Equal("", _Helper.Keyword_GetText(this._Key, new MKeyword() { Word = "k" }, "NoSuchColumn"));
        }
    }
}
