using System;
using System.Collections.Generic;
using System.IO;
using Editor.Domain.Config;
using Pro.Common;

namespace Editor.Domain.Setting
{
    /// <summary>
    /// 表格列设置的一列
    /// </summary>
    public class GridColumnSetting
    {
        public string ColumnName { get; set; }

        public bool IsShow { get; set; }
    }

    /// <summary>
    /// 账户备注
    /// </summary>
    public class RemarkSetting
    {
        public long AccountID { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 用户的界面设置（列显示、常用账户、账户备注）：每项一个 JSON 文件，在 EditorSettingFilePath 下
    /// </summary>
    public static class SettingManager
    {
        /// <summary>
        /// 读取表格的列设置（按列名）；没有设置时为 null
        /// </summary>
        public static Dictionary<string, GridColumnSetting> LoadGridColumnSettingDic(string aGridName)
        {
            List<GridColumnSetting> _List = Load<List<GridColumnSetting>>("Grid_" + aGridName);
            if (_List == null)
                return null;
            Dictionary<string, GridColumnSetting> _Dic = new Dictionary<string, GridColumnSetting>();
            foreach (GridColumnSetting _Item in _List)
            {
                if (_Item != null && !string.IsNullOrEmpty(_Item.ColumnName))
                    _Dic[_Item.ColumnName.Trim()] = _Item;
            }
            return _Dic;
        }

        public static void SaveGridColumnSetting(string aGridName, List<GridColumnSetting> aList)
        {
            Save("Grid_" + aGridName, aList);
        }

        /// <summary>
        /// 常用账户的 ID
        /// </summary>
        public static List<long> LoadIsCommonSetting()
        {
            return Load<List<long>>("CommonAccount") ?? new List<long>();
        }

        public static void SaveIsCommonSetting(List<long> aList)
        {
            Save("CommonAccount", aList);
        }

        public static List<RemarkSetting> LoadRemarkSetting()
        {
            return Load<List<RemarkSetting>>("AccountRemark") ?? new List<RemarkSetting>();
        }

        public static void SaveRemarkSetting(List<RemarkSetting> aList)
        {
            Save("AccountRemark", aList);
        }

        internal static T Load<T>(string aName) where T : class
        {
            try
            {
                string _File = Path.Combine(EditorConfig.EditorSettingFilePath, aName + ".json");
                if (!File.Exists(_File))
                    return null;
                return MyJson.Deserialize<T>(File.ReadAllText(_File));
            }
            catch (Exception ex)
            {
                Editor.Domain.Common.PrintManager.Print.Error("SettingManager.Load " + aName, ex);
                return null;
            }
        }

        internal static void Save(string aName, object aValue)
        {
            try
            {
                Directory.CreateDirectory(EditorConfig.EditorSettingFilePath);
                File.WriteAllText(Path.Combine(EditorConfig.EditorSettingFilePath, aName + ".json"), MyJson.SerializeObject(aValue));
            }
            catch (Exception ex)
            {
                Editor.Domain.Common.PrintManager.Print.Error("SettingManager.Save " + aName, ex);
            }
        }
    }
}
