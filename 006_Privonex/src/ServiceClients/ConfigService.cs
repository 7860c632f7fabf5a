/*
 * Fetches configuration with a GET request. The constructor fixes the host to AppConfig.ServerUrl
 * and the service to soft. RequestConfig selects the config method and appends aUrl to the built
 * URL. Failures come back in the result's Status, not as exceptions.
 */
using AppConstants;
using Privonex.Startup.Common;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Model;
using Privonex.Startup.MyEnum;
using System;

namespace ServiceClients
{
    class ConfigService : Privonex.Startup.Service.ParentService
    {
        internal ConfigService() : base(AppConfig.ServerUrl, EServiceType.soft)
        {
        }

        /// <summary>
        /// 请求静态配置
        /// </summary>
        /// <param name="aUrl"></param>
        /// <returns></returns>
        internal ApiResult<Object> RequestConfig(string aUrl)
        {
            // The method type must be set before ApiRequest is built, because its constructor
            // reads it into the URL immediately.
            SetMethodType(Privonex.Startup.MyEnum.EMethodType.config);
            ApiRequest<Object> apiReq = new ApiRequest<Object>(this);
            return apiReq.Response(aUrl, RequestMethod.GET);
        }
    }
}
