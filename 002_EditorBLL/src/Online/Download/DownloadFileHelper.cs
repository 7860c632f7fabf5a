using System;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Pro.QH360API.Common;

namespace Editor.BLL.Online.Download
{
    /// <summary>
    /// 下载数据文件：file:// 地址按本地文件复制，http(s) 地址按网络下载；边下载边回报已下载字节数
    /// </summary>
    public static class DownloadFileHelper
    {
        private static readonly HttpClient _Http = new HttpClient();

        /// <summary>
        /// 下载文件到 aSavePath；aCheckMd5 为真且给出了 MD5 时校验下载的文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static APIResult DownloadFile(TaskCommand aComm, string aStepName, DownloadFileInfo aFileInfo, string aSavePath, bool aCheckMd5, Action<string, DownloadCallbackInfo> aCallback)
        {
            APIResult _Result = new APIResult();
            try
            {
                Uri _Uri = new Uri(aFileInfo.filePath);
                DownloadCallbackInfo _Info = new DownloadCallbackInfo() { FileInfo = aFileInfo };
                bool _IsCancel = false;
                using (Stream _Source = _Uri.IsFile ? File.OpenRead(_Uri.LocalPath) : _Http.GetStreamAsync(_Uri).GetAwaiter().GetResult())
                using (FileStream _Target = File.Create(aSavePath))
                {
                    byte[] _Buffer = new byte[81920];
                    int _Read;
                    while ((_Read = _Source.Read(_Buffer, 0, _Buffer.Length)) > 0)
                    {
                        if (aComm.IsCancel)
                        {
                            _IsCancel = true;
                            break;
                        }
                        _Target.Write(_Buffer, 0, _Read);
                        _Info.DownloadByteSize += _Read;
                        if (aCallback != null)
                        {
                            aCallback(aStepName, _Info);
                        }
                    }
                }

                if (_IsCancel)
                {
                    _Result.Status = ResultStatus.Failure;
                    _Result.Failures = APIFailureHelper.GetSysFailures("任务已经取消");
                    return _Result;
                }

                if (aCheckMd5 && !string.IsNullOrEmpty(aFileInfo.fileMd5))
                {
                    string _Md5;
                    using (MD5 _Hash = MD5.Create())
                    using (FileStream _File = File.OpenRead(aSavePath))
                    {
                        _Md5 = Convert.ToHexString(_Hash.ComputeHash(_File));
                    }
                    if (!string.Equals(_Md5, aFileInfo.fileMd5, StringComparison.OrdinalIgnoreCase))
                    {
                        _Result.Status = ResultStatus.Failure;
                        _Result.Failures = APIFailureHelper.GetSysFailures("文件校验失败");
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _Result.Status = ResultStatus.Exception;
                _Result.Failures = APIFailureHelper.GetSysFailures(ex.Message);
            }
            return _Result;
        }
    }
}
