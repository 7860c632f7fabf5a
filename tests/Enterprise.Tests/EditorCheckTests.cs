using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using ConditionBuilding;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The validators the plan and group edits call, the tracking-URL fill and the custom filter templates.
    /// Shares the static database paths with EditorDbTests, so it runs in the same collection.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorCheckTests : TempDatabaseTests
    {
        public EditorCheckTests()
            : base("editorcheck", Guid.NewGuid().ToString("N"))
        {
        }

        private void AddNegativeWord(long aID, string aWord)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "INSERT INTO JW_NegativeWord (ID, Word) VALUES (@ID, @Word)";
                foreach (KeyValuePair<string, object> _Pair in new Dictionary<string, object>() { { "@ID", aID }, { "@Word", aWord } })
                {
                    DbParameter _Param = _Comm.CreateParameter();
                    _Param.ParameterName = _Pair.Key;
                    _Param.Value = _Pair.Value;
                    _Comm.Parameters.Add(_Param);
                }
                _Comm.ExecuteNonQuery();
            }
        }

        [Fact]
        public void NegativeValidate_ReportsWordMissingFromLibraryAndTooLongExactWord()
        {
            this.AddNegativeWord(1, "免费");
            this.AddNegativeWord(2, new string('长', 14));

            Assert.False(PlanNegativeValidate.Validate(this._Key, "[1]", "[1]").IsError);
            Assert.Equal(1021, PlanNegativeValidate.Validate(this._Key, "[1,9]", null).ErrorCode);
            Assert.Equal(1026, GroupNegativeValidate.Validate(this._Key, "[1]", "[2]").ErrorCode);
            Assert.Equal(40405, GroupNegativeValidate.Validate(this._Key, new List<long>(new long[201]), null).ErrorCode);
        }

        [Fact]
        public void BuildConditions_FillsNamesAsSpelledAndReplacesOrAppendsQuery()
        {
            MConditionTemplate _Template = new MConditionTemplate() { IsTransCode = true };
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "g", ParameterType = new MConditionType() { SpellType = ETrackSpellType.FullSpell, ColumnName = "@GroupName" } });
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "p", ParameterType = new MConditionType() { SpellType = ETrackSpellType.InitialLetters, ColumnName = "@ParentName" } });
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "id", ParameterValue = "7", ParameterType = new MConditionType() { SpellType = ETrackSpellType.SysAllotID } });
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "词", ParameterType = new MConditionType() { SpellType = ETrackSpellType.OriginalValue, ColumnName = "@DictionaryName" } });
            ParameterValue _Value = new ParameterValue() { GName = "北京组", PName = "上海 plan", Word = "鲜花 速递" };

            _Template.URLModel.URLOpt = EURLEditOpt.URL;
            StringBuilder _Url = new StringBuilder("http://a.com/list");
            ConditionStringBuilder.BuildConditions(_Template, _Value, _Url);
            Assert.Equal("http://a.com/list?g=beijingzu&p=sh+plan&%e8%af%8d=%e9%b2%9c%e8%8a%b1+%e9%80%9f%e9%80%92", _Url.ToString());

            _Template.URLModel.URLOpt = EURLEditOpt.Append;
            _Template.IsTransCode = false;
            ConditionStringBuilder.BuildConditions(_Template, _Value, _Url);
            Assert.Equal("g=beijingzu&p=sh plan&id=7&词=鲜花 速递", _Url.ToString());
        }

        [Fact]
        public void KeywordTabs_MembershipIsStoredAndSurvivesReload()
        {
            long _Tab = TabsFactory.GetTabsUUID(this._Key, " 品牌词 ");
            TabsFactory.SaveNewKeywordID(this._Key, _Tab, 100, this._Conn);
            TabsFactory.SaveNewKeywordID(this._Key, _Tab, 101, this._Conn);
            TabsFactory.RemoveKeywordID(this._Key, _Tab, 100, this._Conn);
            TabsFactory.Clear(this._Key);

            Assert.Equal(_Tab, TabsFactory.GetTabsUUID(this._Key, "品牌词"));
            Assert.Equal(_Tab, TabsFactory.GetTabByKeywordID(this._Key, 101));
            Assert.Equal(0, TabsFactory.GetTabByKeywordID(this._Key, 100));
            Assert.Equal(_Tab + 1, TabsFactory.GetTabsUUID(this._Key, "竞品词"));
            TabsFactory.Clear(this._Key);
        }

        [Fact]
        public void DownloadImage_KeepsOneLocalCopyPerUrl()
        {
            string _Source = Path.Combine(this._Dir, "source.png");
            Directory.CreateDirectory(this._Dir);
            File.WriteAllBytes(_Source, new byte[] { 1, 2, 3 });
            string _Url = new Uri(_Source).AbsoluteUri;

            string _Local = TempImageFactory.DownloadImage(this._Key, _Url);

            Assert.StartsWith(Path.Combine(EditorConfig.TemplateImagePath, this._Key.Key), _Local);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(_Local));
            Assert.Equal(_Local, TempImageFactory.DownloadImage(this._Key, _Url));
        }

        [Fact]
        public void SearchTemplate_WrittenPerUserAndTypeIsReadBack()
        {
            string _OldUser = DBKey.UserIndex;
            DBKey.UserIndex = Guid.NewGuid().ToString("N");
            try
            {
                AdvancedFilterFactory.WriteSearchTemplate(new List<MAdSearch>() { new MAdSearch() { Name = "高消费" } }, EDataType.Keyword);

                Assert.Equal("高消费", Assert.Single(AdvancedFilterFactory.ReadSearchTemplate(EDataType.Keyword)).Name);
                Assert.Empty(AdvancedFilterFactory.ReadSearchTemplate(EDataType.Idea));
            }
            finally
            {
                Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", DBKey.UserIndex), true);
                DBKey.UserIndex = _OldUser;
            }
        }
    }
}
