using Editor.Domain.CommEnum;
using System.Collections.Generic;
using System.Text;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 追踪URL模板
    /// </summary>
    public class MConditionTemplate
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TanplateName { get; set; }

        /// <summary>
        /// 模板在 ini 文件中的节名
        /// </summary>
        public string Section { get; set; }

        /// <summary>
        /// 是否转码
        /// </summary>
        public bool IsTransCode { get; set; }

        /// <summary>
        /// 是否含系统参数
        /// </summary>
        public bool SystemCheck { get; set; }

        /// <summary>
        /// 追踪条件
        /// </summary>
        public List<MConditionItem> Conditionitems { get; set; } = new List<MConditionItem>();

        /// <summary>
        /// 目标URL
        /// </summary>
        public StringBuilder TargetURL { get; set; } = new StringBuilder();

        /// <summary>
        /// URL修改方式与应用的列
        /// </summary>
        public MURLEditModel URLModel { get; set; } = new MURLEditModel();

        /// <summary>
        /// 按条件批量编辑时直接给出的各批UUID
        /// </summary>
        public List<TaskItem> TaskItems { get; set; }
    }

    /// <summary>
    /// 追踪条件项：参数名、参数值、参数类型
    /// </summary>
    public class MConditionItem
    {
        public string ParameterName { get; set; } = string.Empty;

        public string ParameterValue { get; set; } = string.Empty;

        public MConditionType ParameterType { get; set; } = new MConditionType();
    }

    /// <summary>
    /// 追踪参数类型
    /// </summary>
    public class MConditionType
    {
        public ETrackSpellType SpellType { get; set; }

        /// <summary>
        /// 取值的列：@GroupName 推广组名、@ParentName 计划名、@DictionaryName 关键词
        /// </summary>
        public string ColumnName { get; set; }
    }

    /// <summary>
    /// URL修改方式与应用的列
    /// </summary>
    public class MURLEditModel
    {
        public EURLEditOpt URLOpt { get; set; }

        public List<string> Coloums { get; set; }

        /// <summary>
        /// 为当前行生成的追踪参数（查询串，不带 ?），由应用模板的一方逐行写入
        /// </summary>
        public string URLString { get; set; }

        /// <summary>
        /// 按条件批量编辑的查询条件（为空时只编辑 TaskItems）
        /// </summary>
        public List<Editor.Domain.SQL.Model.SqlWhere> AdvQueryParm { get; set; }

        /// <summary>
        /// 按条件查询的最多行数（0 为不限）
        /// </summary>
        public int QueryCount { get; set; }
    }
}
