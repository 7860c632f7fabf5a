using System;
using System.Collections.Generic;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.UpdateDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using ImageDownload;
using Newtonsoft.Json.Linq;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.PicRequest;
using Pro.QH360API.Model.Response.PicHouseResponse;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// An account database upgraded to the current schema version, and the group pictures downloaded from the ad
    /// platform stand-in into the account database. Shares the static database paths with EditorDbTests.
    /// </summary>
    [Collection("EditorDb")]
    public class UpgradeAndPictureTests : TempDatabaseTests
    {
        private const long AccID = 8711;

        public UpgradeAndPictureTests()
            : base("upgrade", AccID.ToString())
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
        }

        public override void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(new DBKey() { DBType = EDBType.EditorReport, Key = AccID.ToString() });
            AccountManager.GetAccountByID = null;
            base.Dispose();
        }

        [Fact]
        public void OlderDatabase_IsUpgraded_CurrentOneLeftAlone()
        {
            // An account database of version 2018-03-01: without the group picture columns and the picture table.
            Scalar("DROP TABLE JW_Image");
            foreach (string _Column in new string[] { "ImageIDs", "ImageCounts", "ImagePCCount", "ImageMobileCount", "ImageSucced", "ImageFailed" })
            {
                Scalar("ALTER TABLE JW_Group DROP COLUMN " + _Column);
            }
            Scalar("UPDATE t_basic_info SET content = '30.10.09.701.20180301.0' WHERE key = 'app_version'");
            Scalar("INSERT INTO t_basic_ideaDesc (key, content, status) VALUES ('a', 'old', 0)");
            ResGetAccList _Account = new ResGetAccList() { AccID = AccID };

            Assert.True(UpdateDBHelper.ToUpdateDB(new List<ResGetAccList>() { _Account }));

            Assert.Equal("30.10.09.701.20181123.0", Scalar("SELECT content FROM t_basic_info WHERE key = 'app_version'"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM t_basic_ideaDesc"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM pragma_table_info('JW_Group') WHERE name = 'ImageIDs'"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM pragma_table_info('JW_Group') WHERE name = 'ImageFailed'"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM pragma_table_info('JW_Image') WHERE name = 'UpdateTIme'"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'tblSuiteComposite'"));

            // Already current: nothing runs again (the description rows stay).
            Scalar("INSERT INTO t_basic_ideaDesc (key, content, status) VALUES ('b', 'new', 0)");
            Assert.True(UpdateDBHelper.ToUpdateDB(_Account));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM t_basic_ideaDesc"));
            Assert.Equal("30.10.09.701.20181123.0", Scalar("SELECT content FROM t_basic_info WHERE key = 'app_version'"));
        }

        [Fact]
        public void FailingUpgrade_RollsBackToTheOldVersion()
        {
            // Stored as 2018-03-01 but already holding the picture columns: adding them again fails.
            Scalar("UPDATE t_basic_info SET content = '30.10.09.701.20180301.0' WHERE key = 'app_version'");
            Scalar("INSERT INTO t_basic_ideaDesc (key, content, status) VALUES ('a', 'old', 0)");

            Assert.False(UpdateDBHelper.ToUpdateDB(new ResGetAccList() { AccID = AccID }));

            Assert.Equal("30.10.09.701.20180301.0", Scalar("SELECT content FROM t_basic_info WHERE key = 'app_version'"));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM t_basic_ideaDesc"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM sqlite_master WHERE name = 'tblSuiteComposite'"));
        }

        [Fact]
        public void GroupPictures_Downloaded_ShowInCreativeGrid()
        {
            // Online: a group with two of the account's three pictures.
            AccountStore.Use(AccID, true, aData =>
            {
                aData.accessToken = "tok";
                foreach (long _Id in new long[] { 9001, 9002, 9003 })
                {
                    aData.List("picture").Add(JObject.FromObject(new { id = _Id, type = _Id == 9002 ? "block" : "pic", status = ((int)EOnlineStatus.Audit).ToString(), updateTime = "2024-05-01 10:00:00" }));
                }
                aData.List("group").Add(JObject.FromObject(new { id = 501, campaignId = 500, name = "g", picIds = new long[] { 9001, 9002 } }));
                return true;
            });
            AccountManager.GetAccountByID = aAccID => aAccID == AccID ? new ResGetAccList() { AccID = AccID, AccessToken = "tok" } : null;
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 500, Name = "plan" } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, ID = 501, PlanUUID = 1, Name = "group" } });
            BIdea.Insert(this._Conn, new List<MIdea>() { new MIdea() { UUID = 20, ID = 801, PlanUUID = 1, GroupUUID = 10, Title = "t" } });

            // The picture library's page as DownLoadPicture saves it (DownLoadPicture itself reports progress with
            // WPF brushes, which don't load on Linux), then the groups' pictures.
            getPictureList _Page;
            Assert.Equal(ResultStatus.Success, new PicHouseService(new APIAuthHeader(AccID, "tok", "")).getPicList(new getPicListType() { page = 1 }, out _Page).Status);
            Assert.True(BImage.SavePictureInfo(this._Key, _Page.pictureList));
            Assert.True(new ImageGroupDownloader(new TaskCommand() { Key = this._Key }, this._Conn, null, new List<long>() { 501 }, null).RunGroupDownload());

            Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM JW_Image"));
            Assert.Equal(0L, Scalar("SELECT Type FROM JW_Image WHERE ID = 9002"));
            Assert.Equal("[9001,9002]", Scalar("SELECT ImageIDs FROM JW_Group WHERE UUID = 10"));
            MIdea _Idea = (MIdea)BIdea.GridLoadData(this._Key, new List<long>() { 20 }, new GridReportFilter(), new SqlColumn[] { new SqlColumn() { ColumnName = JW_Idea.UUID, TableName = JW_Idea.TableName } })[0];
            Assert.Equal("0 / 2", _Idea.VGroupImages);
            Assert.Equal("已审核", _Idea.VImageState);
        }
    }
}
