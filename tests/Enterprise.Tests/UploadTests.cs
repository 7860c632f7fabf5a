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
    /// The editor's upload calls (UploadServiceData): local plans, groups and keywords sent to the ad platform
    /// (the stand-in's store) for the bound account. Shares the static paths with EditorDbTests, so it runs in the same collection.
    /// </summary>
    [Collection("EditorDb")]
    public class UploadTests : IDisposable
    {
        private const long AccID = 8101;

        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
        private readonly DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = AccID.ToString() };

        public UploadTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            AccountStore.Save(new AccountData() { uid = AccID, accessToken = "tok", userName = "acc", status = 1 });
            AccountManager.GetAccountByID = aAccID => aAccID == AccID ? new ResGetAccList() { AccID = AccID, AccessToken = "tok" } : null;
            AccountManager.GetUserInfo = () => new ResGetInfo();
        }

        public void Dispose()
        {
            AccountManager.GetAccountByID = null;
            AccountManager.GetUserInfo = null;
            Directory.Delete(this._Dir, true);
        }

        private UploadServiceData NewService()
        {
            return new UploadServiceData(this._Key, new StringReference(), new CsvLogHelper(this._Key, "upload", false, Path.Combine(this._Dir, "csv")));
        }

        private JObject Online(string aKind, long aId)
        {
            JObject _Found = null;
            AccountStore.Use(AccID, false, aData => { _Found = aData.Find(aKind, aId); return false; });
            return _Found;
        }

        private static MPlan NewPlan(long aUuid, string aName)
        {
            return new MPlan() { UUID = aUuid, Name = aName, Pause = EPause.enable, Budget = 100, StartDate = new DateTime(2026, 1, 5), EndDate = new DateTime(2026, 12, 31), Tag = ETagType.Add };
        }

        [Fact]
        public void PlanGroupAndKeywordsTaggedAddGoOnlineAndAnswerTheirIds()
        {
            UploadServiceData _Service = this.NewService();
            MPlan _Plan = NewPlan(11, "p-up");

            UploadDataResult _PlanResult = _Service.AddPlan(_Plan);
            Assert.Empty(_PlanResult.ErrorItems);
            UploadWorkSuccessItem _PlanDone = Assert.Single(_PlanResult.SuccessItems);
            Assert.Equal(11, _PlanDone.UUID);
            JObject _OnlinePlan = this.Online("campaign", _PlanDone.ID);
            Assert.Equal("p-up", (string)_OnlinePlan["name"]);
            Assert.Equal("2026-01-05", (string)_OnlinePlan["startDate"]);
            Assert.Equal(7, ((JArray)_OnlinePlan["schedule"]).Count);

            MGroup _Group = new MGroup() { UUID = 21, PlanUUID = 11, PlanID = _PlanDone.ID, Name = "g-up", Price = 1.5, Pause = EPause.enable };
            UploadWorkSuccessItem _GroupDone = Assert.Single(_Service.UploadGroupCreate(_Group).SuccessItems);
            Assert.Equal(21, _GroupDone.UUID);
            Assert.Equal(_PlanDone.ID, (long)this.Online("group", _GroupDone.ID)["campaignId"]);

            List<MKeyword> _Words = new List<MKeyword>()
            {
                new MKeyword() { UUID = 31, GroupUUID = 21, GroupID = _GroupDone.ID, PlanUUID = 11, PlanID = _PlanDone.ID, Word = "w1", MatchType = EMatchType.exact, Price = 2, Pause = EPause.enable },
                new MKeyword() { UUID = 32, GroupUUID = 21, GroupID = _GroupDone.ID, PlanUUID = 11, PlanID = _PlanDone.ID, Word = "w2", MatchType = EMatchType.phrase, Price = 3, Pause = EPause.pause }
            };
            UploadDataResult _WordResult = _Service.AddKeywords(_Words);
            Assert.Empty(_WordResult.ErrorItems);
            Assert.Equal(new long[] { 31, 32 }, _WordResult.SuccessItems.ConvertAll(o => o.UUID));
            JObject _Online2 = this.Online("keyword", _WordResult.SuccessItems[1].ID);
            Assert.Equal("w2", (string)_Online2["word"]);
            Assert.Equal("phrase", (string)_Online2["matchType"]);
            Assert.Equal("pause", (string)_Online2["status"]);
            Assert.Equal(_GroupDone.ID, (long)_Online2["groupId"]);
        }

        [Fact]
        public void UpdateSendsTheChangedFieldsAndDeleteRemovesThePlanOnline()
        {
            UploadServiceData _Service = this.NewService();
            MPlan _Plan = NewPlan(12, "p-old");
            long _Id = Assert.Single(_Service.AddPlan(_Plan).SuccessItems).ID;

            MPlan _Changed = NewPlan(12, "p-new");
            _Changed.ID = _Id;
            _Changed.NameBak = "p-old";
            _Changed.Budget = 250;
            _Changed.BudgetBak = 100;
            _Changed.StartDateBak = _Changed.StartDate;
            _Changed.EndDateBak = _Changed.EndDate;
            _Changed.Tag = ETagType.Update;
            using (var _Comm = new DBHelper(this._Key).Conn.CreateCommand())
            {
                _Comm.CommandText = "INSERT INTO JW_NegativeWord (ID, Word) VALUES (7, 'cheap'), (8, 'free')";
                _Comm.ExecuteNonQuery();
            }
            _Changed.Negative = "[7]";
            _Changed.NegativeBak = "[]";
            _Changed.ExactNegative = "[8]";
            _Changed.ExactNegativeBak = "[]";
            Assert.Single(_Service.UpdatePlan(_Changed).SuccessItems);
            JObject _Online = this.Online("campaign", _Id);
            Assert.Equal("p-new", (string)_Online["name"]);
            Assert.Equal(250, (double)_Online["budget"]);
            Assert.Equal("cheap", (string)_Online["negativeWords"]["phrase"][0]);
            Assert.Equal("free", (string)_Online["negativeWords"]["exact"][0]);

            _Changed.Tag = ETagType.Delete;
            Assert.Single(_Service.DeletePlan(_Changed).SuccessItems);
            Assert.Null(this.Online("campaign", _Id));
        }

        [Fact]
        public void AFailedItemIsReportedWithThePlatformsCodeAndGetsNoId()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId = Assert.Single(_Service.AddPlan(NewPlan(13, "p-fail")).SuccessItems).ID;

            // A second plan of the same name is refused by the platform.
            UploadDataResult _Repeat = _Service.AddPlan(NewPlan(14, "p-fail"));
            Assert.Empty(_Repeat.SuccessItems);
            UploadWorkErrorItem _Error = Assert.Single(_Repeat.ErrorItems);
            Assert.Equal(14, _Error.Uuid);
            Assert.Equal(ServiceBase.CodeRepeat, _Error.Code);

            // In a keyword batch the refused keyword (its group is not online) is matched to its failure, the other goes online.
            long _GroupId = Assert.Single(_Service.UploadGroupCreate(new MGroup() { UUID = 23, PlanID = _PlanId, Name = "g", Price = 1, Pause = EPause.enable }).SuccessItems).ID;
            UploadDataResult _Words = _Service.AddKeywords(new List<MKeyword>()
            {
                new MKeyword() { UUID = 33, GroupID = 999999, Word = "lost", MatchType = EMatchType.exact, Price = 1, Pause = EPause.enable },
                new MKeyword() { UUID = 34, GroupID = _GroupId, Word = "kept", MatchType = EMatchType.exact, Price = 1, Pause = EPause.enable }
            });
            Assert.Equal(33, Assert.Single(_Words.ErrorItems).Uuid);
            Assert.Equal(ServiceBase.CodeParentNotFound, _Words.ErrorItems[0].Code);
            Assert.Equal(34, Assert.Single(_Words.SuccessItems).UUID);
        }
            [Fact]
        public void KeywordUpdateReportsTheRefusedOneAndDeleteRemovesTheRestOnline()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId = Assert.Single(_Service.AddPlan(NewPlan(15, "p-kw")).SuccessItems).ID;
            long _GroupId = Assert.Single(_Service.UploadGroupCreate(new MGroup() { UUID = 25, PlanID = _PlanId, Name = "g", Price = 1, Pause = EPause.enable }).SuccessItems).ID;
            long _WordId = Assert.Single(_Service.AddKeywords(new List<MKeyword>() { new MKeyword() { UUID = 35, GroupID = _GroupId, Word = "w", MatchType = EMatchType.exact, Price = 1, Pause = EPause.enable } }).SuccessItems).ID;

            // The changed price goes out; a keyword the platform doesn't hold is matched to its failure.
            MKeyword _Changed = new MKeyword() { UUID = 35, ID = _WordId, Word = "w", MatchType = EMatchType.exact, MatchTypeBak = EMatchType.exact, Price = 4, PriceBak = 1, Pause = EPause.enable };
            MKeyword _Gone = new MKeyword() { UUID = 36, ID = 999999, Word = "gone", Price = 2, PriceBak = 1 };
            UploadDataResult _Update = _Service.UpdateKeywords(new List<MKeyword>() { _Changed, _Gone });
            Assert.Equal(35, Assert.Single(_Update.SuccessItems).UUID);
            Assert.Equal(36, Assert.Single(_Update.ErrorItems).Uuid);
            Assert.Equal(4, (double)this.Online("keyword", _WordId)["price"]);

            Assert.Single(_Service.DeleteKeywords(new List<MKeyword>() { _Changed }).SuccessItems);
            Assert.Null(this.Online("keyword", _WordId));
        }
    }
}
