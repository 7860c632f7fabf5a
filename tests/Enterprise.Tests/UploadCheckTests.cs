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
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The upload pre-check (UploadCheckData.Check) as the upload screen starts it, over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class UploadCheckTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "uploadcheck-" + Guid.NewGuid().ToString("N"));
        private readonly List<DBKey> _Keys = new List<DBKey>();

        public UploadCheckTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
        }

        public void Dispose()
        {
            foreach (DBKey _Key in this._Keys)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
            Directory.Delete(this._Dir, true);
        }

        private DBKey Account(long aAccountId, bool aWithRow)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aAccountId.ToString() };
            this._Keys.Add(_Key);
            var _Conn = DalFactory.DBManager.DBConn.GetConn(_Key);
            if (aWithRow)
            {
                TestRows.Insert(DalFactory.EditorDB.Account, _Conn, new MAccount() { UUID = 1, ID = aAccountId });
            }
            return _Key;
        }

        private static UploadCheckResult Check(DBKey aKey, List<UploadCheckProgressItem> aReports, bool aAllAccount)
        {
            TaskCommand _Comm = new TaskCommand() { Key = aKey };
            _Comm.ReportValueEvent += (aTask, aValue, aMax, aData) => { if (aData is UploadCheckProgressItem _Item) lock (aReports) aReports.Add(_Item); };
            UploadSelectResult _Select = new UploadSelectResult() { DataType = EDataType.Keyword, HasAccount = true, UuidList = new List<long>() };
            return new UploadCheckData(_Comm, new StringReference(), _Select, aAllAccount).Check();
        }

        [Fact]
        public void Check_AccountMissingFromItsDatabase_IsListedWithCodeMinusOne()
        {
            List<UploadCheckProgressItem> _Reports = new List<UploadCheckProgressItem>();
            UploadCheckResult _Result = Check(this.Account(32001, false), _Reports, false);

            Assert.NotNull(_Result);
            UploadCheckProgressItem _Error = Assert.Single(_Reports);
            Assert.Equal(EUploadDataType.Account, _Error.DataType);
            Assert.True(_Error.isError);
            Assert.Equal(-1, _Error.ErrorData.Code);
        }

        [Fact]
        public void Check_AccountPresent_PassesWithoutError()
        {
            List<UploadCheckProgressItem> _Reports = new List<UploadCheckProgressItem>();
            UploadCheckResult _Result = Check(this.Account(32002, true), _Reports, true);

            Assert.NotNull(_Result);
            Assert.DoesNotContain(_Reports, r => r.isError == true);
        }
    }
}
