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
    /// (account ids 33000–33999). Changes and deletes through
    /// UploadWorkHelper.Upload(): UploadJobTests.
    /// </summary>
    [Collection("EditorDb")]
    public class UploadWorkTests : UploadStoreTestBase
    {
        public UploadWorkTests() : base(33001)
        {
        }

        [Fact]
        public void NewWindowsGoOnlineUnderTheirGroupWithTheirImage()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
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
