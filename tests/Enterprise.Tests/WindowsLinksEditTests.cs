using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The extension ads' windows and links as their screens call BWindows/BLinks, over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class WindowsLinksEditTests : TempDatabaseTests
    {
        public WindowsLinksEditTests()
            : base("winlinks", Guid.NewGuid().ToString("N"))
        {
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 25001, ID = 25011, PlanUUID = 25002, PlanID = 25012, Name = "g", Repeat = "g", Tag = ETagType.Default } });
        }

        private object Scalar(string aSql, long aUUID)
        {
            DbCommand _Comm = this._Conn.CreateCommand();
            _Comm.CommandText = aSql;
            DbParameter _Param = _Comm.CreateParameter();
            _Param.ParameterName = "@UUID";
            _Param.Value = aUUID;
            _Comm.Parameters.Add(_Param);
            return _Comm.ExecuteScalar();
        }

        private static MLinks Links(long aUUID, int aCount)
        {
            MLinks _Links = new MLinks() { UUID = aUUID, ID = aUUID + 100, PlanUUID = 25002, GroupUUID = 25001, Tag = ETagType.Default, Pause = EPause.enable };
            for (int i = 1; i <= aCount; i++)
            {
                typeof(MLinks).GetProperty("Dece" + i).SetValue(_Links, "链接" + i);
                typeof(MLinks).GetProperty("Text" + i).SetValue(_Links, "这是第" + i + "条链接的描述文字");
                typeof(MLinks).GetProperty("Url" + i).SetValue(_Links, "http://www.example.com/" + i);
            }
            return _Links;
        }

        private static MWindows Windows(long aUUID)
        {
            MWindows _Windows = new MWindows() { UUID = aUUID, ID = aUUID + 100, PlanUUID = 25002, GroupUUID = 25001, Tag = ETagType.Default, Pause = EPause.enable };
            for (int i = 1; i <= 4; i++)
            {
                typeof(MWindows).GetProperty("Title" + i).SetValue(_Windows, "标题" + i);
                typeof(MWindows).GetProperty("Description" + i).SetValue(_Windows, "描述" + i);
                typeof(MWindows).GetProperty("Url" + i).SetValue(_Windows, "http://www.example.com/w" + i);
                typeof(MWindows).GetProperty("Image" + i).SetValue(_Windows, "img" + i);
            }
            return _Windows;
        }

        [Fact]
        public void LinksEditDefaultAndPause_WriteTheFieldPauseAndTagModified()
        {
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Links(25021, 2));

            Assert.True(BLinks.EditDefault(new TaskCommand(), this._Key, new List<long>() { 25021 }, "新描述", JW_Links.Dece1));
            Assert.True(BLinks.EditPause(new TaskCommand(), this._Key, new List<long>() { 25021 }, EPause.pause));

            Assert.Equal("新描述", Scalar("SELECT Dece1 FROM JW_Links WHERE UUID = @UUID", 25021));
            Assert.Equal(1L, Scalar("SELECT Pause FROM JW_Links WHERE UUID = @UUID", 25021));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Links WHERE UUID = @UUID", 25021));
        }

        [Fact]
        public void WindowsAddDeleteRestore_RemoveNewRowsAndBringBackStoredOnesFromTheirBackups()
        {
            MWindows _Stored = Windows(25051);
            _Stored.Title1Bak = "标题1";
            _Stored.Title1 = "改过的标题";
            _Stored.TagBak = ETagType.Default;
            _Stored.Tag = ETagType.Update;
            BWindows.Insert(this._Conn, new List<MWindows>() { _Stored });
            Assert.True(BWindows.Add(new TaskCommand(), this._Key, new List<long>() { 25001 }, Windows(0)));
            long _Added = (long)Scalar("SELECT UUID FROM JW_Windows WHERE GroupUUID = @UUID AND Tag = 1", 25001);

            Assert.True(BWindows.Delete(new TaskCommand(), this._Key, new List<long>() { 25051, _Added }));
            Assert.Equal((long)ETagType.Delete, Scalar("SELECT Tag FROM JW_Windows WHERE UUID = @UUID", 25051));
            Assert.Null(Scalar("SELECT Tag FROM JW_Windows WHERE UUID = @UUID", _Added));

            Assert.True(BWindows.Restore(new TaskCommand(), this._Key, new List<long>() { 25051 }));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_Windows WHERE UUID = @UUID", 25051));
            Assert.Equal("标题1", Scalar("SELECT Title1 FROM JW_Windows WHERE UUID = @UUID", 25051));
        }

        [Fact]
        public void WindowsEditDefaultAndPause_WriteTheColumnAndTagModified()
        {
            BWindows.Insert(this._Conn, new List<MWindows>() { Windows(25061) });

            Assert.True(BWindows.EditDefault(new TaskCommand(), this._Key, new List<long>() { 25061 }, "新标题", JW_Windows.Title2));
            Assert.True(BWindows.EditPause(new TaskCommand(), this._Key, new List<long>() { 25061 }, EPause.pause));

            Assert.Equal("新标题", Scalar("SELECT Title2 FROM JW_Windows WHERE UUID = @UUID", 25061));
            Assert.Equal(1L, Scalar("SELECT Pause FROM JW_Windows WHERE UUID = @UUID", 25061));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Windows WHERE UUID = @UUID", 25061));
        }

        [Fact]
        public void GroupCascade_FailsAsAWholeOnTheLinks_AndRollsBack()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 25002, ID = 25012, Name = "p", Tag = ETagType.Default } });
            MWindows _Stored = Windows(25071);
            _Stored.Title1Bak = "标题1";
            _Stored.Title1 = "改过的标题";
            _Stored.Tag = ETagType.Update;
            BWindows.Insert(this._Conn, new List<MWindows>() { _Stored });
            TaskCommand _Task = new TaskCommand() { Key = this._Key };

            // The links' own cascade names its columns by hidden strings: each group job fails as a whole and rolls back,
            // the windows' part included (it runs before the links').
            Assert.False(BGroup.Restore(_Task, this._Key, new List<long>() { 25001 }, true));
            Assert.False(BGroup.DeleteReAdd(_Task, this._Key, new List<long>() { 25001 }));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Windows WHERE UUID = @UUID", 25071));
            Assert.Equal("改过的标题", Scalar("SELECT Title1 FROM JW_Windows WHERE UUID = @UUID", 25071));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_Windows WHERE PlanUUID = @UUID", 25002));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_Group WHERE UUID = @UUID", 25001));
        }

        [Fact]
        public void LinksURLEdit_WritesTheChosenAddressesAndTagsTheRowModified()
        {
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Links(25101, 2));

            AdvEditResult _Result = BLinks.URLEdit(new TaskCommand(), this._Key, new List<long>() { 25101 }, new URLEditModel() { Coloums = new List<string>() { JW_Links.Url2 }, URLOpt = EURLEditOpt.Append, URL = "?from=a" });

            Assert.True(_Result.Result);
            Assert.Equal("http://www.example.com/1", Scalar("SELECT Url1 FROM JW_Links WHERE UUID = @UUID", 25101));
            Assert.Equal("http://www.example.com/2?from=a", Scalar("SELECT Url2 FROM JW_Links WHERE UUID = @UUID", 25101));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Links WHERE UUID = @UUID", 25101));
        }

        [Fact]
        public void LinksWordReplaceAndInsert_EditTheChosenFieldsOnly()
        {
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Links(25111, 2));
            List<string> _Columns = new List<string>() { JW_Links.Dece1, JW_Links.Text2 };

            Assert.True(BLinks.WordReplace(new TaskCommand(), this._Key, new List<long>() { 25111 }, new WordReplaceEditModel() { Coloums = _Columns, FindString = "链接", ReplaceString = "网址", ROpt = EWordReplaceOpt.Case }).Result);
            Assert.True(BLinks.WordInsert(new TaskCommand(), this._Key, new List<long>() { 25111 }, new WordInsertEditModel() { Coloums = _Columns, InsertString = "新", Post = EWordInsertPost.Start }).Result);

            Assert.Equal("新网址1", Scalar("SELECT Dece1 FROM JW_Links WHERE UUID = @UUID", 25111));
            Assert.Equal("链接2", Scalar("SELECT Dece2 FROM JW_Links WHERE UUID = @UUID", 25111));
            Assert.Equal("新这是第2条网址的描述文字", Scalar("SELECT Text2 FROM JW_Links WHERE UUID = @UUID", 25111));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Links WHERE UUID = @UUID", 25111));
        }

        [Fact]
        public void LinksPasteCopy_AddsANewCopyUnderTheTargetGroup()
        {
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 25121, ID = 25122, PlanUUID = 25002, PlanID = 25012, Name = "g2", Repeat = "g2", Tag = ETagType.Default } });
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Links(25131, 2));

            Assert.True(BLinks.Paste(new TaskCommand(), this._Key, new List<long>() { 25121 }, new CopyCutPasteModel() { EditType = CopyCutPasteType.Copy, Indexs = new List<long>() { 25131 } }));

            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_Links WHERE GroupUUID = @UUID AND PlanID = 25012 AND GroupID = 25122 AND Tag = 1 AND Dece2 = '链接2' AND UUID <> 25131", 25121));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_Links WHERE UUID = @UUID", 25131));
        }

        [Fact]
        public void ConvertToAPIModel_BuildsThePayloadOfAStoredRow()
        {
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Links(25031, 3));
            BWindows.Insert(this._Conn, new List<MWindows>() { Windows(25032) });

            MLinks _Links = BLinks.GetOne(this._Conn, 25031);
            List<Pro.QH360API.Model.Request.FengWuRequest.LinksType> _LinksPayload = BLinks.ConvertToAPIModel(_Links);
            List<Pro.QH360API.Model.Request.FengWuRequest.WindowsType> _WindowsPayload = BWindows.ConvertToAPIModel(BWindows.GetList(this._Key, new List<long>() { 25032 })[0]);

            Assert.Equal(3, _LinksPayload.Count);
            Assert.Equal("http://www.example.com/3", _LinksPayload[2].url);
            Assert.Equal(4, _WindowsPayload.Count);
            Assert.Equal("标题4", _WindowsPayload[3].title);
            Assert.Equal("img2", _WindowsPayload[1].image);
        }

        [Fact]
        public void Validate_RejectsAFaultyRowOfEachFamily()
        {
            Assert.False(LinksValidate.Validate(this._Key, Links(25041, 2)).IsError);
            Assert.Equal(14002, LinksValidate.Validate(this._Key, Links(25042, 1)).ErrorCode);

            MWindows _Windows = Windows(25043);
            Assert.False(WindowsValidate.Validate(this._Key, _Windows).IsError);
            _Windows.Image3 = "";
            Assert.Equal(11005, WindowsValidate.Validate(this._Key, _Windows).ErrorCode);
        }
    }
}
