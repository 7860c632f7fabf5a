using System.Collections.Generic;
using Editor.Domain.Common.Export;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出列的标题：代码中没有标题文本，标题即列键（表的列名与统计列键），导入按同样的列键读回
    /// </summary>
    public partial class ExportColumnSource
    {
        static ExportColumnSource()
        {
            AddKeys(PlanColumn, ExportColumnConfig.Plan_All);
            AddKeys(GroupColumn, ExportColumnConfig.Group_All);
            AddKeys(KeywordColumn, ExportColumnConfig.Keyword_All);
            AddKeys(IdeaColumn, ExportColumnConfig.Idea_All);
            AddKeys(ReportColumn, ExportColumnConfig.Report_Full);
            AddKeys(WindowsColumn, ExportColumnConfig.Windows_All);
            AddKeys(GuidesColumn, ExportColumnConfig.Guides_All);
            AddKeys(LinksColumn, ExportColumnConfig.Links_All);
            AddKeys(ListsColumn, ExportColumnConfig.Lists_All);
            AddKeys(PCShortSublinksColumn, ExportColumnConfig.PCShortSublinks_All);
            AddKeys(MobileShortSublinksColumn, ExportColumnConfig.MobileShortSublinks_All);
            AddKeys(ShortGuidesColumn, ExportColumnConfig.ShortGuides_All);
            AddKeys(PhoneColumn, ExportColumnConfig.Phone_All);
            AddKeys(SublinkColumn, ExportColumnConfig.Sublink_All);
            foreach (Dictionary<string, ExportColumnItem> _Source in new[] { GroupColumn, KeywordColumn, IdeaColumn, WindowsColumn, GuidesColumn, LinksColumn, ListsColumn, PCShortSublinksColumn, MobileShortSublinksColumn, ShortGuidesColumn, PhoneColumn, SublinkColumn })
            {
                AddKeys(_Source, new List<string>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name });
            }
        }

        private static void AddKeys(Dictionary<string, ExportColumnItem> aSource, List<string> aKeys)
        {
            foreach (string _Key in aKeys)
            {
                aSource[_Key] = new ExportColumnItem() { Column = _Key, Title = _Key };
            }
        }
    }
}
