using System;
using System.Collections.Generic;
using System.IO;
using Editor.BLL.Factory;
using Editor.BLL.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Newtonsoft.Json.Linq;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The extension-ad upload calls of UploadServiceData .7, .8, .9 and .Sublinks: PC and mobile short sublinks,
    /// lists and links sent to the ad platform stand-in's store for a bound account (ids 34000–34999).
    /// </summary>
    [Collection("EditorDb")]
    public class UploadPartsTests : UploadStoreTestBase
    {
        public UploadPartsTests() : base(34001)
        {
        }

        [Fact]
        public void NewShortSublinksListsAndLinksReachTheStoreUnderTheirGroupAndAnswerTheirIds()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);

            MPCShortSublinks _Pc = new MPCShortSublinks() { UUID = 41, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "a", Url1 = "http://x/a", Text3 = "c", Url3 = "http://x/c", Tag = ETagType.Add };
            UploadWorkSuccessItem _PcDone = Assert.Single(_Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _Pc }).SuccessItems);
            Assert.Equal(41, _PcDone.UUID);
            Assert.Equal(_PcDone.ID, _Pc.ID);
            JObject _PcOnline = this.Online(_PcDone.ID);
            Assert.Equal(_GroupId, (long)_PcOnline["groupId"]);
            Assert.Equal("sublinks", (string)_PcOnline["adType"]);
            Assert.Equal(new[] { "a", null, "c" }, ((JArray)_PcOnline["data"]).ToObject<List<JObject>>().ConvertAll(o => (string)o["text"]));

            MMobileShortSublinks _Mobile = new MMobileShortSublinks() { UUID = 42, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.pause, Text1 = "m", Url1 = "http://m/1", Tag = ETagType.Add };
            UploadWorkSuccessItem _MobileDone = Assert.Single(_Service.UploadMobileShortSublinks(new List<MMobileShortSublinks>() { _Mobile }).SuccessItems);
            Assert.Equal("pause", (string)this.Online(_MobileDone.ID)["status"]);

            MLists _List = new MLists() { UUID = 43, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Tag = ETagType.Add };
            UploadDataResult _ListResult = _Service.UploadListsAdd(new List<MLists>() { _List });
            Assert.Empty(_ListResult.ErrorItems);
            Assert.Equal("lists", (string)this.Online(Assert.Single(_ListResult.SuccessItems).ID)["adType"]);

            MLinks _Link = new MLinks() { UUID = 44, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Tag = ETagType.Add };
            UploadDataResult _LinkResult = _Service.UploadAddLinks(new List<MLinks>() { _Link });
            Assert.Empty(_LinkResult.ErrorItems);
            Assert.Equal("links", (string)this.Online(Assert.Single(_LinkResult.SuccessItems).ID)["adType"]);
        }

        [Fact]
        public void AChangedShortSublinkIsUpdatedOnlyWhenATextOrAddressDiffersAndTheOfflineCallSendsTheOfflineStatus()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            MPCShortSublinks _Pc = new MPCShortSublinks() { UUID = 51, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "old", Url1 = "http://x/o" };
            _Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _Pc });
            MPCShortSublinks _Same = new MPCShortSublinks() { UUID = 52, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "same", Url1 = "http://x/s" };
            _Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _Same });
            AccountStore.Use(this.AccID, true, aData => { aData.Find("fengwu", _Same.ID)["data"] = new JArray(); return true; });

            _Pc.Text1Bak = "old";
            _Pc.Url1Bak = "http://x/o";
            _Pc.Text1 = "new";
            _Same.Text1Bak = _Same.Text1;
            _Same.Url1Bak = _Same.Url1;
            UploadDataResult _Result = _Service.UploadPcShortSublinks(new List<MPCShortSublinks>() { _Pc, _Same });
            Assert.Equal(new long[] { 51, 52 }, _Result.SuccessItems.ConvertAll(o => o.UUID));
            Assert.Equal("new", (string)this.Online(_Pc.ID)["data"][0]["text"]);
            Assert.Empty((JArray)this.Online(_Same.ID)["data"]);

            Assert.Single(_Service.UpdateShortSublinks(new List<MPCShortSublinks>() { _Pc }).SuccessItems);
            Assert.Equal(Define.Offline, (string)this.Online(_Pc.ID)["status"]);
            Assert.Equal("enable", (string)this.Online(_Same.ID)["status"]);
        }

        [Fact]
        public void ALinksBatchThatPausesOneLinkAndResumesAnotherGivesEachItsOwnStatus()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            MLinks _ToPause = new MLinks() { UUID = 71, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Tag = ETagType.Add };
            MLinks _ToResume = new MLinks() { UUID = 72, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.pause, Tag = ETagType.Add };
            _Service.UploadAddLinks(new List<MLinks>() { _ToPause, _ToResume });

            _ToPause.PauseBak = EPause.enable;
            _ToPause.Pause = EPause.pause;
            _ToResume.PauseBak = EPause.pause;
            _ToResume.Pause = EPause.enable;
            Assert.Equal(2, _Service.UpdateLinks(new List<MLinks>() { _ToPause, _ToResume }).SuccessItems.Count);
            Assert.Equal("pause", (string)this.Online(_ToPause.ID)["status"]);
            Assert.Equal("enable", (string)this.Online(_ToResume.ID)["status"]);
        }

        [Fact]
        public void AMobileShortSublinkBatchThatPausesOneAndResumesAnotherGivesEachItsOwnStatus()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            MMobileShortSublinks _ToPause = new MMobileShortSublinks() { UUID = 81, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "a", Url1 = "http://m/a" };
            MMobileShortSublinks _ToResume = new MMobileShortSublinks() { UUID = 82, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.pause, Text1 = "b", Url1 = "http://m/b" };
            _Service.UploadMobileShortSublinks(new List<MMobileShortSublinks>() { _ToPause, _ToResume });

            foreach (MMobileShortSublinks _Item in new[] { _ToPause, _ToResume })
            {
                _Item.Text1Bak = _Item.Text1;
                _Item.Url1Bak = _Item.Url1;
                _Item.PauseBak = _Item.Pause;
                _Item.Pause = _Item.Pause == EPause.pause ? EPause.enable : EPause.pause;
            }
            Assert.Equal(2, _Service.UploadShortSublinks(new List<MMobileShortSublinks>() { _ToPause, _ToResume }).SuccessItems.Count);
            Assert.Equal("pause", (string)this.Online(_ToPause.ID)["status"]);
            Assert.Equal("enable", (string)this.Online(_ToResume.ID)["status"]);
        }

        [Fact]
        public void AnExtensionAdForAGroupNotOnlineFailsWithThePlatformsCodeAndGetsNoId()
        {
            UploadServiceData _Service = this.NewService();
            MMobileShortSublinks _Mobile = new MMobileShortSublinks() { UUID = 61, GroupUUID = 9, GroupID = 999999, Pause = EPause.enable, Text1 = "m", Url1 = "http://m/1" };
            UploadDataResult _Result = _Service.UploadMobileShortSublinks(new List<MMobileShortSublinks>() { _Mobile });
            Assert.Empty(_Result.SuccessItems);
            UploadWorkErrorItem _Error = Assert.Single(_Result.ErrorItems);
            Assert.Equal(61, _Error.Uuid);
            Assert.Equal(ServiceBase.CodeParentNotFound, _Error.Code);
            Assert.Equal(0, _Mobile.ID);
        }
    }
}
