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
    /// The window (micro-site) upload calls of UploadServiceData .5 and .6 against the ad platform stand-in's store
    /// (account ids 33000–33999). UploadWorkHelper.Upload() itself waits on the parts .9–.16, .Phone and _Idea.
    /// </summary>
    [Collection("EditorDb")]
    public class UploadWorkTests : IDisposable
    {
        private const long AccID = 33001;

        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "uploadwork-" + Guid.NewGuid().ToString("N"));
        private readonly DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = AccID.ToString() };

        public UploadWorkTests()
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
            try
            {
                Directory.Delete(this._Dir, true);
            }
            catch (IOException)
            {
                // the change log (CsvLogHelper) may still be writing its file
            }
        }

        private UploadServiceData NewService()
        {
            return new UploadServiceData(this._Key, new StringReference(), new CsvLogHelper(this._Key, "upload", false, Path.Combine(this._Dir, "csv")));
        }

        private JObject Online(long aId)
        {
            JObject _Found = null;
            AccountStore.Use(AccID, false, aData => { _Found = aData.Find("fengwu", aId); return false; });
            return _Found;
        }

        [Fact]
        public void NewWindowsGoOnlineWithTheirImageThenAChangeIsSentAndTheDeleteTurnsThemOff()
        {
            UploadServiceData _Service = this.NewService();
            MPlan _Plan = new MPlan() { UUID = 1, Name = "p", Pause = EPause.enable, Budget = 100, StartDate = new DateTime(2026, 1, 5), EndDate = new DateTime(2026, 12, 31), Tag = ETagType.Add };
            long _PlanId = Assert.Single(_Service.AddPlan(_Plan).SuccessItems).ID;
            long _GroupId = Assert.Single(_Service.UploadGroupCreate(new MGroup() { UUID = 2, PlanUUID = 1, PlanID = _PlanId, Name = "g", Price = 1, Pause = EPause.enable }).SuccessItems).ID;
            Directory.CreateDirectory(this._Dir);
            string _Image = Path.Combine(this._Dir, "w.png");
            File.WriteAllBytes(_Image, new byte[] { 1, 2, 3 });
            MWindows _Window = new MWindows() { UUID = 31, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Title1 = "t", Description1 = "d", Url1 = "http://w/1", Image1 = _Image, Tag = ETagType.Add };

            UploadWorkSuccessItem _Done = Assert.Single(_Service.UploadWindowsAdds(new List<MWindows>() { _Window }).SuccessItems);
            Assert.Equal(31, _Done.UUID);
            Assert.Equal(_GroupId, _Done.GroupID);
            JObject _Online = this.Online(_Done.ID);
            Assert.Equal("windows", (string)_Online["adType"]);
            Assert.Equal(_GroupId, (long)_Online["groupId"]);
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), (string)_Online["data"][0]["image"]);

            _Window.Title1Bak = "t";
            _Window.Description1Bak = "d";
            _Window.Url1Bak = "http://w/1";
            _Window.Title1 = "t2";
            Assert.Single(_Service.UploadWindowsUpdates(new List<MWindows>() { _Window }).SuccessItems);
            Assert.Equal("t2", (string)this.Online(_Done.ID)["data"][0]["title"]);

            Assert.Single(_Service.UploadWindowsStatus(new List<MWindows>() { _Window }).SuccessItems);
            Assert.Equal("off", (string)this.Online(_Done.ID)["status"]);
        }

        [Fact]
        public void AWindowForAGroupNotOnlineFailsWithThePlatformsCodeAndGetsNoId()
        {
            MWindows _Window = new MWindows() { UUID = 32, GroupUUID = 9, GroupID = 999999, Pause = EPause.enable, Title1 = "t", Url1 = "http://w/2", Tag = ETagType.Add };
            UploadDataResult _Result = this.NewService().UploadWindowsAdds(new List<MWindows>() { _Window });
            Assert.Empty(_Result.SuccessItems);
            UploadWorkErrorItem _Error = Assert.Single(_Result.ErrorItems);
            Assert.Equal(32, _Error.Uuid);
            Assert.Equal(ServiceBase.CodeParentNotFound, _Error.Code);
            Assert.Equal(0, _Window.ID);
        }
    }
}
