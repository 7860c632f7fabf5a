using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.ImportExport.Export;
using Editor.BLL.ImportExport.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.Import;
using Editor.Domain.EditorDB;
using Pro.Common;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The whole-account export (AccountExport) and the copy of plans from another local account (AccountImportQH360),
    /// over account databases in a temp folder (account ids 40000–40999).
    /// </summary>
    [Collection("EditorDb")]
    public class AccountExportImportTests : TempDatabaseTests
    {
        private readonly DBKey _Target = new DBKey() { DBType = EDBType.EditorDB, Key = "40002_" + Guid.NewGuid().ToString("N") };
        private readonly DbConnection _TargetConn;

        /// <summary>
        /// The source account is the fixture's database
        /// </summary>
        public AccountExportImportTests()
            : base("account", "40001_" + Guid.NewGuid().ToString("N"))
        {
            this._Keys.Add(this._Target);
            this._TargetConn = DalFactory.DBManager.DBConn.GetConn(this._Target);
            Execute(this._Conn, "INSERT INTO JW_NegativeWord (ID, Word) VALUES (5, 'cheap'), (6, 'free')");
            TestRows.Insert(DalFactory.EditorDB.Plan, this._Conn,
                new MPlan() { UUID = 1, ID = 101, Name = "p1", Pause = EPause.enable, Budget = 50, PriceRatio = 120, Negative = "[5,6]" },
                new MPlan() { UUID = 2, ID = 102, Name = "p2", Pause = EPause.pause, PriceRatio = 100 });
            TestRows.Insert(DalFactory.EditorDB.Group, this._Conn,
                new MGroup() { UUID = 11, ID = 111, PlanUUID = 1, Name = "g1", Price = 1.5 },
                new MGroup() { UUID = 12, ID = 112, PlanUUID = 1, Name = "g2", Price = 2 },
                new MGroup() { UUID = 13, ID = 113, PlanUUID = 2, Name = "g3", Price = 3 });
            TestRows.Insert(DalFactory.EditorDB.Keyword, this._Conn,
                new MKeyword() { UUID = 21, PlanUUID = 1, GroupUUID = 11, Word = "k1", Price = 3 },
                new MKeyword() { UUID = 22, PlanUUID = 1, GroupUUID = 11, Word = "k2", Price = 4 });
            TestRows.Insert(DalFactory.EditorDB.Idea, this._Conn,
                new MIdea() { UUID = 31, PlanUUID = 1, GroupUUID = 12, Title = "t1", VisitUrl = "http://a.example/1" });
            TestRows.Insert(DalFactory.EditorDB.Sublink, this._Conn, new MSublink() { UUID = 41, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.Phone, this._Conn, new MPhone() { UUID = 42, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.Windows, this._Conn, new MWindows() { UUID = 43, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.Guides, this._Conn, new MGuides() { UUID = 44, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.Lists, this._Conn, new MLists() { UUID = 45, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, new MLinks() { UUID = 46, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn, new MPCShortSublinks() { UUID = 47, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, this._Conn, new MMobileShortSublinks() { UUID = 48, PlanUUID = 1, GroupUUID = 12 });
            TestRows.Insert(DalFactory.EditorDB.ShortGuides, this._Conn, new MShortGuides() { UUID = 49, PlanUUID = 1, GroupUUID = 12 });
        }

        private static void Execute(DbConnection aConn, string aSql)
        {
            using (DbCommand _Comm = aConn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                _Comm.ExecuteNonQuery();
            }
        }

        private static List<string[]> Query(DbConnection aConn, string aSql)
        {
            List<string[]> _Rows = new List<string[]>();
            using (DbCommand _Comm = aConn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        string[] _Row = new string[_Reader.FieldCount];
                        for (int i = 0; i < _Reader.FieldCount; i++)
                        {
                            _Row[i] = Convert.ToString(_Reader.GetValue(i));
                        }
                        _Rows.Add(_Row);
                    }
                }
            }
            return _Rows;
        }

        private ImportResult Import(ImportOperat aOpt, Dictionary<long, string> aPlans)
        {
            ImportSelectResult _Select = new ImportSelectResult() { PlanSelect = new ImportPlanSelect() { Key = this._Key, DicSelectPlans = aPlans } };
            _Select.Setting.ImportOpt = aOpt;
            return new AccountImportQH360(new TaskCommand() { Key = this._Target }, _Select).Import();
        }

        [Fact]
        public void AccountExport_WritesEachChosenPlanThenItsGroupsAndTheirChildren()
        {
            ExportSelectModel _Select = new ExportSelectModel()
            {
                FilePath = Path.Combine(this._Dir, "account.csv"),
                ExportType = EExportSelectType.Basic,
                NeedID = true,
                SelectUuids = new List<long>() { 1, 2 },
                DataTypes = new List<EDataType>() { EDataType.Plan, EDataType.Group, EDataType.Keyword, EDataType.Idea, EDataType.Sublink, EDataType.Phone, EDataType.Windows,
                    EDataType.Guides, EDataType.Links, EDataType.Lists, EDataType.PCShortSublinks, EDataType.MobileShortSublinks, EDataType.ShortGuides }
            };
            Assert.True(new AccountExport(new TaskCommand(), this._Key, _Select).ToAccountExport());

            List<string[]> _Rows = File.ReadAllLines(_Select.FilePath, Encoding.Default).Select(aLine => aLine.Split(',')).ToList();
            List<string> _Header = new List<string>() { "Text_Export_EDataType_Plan", "Text_Export_ID" };
            _Header.AddRange(ExportColumnConfig.Plan_Basic);
            _Header.AddRange(ExportColumnConfig.Group_Basic);
            _Header.AddRange(ExportColumnConfig.Keyword_Basic);
            _Header.AddRange(ExportColumnConfig.Idea_Basic);
            Assert.Equal(_Header, _Rows[0].Take(_Header.Count));
            // plan p1, its group g1 with two keywords, its group g2 with a creative and one row of each extension, plan p2 and its group g3
            EDataType[] _Types = { EDataType.Plan, EDataType.Group, EDataType.Keyword, EDataType.Keyword, EDataType.Group, EDataType.Idea, EDataType.Sublink,
                EDataType.Phone, EDataType.Windows, EDataType.Guides, EDataType.Links, EDataType.Lists, EDataType.PCShortSublinks, EDataType.MobileShortSublinks,
                EDataType.ShortGuides, EDataType.Plan, EDataType.Group };
            Assert.Equal(_Types.Select(aType => aType.GetAttachBinderData()), _Rows.Skip(1).Select(aRow => aRow[0]));
            Assert.Equal(new[] { "101", "111", "0", "0", "112", "0" }, _Rows.Skip(1).Take(6).Select(aRow => aRow[1]));
            int _PlanName = 2 + ExportColumnConfig.Plan_Basic.IndexOf(JW_Plan.Name);
            int _GroupName = 2 + ExportColumnConfig.Plan_Basic.Count + ExportColumnConfig.Group_Basic.IndexOf(JW_Group.Name);
            int _Title = 2 + ExportColumnConfig.Plan_Basic.Count + ExportColumnConfig.Group_Basic.Count + ExportColumnConfig.Keyword_Basic.Count
                + ExportColumnConfig.Idea_Basic.IndexOf(JW_Idea.Title);
            Assert.Equal(Enumerable.Repeat("p1", 15).Concat(new[] { "p2", "p2" }), _Rows.Skip(1).Select(aRow => aRow[_PlanName]));
            Assert.Equal(new[] { "g1", "g1", "g1" }.Concat(Enumerable.Repeat("g2", 11)).Append("g3"), _Rows.Skip(2).Where((aRow, i) => i != 14).Select(aRow => aRow[_GroupName]));
            Assert.Equal("t1", _Rows[6][_Title]);
            // a group row holds its plan's and its own cells only, whenever the writer takes it
            Assert.All(new[] { _Rows[2], _Rows[5], _Rows[17] }, aRow => Assert.Equal(2 + ExportColumnConfig.Plan_Basic.Count + ExportColumnConfig.Group_Basic.Count, aRow.Length));

            // the Small level writes plans and groups only, whatever child types are chosen
            _Select.ExportType = EExportSelectType.Small;
            Assert.True(new AccountExport(new TaskCommand(), this._Key, _Select).ToAccountExport());
            Assert.Equal(new[] { EDataType.Plan, EDataType.Group, EDataType.Group, EDataType.Plan, EDataType.Group }.Select(aType => aType.GetAttachBinderData()),
                File.ReadAllLines(_Select.FilePath, Encoding.Default).Skip(1).Select(aLine => aLine.Split(',')[0]));
        }

        [Fact]
        public void AccountImport_CopiesTheChosenPlansWithTheirGroupsChildrenAndNegativeWords()
        {
            ImportResult _Result = Import(ImportOperat.InsertUpdate, new Dictionary<long, string>() { { 1, "copied" } });

            Assert.True(_Result.Result);
            List<string[]> _Plans = Query(this._TargetConn, "SELECT UUID, Name, Tag, ID, Negative, NegativeCount FROM JW_Plan");
            string[] _Plan = Assert.Single(_Plans);
            Assert.Equal(new[] { "copied", ((int)ETagType.Add).ToString(), "0" }, _Plan.Skip(1).Take(3));
            // the source library's words get new ids in the target library, which held none
            Assert.Equal(new[] { "cheap", "free" }, Query(this._TargetConn, "SELECT Word FROM JW_NegativeWord ORDER BY ID").Select(aRow => aRow[0]));
            List<string> _Ids = Query(this._TargetConn, "SELECT ID FROM JW_NegativeWord ORDER BY ID").Select(aRow => aRow[0]).ToList();
            Assert.Equal("[" + string.Join(",", _Ids) + "]", _Plan[4]);
            Assert.Equal("2", _Plan[5]);
            List<string[]> _Groups = Query(this._TargetConn, "SELECT Name, PlanUUID, Tag, UUID FROM JW_Group ORDER BY Name");
            Assert.Equal(new[] { "g1", "g2" }, _Groups.Select(aRow => aRow[0]));
            Assert.All(_Groups, aRow => Assert.Equal(_Plan[0], aRow[1]));
            Assert.Equal(2, Query(this._TargetConn, "SELECT UUID FROM JW_Keyword WHERE GroupUUID = " + _Groups[0][3] + " AND PlanUUID = " + _Plan[0]).Count);
            Assert.Equal(new[] { "t1" }, Query(this._TargetConn, "SELECT Title FROM JW_Idea WHERE GroupUUID = " + _Groups[1][3]).Select(aRow => aRow[0]));
            // the links', mobile short sublinks' and short guides' inserts are hidden SQL text, and the guides', lists' and
            // PC short sublinks' name another schema's columns: not copied here
            Assert.All(new[] { "JW_Sublink", "JW_Phone", "JW_Windows" },
                aTable => Assert.Equal(_Plan[0], Query(this._TargetConn, "SELECT PlanUUID FROM " + aTable + " WHERE GroupUUID = " + _Groups[1][3]).Single()[0]));
        }

        [Fact]
        public void AccountImport_UpdatesThePlanAndGroupOfTheSameNameAndKeepsTheTargetsWords()
        {
            Execute(this._TargetConn, "INSERT INTO JW_NegativeWord (ID, Word) VALUES (9, 'free')");
            MPlan _Plan = new MPlan() { UUID = 7, ID = 707, Name = "Copied", Tag = ETagType.Default };
            MGroup _Group = new MGroup() { UUID = 70, ID = 770, PlanUUID = 7, Name = "g1", Tag = ETagType.Default };
            BPlan.UpdateRepeat(_Plan);
            BGroup.UpdateRepeat(_Group);
            TestRows.Insert(DalFactory.EditorDB.Plan, this._TargetConn, _Plan);
            TestRows.Insert(DalFactory.EditorDB.Group, this._TargetConn, _Group);

            Assert.True(Import(ImportOperat.InsertUpdate, new Dictionary<long, string>() { { 1, "copied" } }).Result);

            // the name matches whatever its case: no new plan, the existing one is tagged modified and keeps its ID
            Assert.Equal(new[] { "7|707|" + (int)ETagType.Update }, Query(this._TargetConn, "SELECT UUID, ID, Tag FROM JW_Plan").Select(aRow => string.Join("|", aRow)));
            // g1 is updated in place (tagged modified), g2 is added under the existing plan
            Assert.Equal(new[] { "g1|70|" + (int)ETagType.Update, "g2|7" },
                Query(this._TargetConn, "SELECT Name, CASE WHEN UUID = 70 THEN UUID || '|' || Tag ELSE PlanUUID END FROM JW_Group ORDER BY Name").Select(aRow => string.Join("|", aRow)));
            Assert.Equal(2, Query(this._TargetConn, "SELECT UUID FROM JW_Keyword WHERE GroupUUID = 70").Count);
            // a word the target library holds keeps its id; a new one gets the next id
            Assert.Equal(new[] { "9|free", "10|cheap" }, Query(this._TargetConn, "SELECT ID, Word FROM JW_NegativeWord ORDER BY ID").Select(aRow => string.Join("|", aRow)));
        }

        [Fact]
        public void AccountImport_UpdateOnlyAddsNothingAndACancelRollsBackAndFreesTheAccount()
        {
            Assert.True(Import(ImportOperat.Update, new Dictionary<long, string>() { { 1, "p1" }, { 2, "p2" } }).Result);
            Assert.Empty(Query(this._TargetConn, "SELECT UUID FROM JW_Plan UNION ALL SELECT UUID FROM JW_Group UNION ALL SELECT UUID FROM JW_Keyword"));

            ImportSelectResult _Select = new ImportSelectResult() { PlanSelect = new ImportPlanSelect() { Key = this._Key, DicSelectPlans = new Dictionary<long, string>() { { 1, "p1" } } } };
            TaskCommand _Command = new TaskCommand() { Key = this._Target };
            // the first progress report (the plan is written) cancels
            _Command.ReportValueEvent += (aCommand, aCurrent, aMax, aData) => aCommand.IsCancel = true;
            Assert.False(new AccountImportQH360(_Command, _Select).Import().Result);
            Assert.Empty(Query(this._TargetConn, "SELECT UUID FROM JW_Plan UNION ALL SELECT UUID FROM JW_Group"));

            Assert.True(Import(ImportOperat.Insert, new Dictionary<long, string>() { { 2, "p2" } }).Result);
            Assert.Single(Query(this._TargetConn, "SELECT UUID FROM JW_Plan"));
        }
    }
}
