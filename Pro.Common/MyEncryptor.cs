using System;
using System.Security.Cryptography;
using System.Text;

namespace Pro.Common
{
    /// <summary>
    /// 本机保存的字符串的加解密（AES，密钥由本机名与用户名导出，只在同一台机器同一用户下可解）
    /// </summary>
    public class MyEncryptor
    {
        /// <summary>
        /// 本机
        /// </summary>
        public static readonly MyEncryptor Local = new MyEncryptor(Environment.MachineName + "\\" + Environment.UserName);

        private readonly byte[] _Key;

        public MyEncryptor(string aSeed)
        {
            using (SHA256 _Sha = SHA256.Create())
            {
                _Key = _Sha.ComputeHash(Encoding.UTF8.GetBytes(aSeed ?? string.Empty));
            }
        }

        /// <summary>
        /// 加密为 Base64（前 16 字节为初始向量）
        /// </summary>
        public string MyEncryption(string aText)
        {
            using (Aes _Aes = Aes.Create())
            {
                _Aes.Key = _Key;
                _Aes.GenerateIV();
                byte[] _Data = Encoding.UTF8.GetBytes(aText ?? string.Empty);
                byte[] _Cipher = _Aes.EncryptCbc(_Data, _Aes.IV);
                byte[] _All = new byte[_Aes.IV.Length + _Cipher.Length];
                Buffer.BlockCopy(_Aes.IV, 0, _All, 0, _Aes.IV.Length);
                Buffer.BlockCopy(_Cipher, 0, _All, _Aes.IV.Length, _Cipher.Length);
                return Convert.ToBase64String(_All);
            }
        }

        /// <summary>
        /// 解密；不是本机加密的内容为空字符串
        /// </summary>
        public string MyDecryption(string aText)
        {
            try
            {
                byte[] _All = Convert.FromBase64String(aText);
                using (Aes _Aes = Aes.Create())
                {
                    _Aes.Key = _Key;
                    byte[] _IV = new byte[16];
                    Buffer.BlockCopy(_All, 0, _IV, 0, 16);
                    return Encoding.UTF8.GetString(_Aes.DecryptCbc(new ReadOnlySpan<byte>(_All, 16, _All.Length - 16), _IV));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
