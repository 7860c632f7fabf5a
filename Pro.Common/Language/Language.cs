// The product's language resources (Pro.Language.*), which the code base does not hold: each text is its own
// resource name, as the hidden-string class hands back its number. Only the names the screens use.
namespace Pro.Language
{
    /// <summary>
    /// Center 资源（文字为资源名）
    /// </summary>
    public static class Center
    {
        public const string Advanced_query_extension_FAIL = nameof(Advanced_query_extension_FAIL);

        public const string Are_active = nameof(Are_active);

        public const string Average_page_break_interval = nameof(Average_page_break_interval);

        public const string Average_time = nameof(Average_time);

        public const string Between = nameof(Between);

        public const string Comma = nameof(Comma);

        public const string Containing2 = nameof(Containing2);

        public const string Date = nameof(Date);

        public const string Does_not_contain = nameof(Does_not_contain);

        public const string Filtration = nameof(Filtration);

        public const string Outbound = nameof(Outbound);

        public const string Save_ERP_failure = nameof(Save_ERP_failure);

        public const string Setting_column_header_failure = nameof(Setting_column_header_failure);

        public const string Status = nameof(Status);

        public const string Total_size = nameof(Total_size);
    }

    /// <summary>
    /// Element 资源（文字为资源名）
    /// </summary>
    public static class Element
    {
        public const string Element_Code = nameof(Element_Code);

        public const string Element_Comment = nameof(Element_Comment);

        public const string Element_Domain = nameof(Element_Domain);

        public const string Element_EditorComment = nameof(Element_EditorComment);

        public const string Element_Grid_ClearUninode = nameof(Element_Grid_ClearUninode);

        public const string Element_Grid_Copy = nameof(Element_Grid_Copy);

        public const string Element_Grid_Edit = nameof(Element_Grid_Edit);

        public const string Element_Grid_Paste = nameof(Element_Grid_Paste);

        public const string Element_Grid_ShowAll = nameof(Element_Grid_ShowAll);

        public const string Element_Grid_ShowSelected = nameof(Element_Grid_ShowSelected);

        public const string Element_Grid_Undel = nameof(Element_Grid_Undel);

        public const string Element_Keyword = nameof(Element_Keyword);

        public const string Element_Remarks = nameof(Element_Remarks);

        public const string Element_Title = nameof(Element_Title);

        public const string Element_Url = nameof(Element_Url);
    }
}
