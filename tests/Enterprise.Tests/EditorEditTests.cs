using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Validate;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's business classes over an account database: grid loading with parent names and report figures.
    /// Shares the static database paths with EditorDbTests, so it runs in the same collection.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorEditTests : TempDatabaseTests
    {
        public EditorEditTests()
            : base("editoredit", Guid.NewGuid().ToString("N"))
        {
        }

        [Fact]
        public void GroupGridLoadData_KeepsCallerOrder_AndCarriesPlanNameAndPause()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, Name = "plan", Pause = EPause.pause } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, PlanUUID = 1, Name = "g10" }, new MGroup() { UUID = 11, PlanUUID = 1, Name = "g11" } });

            List<object> _Rows = BGroup.GridLoadData(this._Key, new List<long>() { 11, 10 }, new GridReportFilter(), new SqlColumn[] { new SqlColumn() { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName }, new SqlColumn() { ColumnName = JW_Group.Name, TableName = JW_Group.TableName } });

            Assert.Equal(new[] { "g11", "g10" }, _Rows.ConvertAll(aRow => ((MGroup)aRow).Name));
            Assert.All(_Rows, aRow => Assert.Equal("plan", ((MGroup)aRow).PName));
            Assert.All(_Rows, aRow => Assert.Equal(EPause.pause, ((MGroup)aRow).PPause));
        }

        [Fact]
        public void PhoneGridLoadData_CarriesPlanAndGroupNames()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, Name = "plan" } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, PlanUUID = 1, Name = "group", Pause = EPause.pause } });
            BPhone.Insert(this._Conn, new List<MPhone>() { new MPhone() { UUID = 20, PlanUUID = 1, GroupUUID = 10, Num = "400" } });

            MPhone _Phone = (MPhone)BPhone.GridLoadData(this._Key, new List<long>() { 20 }, new GridReportFilter(), new SqlColumn[] { new SqlColumn() { ColumnName = JW_Phone.UUID, TableName = JW_Phone.TableName }, new SqlColumn() { ColumnName = JW_Phone.Num, TableName = JW_Phone.TableName } })[0];

            Assert.Equal("400", _Phone.Num);
            Assert.Equal("plan", _Phone.PName);
            Assert.Equal("group", _Phone.GName);
            Assert.Equal(EPause.pause, _Phone.GPause);
        }

        [Fact]
        public void MobileShortSublinksToValid_RejectsTooFewLinksAndForeignDomain()
        {
            MMobileShortSublinks _Row = new MMobileShortSublinks() { UUID = 30, Text1 = "abcd1", Url1 = "http://a.example.com/1", Text2 = "abcd2", Url2 = "http://example.com/2", Text3 = "abcd3", Url3 = "example.com/3" };
            List<ValidResult> _Few = BMobileShortSublinks.ToValid(this._Key, _Row);
            Assert.Equal(15001, Assert.Single(_Few).ErrorCode);
            Assert.Equal(30, _Few[0].UUID);

            _Row.Text4 = "abcd4";
            _Row.Url4 = "http://other.org/4";
            Assert.Empty(BMobileShortSublinks.ToValid(this._Key, _Row));
            AllowDomainFactory.SetAllowDomain(this._Key, new List<string>() { "example.com" }, null);
            Assert.Equal(11004, Assert.Single(BMobileShortSublinks.ToValid(this._Key, _Row)).ErrorCode);
            _Row.Url4 = "https://www.EXAMPLE.com/4";
            Assert.Empty(BMobileShortSublinks.ToValid(this._Key, _Row));
        }

        [Fact]
        public void IdeaMobileVisitUrlValidate_UsesMobileDomainsAndRejectsNonUrl()
        {
            AllowDomainFactory.SetAllowDomain(this._Key, new List<string>() { "pc.com" }, new List<string>() { "m.example.com" });
            Assert.False(IdeaMobileVisitUrlValidate.Validate(this._Key, "http://m.example.com/a").IsError);
            Assert.Equal(10410, IdeaMobileVisitUrlValidate.Validate(this._Key, "http://pc.com/a").ErrorCode);

            AllowDomainFactory.SetAllowDomain(this._Key, null, null);
            Assert.Equal(1003, IdeaMobileVisitUrlValidate.Validate(this._Key, "not a url").ErrorCode);
        }

        [Fact]
        public void PlanGetListFull_SumsReportFiguresInDateRangeAndDevice()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 501, Name = "p1" }, new MPlan() { UUID = 2, ID = 502, Name = "p2" } });
            BPlanRpt.Insert(this._Conn, new List<MPlanRpt>()
            {
                new MPlanRpt() { ID = 501, ReportDate = new DateTime(2024, 5, 1), DeviceType = EDeviceType.PC, Click = 2, Impression = 10, Cost = 3 },
                new MPlanRpt() { ID = 501, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC, Click = 4, Impression = 30, Cost = 9 },
                new MPlanRpt() { ID = 501, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.Mobile, Click = 100, Impression = 100, Cost = 100 },
                new MPlanRpt() { ID = 501, ReportDate = new DateTime(2024, 5, 3), DeviceType = EDeviceType.PC, Click = 100, Impression = 100, Cost = 100 },
                new MPlanRpt() { ID = 501, ReportDate = new DateTime(2023, 5, 2), DeviceType = EDeviceType.PC, Click = 100, Impression = 100, Cost = 100 },
            });
            GridReportFilter _Filter = new GridReportFilter() { IsShowReport = true, StartDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC };

            List<MPlan> _Plans = BPlan.GetListFull(this._Key, new List<long>() { 1, 2 }, _Filter);

            MPlan _P1 = _Plans.Find(aPlan => aPlan.UUID == 1);
            Assert.Equal(6, _P1.RClick);
            Assert.Equal(40, _P1.RImpression);
            Assert.Equal(12, _P1.RCost);
            Assert.Equal(2, _P1.RCpc);
            Assert.Equal(0.15, _P1.RCtr, 6);
            Assert.Equal(0, _Plans.Find(aPlan => aPlan.UUID == 2).RClick);
        }

        [Fact]
        public void KeywordGetListFull_CarriesParentNamesBidsAndAveragePositions()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, Name = "plan", Pause = EPause.pause, PriceRatio = 80 } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, PlanUUID = 1, Name = "group", Price = 1.5 } });
            BKeyword.Insert(this._Conn, new List<MKeyword>() { new MKeyword() { UUID = 20, ID = 701, PlanUUID = 1, GroupUUID = 10, Word = "kw", Price = 2 } });
            using (DbCommand _Replace = DalFactory.EditorDB.KeywordRpt.GetReplaceCommand(this._Conn))
            {
                foreach (MKeywordRpt _Row in new[]
                {
                    new MKeywordRpt() { ID = 701, ReportDate = new DateTime(2024, 5, 1), DeviceType = EDeviceType.PC, Click = 1, Impression = 10, Cost = 2, AvgPosition = 2 },
                    new MKeywordRpt() { ID = 701, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC, Click = 1, Impression = 10, Cost = 2, AvgPosition = 4 },
                })
                {
                    DalFactory.EditorDB.KeywordRpt.SetParameter(_Replace, _Row);
                    _Replace.ExecuteNonQuery();
                }
            }
            GridReportFilter _Filter = new GridReportFilter() { IsShowReport = true, StartDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC };

            MKeyword _Keyword = BKeyword.GetListFull(this._Key, new List<long>() { 20 }, _Filter, new SqlColumn() { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName })[0];

            Assert.Equal("plan", _Keyword.PName);
            Assert.Equal(EPause.pause, _Keyword.PPause);
            Assert.Equal("group", _Keyword.GName);
            Assert.Equal(1.5, _Keyword.GPrice);
            Assert.Equal(80, _Keyword.PPriceRatio);
            Assert.Equal(1.6, _Keyword.MobilePrice, 6);
            Assert.Equal(2, _Keyword.RClick);
            Assert.Equal(3, _Keyword.RAvgPosition);
        }

        [Fact]
        public void IdeaGridLoadData_CarriesParentNamesGroupImagesAndReportFigures()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, Name = "plan", Pause = EPause.pause } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, PlanUUID = 1, Name = "group", ImageIDs = "[7]", ImageCounts = 3, ImagePCCount = 2 } });
            BIdea.Insert(this._Conn, new List<MIdea>() { new MIdea() { UUID = 20, ID = 801, PlanUUID = 1, GroupUUID = 10, Title = "t20" }, new MIdea() { UUID = 21, ID = 802, PlanUUID = 1, GroupUUID = 10, Title = "t21" } });
            using (DbCommand _Image = this._Conn.CreateCommand())
            {
                _Image.CommandText = "INSERT INTO JW_Image (ID, OnlineStatus) VALUES (7, " + (int)EOnlineStatus.TokenExpire + ")";
                _Image.ExecuteNonQuery();
            }
            using (DbCommand _Replace = DalFactory.EditorDB.IdeaRpt.GetReplaceCommand(this._Conn))
            {
                DalFactory.EditorDB.IdeaRpt.SetParameter(_Replace, new MIdeaRpt() { ID = 801, ReportDate = new DateTime(2024, 5, 1), DeviceType = EDeviceType.PC, Click = 2, Impression = 10, Cost = 3 });
                _Replace.ExecuteNonQuery();
            }
            GridReportFilter _Filter = new GridReportFilter() { IsShowReport = true, StartDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC };

            List<object> _Rows = BIdea.GridLoadData(this._Key, new List<long>() { 21, 20 }, _Filter, new SqlColumn[] { new SqlColumn() { ColumnName = JW_Idea.UUID, TableName = JW_Idea.TableName } });

            Assert.Equal(new long[] { 21, 20 }, _Rows.ConvertAll(aRow => ((MIdea)aRow).UUID));
            MIdea _Idea = (MIdea)_Rows[1];
            Assert.Equal("plan", _Idea.PName);
            Assert.Equal(EPause.pause, _Idea.PPause);
            Assert.Equal("group", _Idea.GName);
            Assert.Equal("0 / 3", _Idea.VGroupImages);
            Assert.Equal("2", _Idea.VGroupPCImages);
            Assert.Equal("登录授权过期", _Idea.VImageState);
            Assert.Equal(2, _Idea.RClick);
            Assert.Equal(10, _Idea.RImpression);
            Assert.Equal(1.5, _Idea.RCpc);
            Assert.Equal(0, ((MIdea)_Rows[0]).RClick);
        }

        [Fact]
        public void SublinkGridLoadData_CarriesParentNamesAndReportFigures()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, Name = "plan" } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, PlanUUID = 1, Name = "group", Pause = EPause.pause } });
            BSublink.Insert(this._Conn, new List<MSublink>() { new MSublink() { UUID = 30, ID = 901, PlanUUID = 1, GroupUUID = 10, Desc = "s30" } });
            using (DbCommand _Replace = DalFactory.EditorDB.SublinkRpt.GetReplaceCommand(this._Conn))
            {
                DalFactory.EditorDB.SublinkRpt.SetParameter(_Replace, new MSublinkRpt() { ID = 901, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.Mobile, Click = 1, Impression = 4, Cost = 2 });
                _Replace.ExecuteNonQuery();
            }
            GridReportFilter _Filter = new GridReportFilter() { IsShowReport = true, StartDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.All };

            MSublink _Sublink = (MSublink)BSublink.GridLoadData(this._Key, new List<long>() { 30 }, _Filter, new SqlColumn[] { new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName }, new SqlColumn() { ColumnName = JW_Sublink.Desc, TableName = JW_Sublink.TableName } })[0];

            Assert.Equal("s30", _Sublink.Desc);
            Assert.Equal("plan", _Sublink.PName);
            Assert.Equal("group", _Sublink.GName);
            Assert.Equal(EPause.pause, _Sublink.GPause);
            Assert.Equal(1, _Sublink.RClick);
            Assert.Equal(0.25, _Sublink.RCtr, 6);
        }
    }
}
