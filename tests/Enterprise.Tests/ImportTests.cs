using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.ImportExport.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The 360 CSV import (CsvImportQH360) as the program would start it, over an account database in a temp folder.
    /// A whole import cannot run here: the file check wants a hidden string in the header line, and every cell is
    /// read under a hidden column key (README); what is tested is the import's own refusal path.
    /// </summary>
    [Collection("EditorDb")]
    public class ImportTests : TempDatabaseTests
    {
        private static int mAccount = 30000;

        public ImportTests()
            : base("import", Interlocked.Increment(ref mAccount).ToString())
        {
            BPlan.Insert(DalFactory.DBManager.DBConn.GetConn(this._Key), new List<MPlan>()
            {
                new MPlan() { UUID = 1, Name = "p1", Tag = ETagType.Default, Pause = EPause.enable, PriceRatio = 100 },
            });
        }

        private ImportResult Import(string aPath, bool aCancel = false)
        {
            ImportSelectResult _Select = new ImportSelectResult() { CsvPath = aPath };
            _Select.Setting.ImportOpt = ImportOperat.InsertUpdate;
            TaskCommand _Command = new TaskCommand() { Key = this._Key };
            CsvImportQH360 _Import = new CsvImportQH360(_Command, _Select);
            // The constructor starts the worker, which takes the account's writer and waits for rows
            Thread.Sleep(300);
            _Command.IsCancel = aCancel;
            Task<ImportResult> _Run = Task.Run(() => _Import.Import());
            Assert.True(_Run.Wait(TimeSpan.FromSeconds(20)), "the import did not return");
            return _Run.Result;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Import_MissingFile_IsRefusedRolledBackAndReleasesTheAccount(bool aCancelled)
        {
            ImportResult _First = Import(Path.Combine(this._Dir, "none.csv"), aCancelled);
            Assert.False(_First.Result);
            Assert.False(string.IsNullOrEmpty(_First.Message));

            // The worker began its transaction in the constructor; the refusal must roll it back and free the account's
            // writer, also when the task was cancelled (the end marker is still queued), and the account keeps its rows.
            this.AssertTheWriterIsFree("the import kept the account's writer");
            Assert.Equal("p1", BPlan.GetByIndex(DalFactory.DBManager.DBConn.GetConn(this._Key), 1).Name);
        }
    }
}
