using System;
using System.Collections.Generic;
using System.IO;
using Editor.Application.Online.Upload;
using Editor.BLL.Factory;
using Editor.BLL.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Setting;
using Pro.Launcher;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The upload screen's check as a screen's upload button starts it (ObjectActionHelper.DirectUpload →
    /// UploadCheckWork.ToSelectResult → UploadCheck's task), over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class UploadCheckScreenTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "uploadcheckscreen-" + Guid.NewGuid().ToString("N"));
        private readonly DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = "42001" };
        private readonly string _SettingFile = AppSystemConfig.SettingFile;

        public UploadCheckScreenTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
        }

        public void Dispose()
        {
            AppSystemConfig.SettingFile = this._SettingFile;
            DalFactory.DBManager.DBConn.DeleteDatabase(new DBKey() { DBType = EDBType.EditorLog, Key = this._Key.Key });
            DalFactory.DBManager.DBConn.DeleteDatabase(this._Key);
            Directory.Delete(this._Dir, true);
        }

        [Fact]
        public void PlanScreenUpload_AccountMissing_IsListedUnderAccountAndNothingIsHandedOn()
        {
            var _Conn = DalFactory.DBManager.DBConn.GetConn(this._Key);
            TestRows.Insert(DalFactory.EditorDB.Plan, _Conn, new MPlan() { UUID = 1, Name = "p1", Tag = ETagType.Add }, new MPlan() { UUID = 2, Name = "p2", Tag = ETagType.Update });
            List<UploadCheckProgressItem> _Reports = new List<UploadCheckProgressItem>();
            double _Total = 0;
            TaskCommand _Task = new TaskCommand() { Key = this._Key };
            _Task.ReportValueEvent += (aTask, aValue, aMax, aData) =>
            {
                lock (_Reports)
                {
                    _Total = aMax;
                    if (aData is UploadCheckProgressItem _Item)
                    {
                        _Reports.Add(_Item);
                    }
                }
            };

            UploadSelectResult _Select = UploadCheckWork.ToSelectResult(EDataType.Plan, new List<long>() { 1, 2 });
            UploadCheckResult _Result = new UploadCheckData(_Task, new StringReference(), _Select, EditorSettingManager.IsDownloadAllAccount()).Check();

            Assert.NotNull(_Result);
            UploadCheckProgressItem _Error = Assert.Single(_Reports, r => r.isError == true);
            Assert.Equal(EUploadDataType.Account, _Error.DataType);
            Assert.Equal(-1, _Error.ErrorData.Code);
            Assert.Empty(_Result.Result);
            // two plans, the account, the plan path's twelve steps: the screen's bar runs against this total
            Assert.Equal(15, _Total);
        }

        [Fact]
        public void UploadAfterCheck_RecordsTheUploadWithTheChosenTagsAndRemark()
        {
            AppSystemConfig.SettingFile = Path.Combine(this._Dir, "AppSetting.ini");
            AppSystemConfig.SetAppSetting(new AppBidSettingItem() { IsRecordOperationLog = true });
            OnlineConfig.Upload = new UploadSetting();
            TestRows.Insert(DalFactory.EditorDB.Account, DalFactory.DBManager.DBConn.GetConn(this._Key), new MAccount() { UUID = 1, ID = 42001, Name = "acc" });
            TaskCommand _Task = new TaskCommand() { Key = this._Key };
            StringReference _Same = new StringReference();
            UploadCheckResult _Checked = new UploadCheckData(_Task, _Same, UploadCheckWork.ToSelectResult(EDataType.Plan, new List<long>()), EditorSettingManager.IsDownloadAllAccount()).Check();

            UploadCheckWork.Upload(new TaskCommand() { Key = this._Key }, _Checked, _Same, new List<string>() { "t1", "t2" }, "weekly");

            var _Log = DalFactory.DBManager.DBConn.GetConn(new DBKey() { DBType = EDBType.EditorLog, Key = this._Key.Key });
            using (var _Command = _Log.CreateCommand())
            {
                _Command.CommandText = "SELECT LogData, Function, AccountName FROM JW_OperationLog";
                using (var _Reader = _Command.ExecuteReader())
                {
                    Assert.True(_Reader.Read());
                    Assert.Equal("t1 t2 weekly", _Reader.GetString(0));
                    Assert.Equal((long)EFunctionType.Upload, _Reader.GetInt64(1));
                    Assert.Equal("acc", _Reader.GetString(2));
                    Assert.False(_Reader.Read());
                }
            }
        }
    }
}
