using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.EditorDB;
using Editor.BLL.ImportExport.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The Baidu (tab-separated) and Shenma (comma-separated) CSV imports as the program would start them, over an
    /// account database in a temp folder. The header is the one the importers read (ImportColumnSource: column keys,
    /// PName/GName for the plan and group names).
    /// </summary>
    [Collection("EditorDb")]
    public class CsvImportOtherTests : TempDatabaseTests
    {
        private const string Header = "PName,GName,Word,Pause,Price,MatchType,VisitUrl";
        private static int mAccount = 41000;
        private readonly List<ImportReportModel> _Errors = new List<ImportReportModel>();

        public CsvImportOtherTests()
            : base("csvimport", Interlocked.Increment(ref mAccount).ToString())
        {
        }

        private ImportResult Import(bool aBaidu, ImportOperat aOperat, params string[] aLines)
        {
            string _Path = Path.Combine(this._Dir, "import.csv");
            File.WriteAllLines(_Path, aLines, new UTF8Encoding(true));
            ImportSelectResult _Select = new ImportSelectResult() { CsvPath = _Path };
            foreach (string _Column in aLines[0].Split('\t', ','))
            {
                _Select.CsvColumns[_Column] = _Column;
            }
            _Select.Setting.ImportOpt = aOperat;
            TaskCommand _Command = new TaskCommand() { Key = this._Key };
            _Command.ReportValueEvent += (aTask, aValue, aMax, aData) => { ImportReportModel _Report = aData as ImportReportModel; if (_Report != null && _Report.isError) lock (this._Errors) this._Errors.Add(_Report); };
            Func<ImportResult> _Import = aBaidu ? new CsvImportBaidu(_Command, _Select).Import : new CsvImportShenma(_Command, _Select).Import;
            Task<ImportResult> _Run = Task.Run(_Import);
            Assert.True(_Run.Wait(TimeSpan.FromSeconds(30)), "the import did not return");
            return _Run.Result;
        }

        private List<string> Rows(string aSql)
        {
            List<string> _Rows = new List<string>();
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        string[] _Cells = new string[_Reader.FieldCount];
                        for (int i = 0; i < _Cells.Length; i++) _Cells[i] = Convert.ToString(_Reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
                        _Rows.Add(string.Join("|", _Cells));
                    }
                }
            }
            return _Rows;
        }

        [Theory]
        [InlineData(true, '\t')]
        [InlineData(false, ',')]
        public void Import_KeywordFile_AddsNewRowsAndSkipsTheRowWithoutPause(bool aBaidu, char aSeparator)
        {
            ImportResult _Result = Import(aBaidu, ImportOperat.InsertUpdate,
                Header.Replace(',', aSeparator),
                string.Join(aSeparator, "p1", "g1", "w1", "启用", "1.5", "精确匹配", "www.a.com"),
                string.Join(aSeparator, "p1", "g1", "w2", "", "2", "短语匹配", ""),
                string.Join(aSeparator, "p1", "g1", "w3", "暂停", "0.8", "广泛匹配", ""));

            Assert.True(_Result.Result, _Result.Message);
            // The plan and group named on the rows are added first, then each keyword under them
            Assert.Equal(new List<string>() { "p1|1" }, Rows("SELECT Name, Tag FROM JW_Plan"));
            Assert.Equal(new List<string>() { "g1" }, Rows("SELECT g.Name FROM JW_Group g JOIN JW_Plan p ON g.PlanUUID = p.UUID"));
            // (the tag and pause of a new group or keyword are the ones BGroup/BKeyword.SetAddDefault give it)
            Assert.Equal(new List<string>() { "w1|1.5|1|http://www.a.com", "w3|0.8|3|" },
                Rows("SELECT k.Word, k.Price, k.MatchType, k.VisitUrl FROM JW_Keyword k JOIN JW_Group g ON k.GroupUUID = g.UUID ORDER BY k.Word"));
            // The row with an empty pause cell is reported with its line and column and skipped
            ImportReportModel _Error = Assert.Single(this._Errors);
            Assert.Equal(EDataType.Keyword, _Error.DataType);
            Assert.Equal(2, _Error.ErrorData.Line);
            Assert.Equal("Pause", _Error.ErrorData.Column);
        }

        [Theory]
        [InlineData(true, '\t')]
        [InlineData(false, ',')]
        public void Import_KnownPlan_IsRewrittenAndTaggedModifiedOnlyWhenUpdatesAreChosen(bool aBaidu, char aSeparator)
        {
            MPlan _Plan = new MPlan() { UUID = 1, ID = 101, Name = "p1", Budget = 50, Tag = ETagType.Default, Pause = EPause.enable, PriceRatio = 100 };
            BPlan.UpdateRepeat(_Plan);
            BPlan.Insert(this._Conn, new List<MPlan>() { _Plan });
            string[] _File = { string.Join(aSeparator, "PName", "Budget"), string.Join(aSeparator, "p1", "300") };

            // Insert only: the known plan is left as it is
            Assert.True(Import(aBaidu, ImportOperat.Insert, _File).Result);
            Assert.Equal(new List<string>() { "p1|50|0" }, Rows("SELECT Name, Budget, Tag FROM JW_Plan"));

            // Updates chosen: the file's columns are written over it and the unchanged row becomes modified
            Assert.True(Import(aBaidu, ImportOperat.InsertUpdate, _File).Result);
            Assert.Equal(new List<string>() { "p1|300|2" }, Rows("SELECT Name, Budget, Tag FROM JW_Plan"));
            Assert.Empty(this._Errors);
        }

        [Theory]
        [InlineData(true, ',')]
        [InlineData(false, '\t')]
        public void Import_FileWithTheOtherSeparator_IsRefusedAndFreesTheAccount(bool aBaidu, char aSeparator)
        {
            ImportResult _Result = Import(aBaidu, ImportOperat.InsertUpdate, "PName", string.Join(aSeparator, "p1", "g1"));

            Assert.False(_Result.Result);
            Assert.False(string.IsNullOrEmpty(_Result.Message));
            // The writer began its transaction when the import was made; the refusal rolls it back and frees the account
            this.AssertTheWriterIsFree("the import kept the account's writer");
            Assert.Empty(Rows("SELECT Name FROM JW_Plan"));
        }

        [Fact]
        public void Import_CancelledWhileTheWorkerWaits_ReturnsAndFreesTheAccount()
        {
            string _Path = Path.Combine(this._Dir, "import.csv");
            File.WriteAllLines(_Path, new[] { "PName\tGName", "p1\tg1" }, new UTF8Encoding(true));
            ImportSelectResult _Select = new ImportSelectResult() { CsvPath = _Path };
            _Select.CsvColumns["PName"] = "PName";
            _Select.CsvColumns["GName"] = "GName";
            TaskCommand _Command = new TaskCommand() { Key = this._Key };
            CsvImportBaidu _Import = new CsvImportBaidu(_Command, _Select);
            // The constructor starts the worker, which takes the account's writer and waits for rows
            Thread.Sleep(300);
            _Command.IsCancel = true;
            Task<ImportResult> _Run = Task.Run(() => _Import.Import());

            Assert.True(_Run.Wait(TimeSpan.FromSeconds(30)), "the import did not return");
            Assert.False(_Run.Result.Result);
            this.AssertTheWriterIsFree("the import kept the account's writer");
            Assert.Empty(Rows("SELECT Name FROM JW_Plan"));
        }
    }
}
