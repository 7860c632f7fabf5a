using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.DalSQLite.Manager;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's local account databases: open/create from the template, rows through the B-classes, locking.
    /// Every database lives under a temp folder (EditorConfig.SysBaseFilePath).
    /// </summary>
    [Collection("EditorDb")]
    public class EditorDbTests : TempDatabaseTests
    {
        public EditorDbTests()
            : base("editordb", Guid.NewGuid().ToString("N"))
        {
        }

        private static MPlan NewPlan(long aUUID, string aName)
        {
            return new MPlan() { UUID = aUUID, Name = aName, Budget = 50.5, Tag = ETagType.Add, Pause = EPause.pause, StartDate = new DateTime(2024, 5, 1), LastUpdateTime = DateTime.Now };
        }

        private static bool OnOtherThread(Func<bool> aWork)
        {
            bool _Result = false;
            Thread _Thread = new Thread(() => _Result = aWork());
            _Thread.Start();
            _Thread.Join();
            return _Result;
        }

        [Fact]
        public void GetConn_CreatesFromTemplate_CachesPerKey_DeleteRemovesFile()
        {
            DBConnManager _Manager = new DBConnManager();
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = "1001" };
            string _Path = DBFileManager.GetDatabasePath(_Key);
            Assert.False(File.Exists(_Path));

            DbConnection _Conn = _Manager.GetConn(_Key);
            Assert.True(File.Exists(_Path));
            Assert.Same(_Conn, _Manager.GetConn(new DBKey() { DBType = EDBType.EditorDB, Key = "1001" }));
            Assert.NotSame(_Conn, _Manager.GetConn(new DBKey() { DBType = EDBType.EditorReport, Key = "1001" }));
            Assert.Equal(0, BPlan.GetCount(_Conn, null));

            _Manager.CloseConn(_Key);
            Assert.NotSame(_Conn, _Manager.GetConn(_Key));
            Assert.True(_Manager.DeleteDatabase(_Key));
            Assert.False(File.Exists(_Path));
            _Manager.CloseConn(new DBKey() { DBType = EDBType.EditorReport, Key = "1001" });
        }

        [Fact]
        public void Plan_InsertReadUpdateReplaceDelete()
        {
            Assert.Equal(2, BPlan.Insert(this._Conn, new List<MPlan>() { NewPlan(1, "a"), NewPlan(2, "b") }));
            Assert.Equal(-1, BPlan.Insert(this._Conn, new List<MPlan>() { NewPlan(1, "again") }));

            MPlan _Read = BPlan.GetByIndex(this._Conn, 1);
            Assert.Equal("a", _Read.Name);
            Assert.Equal(50.5, _Read.Budget);
            Assert.Equal(ETagType.Add, _Read.Tag);
            Assert.Equal(EPause.pause, _Read.Pause);
            Assert.Equal(new DateTime(2024, 5, 1), _Read.StartDate);
            Assert.Null(BPlan.GetByIndex(this._Conn, 3));

            Assert.Equal(2, BPlan.Update(this._Conn, new List<long>() { 1, 2 }, EPause.enable, JW_Plan.Pause));
            Assert.Equal(1, BPlan.Update(this._Conn, 2L, "b2", JW_Plan.Name));
            Assert.Equal("b2", BPlan.GetByIndex(this._Conn, 2, new SqlColumn(JW_Plan.Name)).Name);

            Assert.Equal(1, BPlan.Replace(this._Conn, new List<MPlan>() { NewPlan(2, "b3") }));
            List<SqlWhere> _Wheres = new List<SqlWhere>() { DalFactory.EditorDB.Plan.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.Pause, EPause.enable) };
            List<MPlan> _Enabled = BPlan.GetList(this._Conn, _Wheres, new List<SqlSort>() { new SqlSort() { ColumnName = JW_Plan.UUID, Order = ESqlOrder.Desc } }, null);
            Assert.Single(_Enabled);
            Assert.Equal(1, _Enabled[0].UUID);
            Assert.Equal(1, BPlan.GetCount(this._Conn, _Wheres));

            Assert.Equal(1, BPlan.Delete(this._Conn, _Wheres));
            Assert.Equal(1, BPlan.GetCount(this._Conn, null));
        }

        [Fact]
        public void ChildTables_InsertAndReadBack()
        {
            Assert.Equal(1, BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 5, PlanUUID = 1, Name = "g" } }));
            Assert.Equal(0.3, BGroup.GetByIndex(this._Conn, 5).Price);
            Assert.Equal(1, BIdea.Insert(this._Conn, new List<MIdea>() { new MIdea() { UUID = 6, GroupUUID = 5, Title = "t", IsMedical = EIsMedical.Medical } }));
            Assert.Equal(EIsMedical.Medical, BIdea.GetByIndex(this._Conn, 6).IsMedical);
            Assert.Equal(1, BSublink.Insert(this._Conn, new List<MSublink>() { new MSublink() { UUID = 7, Desc = "d", Position = EPostionType.Right } }));
            Assert.Equal(EPostionType.Right, BSublink.GetByIndex(this._Conn, 7).Position);
            Assert.Equal(1, BPhone.Insert(this._Conn, new List<MPhone>() { new MPhone() { UUID = 8, Num = "400" } }));
            Assert.Equal("400", BPhone.GetByIndex(this._Conn, 8).Num);
            Assert.Equal(1, BWindows.Insert(this._Conn, new List<MWindows>() { new MWindows() { UUID = 9, Title4 = "w" } }));
            Assert.Equal("w", BWindows.GetList(this._Conn, null, null, null)[0].Title4);
            Assert.Equal(1, BLinks.Replace(this._Conn, new List<MLinks>() { new MLinks() { UUID = 11, Dece3 = "x" } }));
            Assert.Equal("x", BLinks.GetList(this._Conn, null, null, null)[0].Dece3);
            Assert.Equal(1, BKeyword.Insert(this._Conn, new List<MKeyword>() { new MKeyword() { UUID = 12, Word = "k", MatchType = EMatchType.exact } }));
            Assert.Equal(1, BKeyword.GetCount(this._Conn, null));
        }

        [Fact]
        public void PlanRpt_GetByIndex_MatchesIdDateAndDevice()
        {
            Assert.Equal(3, BPlanRpt.Insert(this._Conn, new List<MPlanRpt>()
            {
                new MPlanRpt() { ID = 1, ReportDate = new DateTime(2024, 5, 1), DeviceType = EDeviceType.PC, Click = 1 },
                new MPlanRpt() { ID = 1, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.PC, Click = 2 },
                new MPlanRpt() { ID = 1, ReportDate = new DateTime(2024, 5, 2), DeviceType = EDeviceType.Mobile, Click = 3 },
            }));
            Assert.Equal(3, BPlanRpt.GetByIndex(this._Conn, 1, new DateTime(2024, 5, 2), EDeviceType.Mobile).Click);
            Assert.Equal(2, BPlanRpt.GetByIndex(this._Conn, 1, new DateTime(2024, 5, 2), EDeviceType.PC).Click);
        }

        [Fact]
        public void LockManager_WriterExcludesOthersOnItsDatabaseOnly()
        {
            DBLockManager _Locks = new DBLockManager();
            DBKey _Other = new DBKey() { DBType = EDBType.EditorDB, Key = "other" };
            _Locks.AcquireWriter(this._Key);
            Assert.False(OnOtherThread(() => _Locks.AcquireReader(this._Key, 50)));
            Assert.True(OnOtherThread(() => { bool _Got = _Locks.AcquireWriter(_Other, 50); _Locks.ReleaseWriter(_Other); return _Got; }));
            _Locks.ReleaseWriter(this._Key);

            _Locks.AcquireReader(this._Key);
            Assert.True(OnOtherThread(() => { bool _Got = _Locks.AcquireReader(this._Key, 50); _Locks.ReleaseReader(this._Key); return _Got; }));
            Assert.False(OnOtherThread(() => _Locks.AcquireWriter(this._Key, 50)));
            _Locks.ReleaseReader(this._Key);
        }

        private DBKey BindAccount(long aID)
        {
            this.BindAccount(new AccountData() { uid = aID, accessToken = "tok", userName = "acc", companyName = "co", budget = 300, balance = 12.5, status = 1, allowDomain = "A.com,b.com", allowMobileDomain = "m.com,360.cn", industry1 = "i1" });
            return new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
        }

        [Fact]
        public void Account_GetAccountInfo_SavesPlatformInfoIntoAccountDatabase()
        {
            DBKey _Key = this.BindAccount(7001);
            try
            {
                Assert.Equal(ResultStatus.Success, BAccount.GetAccountInfo(7001).Status);
                MAccount _Row = BAccount.GetByAccountID(_Key);
                Assert.Equal("acc", _Row.Name);
                Assert.Equal("co", _Row.ComName);
                Assert.Equal(300, _Row.Budget);
                Assert.Equal(12.5, _Row.Balance);
                Assert.Equal("[\"a.com\",\"b.com\"]", _Row.Domain);
                Assert.Equal("[\"m.com\"]", _Row.MobileDomain);
            }
            finally
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
        }

        [Fact]
        public void Account_EditBudgetOnline_PlatformChangesAndLocalRowFollows()
        {
            DBKey _Key = this.BindAccount(7002);
            try
            {
                BAccount.GetAccountInfo(7002);
                Assert.Equal(ResultStatus.Success, BAccount.EditBudgetOnline(_Key, 500).Status);
                Assert.Equal(500, AccountStore.Load(7002).budget);
                MAccount _Row = BAccount.GetByAccountID(_Key);
                Assert.Equal(500, _Row.Budget);
                Assert.Equal(500, _Row.BudgetBak);
                Assert.Equal(ETagType.Default, _Row.Tag);
            }
            finally
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
        }
    }
}
