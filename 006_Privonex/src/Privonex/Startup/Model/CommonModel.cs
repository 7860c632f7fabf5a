/*
 * Sends an HTTP request to a service and wraps the reply in a typed result. ApiRequest builds its
 * URL from a ParentService's host, service type and method type. Response passes that URL to
 * ResponseNew, which encodes the payload according to the HTTP method, sends it, and deserializes
 * the JSON reply into ApiResult. ApiResult carries Status, Header and Body. Every failure,
 * including exceptions, comes back through SetErro with code 3 rather than being thrown.
 */
using HttpHelpers;
using HttpResponses;
using Privonex.Startup.Common;
using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Common.HttpRequest.Enum;
using Privonex.Startup.Log;
using Privonex.Startup.MyEnum;
using Privonex.Startup.Service;
using System;
using System.Linq;
using System.Text;
using Web.Requests;
using x1PmknMTNYmjXjJsM9;

namespace Privonex.Startup.Model
{
    /// <summary>
    /// 请求
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ApiRequest<T> where T : class,new()
    {
        public string ApiReqUrl { get; private set; }
        public ApiRequest(ParentService aParentService)
        {
            StringBuilder sbReqUrl = new StringBuilder();
            sbReqUrl.Append(aParentService.GetHost());

            // With service soft and method config, the URL is the host followed by
            // "/soft/config/"; the trailing slash lets a GET argument be appended directly.
            sbReqUrl.Append(string.Format("/{0}/{1}/", aParentService.GetServiceType().ToString(),
                aParentService.GetMethodType().ToString()));

            this.ApiReqUrl = sbReqUrl.ToString();
        }
        /// <summary>
        /// The service argument is not read; the URL is used exactly as given.
        /// </summary>
        public ApiRequest(ParentService aParentService, string aReqUrl)
        {
            this.ApiReqUrl = aReqUrl;
        }
        /// <summary>
        /// 自带请求
        /// </summary>
        /// <param name="aPostData"></param>
        /// <returns></returns>
        public ApiResult<T> Response(Object aPostData,RequestMethod aReqmethod = RequestMethod.POST)
        {
            // The method defaults to POST. ConfigService passes GET explicitly.
            return ResponseNew(aPostData, this.ApiReqUrl, aReqmethod);
        }

        #region 核心模块

        /// <summary>
        /// 核心-响应请求
        /// </summary>
        /// <param name="aPostData">请求参数值</param>
        /// <param name="aReqUrl"></param>
        /// <returns></returns>
        private ApiResult<T> ResponseNew(Object aPostData, String aReqUrl, RequestMethod aReqmethod, String apPostDataStr = "")
        {
            ApiResult<T> client = new ApiResult<T>();

            try
            {
                // An empty URL fails at once, before any network work.
                if (String.IsNullOrEmpty(aReqUrl))
                {
                    client.SetErro(EResultStatus.Failure, 3, "请求URL为空.");
                    return client;
                }

                Byte[] postData = null;
                // A non-empty apPostDataStr means aPostData must already be a byte array. A wrong
                // type throws on the cast and ends up in the catch below.
                if (!String.IsNullOrEmpty(apPostDataStr))
                {
                    postData = (Byte[])aPostData;
                }
                else if (aReqmethod == RequestMethod.GET && aPostData != null)
                {
                    // For GET the argument is appended as text with no separator or encoding
                    // added, so "abc" turns ".../soft/config/" into ".../soft/config/abc".
                    aReqUrl = aReqUrl + aPostData.ToString();
                }
                else if (aReqmethod == RequestMethod.POST && aPostData != null)
                {
                    // For POST the object is sent as JSON in UTF-8. With any other method, or null
                    // data, postData stays null.
                    String str = MyJson.SerializeObject(aPostData);
                    postData = Encoding.UTF8.GetBytes(str);
                }

                BrowserProfile profile = new BrowserProfile();
                profile.SetUserAgent("UserAgent");
                profile.SetAccept("Accept");
                profile.SetAcceptLanguage("AcceptLanguage");

                #region request
                HttpRequestBuilder reqCofig = new HttpRequestBuilder(aReqUrl, aReqmethod, profile);
                // The Host value is apPostDataStr when one is given, and otherwise an empty
                // string.
                reqCofig.SetHost(!String.IsNullOrEmpty(apPostDataStr) ? apPostDataStr : "");
                reqCofig.SetPreAuthenticate(true);
                reqCofig.SetHttpVersion(System.Net.HttpVersion.Version11);
                reqCofig.SetSecurityProtocol(System.Net.SecurityProtocolType.Tls | (System.Net.SecurityProtocolType)768 | (System.Net.SecurityProtocolType)3072);
                reqCofig.SetAllowAutoRedirect(true);
                reqCofig.Data = postData;

                #endregion request
                #region response
                // The request is passed with 3 as the retry count; only the final response is
                // examined.
                HttpResponse repItem = HttpHelper.SendWithRetry(reqCofig, 3);

                if (repItem.GetState() == EFromHttpStatusCode.WebOk)
                {
                    // The reply text is taken from GetUrl. An empty value counts as a failure, not
                    // as an empty body.
                    String resStatus = repItem.GetUrl();
                    if (String.IsNullOrEmpty(resStatus))
                    {

                        MyLog.Log("ApiResult<T> Response 核心-响应请求: 请求数据返回null...", null);

                        client.SetErro(EResultStatus.Failure, 3, "请求数据返回null !");
                        return client;
                    }

                    // A body that deserializes to null is reported as a check failure.
                    ApiResult<T> v_client = MyJson.Deserialize<ApiResult<T>>(resStatus);

                    if (v_client == null)
                    {
                        MyLog.Log("ApiResult<T> Response 核心-响应请求:请求数据校验错误.", null);
                        client.SetErro(EResultStatus.Failure, 3, "请求数据校验错误 !");
                        return client;
                    }
                    else
                    {
                        client = v_client;
                        // The server's Header and Body are kept, but every status other than
                        // Success is turned into Failure.
                        if (v_client.Status == EResultStatus.Success)
                        {
                            client.Status = EResultStatus.Success;
                        }
                        else
                        {
                            client.Status = EResultStatus.Failure;
                        }
                        return client;
                    }
                }
                else
                {
                    client.SetErro(EResultStatus.Failure, 3, "Web请求错误 !");
                    return client;
                }

                #endregion response



            }
            catch (Exception ex)
            {
                // The log shows ApiReqUrl, not aReqUrl, so a GET argument appended above does not
                // appear in it.
                MyLog.Log("核心-响应请求: 请求Url:" + this.ApiReqUrl, ex);

                client.SetErro(EResultStatus.Failure, 3, ex.Message);
                return client;
            }
        }
        #endregion

    }

    /// <summary>
    /// 请求结果
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ApiResult<T> where T : class, new()
    {
        /// <summary>
        /// A new result always has a non-null Header and a null Body; Status keeps the enum's
        /// default value until it is set.
        /// </summary>
        public ApiResult()
        {
            Header = new ResutHeader();
            Body = null;
        }
        /// <summary>
        /// 请求状态
        /// </summary>
        public EResultStatus Status { get; set; }
        /// <summary>
        /// 请求返回的头部
        /// </summary>
        public ResutHeader Header { get; set; }
        /// <summary>
        /// 请返回的业务部分
        /// </summary>
        public T Body { get; set; }
        /// <summary>
        /// Only the first failure is read. After SetErro(Failure, 3, "x") this returns "Error:3-x";
        /// with no header or no failures it returns an empty string.
        /// </summary>
        public string GetFirstErroMsg()
        {
            if (this.Header != null
                && this.Header.Falures != null
                && this.Header.Falures.Length > 0)
            {
                return "Error:" + this.Header.Falures[0].Code + "-" + this.Header.Falures[0].Mess;
            }
            return String.Empty;
        }
        /// <summary>
        /// 设置错误
        /// </summary>
        /// <param name="aStatus"></param>
        /// <param name="aCode"></param>
        /// <param name="aMess"></param>
        public void SetErro(EResultStatus aStatus, Int64 aCode, String aMess)
        {
            this.Status = aStatus;
            // A new header replaces any header the server sent, and the message goes into both
            // Desc and a single failure entry.
            this.Header = new ResutHeader();
            this.Header.Status = aStatus;
            this.Header.Desc = aMess;
            this.Header.Falures = new ResutFalure[] { new ResutFalure { Code = aCode, Mess = aMess } };
        }
    }



}
