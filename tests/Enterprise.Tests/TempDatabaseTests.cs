using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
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
            foreach (DBKey _Key in this._Keys)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
            Directory.Delete(this._Dir, true);
        }
    }
}
