using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 文字编辑的公共部分：编辑的列，是否只备份
    /// </summary>
    public abstract class WordEditModelBase
    {
        /// <summary>
        /// 编辑的列（列名）
        /// </summary>
        public List<string> Coloums { get; set; }

        /// <summary>
        /// 只写入备份列（已删除的行总是只备份）
        /// </summary>
        public bool NeedBackup { get; set; }

        /// <summary>
        /// 整表编辑的结果（BSublink.WordReplaceInsertDelete.cs 的编辑写入）
        /// </summary>
        public AdvEditResult EditResult { get; } = new AdvEditResult();

        /// <summary>
        /// 所选各行的UUID
        /// </summary>
        public List<long> UUID { get; set; }

        /// <summary>
        /// 跳过已有编辑用户、修改时间或上级的行
        /// </summary>
        public bool IsSkipView { get; set; }

        /// <summary>
        /// 同时把 UpdateCreateupColumn 列设为 UpdateCreateup
        /// </summary>
        public bool UpdateCreateupData { get; set; }

        public string UpdateCreateupColumn { get; set; }

        public string UpdateCreateup { get; set; }

        /// <summary>
        /// 同时把 UpdatePostColumn 列设为 UpdatePost
        /// </summary>
        public bool UpdatePostData { get; set; }

        public string UpdatePostColumn { get; set; }

        public string UpdatePost { get; set; }

        /// <summary>
        /// 符合条件的行设为301（即使没有列改变也写入）
        /// </summary>
        public bool SetTo301 { get; set; }
    }

    /// <summary>
    /// 文字替换
    /// </summary>
    public class WordReplaceEditModel : WordEditModelBase
    {
        /// <summary>
        /// 查找的文字
        /// </summary>
        public string FindString { get; set; }

        /// <summary>
        /// 替换成的文字
        /// </summary>
        public string ReplaceString { get; set; }

        /// <summary>
        /// 区分大小写、全字匹配
        /// </summary>
        public EWordReplaceOpt ROpt { get; set; }
    }

    /// <summary>
    /// 文字插入
    /// </summary>
    public class WordInsertEditModel : WordEditModelBase
    {
        /// <summary>
        /// 插入的文字
        /// </summary>
        public string InsertString { get; set; }

        /// <summary>
        /// 插入位置：开头、结尾或两端
        /// </summary>
        public EWordInsertPost Post { get; set; }

        /// <summary>
        /// 跳过空值
        /// </summary>
        public bool IsSkipNull { get; set; }
    }

    /// <summary>
    /// 文字统一设置
    /// </summary>
    public class WordCommonEditModel : WordEditModelBase
    {
        /// <summary>
        /// 修改后重算重复标记（空为不重算）
        /// </summary>
        public bool? IsUpdateRepeat { get; set; }

        /// <summary>
        /// 统一设置成的文字
        /// </summary>
        public string CommonString { get; set; }

        /// <summary>
        /// 跳过空值
        /// </summary>
        public bool IsSkipNull { get; set; }

        /// <summary>
        /// 按条件删除的方式：0 删开头的内容（RowBegin），1 删结尾的内容（RowEnd），2 删全部所给内容（AllValue）
        /// </summary>
        public int SearchType { get; set; }

        public string RowBegin { get; set; }

        public string RowEnd { get; set; }

        public string AllValue { get; set; }

        /// <summary>
        /// 按条件批量编辑时直接给出的各批UUID
        /// </summary>
        public List<TaskItem> TaskItems { get; set; }

        /// <summary>
        /// 按条件批量编辑的查询条件（为空时只编辑 TaskItems）
        /// </summary>
        public List<Editor.Domain.SQL.Model.SqlWhere> AdvQueryParm { get; set; }

        /// <summary>
        /// 按条件查询的最多行数（0 为不限）
        /// </summary>
        public int QueryCount { get; set; }

        /// <summary>
        /// 按计划编辑时的计划UUID
        /// </summary>
        public long PlanUUID { get; set; }
    }

    /// <summary>
    /// 文字删除（清空所选列）
    /// </summary>
    public class WordDeleteEditModel : WordEditModelBase
    {
        /// <summary>
        /// 要删除的内容
        /// </summary>
        public string SearchValue { get; set; }
    }
}
