using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
    /// The Sogou CSV import (CsvImportSogou) as the program would start it, over an account database in a temp folder.
    /// Its header keys are the column keys of ImportUpdateColumn.SogouColumn (ImportColumnSource.SogouColumn).
    /// </summary>
    [Collection("EditorDb")]
    public class CsvImportSogouTests : TempDatabaseTests
    {
        private static int mAccount = 41500;
        private readonly List<ImportReportModel> _Reports = new List<ImportReportModel>();

        public CsvImportSogouTests()
            : base("sogou", Interlocked.Increment(ref mAccount).ToString())
        {
            Directory.CreateDirectory(this._Dir);
            MPlan _Plan = new MPlan() { UUID = 1, Name = "p1", Tag = ETagType.Default, Pause = EPause.enable, PriceRatio = 100 };
            BPlan.UpdateRepeat(_Plan);
            BPlan.Insert(DalFactory.DBManager.DBConn.GetConn(this._Key), new List<MPlan>() { _Plan });
        }

        private ImportResult Import(string aPath, ImportOperat aOption = ImportOperat.InsertUpdate)
        {
            ImportSelectResult _Select = new ImportSelectResult() { CsvPath = aPath };
            foreach (string _Caption in ImportColumnSource.SogouColumn.Keys)
            {
                _Select.CsvColumns[_Caption] = _Caption;
            }
            _Select.Setting.ImportOpt = aOption;
            TaskCommand _Command = new TaskCommand() { Key = this._Key };
            _Command.ReportValueEvent += (aTask, aValue, aMax, aData) => { if (aData is ImportReportModel _Report) lock (this._Reports) this._Reports.Add(_Report); };
            CsvImportSogou _Import = new CsvImportSogou(_Command, _Select);
            Task<ImportResult> _Run = Task.Run(() => _Import.Import());
            Assert.True(_Run.Wait(TimeSpan.FromSeconds(20)), "the import did not return");
            return _Run.Result;
        }

        private string Write(params string[] aLines)
        {
            string _Path = Path.Combine(this._Dir, "sogou.csv");
            File.WriteAllLines(_Path, aLines, new UTF8Encoding(true));
            return _Path;
        }

        private long Count(string aSql)
        {
            return Convert.ToInt64(this.Scalar(aSql));
        }

        [Fact]
        public void Import_AddsNewRowsTaggedNew_AndReportsAndSkipsARowWithAnEmptyRequiredCell()
        {
            string _Path = Write(
                "PlanName,PlanPause,GroupName,GroupPrice,KeywordWord,KeywordPause,KeywordMatch,KeywordPrice,IdeaTitle,IdeaPause,IdeaPCUrl",
                "s1,enable,,,,,,,,,",
                "s1,,g1,1.5,,,,,,,",
                "s1,,g1,,flower,enable,exact,2,,,",
                "s1,,g1,,tree,,exact,2,,,",
                "s1,,g1,,,,,,a {title},pause,www.example.com");

            ImportResult _Result = Import(_Path);

            Assert.True(_Result.Result, _Result.Message);
            Assert.Equal(2, Count("SELECT COUNT(*) FROM JW_Plan"));
            Assert.Equal((long)ETagType.Add, Count("SELECT Tag FROM JW_Plan WHERE Name = 's1'"));
            // The group, keyword and creative keep the tag their SetAddDefault gives (README)
            Assert.Equal(15, Count("SELECT g.Price * 10 FROM JW_Group g JOIN JW_Plan p ON g.PlanUUID = p.UUID WHERE p.Name = 's1' AND g.Name = 'g1'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM JW_Keyword k JOIN JW_Group g ON k.GroupUUID = g.UUID WHERE k.Word = 'flower' AND g.Name = 'g1'"));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM JW_Keyword WHERE Word = 'tree'"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM JW_Idea WHERE Title = 'a {title}' AND VisitUrl = 'http://www.example.com'"));
            ImportReportModel _Error = Assert.Single(this._Reports, r => r.isError);
            Assert.Equal(EDataType.Keyword, _Error.DataType);
            Assert.Equal(4, _Error.ErrorData.Line);
            Assert.Equal("KeywordPause", _Error.ErrorData.Column);
        }

        [Theory]
        [InlineData(ImportOperat.InsertUpdate, 500, ETagType.Update)]
        [InlineData(ImportOperat.Insert, 0, ETagType.Default)]
        public void Import_ExistingPlan_IsRewrittenOnlyWhenTheOptionUpdates(ImportOperat aOption, long aBudget, ETagType aTag)
        {
            ImportResult _Result = Import(Write("PlanName,PlanBudget", "p1,500", "s2,10"), aOption);

            Assert.True(_Result.Result, _Result.Message);
            Assert.Equal(aBudget, Count("SELECT Budget FROM JW_Plan WHERE UUID = 1"));
            Assert.Equal((long)aTag, Count("SELECT Tag FROM JW_Plan WHERE UUID = 1"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM JW_Plan WHERE Name = 's2'"));
            Assert.DoesNotContain(this._Reports, r => r.isError);
        }

        [Fact]
        public void Import_FileWithoutCommaHeader_IsRefusedAndReleasesTheAccount()
        {
            ImportResult _Result = Import(Write("PlanName\tGroupName", "s3\tg3"));

            Assert.False(_Result.Result);
            Assert.Equal("Import_FileNotCSV", _Result.Message);
            // The worker began its transaction in the constructor; the refusal must end it and free the account's writer
            this.AssertTheWriterIsFree("the import kept the account's writer");
            Assert.Equal(1, Count("SELECT COUNT(*) FROM JW_Plan"));
        }
    }
}
