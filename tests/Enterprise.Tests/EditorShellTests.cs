using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.Application.Center;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Editor.BLL.EditorLog;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.EditorLog;
using Privonex.MainSDK.Models;
using Pro.ExControls.UserControls.Filter;
using Pro.Launcher;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor shell's non-UI layer (part 001): the grid pager, filters and the screens' data sources, on real
    /// account and log databases under a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorShellTests : IDisposable
    {
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "editorshell-" + Guid.NewGuid().ToString("N"));

        private readonly string _OldSettingFile = AppSystemConfig.SettingFile;

        private readonly List<DBKey> _Keys = new List<DBKey>();

        public EditorShellTests()
        {
            EditorConfig.SysBaseFilePath = this._Dir;
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
        }

        public void Dispose()
        {
            AppSystemConfig.SettingFile = this._OldSettingFile;
            foreach (EDataType _Type in Enum.GetValues(typeof(EDataType)))
            {
                FilterManager.CloseAll(_Type);
            }
            foreach (DBKey _Key in this._Keys)
            {
                DalFactory.DBManager.DBConn.DeleteDatabase(_Key);
            }
            Directory.Delete(this._Dir, true);
        }

        private DBKey BindAccount(long aID)
        {
            this._Keys.Add(new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() });
            this._Keys.Add(new DBKey() { DBType = EDBType.EditorLog, Key = aID.ToString() });
            AccountStore.Save(new AccountData() { uid = aID, accessToken = "tok", userName = "acc", budget = 300, status = 1 });
            AccountManager.GetAccountByID = aAccID => aAccID == aID ? new ResGetAccList() { AccID = aID, AccessToken = "tok" } : null;
            return new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
        }

        [Fact]
        public void OperationLog_BudgetEditsListedNewestFirst_FilteredAndPaged()
        {
            DBKey _Key = BindAccount(8101);
            AppSystemConfig.SettingFile = Path.Combine(this._Dir, "AppSetting.ini");
            AppSystemConfig.SetAppSetting(new AppBidSettingItem() { IsRecordOperationLog = true });
            BAccount.GetAccountInfo(8101);
            foreach (double _Budget in new double[] { 500, 600, 700 })
            {
                Assert.Equal(ResultStatus.Success, BAccount.EditBudgetOnline(_Key, _Budget).Status);
            }

            // As OperationLogHelper joins the grid: the log database of the account, its index command and rows.
            DBKey _LogKey = new DBKey() { DBType = EDBType.EditorLog, Key = _Key.Key };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BOperationLog.GridSelectIndexCommand(aKey, aWheres, aSorts, null, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BOperationLog.GridLoadData(aKey, aIndexes, DataGridConfig.Operation.DefaultSort, aColumns),
                ShowColumns = DataGridConfig.Operation.GridShowColumns.ToArray(),
                IndexColumn = DataGridConfig.Operation.IndexColumn,
                PageSize = 1,
            };
            Assert.Equal(3, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), DataGridConfig.Operation.DefaultSort));

            // The text search keeps rows matching any line; pages of one row come newest first.
            FilterManager.SetTextSearch(EDataType.EditorLog, new List<string>() { "600", "700" }, false);
            Assert.Equal(2, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), DataGridConfig.Operation.DefaultSort));
            MOperationLog _First = (MOperationLog)_Pager.LoadPage(0).Single();
            MOperationLog _Second = (MOperationLog)_Pager.LoadPage(1).Single();
            Assert.Contains("700", _First.LogData);
            Assert.Contains("600", _Second.LogData);
            Assert.Equal(EFunctionType.Platform, _First.Function);
            Assert.True(_First.UUID > _Second.UUID);

            // The "Function" header filter: an equal match on the chosen function.
            MHeaderSearchItem _Item = new MHeaderSearchItem()
            {
                TableName = JW_OperationLog.TableName,
                SearchName = JW_OperationLog.Function,
                SearchType = EDataType.EditorLog,
                SearchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(FilterSign.Equal),
                ValueList = new List<object>() { EFunctionType.Upload },
            };
            FilterManager.SetHeaderSearch(EDataType.EditorLog, new MHeaderSearch() { SearchItems = new List<MHeaderSearchItem>() { _Item } }, JW_OperationLog.Function, "");
            Assert.Equal(0, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));
            _Item.ValueList = new List<object>() { EFunctionType.Upload, EFunctionType.Platform };
            Assert.Equal(2, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));

            FilterManager.CloseAll(EDataType.EditorLog);
            Assert.Equal(3, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));
        }
    }
}
