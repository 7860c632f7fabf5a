using System;
using System.Text.Json;
using Pro.Common.Log;

namespace Pro.Common
{
    /// <summary>
    /// JSON 序列化
    /// </summary>
    public class MyJson
    {
        private static readonly MyLogParent _Log = new MyLogParent(MyLogParent.DefaultLogLevel, "Pro.Common");

        /// <summary>
        /// 序列化，失败时返回空串
        /// </summary>
        public static string SerializeObject(object aValue)
        {
            try
            {
                return aValue == null ? "" : JsonSerializer.Serialize(aValue);
            }
            catch (Exception ex)
            {
                _Log.Print.Error("MyJson-SerializeObject", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 反序列化，失败时返回 null
        /// </summary>
        public static T Deserialize<T>(string aValue) where T : class
        {
            try
            {
                return string.IsNullOrEmpty(aValue) ? null : JsonSerializer.Deserialize<T>(aValue);
            }
            catch (Exception ex)
            {
                _Log.Print.Error("MyJson-Deserialize", ex);
                return null;
            }
        }
    }
}
