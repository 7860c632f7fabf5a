/*
 * Wraps Newtonsoft.Json so callers never see its exceptions: any failure is logged together with
 * the input through MyLog and turned into an empty string or null.
 */
using Privonex.Startup.Log;
using System;
using Newtonsoft.Json;

namespace Privonex.Startup.Common
{
    public class MyJson
    {
        public static string SerializeObject(object value)
        {
            try
            {
                // An object whose ToString returns an empty string is treated like null and yields
                // an empty string rather than JSON.
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    return "";
                }

                return JsonConvert.SerializeObject(value);
            }
            catch (Exception ex)
            {
                MyLog.Log("MyJson-SerializeObject=" + value + "&&&", ex);
                return string.Empty;
            }
        }

        public static T Deserialize<T>(string value) where T : class
        {
            T ts;
            try
            {
                // The empty object "{}" yields null, since default(T) is null under the class
                // constraint, rather than an instance with default members.
                if (string.IsNullOrEmpty(value) || value == "{}")
                {
                    return default(T);
                }

                ts = JsonConvert.DeserializeObject<T>(value);
            }
            catch (Exception ex)
            {
                MyLog.Log("MyJson-Deserialize=" + value + "&&&", ex);
                return default(T);
            }
            return ts;
        }
    }
}
