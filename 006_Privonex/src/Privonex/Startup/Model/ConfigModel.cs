using System.Collections.Generic;

namespace Privonex.Startup.Model
{
    /// <summary>
    /// 配置数据对象
    /// </summary>
    public class ConfigModel
    {
        /// <summary>
        /// 版本清单
        /// </summary>
        public List<ConfigItem> ItemList { get; set; }
        /// <summary>
        /// 主程序名(带后缀)
        /// </summary>
        public string StartupName { get; set; }
        /// <summary>
        /// 启动界面Logo名(带后缀)
        /// </summary>
        public string StartupLogo { get; set; }
        /// <summary>
        /// 启动程序文件描述
        /// </summary>
        public string StartupDesc { get; set; }
    }
}
