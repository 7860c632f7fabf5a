// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): reads and writes the local user file.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Privonex.MainSDK.Config;

namespace Privonex.MainSDK.Local
{
    /// <summary>
    /// 本地用户文件（SdkSettings.UserFile）的读写；每次调用都重新读文件
    /// </summary>
    internal static class LocalStore
    {
        private static readonly object fileLock = new object();

        private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions()
        {
            WriteIndented = true,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// 读文件；文件不存在或读不出时返回 null
        /// </summary>
        public static StoreData Load()
        {
            lock (fileLock)
            {
                string _Path = SdkSettings.UserFile;
                if (!File.Exists(_Path))
                {
                    return null;
                }
                try
                {
                    StoreData _Data = JsonSerializer.Deserialize<StoreData>(File.ReadAllText(_Path, Encoding.UTF8), jsonOptions);
                    return _Data ?? new StoreData();
                }
                catch (Exception ex)
                {
                    SdkLog.Write("读用户文件失败：" + _Path + " " + ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// 读文件、改、写回；文件不存在时不做事并返回 false
        /// </summary>
        public static bool Update(Action<StoreData> aChange)
        {
            lock (fileLock)
            {
                StoreData _Data = Load();
                if (_Data == null)
                {
                    return false;
                }
                aChange(_Data);
                File.WriteAllText(SdkSettings.UserFile, JsonSerializer.Serialize(_Data, jsonOptions), Encoding.UTF8);
                return true;
            }
        }

        /// <summary>
        /// 当前登录用户在文件中的记录；未登录或用户已不在文件中时为 null
        /// </summary>
        public static StoreUser CurrentUser(StoreData aData)
        {
            long _Id = SUser.SUserInfo.UserId;
            if (aData == null || _Id == 0)
            {
                return null;
            }
            return aData.Users.FirstOrDefault(c => c.Id == _Id);
        }

        /// <summary>
        /// 密码的 SHA-256（十六进制小写）
        /// </summary>
        public static string HashPassword(string aPassword)
        {
            byte[] _Hash = SHA256.HashData(Encoding.UTF8.GetBytes(aPassword ?? string.Empty));
            return Convert.ToHexString(_Hash).ToLowerInvariant();
        }
    }
}
