/*
 * Holds an executable name and an update tag. Version and Hash are internal and ignored by both
 * Json.NET and XmlSerializer, so they never appear in serialized output and are never filled from
 * it.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Privonex.Startup.Model
{
    public class ConfigItem
    {
        public ConfigItem()
        {

        }

        /// <summary>
        /// 游戏执行文件
        /// </summary>
        public string ExeName { get; set; }

        /// <summary>
        /// Xml元素标记
        /// </summary>
        public string UpdateTag { get; set; }

        /// <summary>
        /// 版本
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        internal string Version { get; set; }

        [JsonIgnore]
        [XmlIgnore]
        internal string Hash { get; set; }
    }
}
