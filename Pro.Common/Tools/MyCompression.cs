using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;

namespace Pro.Common.Tools
{
    /// <summary>
    /// 解压 zip / gzip 文件
    /// </summary>
    public static class MyCompression
    {
        /// <summary>
        /// 把 zip 文件解压到文件夹（同名文件覆盖）；不支持带密码的压缩包
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnMakeZipFile(string aZipFilePath, string aTargetDir, string aPassword)
        {
            try
            {
                if (!string.IsNullOrEmpty(aPassword))
                {
                    return false;
                }
                ZipFile.ExtractToDirectory(aZipFilePath, aTargetDir, true);
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 把 gzip 文件解压为目标文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool UnMakeGZipFile(string aGZipFilePath, string aTargetFilePath)
        {
            try
            {
                using (FileStream _Source = File.OpenRead(aGZipFilePath))
                using (GZipStream _Zip = new GZipStream(_Source, CompressionMode.Decompress))
                using (FileStream _Target = File.Create(aTargetFilePath))
                {
                    _Zip.CopyTo(_Target);
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                return false;
            }
        }
    }
}
