namespace Editor.DalSQLite.EditorDB
{
    public partial class DPCShortSublinks
    {
        /// <summary>
        /// 插入语句按名引用的表名与列名（值即列名，参数名为 @列名）
        /// </summary>
        private static class JW_PCShortSublinks
        {
            public const string TableName = Editor.Domain.EditorDB.JW_PCShortSublinks.TableName;
            public const string F_ID = "ID";
            public const string C_T_PC数据资料 = "T_PC数据资料";
            public const string C_T_PC数据资料_ID = "T_PC数据资料_ID";
            public const string C_Title = "Title";
            public const string C_TimeCreate = "TimeCreate";
            public const string C_TimeModify = "TimeModify";
            public const string C_Status = "Status";
            public const string C_PCTitle = "PCTitle";
            public const string C_PCPic = "PCPic";
            public const string C_PCDesc = "PCDesc";
            public const string C_PCUrl = "PCUrl";
            public const string C_PCFile = "PCFile";
            public const string C_PCSortFile = "PCSortFile";
            public const string C_PCClaim = "PCClaim";
            public const string C_WAPTitle = "WAPTitle";
            public const string C_WAPPic = "WAPPic";
            public const string C_WAPDesc = "WAPDesc";
            public const string C_WAPUrl = "WAPUrl";
            public const string C_WAPFile = "WAPFile";
            public const string C_WAPSortFile = "WAPSortFile";
            public const string C_WAPClaim = "WAPClaim";
            public const string C_CodeQR = "CodeQR";
            public const string C_CodeParam = "CodeParam";
            public const string C_CodeWML = "CodeWML";
            public const string C_CodeSMS = "CodeSMS";
            public const string C_CodeBar = "CodeBar";
            public const string C_SortType = "SortType";
            public const string C_SortAttr = "SortAttr";
            public const string C_SortSubject = "SortSubject";
            public const string C_ShortLink = "ShortLink";
            public const string C_OldIndex = "OldIndex";
            public const string C_IsLinkCode = "IsLinkCode";
        }
    }
}
