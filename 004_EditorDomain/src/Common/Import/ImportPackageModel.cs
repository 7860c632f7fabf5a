using System.Collections.Generic;
using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入队列中的一行：行号、数据类型、所属计划与推广组名及各单元格
    /// </summary>
    public class ImportPackageModel
    {
        public int Line { get; set; }

        public EDataType DataType { get; set; }

        public string ParentPlanName { get; set; }

        public string ParentGroupName { get; set; }

        /// <summary>
        /// 补出的父级（计划、推广组）不计入进度
        /// </summary>
        public bool IgnoreProgress { get; set; }

        public List<ImportDataModel> Package { get; set; }
    }
}
