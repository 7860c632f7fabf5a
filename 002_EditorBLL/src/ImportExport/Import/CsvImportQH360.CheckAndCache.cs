using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using CsvHelper;
using Editor.BLL.ImportExport.Export;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Editor.Domain.Common.StringCache;
using Privonex.MainSDK;

namespace Editor.BLL.ImportExport.Import
{
    public partial class CsvImportQH360
    {
        #region 方法

#if QH360_KEYWORD_TOOL
        // 另一产品（关键词工具）的表头与行类型判断：本程序无此导入，也无其 EDataType 成员与 header 字段
        private void CheckCsvFile()
        {
            try
            {
                string filePath = importSelectResult.CsvPath;
                // The encoding must be detected before the first line is read, or the header test
                // below may fail to match the Chinese column names.
                fileEncoding = MyTools.GetFileType(filePath);

                string str = "";
                using (StreamReader sr = new StreamReader(filePath, fileEncoding))
                {
                    // For an empty file ReadLine returns null, so Contains throws. The error is
                    // logged and header keeps its previous value.
                    str = sr.ReadLine();
                }

                // A first line that contains the ID column means the export includes IDs. Any
                // other first line is treated as the plain keyword layout.
                if (str.Contains("关键词ID"))
                {
                    header = "关键词ID";
                }
                else
                {
                    header = "关键词";
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private EDataType GetKeywordLine(CsvReader csvReader)
        {
            EDataType result;
            try
            {
                #region 行数据类型判断
                // The checks run in a fixed order and the first type whose key column is non-empty
                // wins. Several types share the same key column name, so moving a block changes
                // how rows are classified.
                if (headerCache.ContainsKey(EDataType.keyword) && headerCache[EDataType.keyword].ContainsKey("关键词"))
                {
                    var index = headerCache[EDataType.keyword]["关键词"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.keyword;
                    }
                }

                if (headerCache.ContainsKey(EDataType.keywordid) && headerCache[EDataType.keywordid].ContainsKey("关键词"))
                {
                    var index = headerCache[EDataType.keywordid]["关键词"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.keywordid;
                    }
                }

                if (headerCache.ContainsKey(EDataType.price) && headerCache[EDataType.price].ContainsKey("关键词"))
                {
                    var index = headerCache[EDataType.price]["关键词"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.price;
                    }
                }

                if (headerCache.ContainsKey(EDataType.priceid) && headerCache[EDataType.priceid].ContainsKey("价格ID"))
                {
                    var index = headerCache[EDataType.priceid]["价格ID"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.priceid;
                    }
                }

                if (headerCache.ContainsKey(EDataType.content) && headerCache[EDataType.content].ContainsKey("价格ID"))
                {
                    var index = headerCache[EDataType.content]["价格ID"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.content;
                    }
                }

                if (headerCache.ContainsKey(EDataType.contentid) && headerCache[EDataType.contentid].ContainsKey("价格ID"))
                {
                    var index = headerCache[EDataType.contentid]["价格ID"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.contentid;
                    }
                }

                if (headerCache.ContainsKey(EDataType.upfpath) && headerCache[EDataType.upfpath].ContainsKey("关键词"))
                {
                    var index = headerCache[EDataType.upfpath]["关键词"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.upfpath;
                    }
                }

                if (headerCache.ContainsKey(EDataType.upfpathtype) && headerCache[EDataType.upfpathtype].ContainsKey("PC跳转链接"))
                {
                    var index = headerCache[EDataType.upfpathtype]["PC跳转链接"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.upfpathtype;
                    }
                }

                if (headerCache.ContainsKey(EDataType.adschannel) && headerCache[EDataType.adschannel].ContainsKey("投放通路"))
                {
                    var index = headerCache[EDataType.adschannel]["投放通路"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.adschannel;
                    }
                }

                if (headerCache.ContainsKey(EDataType.adendtime) && headerCache[EDataType.adendtime].ContainsKey("展现时间段"))
                {
                    var index = headerCache[EDataType.adendtime]["展现时间段"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.adendtime;
                    }
                }

                if (headerCache.ContainsKey(EDataType.adchannelsplit) && headerCache[EDataType.adchannelsplit].ContainsKey("计费模式"))
                {
                    var index = headerCache[EDataType.adchannelsplit]["计费模式"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.adchannelsplit;
                    }
                }

                if (headerCache.ContainsKey(EDataType.adscreenpath) && headerCache[EDataType.adscreenpath].ContainsKey("创意显示url"))
                {
                    var index = headerCache[EDataType.adscreenpath]["创意显示url"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.adscreenpath;
                    }
                }

                if (headerCache.ContainsKey(EDataType.adpctitle) && headerCache[EDataType.adpctitle].ContainsKey("创意显示url"))
                {
                    var index = headerCache[EDataType.adpctitle]["创意显示url"].Index;
                    if (!string.IsNullOrEmpty(csvReader.GetField<string>(index)))
                    {
                        return EDataType.adpctitle;
                    }
                }

                // No known column held data, so the row has no recognised type.
                result = EDataType.None;

                #endregion
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                result = EDataType.None;
            }
            return result;
        }

#endif

        /// <summary>
        /// 保存错误信息
        /// </summary>
        /// <param name="line">行号</param>
        /// <param name="column">列名</param>
        private ImportErrorModel GetError(int line, string column, string data, string desc)
        {

            // Column, data and description all go through stringCache.GetReference, while the line number
            // is stored as given.
            return (new ImportErrorModel
            {
                Line = line,
                Column = stringCache.GetReference(column),
                Data = stringCache.GetReference(data),
                Desc = stringCache.GetReference(desc)
            });
        }

        private void UrlCheck(ref string url)
        {
            try
            {
                if (!string.IsNullOrEmpty(url) && !url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// A null name is ignored. An existing entry with the same name is overwritten, so the last
        /// plan seen wins.
        /// </summary>
        private void SetPlan(string name, MPlan plan)
        {
            if (name != null)
            {
                lock (planCache)
                {
                    planCache[name] = plan;
                }
            }
        }

        /// <summary>
        /// Returns null when the name is null or not cached.
        /// </summary>
        private MPlan GetPlan(string name)
        {
            MPlan result = null;
            if (name!=null)
            {
                lock (planCache)
                {
                    planCache.TryGetValue(name, out result);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Groups are keyed by plan name, then group name. The same group name under different
        /// plans gives separate entries.
        /// </summary>
        private void SetGroup(string pname, string name, MGroup group)
        {
            if (pname != null && name != null)
            {
                // The lock makes the check-and-create step atomic. Without it, two threads could
                // each create an inner dictionary for the same plan, and one group would be lost.
                lock (groupCache)
                {
                    if (!groupCache.ContainsKey(pname))
                    {
                        groupCache[pname] = new ConcurrentDictionary<string, MGroup>();
                    }
                    groupCache[pname][name] = group;
                }
            }
        }

        private MGroup GetGroup(string pname, string name)
        {
            MGroup result= null;
            // An empty group name returns null even though SetGroup accepts it.
            if (!string.IsNullOrEmpty(name))
            {
                lock (groupCache)
                {
                    if (groupCache.ContainsKey(pname))
                    {
                        groupCache[pname].TryGetValue(name, out result);
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// 缓存对象
        /// </summary>
        /// <param name="package"></param>
        private void SetPackageQueue(ImportPackageModel package)
        {
            if (importQueue != null)
            {
                // Back-pressure. While the queue holds more than EditorConfig.QueueMaxCount
                // packages, the producer polls every millisecond until the consumer drains it
                // below the limit or the task is cancelled. Check and add are separate steps, so
                // concurrent producers can push the count slightly past the limit.
                if (importQueue.Count > EditorConfig.QueueMaxCount)
                {
                    while (true)
                    {
                        if (taskCommand.IsCancel)
                        {
                            break;
                        }

                        if (importQueue.Count <= EditorConfig.QueueMaxCount)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1);
                    }
                }

                // After cancellation a row package is dropped instead of queued; the end marker
                // (null) is still queued, or the worker would wait in Take for ever. If importQueue
                // is null, every package is dropped.
                if (taskCommand.IsCancel && package != null)
                {
                    return;
                }

                importQueue.Add(package);
            }
        }

        /// <summary>
        /// Reader errors are only logged here.
        /// </summary>
        private void ErrorHandler(Exception exception, IReader csvReader)
        {
            ServiceLocator.GetLogParent().Print.Error(exception);
        }

        #endregion 
    }
}
