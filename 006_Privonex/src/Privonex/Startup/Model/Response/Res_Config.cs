/*
 * A Serializable container of version and download details, all of them unvalidated strings. Every
 * property stays null unless a caller or deserializer sets it, so readers must handle missing
 * values.
 */
using System;

namespace Privonex.Startup.Model.Response
{
    [Serializable]
    public class Res_Config
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Res_Config()
        {
        }

        public string VersionCode { get; set; }

        public string VersionCodeLast { get; set; }

        public string VersionDesc { get; set; }

        public string VersionTime { get; set; }

        public string VersionMessage { get; set; }

        public string InstallUrl { get; set; }

        public string UpdateUrl { get; set; }

        public string UpdateUrlPartial { get; set; }

        public string SetupUrl { get; set; }
    }
}
