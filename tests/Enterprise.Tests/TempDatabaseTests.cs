using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Privonex.MainSDK.Models;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The fixture the database tests share: a temp folder as EditorConfig.SysBaseFilePath, one account database in
    /// it (opened here) and the databases a test lists in _Keys, all deleted at Dispose.
    /// </summary>
    public abstract class TempDatabaseTests : IDisposable
    {
        protected readonly string _Dir;
        protected readonly DBKey _Key;
        protected readonly DbConnection _Conn;

        /// <summary>
        /// Further databases a test opens (deleted at Dispose)
        /// </summary>
        protected readonly List<DBKey> _Keys = new List<DBKey>();

        /// <summary>
        /// Whether a test bound an account (AccountManager.GetAccountByID is reset at Dispose)
        /// </summary>
        private bool mBound;

        /// <param name="aPrefix">the temp folder's name before its GUID</param>
        /// <param name="aKey">the account database's key; null: none is opened</param>
        protected TempDatabaseTests(string aPrefix, string aKey)
        {
            this._Dir = Path.Combine(Path.GetTempPath(), aPrefix + "-" + Guid.NewGuid().ToString("N"));
            EditorConfig.SysBaseFilePath = this._Dir;
            if (aKey != null)
            {
                this._Key = new DBKey() { DBType = EDBType.EditorDB, Key = aKey };
                this._Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
                this._Keys.Add(this._Key);
            }
        }

        /// <summary>
        /// An account on the platform (the stand-in's store under the temp folder) that the host has bound with its token,
        /// as the main program hands its accounts to the editor through AccountManager.GetAccountByID.
        /// </summary>
        protected void BindAccount(AccountData aData)
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
            AccountStore.Save(aData);
            AccountManager.GetAccountByID = aID => aID == aData.uid ? new ResGetAccList() { AccID = aID, AccessToken = aData.accessToken } : null;
            this.mBound = true;
        }

        /// <summary>
        /// The first cell of a query on the account database
        /// </summary>
        protected object Scalar(string aSql)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                return _Comm.ExecuteScalar();
            }
        }

        /// <summary>
        /// The account's writer is free: another writer can take it, begin and roll back within 20 seconds
        /// </summary>
        protected void AssertTheWriterIsFree(string aMessage)
        {
            Task _Write = Task.Run(() =>
            {
                DBHelper _Helper = new DBHelper(this._Key);
                _Helper.BeginTransaction();
                _Helper.Rollback();
                _Helper.ReleaseWriter();
            });
            Assert.True(_Write.Wait(TimeSpan.FromSeconds(20)), aMessage);
        }

        public virtual void Dispose()
        {
            if (this.mBound)
            {
                AccountManager.GetAccountByID = null;
            }
            foreach (DBKey _Key in this._Keys)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
            Directory.Delete(this._Dir, true);
        }
    }
}
