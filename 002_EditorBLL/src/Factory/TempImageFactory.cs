/*
 * Downloads a template image from a URL into a folder per DBKey under
 * EditorConfig.TemplateImagePath and caches the local path by URL, so repeated requests reuse the
 * first file; Clear forgets the paths but leaves the files on disk.
 */
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Editor.BLL.Factory
{
    public class TempImageFactory
    {
        private static ConcurrentDictionary<string,string> imageDic=new ConcurrentDictionary<string,string>();
        public static string DownloadImage(DBKey aKey, string imageUrl)
        {
            try
            {
                // The cache is keyed by URL alone, so a call with a different DBKey gets the path
                // under the first key's folder.
                if (imageDic.ContainsKey(imageUrl))
                {
                    return imageDic[imageUrl];
                }
                string tmpPath = Path.Combine(EditorConfig.TemplateImagePath, aKey.Key);
                if (!Directory.Exists(tmpPath))
                {
                    Directory.CreateDirectory(tmpPath);
                }
                var tmpFile = MyTools.NewGuid();
                string tmpFilePath = Path.Combine(tmpPath, tmpFile);


                System.Net.WebClient client = new System.Net.WebClient();
                client.DownloadFile(imageUrl, tmpFilePath);
                client.Dispose();
                // The path is cached only after DownloadFile returns; a failed download is logged,
                // caches nothing and yields an empty string.
                imageDic[imageUrl] = tmpFilePath;
                return tmpFilePath;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("下载图片失败", ex);
                return "";
            }
        }
        public static void Clear()
        {
            imageDic.Clear();
        }
    }
}
