using Newtonsoft.Json;

namespace Editor.Domain.Common
{
    /// <summary>
    /// JSON 文本与对象的转换
    /// </summary>
    public static class JsonHelper
    {
        public static string SerializeObject(object aValue)
        {
            return JsonConvert.SerializeObject(aValue);
        }

        /// <summary>
        /// 空文本得到默认值
        /// </summary>
        public static T Deserialize<T>(string aJson)
        {
            if (string.IsNullOrEmpty(aJson))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(aJson);
        }
    }
}
