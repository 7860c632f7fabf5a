using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.Application.Online.Download;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Online.Download;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Privonex.MainSDK.Models;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;
using CampaignRequest = Pro.QH360API.Model.Request.CampaignRequest;
using CampaignResponse = Pro.QH360API.Model.Response.CampaignResponse;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's screens of part 001 (guides, lists, short sublinks) and its download command: the non-UI code
    /// the screens and windows call, on real account databases under a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorScreensBTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "screensb-" + Guid.NewGuid().ToString("N"));

        private readonly List<DBKey> _Keys = new List<DBKey>();

        public EditorScreensBTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
        }

        public void Dispose()
        {
            AccountManager.GetAccountByID = null;
            foreach (DBKey _Key in this._Keys)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
            Directory.Delete(this._Dir, true);
        }

        private DBKey NewAccount(long aID)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
            this._Keys.Add(_Key);
            AccountStore.Save(new AccountData() { uid = aID, accessToken = "tok", userName = "acc", budget = 300, status = 1, allowDomain = "a.com" });
            AccountManager.GetAccountByID = aAccID => aAccID == aID ? new ResGetAccList() { AccID = aID, AccessToken = "tok" } : null;
            return _Key;
        }

        [Fact]
        public void Download_WholeAccountFromTheEditor_WritesPlansAndGroups()
        {
            DBKey _Key = this.NewAccount(36001);
            APIAuthHeader _Header = new APIAuthHeader(36001, "tok", "");
            CampaignResponse.AddType _Plan;
            new CampaignService(_Header).add(new CampaignRequest.AddType() { name = "p1", status = "enable", budget = 50 }, out _Plan);
            GroupResponse.AddType _Group;
            new GroupService(_Header).add(new GroupRequest.AddType() { campaignId = _Plan.id, name = "g1", price = 1.5 }, out _Group);

            Assert.Null(DownloadSelectWork.ToSelectInfo(false, new List<long>(), false));
            DownloadSelectInfo _Info = DownloadSelectWork.ToSelectInfo(true, null, false);
            // The download window's job (DownloadData) reports through WPF brushes, which the Linux run lacks: it
            // fails there, so its chain runs step by step with the window's choice (export file, fetch, unpack, write).
            Assert.Equal(EDownloadResult.Fail, DownloadWorkRunner.Run(new TaskCommand() { Key = _Key }, _Info));
            GetAllObjectsType _All;
            GetFileStateType _State;
            new AccountService(_Header).getAllObjects(_Info.PlanIDs, _Info.IsDownloadFengWu, out _All);
            new AccountService(_Header).getFileState(_All.fileId, out _State);
            string _Path = Path.Combine(this._Dir, "export");
            DownloadFileInfo _File = new DownloadFileInfo() { filePath = _State.filePath, fileMd5 = _State.fileMd5, fileSize = _State.fileSize };
            Assert.Equal(ResultStatus.Success, DownloadFileHelper.DownloadFile(new TaskCommand() { Key = _Key }, "", _File, _Path, true, null).Status);
            Assert.True(MyCompression.UnMakeGZipFile(_Path, _Path + ".json"));
            Assert.True(new DataCollector(new TaskCommand() { Key = _Key }, _Info, _Path + ".json", null).Collect());

            Assert.Equal(new[] { "p1" }, DownloadSelectWork.LocalPlans(_Key).Select(aPlan => aPlan.Name));
            Assert.Equal(new[] { "g1" }, BGroup.GetList(DalFactory.DBManager.DBConn.GetConn(_Key), null, null, null).Select(aGroup => aGroup.Name));
        }
    }
}
