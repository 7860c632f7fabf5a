using System;

namespace Pro.Common.Helper.FileHelper
{
    /// <summary>
    /// 快捷方式（.lnk）：经 Windows 的 WScript.Shell 写入
    /// </summary>
    public class ShortCutHelper
    {
        /// <summary>目标程序</summary>
        public string Path { get; set; }

        /// <summary>起始目录</summary>
        public string WorkingDirectory { get; set; }

        /// <summary>参数</summary>
        public string Arguments { get; set; }

        /// <summary>说明</summary>
        public string Description { get; set; }

        /// <summary>
        /// 保存到指定的快捷方式文件（已存在时覆盖）
        /// </summary>
        public void Save(string aShortcutFile)
        {
            Type _ShellType = Type.GetTypeFromProgID("WScript.Shell", true);
            dynamic _Shell = Activator.CreateInstance(_ShellType);
            dynamic _Link = _Shell.CreateShortcut(aShortcutFile);
            _Link.TargetPath = this.Path;
            _Link.WorkingDirectory = this.WorkingDirectory;
            _Link.Arguments = this.Arguments;
            _Link.Description = this.Description;
            _Link.Save();
        }
    }
}
