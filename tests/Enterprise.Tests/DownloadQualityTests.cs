using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Online.Download;
using Editor.BLL.Online.Download.DownloadQuality;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.EditorDB;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;
using CampaignRequest = Pro.QH360API.Model.Request.CampaignRequest;
using CampaignResponse = Pro.QH360API.Model.Response.CampaignResponse;
using FengWuRequest = Pro.QH360API.Model.Request.FengWuRequest;
using FengWuResponse = Pro.QH360API.Model.Response.FengWuResponse;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;
using KeywordRequest = Pro.QH360API.Model.Request.KeywordRequest;
using KeywordResponse = Pro.QH360API.Model.Response.KeywordResponse;

namespace Enterprise.Tests
{
    /// <summary>
    /// The quality download (DownloadQuality): the keywords' quality scores of the platform's export file (the stand-in's
    /// store) and the extension ads' online status written into the account database by its saver, DownloadRunner.
    /// DownloadQuality's own messages carry WPF brushes, so the tests take its steps before the save one by one.
    /// </summary>
    [Collection("EditorDb")]
    public class DownloadQualityTests : TempDatabaseTests
    {
        private const long _AccID = 39001;
        private readonly long[] _Keywords;
        private readonly long _Window;

        public DownloadQualityTests()
            : base("dq", _AccID.ToString())
        {
            this.BindAccount(new AccountData() { uid = _AccID, accessToken = "tok", status = 1 });
            APIAuthHeader _Header = new APIAuthHeader(_AccID, "tok", "");

            // Online: one plan, one group, two keywords whose platform quality scores are in the store, one window ad.
            CampaignResponse.AddType _Plan;
            new CampaignService(_Header).add(new CampaignRequest.AddType() { name = "p1", status = "enable" }, out _Plan);
            GroupResponse.AddType _Group;
            new GroupService(_Header).add(new GroupRequest.AddType() { campaignId = _Plan.id, name = "g1", price = 1 }, out _Group);
            KeywordResponse.AddType _Added;
            new KeywordService(_Header).add(new List<KeywordRequest.AddItemType>()
            {
                new KeywordRequest.AddItemType() { groupId = _Group.id, word = "k1", matchType = "exact", price = 1 },
                new KeywordRequest.AddItemType() { groupId = _Group.id, word = "k2", matchType = "exact", price = 1 }
            }, out _Added);
            this._Keywords = _Added.keywordIdList.ToArray();
            AccountStore.Use(_AccID, true, aData =>
            {
                aData.Find("keyword", this._Keywords[0])["quality"] = 4;
                aData.Find("keyword", this._Keywords[0])["mobileQuality"] = 2;
                aData.Find("keyword", this._Keywords[1])["quality"] = 1;
                return 0;
            });
            FengWuResponse.AddType _Ads;
            new FengWuService(_Header).add(new FengWuRequest.AddItemType() { groupIdList = new List<long>() { _Group.id }, status = "2", windows = "[]" }, out _Ads);
            this._Window = _Ads.success[0].id;
            AccountStore.Use(_AccID, true, aData => aData.Find("fengwu", this._Window)["cause"] = "paused by owner");

            // Local: the two keywords and the window ad as downloaded before, and a keyword the platform does not hold.
            BKeyword.Insert(this._Conn, new List<MKeyword>()
            {
                new MKeyword() { UUID = 1, ID = this._Keywords[0], Word = "k1", Quality = 7 },
                new MKeyword() { UUID = 2, ID = this._Keywords[1], Word = "k2", MobileQuality = 9 },
                new MKeyword() { UUID = 3, ID = 77, Word = "local", Quality = 5 }
            });
            BWindows.Insert(this._Conn, new List<MWindows>() { new MWindows() { UUID = 4, ID = this._Window } });
        }


        /// <summary>
        /// DownloadQuality's steps before the save: the export file asked for, fetched and unpacked to its ".excel.excel" file.
        /// </summary>
        private string FetchQualityFile()
        {
            AccountService _Service = new AccountService(new APIAuthHeader(_AccID, "tok", ""));
            GetAllObjectsType _All;
            GetFileStateType _State;
            Assert.Equal(ResultStatus.Success, _Service.getAllObjects(null, 0, out _All).Status);
            Assert.Equal(ResultStatus.Success, _Service.getFileState(_All.fileId, out _State).Status);
            Assert.Equal("success", _State.isGenerated);
            string _Path = Path.Combine(this._Dir, _AccID + ".zip");
            DownloadFileInfo _File = new DownloadFileInfo() { filePath = _State.filePath, fileMd5 = _State.fileMd5, fileSize = _State.fileSize };
            Assert.Equal(ResultStatus.Success, DownloadFileHelper.DownloadFile(new TaskCommand() { Key = this._Key }, "", _File, _Path, true, null).Status);
            Assert.Equal(FileExtension.Gzip, MyFileExtension.GetFileExtension(_Path));
            Assert.True(MyCompression.UnMakeGZipFile(_Path, _Path + ".excel.excel"));
            return _Path + ".excel.excel";
        }

        private List<object[]> Local(string aSql)
        {
            List<object[]> _Rows = new List<object[]>();
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        object[] _Row = new object[_Reader.FieldCount];
                        _Reader.GetValues(_Row);
                        _Rows.Add(_Row);
                    }
                }
            }
            return _Rows;
        }

        [Fact]
        public void Run_WritesTheKeywordsQualityAndTheExtensionAdsStatusOfTheAccountsRows()
        {
            List<EDataType> _Saved = new List<EDataType>();
            // the download window's quality choice for the whole account (its runner starts DownloadQuality, which cannot run here: brushes)
            DownloadSelectInfo _Select = Editor.Application.Online.Download.DownloadSelectWork.ToSelectInfo(true, null, false, DownloadType.Quality);

            Assert.True(new DownloadRunner(new TaskCommand() { Key = this._Key }, _Select, this.FetchQualityFile(), (aDone, aMax, aType) => _Saved.Add(aType)).Run());

            List<object[]> _Keywords = this.Local("SELECT UUID, Quality, MobileQuality FROM JW_Keyword ORDER BY UUID");
            Assert.Equal(new object[] { 1L, 4L, 2L }, _Keywords[0]);
            Assert.Equal(new object[] { 2L, 1L, 0L }, _Keywords[1]);
            Assert.Equal(new object[] { 3L, 5L, 0L }, _Keywords[2]);
            Assert.Equal(new[] { EDataType.Keyword, EDataType.Keyword }, _Saved);
            Assert.Equal(new object[] { (long)EOnlineStatus.FengWu_Pause, "paused by owner" }, this.Local("SELECT OnlineStatus, Cause FROM JW_Windows WHERE ID = " + this._Window)[0]);
        }

        [Fact]
        public void Run_ExtensionAdStatusFails_LeavesTheKeywordsQualityAsItWas()
        {
            string _File = this.FetchQualityFile();
            AccountManager.GetAccountByID = aID => null;

            Assert.False(new DownloadRunner(new TaskCommand() { Key = this._Key }, new DownloadSelectInfo() { Type = DownloadType.Quality, IsAllAccount = true }, _File, null).Run());

            Assert.Equal(new object[] { 7L, 0L }, this.Local("SELECT Quality, MobileQuality FROM JW_Keyword WHERE UUID = 1")[0]);
        }
    }
}
