/*
 * Loads saved custom filter templates from per-data-type JSON files and appends each one as an
 * item to the matching shared search source collection. It also writes edited template lists back
 * to those files. FilterTemplateLoad drives the load once per process by calling
 * SetTemplateFilterSource for each of twelve data types. SetTemplateFilterSource reads the file
 * through ReadSearchTemplate and hands each add to InvokeHelper with Application.Current.
 * ReadSearchTemplate and WriteSearchTemplate build the same path, so a list written for a type is
 * what the next read of that type gets. Read and write errors are caught and logged rather than
 * thrown.
 */
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Pro.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Editor.BLL.Factory
{
    public class AdvancedFilterFactory
    {
        /// <summary>
        /// Static flag shared by every caller. The first FilterTemplateLoad call clears it, so
        /// later calls return at once instead of appending the same templates to the source
        /// collections a second time.
        /// </summary>
        private static bool IsFirstLoad = true;
        public static void FilterTemplateLoad()
        {
            if (!IsFirstLoad)
            {
                return;
            }
            // The flag is cleared before any type is loaded, so a run in which some types log
            // errors still counts as the one load and is not repeated.
            IsFirstLoad = false;
            SetTemplateFilterSource(EDataType.Plan);
            SetTemplateFilterSource(EDataType.Group);
            SetTemplateFilterSource(EDataType.Keyword);
            SetTemplateFilterSource(EDataType.Idea);
            SetTemplateFilterSource(EDataType.Phone);
            SetTemplateFilterSource(EDataType.Sublink);
            SetTemplateFilterSource(EDataType.Windows);
            SetTemplateFilterSource(EDataType.Guides);
            SetTemplateFilterSource(EDataType.Lists);
            SetTemplateFilterSource(EDataType.Links);
            SetTemplateFilterSource(EDataType.PCShortSublinks);
            SetTemplateFilterSource(EDataType.ShortGuides);
        }

        /// <summary>
        /// 读取指定类型的自定义筛选json文件。
        /// </summary>
        public static List<MAdSearch> ReadSearchTemplate(EDataType aDataType)
        {
            // Stays empty when the file does not exist or reading throws, so those cases return an
            // empty list rather than null.
            List<MAdSearch> result = new List<MAdSearch>();
            try
            {
                //存储目录
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                path = Path.Combine(path, "");
                // Without a user index, templates are stored directly under data\SearchTemplates.
                // With one, they go under data\<UserIndex>\SearchTemplates, keeping each user's
                // templates apart. For example, type Keyword with UserIndex "3" resolves to
                // <base>\data\3\SearchTemplates\Keyword.json.
                if (!String.IsNullOrEmpty(DBKey.UserIndex))
                {
                    path = Path.Combine(path, DBKey.UserIndex);
                }
                path = Path.Combine(path, "SearchTemplates");
                if (!Directory.Exists(path))
                {
                    // The folder is created even on a read, so it exists after the first load even
                    // if no template has been saved yet.
                    Directory.CreateDirectory(path);
                }
                path = Path.Combine(path, aDataType.ToString() + ".json");

                if ((File.Exists(path)))
                {
                    // The file is read with Encoding.Default, the same encoding
                    // WriteSearchTemplate uses, so text saved by this class reads back unchanged.
                    result = Pro.Common.MyJson.Deserialize<List<MAdSearch>>(File.ReadAllText(path, Encoding.Default));
                }

            }
            catch (Exception exce)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("读取筛选器模板时,发生错误 *_*", exce);
            }
            return result;
        }


        //json数组变问列表，绑定到列表控件上。
        public static void SetTemplateFilterSource(EDataType aDataType)
        {
            try
            {
                List<MAdSearch> infoLists = ReadSearchTemplate(aDataType);
                // Guards against the deserializer yielding null for the file's content; an empty
                // list simply adds nothing.
                if (infoLists != null)
                {
                    foreach (MAdSearch adSearch in infoLists)
                    {
                        // Each template becomes one item. Its display text is the template name,
                        // it carries the full search object, and its Value is CustomTemplate,
                        // which marks it as a user template in the shared source.
                        CommonControlItem dataSource = new CommonControlItem()
                        {
                            Text = adSearch.Name,
                            AdSearch = adSearch,
                            Value = ETemplateSearch.CustomTemplate
                        };
                        // A data type with no case below is still read from disk, but its items
                        // are not added anywhere.
                        switch (aDataType)
                        {
                            case EDataType.Plan:
                                // The lambda captures this iteration's dataSource, so each queued
                                // call adds its own template item rather than the last one.
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.PlanSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Group:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.GroupSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Idea:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.IdeaSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Keyword:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.KeywordSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Sublink:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.SublinkSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Phone:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.PhoneSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Windows:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.WindowsSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Guides:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.GuidesSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Lists:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.ListsSearchSource.Add(dataSource); });
                                break;
                            case EDataType.Links:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.LinksSearchSource.Add(dataSource); });
                                break;
                            case EDataType.PCShortSublinks:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.PCShortSublinksSearchSource.Add(dataSource); });
                                break;
                            case EDataType.MobileShortSublinks:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.MobileShortSublinksSearchSource.Add(dataSource); });
                                break;
                            case EDataType.ShortGuides:
                                InvokeHelper.Invoke(Application.Current, () => { CommonDataSource.ShortGuidesSearchSource.Add(dataSource); });
                                break;
                        }
                    }
                }
            }
            catch (Exception exce)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("设置筛选器模板时,发生错误 *_*", exce);
            }

        }

        /// <summary>
        /// Serializes the whole list and replaces the type's file. Nothing is merged with templates
        /// already on disk, so callers must pass every template they want to keep for that type.
        /// </summary>
        public static bool WriteSearchTemplate(List<MAdSearch> datainfo, EDataType type)
        {
            try
            {
                //设置之前先转换数据为json字符串
                string Data = MyJson.SerializeObject(datainfo);

                //存储目录
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
                path = Path.Combine(path, "");
                if (!String.IsNullOrEmpty(DBKey.UserIndex))
                {
                    path = Path.Combine(path, DBKey.UserIndex);
                }
                path = Path.Combine(path, "SearchTemplates");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                path = Path.Combine(path, type.ToString() + ".json");
                // Overwrites any existing file for this type, in the same encoding that
                // ReadSearchTemplate uses.
                File.WriteAllText(path, Data, Encoding.Default);
            }
            catch (Exception exce)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("写入筛选器模板文件时,发生错误 *_*", exce);
            }
            return true;
        }
    }
}
