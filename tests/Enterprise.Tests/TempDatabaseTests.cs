using System;
using System.Data.Common;
using System.IO;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;

namespace Enterprise.Tests
{
    /// <summary>
    /// The fixture the database tests share: a temp folder as EditorConfig.SysBaseFilePath and one account database
    /// in it (opened here), both deleted at Dispose.
    /// </summary>
    public abstract class TempDatabaseTests : IDisposable
    {
        protected readonly string _Dir;
        protected readonly DBKey _Key;
        protected readonly DbConnection _Conn;

        /// <param name="aPrefix">the temp folder's name before its GUID</param>
        /// <param name="aKey">the account database's key</param>
        protected TempDatabaseTests(string aPrefix, string aKey)
        {
            this._Dir = Path.Combine(Path.GetTempPath(), aPrefix + "-" + Guid.NewGuid().ToString("N"));
            EditorConfig.SysBaseFilePath = this._Dir;
            this._Key = new DBKey() { DBType = EDBType.EditorDB, Key = aKey };
            this._Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
        }

        public virtual void Dispose()
        {
            DalFactory.DBManager.DBConn.DeleteDatabase(this._Key);
            Directory.Delete(this._Dir, true);
        }
    }
}
