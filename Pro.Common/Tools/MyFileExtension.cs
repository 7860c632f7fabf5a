using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Pro.Common.Tools
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileExtension
    {
        /// <summary>
        /// 无法识别
        /// </summary>
        CustomError,
        Zip,
        Gzip,
        Json,
        /// <summary>
        /// 平台给出的账户待切换文件（账户与预选账户之间切换中）；其格式不明，GetFileExtension 不会识别出它
        /// </summary>
        ExcPendingAccount
    }

    /// <summary>
    /// 按文件头识别文件类型
    /// </summary>
    public static class MyFileExtension
    {
        /// <summary>
        /// zip 以 "PK\x03\x04" 开头，gzip 以 0x1F 0x8B 开头，json 的第一个非空白字符（跳过 UTF-8 BOM）为 { 或 [
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FileExtension GetFileExtension(string aFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
                {
                    return FileExtension.CustomError;
                }

                byte[] _Head = new byte[512];
                int _Length;
                using (FileStream _File = File.OpenRead(aFilePath))
                {
                    _Length = _File.Read(_Head, 0, _Head.Length);
                }

                if (_Length >= 4 && _Head[0] == 0x50 && _Head[1] == 0x4B && _Head[2] == 0x03 && _Head[3] == 0x04)
                {
                    return FileExtension.Zip;
                }
                if (_Length >= 2 && _Head[0] == 0x1F && _Head[1] == 0x8B)
                {
                    return FileExtension.Gzip;
                }

                int _Index = (_Length >= 3 && _Head[0] == 0xEF && _Head[1] == 0xBB && _Head[2] == 0xBF) ? 3 : 0;
                while (_Index < _Length && char.IsWhiteSpace((char)_Head[_Index]))
                {
                    _Index++;
                }
                if (_Index < _Length && (_Head[_Index] == (byte)'{' || _Head[_Index] == (byte)'['))
                {
                    return FileExtension.Json;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
            return FileExtension.CustomError;
        }
    }
}
