using System;
using System.Collections.Generic;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Online.Download;
using Editor.BLL.Online.Download.DownloadQuality;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Store;
using Xunit;
using CampaignRequest = Pro.QH360API.Model.Request.CampaignRequest;
using CampaignResponse = Pro.QH360API.Model.Response.CampaignResponse;
using CreativeRequest = Pro.QH360API.Model.Request.CreativeRequest;
using FengWuRequest = Pro.QH360API.Model.Request.FengWuRequest;
using FengWuResponse = Pro.QH360API.Model.Response.FengWuResponse;
using CreativeResponse = Pro.QH360API.Model.Response.CreativeResponse;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;
using KeywordRequest = Pro.QH360API.Model.Request.KeywordRequest;
using KeywordResponse = Pro.QH360API.Model.Response.KeywordResponse;
using MobileRequest = Pro.QH360API.Model.Request.MobileRequest;
using MobileResponse = Pro.QH360API.Model.Response.MobileResponse;
using SublinkRequest = Pro.QH360API.Model.Request.SublinkRequest;
using SublinkResponse = Pro.QH360API.Model.Response.SublinkResponse;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's account download: the platform's export file (the stand-in's store) written into the account's
    /// local database, and the extension ads' online status refreshed from the platform. Shares the static paths with EditorDbTests, so it runs in the same collection.
    /// </summary>
    [Collection("EditorDb")]
    public class DownloadTests : TempDatabaseTests
    {
        private const long AccID = 8001;

        private readonly APIAuthHeader _Header = new APIAuthHeader(AccID, "tok", "");
        private long _Plan1;
        private long _Plan2;

        public DownloadTests()
            : base("download", AccID.ToString())
        {
            this.BindAccount(new AccountData() { uid = AccID, accessToken = "tok", userName = "acc", companyName = "co", budget = 300, status = 1, allowDomain = "a.com" });

            // Two plans online: plan 1 with one object of each kind, plan 2 with a group and a keyword.
            CampaignResponse.AddType _Plan;
            new CampaignService(this._Header).add(new CampaignRequest.AddType() { name = "p1", status = "pause", budget = 88, startDate = "2024-05-01" }, out _Plan);
            this._Plan1 = _Plan.id;
            new CampaignService(this._Header).add(new CampaignRequest.AddType() { name = "p2", status = "enable" }, out _Plan);
            this._Plan2 = _Plan.id;
            GroupResponse.AddType _Group1, _Group2;
            new GroupService(this._Header).add(new GroupRequest.AddType() { campaignId = this._Plan1, name = "g1", price = 1.5 }, out _Group1);
            new GroupService(this._Header).add(new GroupRequest.AddType() { campaignId = this._Plan2, name = "g2", price = 2 }, out _Group2);
            KeywordResponse.AddType _Keywords;
            new KeywordService(this._Header).add(new List<KeywordRequest.AddItemType>()
            {
                new KeywordRequest.AddItemType() { groupId = _Group1.id, word = "k1", matchType = "exact", price = 1 },
                new KeywordRequest.AddItemType() { groupId = _Group2.id, word = "k2", matchType = "broad", price = 1 }
            }, out _Keywords);
            CreativeResponse.AddType _Ideas;
            new CreativeService(this._Header).add(new List<CreativeRequest.AddItemType>() { new CreativeRequest.AddItemType() { groupId = _Group1.id, title = "t1", description1 = "d1" } }, out _Ideas);
            SublinkResponse.AddType _Sublinks;
            new SublinkService(this._Header).add(new List<SublinkRequest.AddSublinkItemType>() { new SublinkRequest.AddSublinkItemType() { groupId = _Group1.id, text = "s1", link = "http://a.com/1" } }, out _Sublinks);
            MobileResponse.AddSublinkType _MobileSublinks;
            new MobileService(this._Header).addSublink(new List<MobileRequest.AddSublinkItemType>() { new MobileRequest.AddSublinkItemType() { groupId = _Group1.id, text = "m1", link = "http://m.a.com/1" } }, out _MobileSublinks);
            MobileResponse.AddPhoneType _Phones;
            new MobileService(this._Header).addPhone(new List<MobileRequest.AddPhoneItemType>() { new MobileRequest.AddPhoneItemType() { groupId = _Group1.id, phone = "400-1" } }, out _Phones);
        }


        private TaskCommand NewTask()
        {
            return new TaskCommand() { Key = this._Key };
        }

        private List<MPlan> LocalPlans()
        {
            return BPlan.GetList(DalFactory.DBManager.DBConn.GetConn(this._Key), null, new List<SqlSort>() { new SqlSort() { ColumnName = JW_Plan.ID, Order = ESqlOrder.Asc } }, null);
        }

        /// <summary>
        /// The download's steps before the write: the platform's export file (file:// address), fetched and unpacked.
        /// </summary>
        private string FetchExport(List<long> aPlanIDs)
        {
            AccountService _Service = new AccountService(this._Header);
            GetAllObjectsType _All;
            GetFileStateType _State;
            Assert.Equal(ResultStatus.Success, _Service.getAllObjects(aPlanIDs, 0, out _All).Status);
            Assert.Equal(ResultStatus.Success, _Service.getFileState(_All.fileId, out _State).Status);
            string _Path = Path.Combine(this._Dir, "export");
            DownloadFileInfo _File = new DownloadFileInfo() { filePath = _State.filePath, fileMd5 = _State.fileMd5, fileSize = _State.fileSize };
            Assert.Equal(ResultStatus.Success, DownloadFileHelper.DownloadFile(this.NewTask(), "", _File, _Path, true, null).Status);
            Assert.Equal(FileExtension.Gzip, MyFileExtension.GetFileExtension(_Path));
            Assert.True(MyCompression.UnMakeGZipFile(_Path, _Path + ".json"));
            return _Path + ".json";
        }

        [Fact]
        public void Collect_WholeAccountExport_WritesEveryKindUnderItsParents()
        {
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            BPlan.Insert(_Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 99, Name = "gone online" } });
            List<EDataType> _Saved = new List<EDataType>();
            // the download window's choice: nothing chosen starts nothing, the whole account is a data download
            Assert.Null(Editor.Application.Online.Download.DownloadSelectWork.ToSelectInfo(false, new List<long>(), false));
            DownloadSelectInfo _Select = Editor.Application.Online.Download.DownloadSelectWork.ToSelectInfo(true, null, false);

            Assert.True(new DataCollector(this.NewTask(), _Select, this.FetchExport(null), (aDone, aMax, aType) => _Saved.Add(aType)).Collect());

            List<MPlan> _Plans = this.LocalPlans();
            Assert.Equal(new[] { "p1", "p2" }, _Plans.ConvertAll(p => p.Name));
            Assert.Equal(new object[] { EPause.pause, 88.0, new DateTime(2024, 5, 1), ETagType.Default }, new object[] { _Plans[0].Pause, _Plans[0].Budget, _Plans[0].StartDate, _Plans[0].Tag });
            List<MGroup> _Groups = BGroup.GetList(_Conn, new List<SqlWhere>() { DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And, JW_Group.Name, "g1") }, null, null);
            Assert.Equal(new object[] { _Plans[0].UUID, 1.5 }, new object[] { _Groups[0].PlanUUID, _Groups[0].Price });
            Assert.Equal(2, BKeyword.GetCount(_Conn, null));
            MIdea _Idea = BIdea.GetList(_Conn, null, null, null)[0];
            Assert.Equal(new object[] { "t1", "d1", _Groups[0].UUID, _Plans[0].UUID }, new object[] { _Idea.Title, _Idea.Desc1, _Idea.GroupUUID, _Idea.PlanUUID });
            List<MSublink> _Sublinks = BSublink.GetList(_Conn, null, new List<SqlSort>() { new SqlSort() { ColumnName = JW_Sublink.ID, Order = ESqlOrder.Asc } }, null);
            Assert.Equal(new[] { "s1", "m1" }, _Sublinks.ConvertAll(s => s.Desc));
            Assert.Equal(new[] { EDeviceType.PC, EDeviceType.Mobile }, _Sublinks.ConvertAll(s => s.DeviceType));
            Assert.Equal("400-1", BPhone.GetList(_Conn, null, null, null)[0].Num);
            Assert.Equal(10, _Saved.Count);
        }

        [Fact]
        public void Collect_ChosenPlans_ReplacesOnlyThosePlansLocally()
        {
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            BPlan.Insert(_Conn, new List<MPlan>()
            {
                new MPlan() { UUID = 1, ID = this._Plan1, Name = "old p1" },
                new MPlan() { UUID = 2, ID = this._Plan2, Name = "local p2" }
            });
            DownloadSelectInfo _Select = new DownloadSelectInfo() { Type = DownloadType.Data, PlanIDs = new List<long>() { this._Plan1 } };

            Assert.True(new DataCollector(this.NewTask(), _Select, this.FetchExport(_Select.PlanIDs), null).Collect());

            Assert.Equal(new[] { "p1", "local p2" }, this.LocalPlans().ConvertAll(p => p.Name));
            Assert.Equal(new[] { "g1" }, BGroup.GetList(_Conn, null, null, null).ConvertAll(g => g.Name));
            Assert.Equal(1, BKeyword.GetCount(_Conn, null));
        }

        [Fact]
        public void QualityFengWu_Download_SetsOnlineStatusOfTheLocalExtensionAdsOfEveryPlan()
        {
            // Forty window ads in each plan's group (the plans are fetched in parallel), one short sublink ad in plan 1.
            FengWuService _FengWu = new FengWuService(this._Header);
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            List<MWindows> _Local = new List<MWindows>() { new MWindows() { UUID = 1, ID = 5 } };
            foreach (Newtonsoft.Json.Linq.JObject _Group in AccountStore.Load(AccID).List("group"))
            {
                FengWuResponse.AddType _Windows;
                _FengWu.add(new FengWuRequest.AddItemType() { groupIdList = new List<long>(new long[40]).ConvertAll(i => (long)_Group["id"]), status = "2", windows = "[]" }, out _Windows);
                _Local.AddRange(_Windows.success.ConvertAll(w => new MWindows() { UUID = w.id, ID = w.id }));
            }
            BWindows.Insert(_Conn, _Local);
            long _Group1 = (long)AccountStore.Load(AccID).List("group").Find(g => (string)g["name"] == "g1")["id"];
            FengWuResponse.AddType _Sublinks;
            _FengWu.add(new FengWuRequest.AddItemType() { groupIdList = new List<long>() { _Group1 }, status = "1", sublinks = "[]" }, out _Sublinks);
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, _Conn, new MPCShortSublinks() { UUID = 3, ID = _Sublinks.success[0].id });

            Assert.True(new DownloadQualityFengWu(this.NewTask(), _Conn, new DownloadSelectInfo(), new List<long>() { this._Plan1, this._Plan2 }, null).Download());

            List<MWindows> _Windows2 = BWindows.GetList(_Conn, null, null, null);
            Assert.Equal(80, _Windows2.FindAll(w => w.OnlineStatus == EOnlineStatus.FengWu_Pause).Count);
            Assert.Equal(default(EOnlineStatus), _Windows2.Find(w => w.ID == 5).OnlineStatus);
            Assert.Equal(EOnlineStatus.FengWu_Effective, BPCShortSublinks.GetList(_Conn, null, null, null)[0].OnlineStatus);
        }
    }
}
