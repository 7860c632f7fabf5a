using System.Collections.ObjectModel;
using System.Text;
using ConditionBuilding;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The tracking-URL window's parameter-type lists: each name-reading item is filled by the condition builder.
    /// </summary>
    public class TrackUrlSourceTests
    {
        private static string Build(ObservableCollection<CommonControlItem> aSource)
        {
            MConditionTemplate _Template = new MConditionTemplate();
            _Template.URLModel.URLOpt = EURLEditOpt.Append;
            foreach (CommonControlItem _Item in aSource)
            {
                MConditionType _Type = (MConditionType)_Item.Value;
                if (_Type.ColumnName != null)
                {
                    _Template.Conditionitems.Add(new MConditionItem() { ParameterName = _Type.ColumnName + _Type.SpellType, ParameterType = _Type });
                }
            }
            StringBuilder _Url = new StringBuilder();
            ConditionStringBuilder.BuildConditions(_Template, new ParameterValue() { PName = "上海", GName = "北京组", Word = "鲜花" }, _Url);
            return _Url.ToString();
        }

        [Fact]
        public void TrackUrlSources_OfferPlanGroupAndKeywordNamesInEachSpelling()
        {
            Assert.Equal("@ParentNameFullSpell=shanghai&@GroupNameFullSpell=beijingzu&@ParentNameInitialLetters=sh&@GroupNameInitialLetters=bjz"
                + "&@ParentNameOriginalValue=上海&@GroupNameOriginalValue=北京组", Build(CommonDataSource.TrackURLIdeaSource));
            Assert.Equal("@ParentNameFullSpell=shanghai&@GroupNameFullSpell=beijingzu&@DictionaryNameFullSpell=xianhua"
                + "&@ParentNameInitialLetters=sh&@GroupNameInitialLetters=bjz&@DictionaryNameInitialLetters=xh"
                + "&@ParentNameOriginalValue=上海&@GroupNameOriginalValue=北京组&@DictionaryNameOriginalValue=鲜花", Build(CommonDataSource.TrackURLKeyWordSource));
        }
    }
}
