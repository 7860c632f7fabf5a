using Editor.Application.Logging;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 一列的保存设置：是否显示、位置、宽度、标题
    /// </summary>
    public class ColumnItemParameter
    {
        public string ColumnName { get; set; }

        public string DisplayName { get; set; }

        public bool IsShow { get; set; }

        public int DisplayIndex { get; set; }

        public double ColumnWidth { get; set; }
    }

    /// <summary>
    /// 表格列设置的保存：每个数据类型一个 JSON 文件（EditorSettingFilePath\GridHeader\类型.json）
    /// </summary>
    public class GridHeaderManager
    {
        private readonly string mFile;

        public GridHeaderManager(EDataType aType)
        {
            this.mFile = Path.Combine(EditorConfig.EditorSettingFilePath, "GridHeader", aType + ".json");
        }

        /// <summary>
        /// 读取保存的列设置（没有或读取失败为空列表）
        /// </summary>
        public List<ColumnItemParameter> Read()
        {
            try
            {
                if (File.Exists(this.mFile))
                {
                    return JsonHelper.Deserialize<List<ColumnItemParameter>>(File.ReadAllText(this.mFile, Encoding.UTF8)) ?? new List<ColumnItemParameter>();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
            return new List<ColumnItemParameter>();
        }

        /// <summary>
        /// 保存列设置（List&lt;ColumnItemParameter&gt; 的 JSON）
        /// </summary>
        public void Write(string aJson)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(this.mFile));
                File.WriteAllText(this.mFile, aJson, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
