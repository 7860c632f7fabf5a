/*
 * Reads and writes the launcher's INI file, whose Main section holds a startup name, a logo and an
 * item list stored as a JSON array of ConfigItem. Loading fills each item's Version and Hash from
 * the version resource of its executable in the application base directory. It also appends
 * AppConfig.DefaultConfig when no item carries its UpdateTag. Both methods report failure by
 * returning null or false and logging, not by throwing.
 */
using System;
using System.Collections.Generic;
using Privonex.Startup.Model;
using System.IO;
using Privonex.Startup.Common;
using Privonex.Startup.Log;
using System.Diagnostics;
using AppConstants;
using Pro.Common.FileHelper;

namespace Privonex.Startup.BLL
{
    public class BConfig
    {
        /// <summary>
        /// 加载Config文件
        /// </summary>
        /// <param name="aPath">文件路径</param>
        /// <returns></returns>
        public ConfigModel LoadConfig(string aPath)
        {
            ConfigModel config = null;

            try
            {
                // An empty path or a missing file returns null without logging, while a parse
                // error also returns null but writes a log entry.
                if (string.IsNullOrEmpty(aPath) || !File.Exists(aPath))
                {
                    return null;
                }

                IniFileHelper ini = new IniFileHelper(aPath);
                if (ini == null)
                {
                    return null;
                }
                string startupName = ini.ReadString("Main", "StartupName", string.Empty);
                string startupLogo = ini.ReadString("Main", "StartupLogo", string.Empty);
                string itemList = ini.ReadString("Main", "ItemList", string.Empty);


                config = new ConfigModel();
                config.StartupName = startupName;
                config.StartupLogo = startupLogo;
                // When ItemList is empty the model keeps a null ItemList, and the default entry is
                // not added, because that step sits inside this check.
                if (!string.IsNullOrEmpty(itemList))
                {
                    config.ItemList = MyJson.Deserialize<List<ConfigItem>>(itemList);
                    if (config.ItemList != null && config.ItemList.Count > 0)
                    {
                        for (int i = 0; i < config.ItemList.Count; i++)
                        {
                            ConfigItem item = config.ItemList[i];
                            // ExeName is resolved against the running program's base directory,
                            // not against the folder of the INI file.
                            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, item.ExeName);
                            if (File.Exists(filePath))
                            {
                                FileVersionInfo v = FileVersionInfo.GetVersionInfo(filePath);
                                item.Version = v.FileVersion;
                                // Hash is taken from the FileDescription field of the version
                                // resource, not computed from the file's bytes.
                                item.Hash = v.FileDescription;
                            }
                            else
                            {
                                item.Hash = item.ExeName;
                                item.Version = "0.0.0.0";
                                MyLog.Log("未找到可执行文件：" + item.ExeName);
                            }
                        }
                    }

                    //主库升级
                    if (config.ItemList == null || config.ItemList.Find(c => c.UpdateTag == AppConfig.DefaultConfig.UpdateTag) == null)
                    {
                        // This covers JSON that deserializes to null; the default item is appended
                        // after the file checks, so its Version and Hash are whatever
                        // AppConfig.DefaultConfig already holds.
                        if (config.ItemList == null)
                        {
                            config.ItemList = new List<ConfigItem>();
                        }
                        config.ItemList.Add(AppConfig.DefaultConfig);
                    }
                }

                return config;
            }
            catch (Exception ex)
            {
                MyLog.Log("解析Config配置文件出错", ex);
                return null;
            }
        }

        /// <summary>
        /// 保存Config文件
        /// </summary>
        /// <param name="aModel">要保存的数据对象</param>
        /// <param name="aPath">要保存的文件路径</param>
        public bool SaveConfig(ConfigModel aModel, string aPath)
        {
            try
            {
                if (aModel == null)
                {
                    return false;
                }

                // Any exception from building the helper or from the writes, for example with a
                // null path, is logged and turned into false.
                IniFileHelper ini = new IniFileHelper(aPath);
                if (ini == null)
                {
                    return false;
                }
                // StartupLogo is not written by this method.
                ini.WriteString("Main", "StartupName", aModel.StartupName);
                string itemList = "";
                if (aModel.ItemList != null && aModel.ItemList.Count > 0)
                {
                    // A null or empty list is written as an empty string, which LoadConfig reads
                    // back as no items and without the default entry.
                    itemList = MyJson.SerializeObject(aModel.ItemList);
                }

                ini.WriteString("Main", "ItemList", itemList);

                return true;
            }
            catch (Exception ex)
            {
                MyLog.Log("保存Config文件出错", ex);
                return false;
            }
        }

    }
}
