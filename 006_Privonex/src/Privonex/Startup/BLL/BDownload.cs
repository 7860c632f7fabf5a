/*
 * Downloads one update package over HTTP and unpacks it into the application base directory.
 * Download sends a streaming GET to UpdateConfig.UpdateUrlPartial, and HttpHelper reports each
 * stage to OnRequestEvent. At Begin that handler creates a temp file named after the item's
 * UpdateTag under AppConfig.DataFilePath, then appends received chunks, reports progress, and
 * closes the stream at End or Error. When the response state is success, Download unpacks the temp
 * file over the base directory and deletes it. The fields tempFilePath, fs and progressValue carry
 * state between the handler and Download, so the Begin stage must run before Download checks
 * tempFilePath.
 */
using System;
using Privonex.Startup.Model;
using System.IO;
using Privonex.Startup.Log;
using Privonex.Startup.Common;
using Web.Requests;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Common.HttpRequest;
using HttpHelpers;
using Privonex.Startup.Model.Response;
using AppConstants;
using pPKME6ccpASPRhOOJI;

namespace Privonex.Startup.BLL
{
    public class BDownload
    {
        private string tempFilePath = "";
        private FileStream fs;
        /// <summary>
        /// This is the item being updated; its UpdateTag names the temp file and selects the
        /// shortcut for the default entry.
        /// </summary>
        private ConfigItem configItem;

        private Action<ConfigItem, long, long> DownloadCallback { get; set; }
        private Res_Config UpdateConfig { get; set; }
        /// <summary>
        /// This is the fraction of the content length at which the next progress callback fires; it
        /// starts at 1% and rises by 1% per callback.
        /// </summary>
        private double progressValue = 0.01;

        public BDownload(UpdateModel aUpdateModel, Action<ConfigItem, long, long> aDownloadCallback)
        {
            DownloadCallback = aDownloadCallback;
            configItem = aUpdateModel.LocalConfig;
            UpdateConfig = aUpdateModel.UpdateConfig;
        }

        /// <summary>
        /// 执行下载
        /// </summary>
        public bool Download()
        {
            try
            {
                HttpRequestBuilder request = new HttpRequestBuilder(UpdateConfig.UpdateUrlPartial, RequestMethod.GET);
                if (HttpHelper.SendStreaming(request, new RequestHandler(OnRequestEvent)).GetState() == ResponseState.HTTP_SUCCESS)
                {
                    // For the entry whose UpdateTag matches AppConfig.DefaultConfig, success
                    // returns straight after the download, skipping the existence check, unpacking
                    // and deletion, so the file stays under DataFilePath.
                    if (configItem.UpdateTag == AppConfig.DefaultConfig.UpdateTag)
                    {
                        return true;
                    }
                    //校验临时目录下的文件
                    if (string.IsNullOrEmpty(tempFilePath) || !File.Exists(tempFilePath))
                    {
                        MyLog.Log("下载的文件不存在");
                        return false;
                    }

                    //解压文件到应用程序根目录下
                    try
                    {
                        // The package is extracted over the application base directory itself.
                        bool b = FolderCompression.UncompressFile(AppDomain.CurrentDomain.BaseDirectory, tempFilePath, true);
                        if (!b)
                        {
                            MyLog.Log("解压下载的文件失败");
                            return false;
                        }
                        //解压后删除临时目录下的文件
                        try
                        {
                            // A failed delete is only logged, because the files are already
                            // unpacked, and the download still returns true.
                            File.Delete(tempFilePath);
                        }
                        catch (Exception ex)
                        {
                            MyLog.Log("解压文件完成，删除临时文件失败", ex);
                        }
                    }
                    catch (Exception ex)
                    {
                        MyLog.Log("解压下载的文件失败", ex);
                        return false;
                    }

                    return true;
                }
                else
                {
                    if (request.GetUseDefaultCredentials())
                    {
                        MyLog.Log("下载文件网络请求超时");
                    }
                    else
                    {
                        MyLog.Log("下载文件出错");
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                MyLog.Log("执行文件下载出错", ex);
                return false;
            }
        }

        private void OnRequestEvent(RequestHandlerEvent e)
        {
            try
            {
                if (e.Stage == RequestEventType.HandlerStage.Begin)
                {
                    if (!Directory.Exists(AppConfig.DataFilePath))
                    {
                        Directory.CreateDirectory(AppConfig.DataFilePath);
                    }

                    // The file name is the bare UpdateTag, and FileMode.Create truncates any
                    // earlier file with that name, so a repeated download starts from an empty
                    // file.
                    tempFilePath = Path.Combine(AppConfig.DataFilePath, configItem.UpdateTag);
                    fs = new FileStream(tempFilePath, FileMode.Create);
                }
                else if (e.Stage == RequestEventType.HandlerStage.Receive)
                {
                    // This writes e.Offset bytes from the start of e.Buffer, so it relies on the
                    // helper putting the chunk length in Offset.
                    fs.Write(e.Buffer, 0, e.Offset);

                    //文件下载进度回调，每下载完成up大小的1%出发回调一次
                    if (e.BytesRead <= e.ContentLength && DownloadCallback != null && e.BytesRead >= (progressValue * e.ContentLength))
                    {
                        DownloadCallback.Invoke(configItem, e.BytesRead, e.ContentLength);
                        progressValue += 0.01;
                    }
                }
                else if (e.Stage == RequestEventType.HandlerStage.End)
                {
                    if (DownloadCallback != null)
                    {
                        // The final callback fires at End whenever a callback is set, whatever the
                        // threshold, so the caller sees the last byte count.
                        DownloadCallback.Invoke(configItem, e.BytesRead, e.ContentLength);
                    }
                    fs.Close();
                    fs.Dispose();
                }
                else if (e.Stage == RequestEventType.HandlerStage.Error)
                {
                    // The partly written temp file is closed but left on disk.
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged, so a failed write does not stop the request;
                // Download learns of it only through the response state or its later file checks.
                MyLog.Log("文件请求回调事件执行出错", ex);
            }
        }
    }
}
