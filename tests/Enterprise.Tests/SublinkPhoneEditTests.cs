using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The sublink (PC and mobile) and phone edits of BSublink and BPhone as the editor's screens call them, over an
    /// account database in a temp folder; each edit is checked with the test's own SQL. Shares the static database paths
    /// and factory callbacks with EditorDbTests, so it runs in the same collection. Account ids 23001-23199.
    /// </summary>
    [Collection("EditorDb")]
    public class SublinkPhoneEditTests : TempDatabaseTests
    {
        private readonly List<long> _GridAdded = new List<long>(), _GridDeleted = new List<long>();

        public SublinkPhoneEditTests()
            : base("sublinkedit", Guid.NewGuid().ToString("N"))
        {
            GridIndexFactory.GridAddFun = (aKey, aItem) => { if (aKey == this._Key) lock (this._GridAdded) this._GridAdded.Add(aItem.Index); };
            GridIndexFactory.GridDeleteFun = (aKey, aItem) => { if (aKey == this._Key) lock (this._GridDeleted) this._GridDeleted.Add(aItem.Index); };
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 23001, Name = "plan" } });
            BGroup.Insert(this._Conn, new List<MGroup>()
            {
                new MGroup() { UUID = 10, ID = 23010, PlanUUID = 1, PlanID = 23001, Name = "g10" },
                new MGroup() { UUID = 11, ID = 23011, PlanUUID = 1, PlanID = 23001, Name = "g11" },
            });
            List<MSublink> _Sublinks = new List<MSublink>()
            {
                new MSublink() { UUID = 100, ID = 23003, PlanUUID = 1, PlanID = 23001, GroupUUID = 10, GroupID = 23010, Desc = "pc", DescUrl = "http://a.example.com/1", DeviceType = EDeviceType.PC },
                new MSublink() { UUID = 101, ID = 23002, PlanUUID = 1, PlanID = 23001, GroupUUID = 10, GroupID = 23010, Desc = "mobile", DescUrl = "http://a.example.com/2", DeviceType = EDeviceType.Mobile },
                new MSublink() { UUID = 102, PlanUUID = 1, PlanID = 23001, GroupUUID = 10, GroupID = 23010, Desc = "new", DescUrl = "http://a.example.com/3", Tag = ETagType.Add },
            };
            _Sublinks.ForEach(BSublink.UpdateBak);
            BSublink.Insert(this._Conn, _Sublinks);
            List<MPhone> _Phones = new List<MPhone>()
            {
                new MPhone() { UUID = 200, ID = 23020, PlanUUID = 1, PlanID = 23001, GroupUUID = 10, GroupID = 23010, Num = "4001234567" },
                new MPhone() { UUID = 201, PlanUUID = 1, PlanID = 23001, GroupUUID = 10, GroupID = 23010, Num = "4007654321", Tag = ETagType.Add },
            };
            _Phones.ForEach(BPhone.UpdateBak);
            BPhone.Insert(this._Conn, _Phones);
        }

        public override void Dispose()
        {
            GridIndexFactory.GridAddFun = null;
            GridIndexFactory.GridDeleteFun = null;
            base.Dispose();
        }

        private TaskCommand Task()
        {
            return new TaskCommand() { Key = this._Key };
        }

        /// <summary>
        /// One row's columns by the test's own query (null when the row is gone)
        /// </summary>
        private object[] Query(string aTable, long aUUID, params string[] aColumns)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT " + string.Join(", ", aColumns.Select(aColumn => "\"" + aColumn + "\"")) + " FROM \"" + aTable + "\" WHERE \"UUID\" = @UUID";
                DbParameter _Param = _Comm.CreateParameter();
                _Param.ParameterName = "@UUID";
                _Param.Value = aUUID;
                _Comm.Parameters.Add(_Param);
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    if (!_Reader.Read())
                    {
                        return null;
                    }
                    object[] _Values = new object[aColumns.Length];
                    _Reader.GetValues(_Values);
                    return _Values;
                }
            }
        }

        private long Count(string aTable, string aWhere)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT COUNT(*) FROM \"" + aTable + "\" WHERE " + aWhere;
                return Convert.ToInt64(_Comm.ExecuteScalar());
            }
        }

        [Fact]
        public void SublinkPauseAddDeleteRestore_WriteRowsAndTellTheGrid()
        {
            Assert.True(BSublink.EditPause(this.Task(), this._Key, new List<long>() { 100, 101 }, EPause.pause));
            Assert.Equal(new object[] { (long)EPause.pause, 10L }, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Pause, JW_Sublink.GroupUUID));
            Assert.Equal((long)EPause.pause, this.Query(JW_Sublink.TableName, 101, JW_Sublink.Pause)[0]);
            Assert.True(BSublink.EditPause(this.Task(), this._Key, new List<long>() { 101 }, EPause.enable));
            Assert.Equal((long)EPause.enable, this.Query(JW_Sublink.TableName, 101, JW_Sublink.Pause)[0]);

            // One new sublink per chosen group, tagged new, with the group's plan.
            Assert.True(BSublink.Add(this.Task(), this._Key, new List<long>() { 10, 11 }, new List<MSublink>() { new MSublink() { Desc = "added", DescUrl = "http://a.example.com/4" } }));
            Assert.Equal(1, this.Count(JW_Sublink.TableName, "\"Desc\" = 'added' AND \"GroupUUID\" = 11 AND \"PlanID\" = 23001 AND \"Tag\" = " + (int)ETagType.Add));
            Assert.Equal(2, this._GridAdded.Count);

            // A downloaded sublink is only marked deleted; a new one is removed at once.
            Assert.True(BSublink.Delete(this.Task(), this._Key, new List<long>() { 100, 102 }));
            Assert.Equal((long)ETagType.Delete, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Tag)[0]);
            Assert.Null(this.Query(JW_Sublink.TableName, 102, JW_Sublink.Tag));
            Assert.Contains(102L, this._GridDeleted);

            // The restore takes tag and columns back from their backups.
            Assert.True(BSublink.Restore(this.Task(), this._Key, new List<long>() { 100 }));
            Assert.Equal(new object[] { (long)ETagType.Default, (long)EPause.enable }, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Tag, JW_Sublink.Pause));
        }

        [Fact]
        public void SublinkEditTextUrlAndPaste_WriteValuesAndCopyOrMoveRows()
        {
            // Text and URL of the PC and the mobile sublink; a downloaded row is marked modified.
            Assert.True(BSublink.EditDesc(this.Task(), this._Key, new List<long>() { 100, 101 }, "text"));
            Assert.Equal((long)ETagType.Update, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Tag)[0]);
            Assert.True(BSublink.EditDescUrl(this.Task(), this._Key, new List<long>() { 100, 101 }, "http://b.example.com/x"));
            Assert.Equal(new object[] { "text", "http://b.example.com/x", (long)ETagType.Update }, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Desc, JW_Sublink.DescUrl, JW_Sublink.Tag));
            Assert.Equal(new object[] { "text", "http://b.example.com/x" }, this.Query(JW_Sublink.TableName, 101, JW_Sublink.Desc, JW_Sublink.DescUrl));
            // The advanced editor's replace in the text of the chosen rows only.
            Assert.True(BSublink.WordReplace(this.Task(), this._Key, new List<long>() { 101 }, new WordReplaceEditModel() { Coloums = new List<string>() { JW_Sublink.Desc }, FindString = "ex", ReplaceString = "X", ROpt = EWordReplaceOpt.None }).Result);
            Assert.Equal(new object[] { "tXt", "text" }, new[] { this.Query(JW_Sublink.TableName, 101, JW_Sublink.Desc)[0], this.Query(JW_Sublink.TableName, 100, JW_Sublink.Desc)[0] });

            // Copy: a new row in group 11 with the source's values; the source stays.
            Assert.True(BSublink.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 101 }, EditType = CopyCutPasteType.Copy }));
            Assert.Equal(1, this.Count(JW_Sublink.TableName, "\"GroupUUID\" = 11 AND \"GroupID\" = 23011 AND \"DeviceType\" = " + (int)EDeviceType.Mobile + " AND \"Tag\" = " + (int)ETagType.Add));
            Assert.Equal((long)10, this.Query(JW_Sublink.TableName, 101, JW_Sublink.GroupUUID)[0]);

            // Cut: the copy goes to group 11, a downloaded source is marked deleted, a new one removed.
            Assert.True(BSublink.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 100, 102 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal((long)ETagType.Delete, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Tag)[0]);
            Assert.Null(this.Query(JW_Sublink.TableName, 102, JW_Sublink.Tag));
            Assert.Equal(3, this.Count(JW_Sublink.TableName, "\"GroupUUID\" = 11"));
            Assert.Contains(102L, this._GridDeleted);
        }

        [Fact]
        public void SublinkToValid_ReportsOnlyTheFaultyUrl()
        {
            // The grid's check of a row: an empty address fails (1051), the description passes.
            List<Editor.Domain.Error.ValidResult> _Errors = BSublink.ToValid(this._Key, new MSublink() { Desc = "abcdefghij", DescUrl = "", DeviceType = EDeviceType.PC }, null, true);
            Assert.Equal(new long[] { 1051 }, _Errors.Select(aError => aError.ErrorCode));
        }

        [Fact]
        public void PhonePauseNumAddDeleteRestore_WriteRowsAndTellTheGrid()
        {
            Assert.True(BPhone.EditPause(this.Task(), this._Key, new List<long>() { 200, 201 }, EPause.pause));
            Assert.Equal(new object[] { (long)EPause.pause, (long)ETagType.Update }, this.Query(JW_Phone.TableName, 200, JW_Phone.Pause, JW_Phone.Tag));
            Assert.Equal((long)ETagType.Add, this.Query(JW_Phone.TableName, 201, JW_Phone.Tag)[0]);
            Assert.True(BPhone.EditPause(this.Task(), this._Key, new List<long>() { 200 }, EPause.enable));
            Assert.True(BPhone.EditNum(this.Task(), this._Key, new List<long>() { 200 }, "4009998888"));
            Assert.Equal(new object[] { (long)EPause.enable, "4009998888" }, this.Query(JW_Phone.TableName, 200, JW_Phone.Pause, JW_Phone.Num));

            // One new phone per chosen group, each a row of its own, tagged new.
            Assert.True(BPhone.Add(this.Task(), this._Key, new List<long>() { 10, 11 }, new MPhone() { Num = "4001112222" }));
            Assert.Equal(2, this.Count(JW_Phone.TableName, "\"Num\" = '4001112222' AND \"PlanID\" = 23001 AND \"Tag\" = " + (int)ETagType.Add));
            Assert.Equal(2, this._GridAdded.Count);

            Assert.True(BPhone.Delete(this.Task(), this._Key, new List<long>() { 200, 201 }));
            Assert.Equal((long)ETagType.Delete, this.Query(JW_Phone.TableName, 200, JW_Phone.Tag)[0]);
            Assert.Null(this.Query(JW_Phone.TableName, 201, JW_Phone.Tag));
            Assert.Equal(new[] { 201L }, this._GridDeleted);

            // The restore brings back the downloaded number, pause and tag from the backups.
            Assert.True(BPhone.Restore(this.Task(), this._Key, new List<long>() { 200 }));
            Assert.Equal(new object[] { (long)ETagType.Default, "4001234567", (long)EPause.enable }, this.Query(JW_Phone.TableName, 200, JW_Phone.Tag, JW_Phone.Num, JW_Phone.Pause));
        }

        [Fact]
        public void PhoneWordReplaceAndPaste_RewriteNumbersAndCopyOrMoveRows()
        {
            // The number's text edit through the advanced editor: only matching numbers change.
            AdvEditResult _Result = BPhone.WordReplace(this.Task(), this._Key, new List<long>() { 200, 201 }, new WordReplaceEditModel() { Coloums = new List<string>() { JW_Phone.Num }, FindString = "400123", ReplaceString = "800123", ROpt = EWordReplaceOpt.None });
            Assert.True(_Result.Result);
            Assert.Equal(new object[] { "8001234567", (long)ETagType.Update }, this.Query(JW_Phone.TableName, 200, JW_Phone.Num, JW_Phone.Tag));
            Assert.Equal("4007654321", this.Query(JW_Phone.TableName, 201, JW_Phone.Num)[0]);
            // The word delete reads each chosen phone, clears its number and keeps a new phone new.
            Assert.True(BPhone.WordDelete(this.Task(), this._Key, new List<long>() { 201 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_Phone.Num } }).Result);
            Assert.Equal(new object[] { "", (long)ETagType.Add }, this.Query(JW_Phone.TableName, 201, JW_Phone.Num, JW_Phone.Tag));

            // Copy into group 11 keeps the source; cut marks a downloaded source deleted and removes a new one.
            Assert.True(BPhone.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 200 }, EditType = CopyCutPasteType.Copy }));
            Assert.Equal(1, this.Count(JW_Phone.TableName, "\"GroupUUID\" = 11 AND \"GroupID\" = 23011 AND \"Num\" = '8001234567' AND \"Tag\" = " + (int)ETagType.Add));
            Assert.Equal((long)ETagType.Update, this.Query(JW_Phone.TableName, 200, JW_Phone.Tag)[0]);
            Assert.True(BPhone.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 200, 201 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal((long)ETagType.Delete, this.Query(JW_Phone.TableName, 200, JW_Phone.Tag)[0]);
            Assert.Null(this.Query(JW_Phone.TableName, 201, JW_Phone.Tag));
            Assert.Equal(3, this.Count(JW_Phone.TableName, "\"GroupUUID\" = 11"));
        }

        private void Exec(string aSql)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                _Comm.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SublinkCommonWordEditByPlan_WritesOnlyThePlansChangedRows()
        {
            // Ids 23100-23199: a second plan whose sublink the edit of plan 1 must leave alone.
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 2, ID = 23100, Name = "plan2" } });
            BSublink.Insert(this._Conn, new List<MSublink>() { new MSublink() { UUID = 110, ID = 23110, PlanUUID = 2, PlanID = 23100, GroupUUID = 12, GroupID = 23112, Desc = "other", DescUrl = "http://a.example.com/5" } });

            AdvEditResult _Result = BSublink.BatchUpdateByWhere1(this._Key, new WordCommonEditModel() { Coloums = new List<string>() { JW_Sublink.Desc }, CommonString = "same", PlanUUID = 1 }, this.Task());
            Assert.True(_Result.Result);
            Assert.Equal(3, _Result.SuccessCount);
            Assert.Equal(new object[] { "same", (long)ETagType.Update }, this.Query(JW_Sublink.TableName, 100, JW_Sublink.Desc, JW_Sublink.Tag));
            Assert.Equal(new object[] { "same", (long)ETagType.Add }, this.Query(JW_Sublink.TableName, 102, JW_Sublink.Desc, JW_Sublink.Tag));
            Assert.Equal(new object[] { "other", (long)ETagType.Default }, this.Query(JW_Sublink.TableName, 110, JW_Sublink.Desc, JW_Sublink.Tag));
        }

        [Fact]
        public void PhoneMoveAllIntoGroup_CopiesTheTasksPhonesAsNewRows()
        {
            // The copy runs on the task's pool; without one it refuses before touching the database.
            Assert.Throws<JWException>(() => new BPhone().AllToMoveAll(new TaskCommand() { Key = this._Key, Tasks = new List<long>() { 200 } }, BGroup.GetByIndex(this._Conn, 11), this._Key));

            new BPhone().AllToMoveAll(new TaskCommand() { Key = this._Key, Tasks = new List<long>() { 200, 201 }, Pool = new TaskPool() }, BGroup.GetByIndex(this._Conn, 11), this._Key);
            Assert.Equal(2, this.Count(JW_Phone.TableName, "\"GroupUUID\" = 11 AND \"GroupID\" = 23011 AND \"Tag\" = " + (int)ETagType.Add));
            Assert.Equal(1, this.Count(JW_Phone.TableName, "\"GroupUUID\" = 11 AND \"Num\" = '4001234567'"));
            Assert.Equal(2, this.Count(JW_Phone.TableName, "\"GroupUUID\" = 10"));
            Assert.Equal(2, this._GridAdded.Count);
        }

        [Fact]
        public void PhoneConflictValid_BadSampleMarksItsPausedGroupUnlessAnOldNumber()
        {
            // Group 10 holds a bad-sample phone (operator 7); group 11 one flagged as an old number. Both groups are
            // paused, so the plan is not involved.
            BPhone.Insert(this._Conn, new List<MPhone>() { new MPhone() { UUID = 210, ID = 23120, PlanUUID = 1, PlanID = 23001, GroupUUID = 11, GroupID = 23011, Num = "4005550000" } });
            this.Exec("UPDATE \"JW_Phone\" SET \"Blank\" = 1, \"Operator\" = 7 WHERE \"UUID\" = 200");
            this.Exec("UPDATE \"JW_Phone\" SET \"Blank\" = 1, \"TypeFlag\" = 1 WHERE \"UUID\" = 210");
            this.Exec("UPDATE \"JW_Group\" SET \"Pause\" = 1");

            BPhone.ConflictValid(this._Conn, new List<long>() { 10, 11 });
            Assert.Equal(new object[] { 1L, 7L }, this.Query(JW_Group.TableName, 10, JW_Group.BadSample, JW_Group.Operator));
            Assert.Equal(DBNull.Value, this.Query(JW_Group.TableName, 11, JW_Group.BadSample)[0]);
        }
    }
}
