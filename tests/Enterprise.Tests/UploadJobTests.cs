using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.Setting;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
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
    /// An account bound to the ad platform stand-in's store in a temp folder, shared by the upload tests.
    /// </summary>
    public abstract class UploadStoreTestBase : IDisposable
    {
        protected readonly long AccID;
        protected readonly string _Dir = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N"));
        protected readonly DBKey _Key;

        protected UploadStoreTestBase(long aAccID)
        {
            this.AccID = aAccID;
            this._Key = new DBKey() { DBType = EDBType.EditorDB, Key = aAccID.ToString() };
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            // the cloud upload settings the main window fills at start (batch counts)
            OnlineConfig.Upload = new UploadSetting();
            AccountStore.Save(new AccountData() { uid = aAccID, accessToken = "tok", userName = "acc", status = 1 });
            AccountManager.GetAccountByID = aID => aID == aAccID ? new ResGetAccList() { AccID = aAccID, AccessToken = "tok" } : null;
            AccountManager.GetUserInfo = () => new ResGetInfo();
        }

        public virtual void Dispose()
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

        protected CsvLogHelper NewLog()
        {
            return new CsvLogHelper(this._Key, "upload", false, Path.Combine(this._Dir, "csv"));
        }

        internal UploadServiceData NewService()
        {
            return new UploadServiceData(this._Key, new StringReference(), this.NewLog());
        }

        protected JObject Online(long aId)
        {
            JObject _Found = null;
            AccountStore.Use(this.AccID, false, aData => { _Found = aData.Find("fengwu", aId); return false; });
            return _Found;
        }

        /// <summary>
        /// 线上的计划和组（UUID 1 和 2）：返回组的ID，计划的ID经 aPlanId 给出
        /// </summary>
        internal long OnlineGroup(UploadServiceData aService, out long aPlanId)
        {
            MPlan _Plan = new MPlan() { UUID = 1, Name = "p", Pause = EPause.enable, Budget = 100, StartDate = new DateTime(2026, 1, 5), EndDate = new DateTime(2026, 12, 31), Tag = ETagType.Add };
            aPlanId = Assert.Single(aService.AddPlan(_Plan).SuccessItems).ID;
            MGroup _Group = new MGroup() { UUID = 2, PlanUUID = 1, PlanID = aPlanId, Name = "g", Price = 1, Pause = EPause.enable };
            return Assert.Single(aService.UploadGroupCreate(_Group).SuccessItems).ID;
        }
    }

    /// <summary>
    /// The upload job: UploadWorkHelper.Upload() as the UploadCheck screen calls it, with a check result filled the way
    /// Check() fills it (by data kind, tag, UploadCheckItem), against the ad platform stand-in's store (account ids
    /// 37000–37999).
    /// </summary>
    [Collection("EditorDb")]
    public class UploadJobTests : UploadStoreTestBase
    {
        private readonly UploadCheckResult _Check = new UploadCheckResult();
        private readonly List<UploadWorkProgressItem> _Reports = new List<UploadWorkProgressItem>();

        private static int _Next;

        /// <summary>
        /// 每个测试一个账户：一次卡住的上传仍持有其库的写锁
        /// </summary>
        public UploadJobTests() : base(37000 + System.Threading.Interlocked.Increment(ref _Next))
        {
        }

        public override void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(this._Key);
            base.Dispose();
        }

        private void Checked(EUploadDataType aType, ETagType aTag, long aUuid, long aPlanUuid = 0, long aGroupUuid = 0)
        {
            ConcurrentDictionary<ETagType, List<UploadCheckItem>> _Tags = this._Check.Result.GetOrAdd(aType, aKey => new ConcurrentDictionary<ETagType, List<UploadCheckItem>>());
            _Tags.GetOrAdd(aTag, aKey => new List<UploadCheckItem>()).Add(new UploadCheckItem() { Uuid = aUuid, PlanUuid = aPlanUuid, GroupUuid = aGroupUuid });
        }

        private bool Upload()
        {
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            _Comm.ReportValueEvent += (aComm, aCurrent, aMax, aData) =>
            {
                lock (this._Reports)
                {
                    this._Reports.Add(aData as UploadWorkProgressItem);
                }
            };
            UploadWorkHelper _Helper = new UploadWorkHelper(_Comm, this._Key, this._Check, new StringReference(), this.NewLog());
            // a kind whose rows are never read (hidden filter column) keeps the job waiting: fail instead of hanging
            System.Threading.Tasks.Task<bool> _Job = System.Threading.Tasks.Task.Run(() => _Helper.Upload());
            Assert.True(_Job.Wait(30000));
            return _Job.Result;
        }



        [Fact]
        public void ChangedAndDeletedWindowsAndShortSublinksReachTheStoreAndLoseTheirTagsAFailedRowKeepsItsTagWithThePlatformsCode()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            MWindows _Changed = new MWindows() { UUID = 31, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Title1 = "t", Description1 = "d", Url1 = "http://w/1" };
            MWindows _Deleted = new MWindows() { UUID = 32, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Title1 = "t", Description1 = "d", Url1 = "http://w/2" };
            _Changed.ID = Assert.Single(_Service.UploadWindowsAdds(new List<MWindows>() { _Changed }).SuccessItems).ID;
            _Deleted.ID = Assert.Single(_Service.UploadWindowsAdds(new List<MWindows>() { _Deleted }).SuccessItems).ID;
            _Changed.Title1Bak = "t";
            _Changed.Description1Bak = "d";
            _Changed.Url1Bak = "http://w/1";
            _Changed.Title1 = "t2";
            _Changed.Tag = ETagType.Update;
            _Deleted.Tag = ETagType.Delete;
            MWindows _Missing = new MWindows() { UUID = 33, ID = 999999, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Title1 = "x", Title1Bak = "t", Url1 = "http://w/3", Tag = ETagType.Update };
            MPCShortSublinks _PcChanged = new MPCShortSublinks() { UUID = 41, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "a", Url1 = "http://x/a" };
            MPCShortSublinks _PcDeleted = new MPCShortSublinks() { UUID = 42, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "b", Url1 = "http://x/b" };
            _PcChanged.ID = Assert.Single(_Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _PcChanged }).SuccessItems).ID;
            _PcDeleted.ID = Assert.Single(_Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _PcDeleted }).SuccessItems).ID;
            _PcChanged.Text1Bak = "a";
            _PcChanged.Url1Bak = "http://x/a";
            _PcChanged.Text1 = "a2";
            _PcChanged.Tag = ETagType.Update;
            _PcDeleted.Tag = ETagType.Delete;
            DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            TestRows.Insert(DalFactory.EditorDB.Windows, _Conn, _Changed, _Deleted, _Missing);
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, _Conn, _PcChanged, _PcDeleted);
            this.Checked(EUploadDataType.PCShortSublinks, ETagType.Update, 41, 1, 2);
            this.Checked(EUploadDataType.PCShortSublinks, ETagType.Delete, 42, 1, 2);
            this.Checked(EUploadDataType.Windows, ETagType.Update, 31, 1, 2);
            this.Checked(EUploadDataType.Windows, ETagType.Delete, 32, 1, 2);
            this.Checked(EUploadDataType.Windows, ETagType.Update, 33, 1, 2);

            Assert.True(this.Upload());

            Assert.Equal("t2", (string)this.Online(_Changed.ID)["data"][0]["title"]);
            Assert.Equal("off", (string)this.Online(_Deleted.ID)["status"]);
            List<MWindows> _Rows = BWindows.GetList(this._Key, new List<long>() { 31, 32, 33 });
            Assert.Equal(ETagType.Default, _Rows.Single(aRow => aRow.UUID == 31).Tag);
            Assert.DoesNotContain(_Rows, aRow => aRow.UUID == 32);
            Assert.Equal(ETagType.Update, _Rows.Single(aRow => aRow.UUID == 33).Tag);
            Assert.Equal("a2", (string)this.Online(_PcChanged.ID)["data"][0]["text"]);
            Assert.Equal(Define.Offline, (string)this.Online(_PcDeleted.ID)["status"]);
            Assert.Equal(ETagType.Default, BPCShortSublinks.GetList(this._Key, new List<SqlWhere>() { DalFactory.EditorDB.PCShortSublinks.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, 41L) }, null, null).Single().Tag);
            UploadWorkProgressItem _Error = Assert.Single(this._Reports, aItem => aItem != null && aItem.isError == true);
            Assert.Equal(EUploadDataType.Windows, _Error.DataType);
            Assert.Equal(ServiceBase.CodeNotFound, _Error.ErrorData.Code);
        }

        [Fact]
        public void AChangedAccountReachesThePlatformOnceBesideAWindowAndItsRowLosesItsTag()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            AccountStore.Use(this.AccID, true, aData => aData.budget = 800);
            DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            // the row's UUID as a download gives it (GuidFactory), not 0
            TestRows.Insert(DalFactory.EditorDB.Account, _Conn, new MAccount() { UUID = 7, ID = this.AccID, Name = "acc", Budget = 950, BudgetBak = 800, Tag = ETagType.Update });
            TestRows.Insert(DalFactory.EditorDB.Windows, _Conn, new MWindows() { UUID = 33, ID = 999999, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Title1 = "x", Title1Bak = "t", Url1 = "http://w/3", Tag = ETagType.Update });
            this.Checked(EUploadDataType.Account, ETagType.Update, this.AccID);
            this.Checked(EUploadDataType.Windows, ETagType.Update, 33, 1, 2);

            Assert.True(this.Upload());

            Assert.Equal(950, AccountStore.Use(this.AccID, false, aData => aData.budget));
            MAccount _Row = BAccount.GetByAccountID(this._Key);
            Assert.Equal(new object[] { ETagType.Default, 950.0 }, new object[] { _Row.Tag, _Row.BudgetBak });
            Assert.Equal(EUploadDataType.Windows, Assert.Single(this._Reports, aItem => aItem != null && aItem.isError == true).DataType);
        }

        [Fact]
        public void TheOkLoadersSendEveryDeletedExtensionAdOfABatchShorterThanAChunk()
        {
            UploadServiceData _Service = this.NewService();
            long _PlanId;
            long _GroupId = this.OnlineGroup(_Service, out _PlanId);
            MPCShortSublinks _Pc = new MPCShortSublinks() { UUID = 41, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "a", Url1 = "http://x/a", Tag = ETagType.Delete };
            MMobileShortSublinks _Mobile = new MMobileShortSublinks() { UUID = 42, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Text1 = "m", Url1 = "http://m/1", Tag = ETagType.Delete };
            MLinks _Link = new MLinks() { UUID = 43, PlanUUID = 1, PlanID = _PlanId, GroupUUID = 2, GroupID = _GroupId, Pause = EPause.enable, Tag = ETagType.Delete };
            _Service.UploadShortSublinks2(new List<MPCShortSublinks>() { _Pc });
            _Service.UploadMobileShortSublinks(new List<MMobileShortSublinks>() { _Mobile });
            _Service.UploadAddLinks(new List<MLinks>() { _Link });
            DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, _Conn, _Pc);
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, _Conn, _Mobile);
            TestRows.Insert(DalFactory.EditorDB.Links, _Conn, _Link);
            UploadWorkHelper _Helper = new UploadWorkHelper(new TaskCommand() { Key = this._Key }, this._Key, this._Check, new StringReference(), this.NewLog());
            this.Checked(EUploadDataType.PCShortSublinks, ETagType.Delete, 41, 1, 2);
            this.Checked(EUploadDataType.MobileShortSublinks, ETagType.Delete, 42, 1, 2);
            this.Checked(EUploadDataType.Links, ETagType.Delete, 43, 1, 2);
            // one row of each kind, fewer than a delete chunk (FengWuDeleteCount)
            foreach (EUploadDataType _Type in new[] { EUploadDataType.PCShortSublinks, EUploadDataType.MobileShortSublinks, EUploadDataType.Links })
            {
                typeof(UploadWorkHelper).GetMethod("Upload" + _Type + "_LoadFromDataBase_Ok", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(_Helper, new object[] { _Type });
            }

            // each was sent with its status changed (a chunk left unsent stays "enable")
            Assert.DoesNotContain("enable", new[] { _Pc.ID, _Mobile.ID, _Link.ID }.Select(aId => (string)this.Online(aId)["status"]));
        }
    }
}
