using Editor.Application.Logging;
using Editor.Domain.Common;
using Editor.Domain.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Input;

namespace Editor.Application.Manager
{
    /// <summary>
    /// 一个快捷键
    /// </summary>
    public class HotkeyModel
    {
        public Key Key { get; set; }

        public ModifierKeys Modifier { get; set; }
    }

    /// <summary>
    /// 快捷键设置：按编号取快捷键；没有设置的编号没有快捷键
    /// </summary>
    public static class HotkeyManager
    {
        private static Dictionary<string, HotkeyModel> mHotkeys = new Dictionary<string, HotkeyModel>();

        /// <summary>
        /// 读取快捷键设置文件（编号 → 键与修饰键的 JSON）；空路径为 EditorSettingFilePath\Hotkey.json，
        /// 用户没有该文件时为程序带的 Setting\Hotkey.json
        /// </summary>
        public static void LoadConfig(string aFile)
        {
            try
            {
                string _File = string.IsNullOrEmpty(aFile) ? Path.Combine(EditorConfig.EditorSettingFilePath, "Hotkey.json") : aFile;
                if (string.IsNullOrEmpty(aFile) && !File.Exists(_File))
                {
                    _File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setting", "Hotkey.json");
                }
                if (File.Exists(_File))
                {
                    mHotkeys = JsonHelper.Deserialize<Dictionary<string, HotkeyModel>>(File.ReadAllText(_File, Encoding.UTF8)) ?? new Dictionary<string, HotkeyModel>();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 编号的快捷键（没有为 null）
        /// </summary>
        public static HotkeyModel GetHotkey(string aId)
        {
            HotkeyModel _Hotkey;
            return aId != null && mHotkeys.TryGetValue(aId, out _Hotkey) ? _Hotkey : null;
        }
    }
}
