// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Privonex.MainSDK.Config;
using Privonex.MainSDK.Local;
using Privonex.MainSDK.Models;
using Privonex.MainSDK.Models.Soft;

namespace Privonex.MainSDK.Api
{
    /// <summary>
    /// 软件服务：版本配置（问 SdkSettings.SoftServer），关于、软件中心、应用设置（用户文件里的）
    /// </summary>
    public class SoftService : ServiceBase
    {
        /// <summary>
        /// 版本配置：GET {SoftServer}soft/config/{t}，取版本记录的 VersionCode/VersionCodeLast
        /// </summary>
        public Result<Soft_Config> Config(ReqConfig aRequest)
        {
            try
            {
                if (aRequest == null || string.IsNullOrEmpty(aRequest.t))
                {
                    return Result<Soft_Config>.Fail(EResutStatus.Failure, CodeInvalid, "配置名为空");
                }
                string _Text;
                using (HttpClient _Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(10) })
                {
                    _Text = _Client.GetStringAsync(SdkSettings.SoftServer + "soft/config/" + Uri.EscapeDataString(aRequest.t)).GetAwaiter().GetResult();
                }
                using (JsonDocument _Doc = JsonDocument.Parse(_Text))
                {
                    JsonElement _Body;
                    if (!_Doc.RootElement.TryGetProperty("Body", out _Body) || _Body.ValueKind != JsonValueKind.String)
                    {
                        return Result<Soft_Config>.Fail(EResutStatus.Failure, CodeInvalid, "没有该配置：" + aRequest.t);
                    }
                    using (JsonDocument _Record = JsonDocument.Parse(_Body.GetString()))
                    {
                        return Result<Soft_Config>.Ok(new Soft_Config() { vc = ReadText(_Record.RootElement, "VersionCode"), vcl = ReadText(_Record.RootElement, "VersionCodeLast"), url = ReadText(_Record.RootElement, "UpdateUrlPartial") });
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                return Result<Soft_Config>.Fail(EResutStatus.NetError, 0, ex.Message);
            }
            catch (Exception ex)
            {
                SdkLog.Write(ex.ToString());
                return Result<Soft_Config>.Fail(EResutStatus.Error, 0, ex.Message);
            }
        }

        private static string ReadText(JsonElement aRecord, string aName)
        {
            JsonElement _Value;
            if (!aRecord.TryGetProperty(aName, out _Value) || _Value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            return _Value.ValueKind == JsonValueKind.String ? _Value.GetString() : _Value.GetRawText();
        }

        /// <summary>
        /// 关于信息（用户文件 About 下按产品编号）
        /// </summary>
        public Result<List<AboutData>> About(About aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                List<AboutData> _List;
                if (aRequest == null || !aData.About.TryGetValue(aRequest.proid.ToString(), out _List) || _List == null)
                {
                    return Result<List<AboutData>>.Fail(EResutStatus.Failure, CodeInvalid, "没有该产品的关于信息");
                }
                return Result<List<AboutData>>.Ok(_List);
            });
        }

        /// <summary>
        /// 软件中心（用户文件 SoftCenter）
        /// </summary>
        public Result<List<SoftCenterItem>> getSoftCenter(object aRequest)
        {
            return AsUser((aData, aUser) => Result<List<SoftCenterItem>>.Ok(aData.SoftCenter.ToList()));
        }

        /// <summary>
        /// 应用设置（用户文件 AppSettings 下按类别名）
        /// </summary>
        public Result<ResSoftDianjing> AppSettingDianjing(SoftAppSetDJ aRequest)
        {
            return AsUser((aData, aUser) =>
            {
                ResSoftDianjing _Setting;
                if (aRequest == null || !aData.AppSettings.TryGetValue(aRequest.Type.ToString(), out _Setting) || _Setting == null)
                {
                    return Result<ResSoftDianjing>.Fail(EResutStatus.Failure, CodeInvalid, "没有该应用设置");
                }
                return Result<ResSoftDianjing>.Ok(_Setting);
            });
        }
    }
}
