/*
 * Pairs the server's update configuration with the locally held version entry; the class has no
 * logic of its own.
 */
using Privonex.Startup.Model.Response;

namespace Privonex.Startup.Model
{
    public class UpdateModel
    {
        /// <summary>
        /// 配置服务器
        /// </summary>
        public Res_Config UpdateConfig { get; set; }
        /// <summary>
        /// 锁定本地配置
        /// </summary>
        public ConfigItem LocalConfig { get; set; }
    }
}
