using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using ProxyConfig;
using HttpResponses;
using Web.Requests;
using pPKME6ccpASPRhOOJI;
using x1PmknMTNYmjXjJsM9;
using Privonex.Startup.Log;
using Privonex.Startup.Common.HttpRequest;
using Privonex.Startup.Common.HttpRequest.Enum;

namespace HttpHelpers
{
    internal class HttpHelper
    {
       
        static HttpHelper()
        {
            System.Net.ServicePointManager.Expect100Continue = true;
           
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new
          RemoteCertificateValidationCallback(ValidateServerCertificate);

        }
        static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return (sslPolicyErrors == SslPolicyErrors.None);
        }


        internal static HttpResponse SendWithRetry(HttpRequestBuilder request, int attempts)
        {      
            for (int attempt = 1; attempt < attempts; attempt++)
            {
                HttpResponse response = SendRequest(request);
                if (response.GetState() == ResponseState.HTTP_SUCCESS || response.GetState() == ResponseState.UnknownError) { return response; }
                System.Threading.Thread.Sleep(2000); //останавливаем поток
            }
            return (SendRequest(request));
        }

        internal static HttpResponse SendRequest(HttpRequestBuilder request)
        {
            if (ServicePointManager.DefaultConnectionLimit < 1000)
                ServicePointManager.DefaultConnectionLimit = ServicePointManager.DefaultConnectionLimit + 500;
            HttpResponse response = new HttpResponse();
            response.SetState(0);
            HttpWebRequest webRequest = null;
            try
            {
               
                webRequest = CreateRequest(request);
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    response.SetCookieContainer(webRequest.CookieContainer);
                    if (webResponse.Cookies.Count > 0) { response.GetCookies().Add(webResponse.Cookies); }
                    response.SetHeaders(webResponse.Headers);
                    response.Location = webResponse.Headers["location"];
                    response.SetFileName(webResponse.Headers.Get("content-type"));
                    response.SetErrorMessage(webResponse.ResponseUri.AbsoluteUri);//Get actual response URI
                    response.SetUrl(ReadResponseBody(request.GetMethod(), webResponse, request.GetEncoding()));
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    response.SetHeaders(ex.Response.Headers);
                    response.SetStatusCode(((HttpWebResponse)ex.Response).StatusCode);
                    response.SetRawResponse(((HttpWebResponse)ex.Response).StatusDescription);
                }
                response.SetUrl(ReadResponseBody(request.GetMethod(), ex.Response, request.GetEncoding()));
                response.SetBody(ex.Message);
                response.SetState((ResponseState)ex.Status);
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + response.GetState() + " The request timed out. URL: " + request.GetUrl() + " ", ex);
            }
            catch (Exception ex)
            {
                response.SetBody(ex.Message);
                response.SetUrl(string.Empty);
                response.SetState(ResponseState.UnknownError);
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + response.GetState() + " The request timed out. URL: " + request.GetUrl() + " ", ex);
            }
            finally
            {
                try
                {
                    if (webRequest != null)
                    {
                        System.Net.ServicePoint sp = webRequest.ServicePoint;
                        string connectionGroup = webRequest.ConnectionGroupName;
                        if (sp != null && sp.CurrentConnections > 10) { sp.CloseConnectionGroup(connectionGroup); }
                        webRequest.Abort();
                        webRequest = null;
                    }
                }
                catch (Exception ex) { if(!request.GetAllowBuffering()) MyLog.Log("ClientSSL-finnaly-",ex); }
                
            }
            return (response);
        }


        internal static HttpResponse DownloadWithRetry(HttpRequestBuilder request, int attempts)
        {
            for (int attempt = 1; attempt < attempts; attempt++)
            {
                HttpResponse response = DownloadBytes(request);
                if (response.GetState() == ResponseState.HTTP_SUCCESS || response.GetState() == ResponseState.UnknownError) { return response; }
                System.Threading.Thread.Sleep(2000); //останавливаем поток
            }
            return (DownloadBytes(request));
        }

        internal static HttpResponse DownloadBytes(HttpRequestBuilder request)
        {
            if (ServicePointManager.DefaultConnectionLimit < 1000)
                ServicePointManager.DefaultConnectionLimit = ServicePointManager.DefaultConnectionLimit + 500;
            HttpResponse response = new HttpResponse();
            response.SetState(0);
            HttpWebRequest webRequest = null;

            try
            {
                webRequest = CreateRequest(request);
                using (HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    response.SetCookieContainer(webRequest.CookieContainer);
                    if (webResponse.Cookies.Count > 0) { response.GetCookies().Add(webResponse.Cookies); }
                    response.SetHeaders(webResponse.Headers);
                    response.Location = webResponse.Headers["location"];
                    response.SetFileName(webResponse.Headers.Get("content-type"));
                    response.SetErrorMessage(webResponse.ResponseUri.AbsoluteUri);//Get actual response URI
                    using(Stream stream = webResponse.GetResponseStream())
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            byte[] buf = new byte[512];
                            int count = 0;
                            while ((count = stream.Read(buf, 0, buf.Length)) > 0)
                            {
                                ms.Write(buf, 0, count);
                            }
                            response.Data = ms.ToArray();
                        }
                    }
                    
                }
            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    response.SetHeaders(ex.Response.Headers);
                    response.SetStatusCode(((HttpWebResponse)ex.Response).StatusCode);
                    response.SetRawResponse(((HttpWebResponse)ex.Response).StatusDescription);
                }
                response.SetUrl(ReadResponseBody(request.GetMethod(), ex.Response, request.GetEncoding()));
                response.SetState((ResponseState)ex.Status);
                response.SetBody(ex.Message);
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + response.GetState() + " The request timed out. URL: " + request.GetUrl() + " RequestLength: " + response.GetUrl(), ex);
            }
            catch (Exception ex)
            {
                response.SetUrl(string.Empty);
                response.SetBody(ex.Message);
                response.SetState(ResponseState.UnknownError);
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + response.GetState() + " The request timed out. URL: " + request.GetUrl() + " ", ex);
            }
            finally
            {
                try
                {
                    if (webRequest != null)
                    {
                        System.Net.ServicePoint sp = webRequest.ServicePoint;
                        string connectionGroup = webRequest.ConnectionGroupName;
                        if (sp != null && sp.CurrentConnections > 10) { sp.CloseConnectionGroup(connectionGroup); }
                        webRequest.Abort();
                        webRequest = null;
                    }
                }
                catch (Exception ex) { if(!request.GetAllowBuffering()) MyLog.Log("ClientSSL-finnaly-",ex); }
                
            }
            return (response);
        }

        internal static HttpResponse SendStreaming(HttpRequestBuilder request, RequestHandler handler)
        {
            if (handler == null)  return (DownloadBytes(request));

            if (ServicePointManager.DefaultConnectionLimit < 1000)
                ServicePointManager.DefaultConnectionLimit = ServicePointManager.DefaultConnectionLimit + 500;

            var HttpResponse = new HttpResponse();
            HttpResponse.SetState(ResponseState.UnknownError);
            HttpWebRequest HttpWebRequest = null;

            bool completed = false;
            RequestHandlerEvent handlerEvent = new RequestHandlerEvent();


            try
            {
                handlerEvent.Stage = RequestEventType.HandlerStage.Begin;
                handler(handlerEvent);


                HttpWebRequest = CreateRequest(request);


                using (HttpWebResponse ersponse = (HttpWebResponse)HttpWebRequest.GetResponse())
                {
                    HttpResponse.SetCookieContainer(HttpWebRequest.CookieContainer);
                    if (ersponse.Cookies.Count > 0) { HttpResponse.GetCookies().Add(ersponse.Cookies); }
            
                    HttpResponse.SetHeaders(ersponse.Headers);
                    HttpResponse.Location = ersponse.Headers["location"];
                    HttpResponse.SetFileName(ersponse.Headers.Get("content-type"));
                    HttpResponse.SetErrorMessage(ersponse.ResponseUri.AbsoluteUri);//Get actual response URI

                    handlerEvent.Stage = RequestEventType.HandlerStage.Receive;
                    handlerEvent.ContentLength = ersponse.ContentLength; // Размер файла  из заголовка
                    using (Stream dataStream = ersponse.GetResponseStream())
                    {
                        byte[] buf = new byte[512];
                        int count = dataStream.Read(buf, 0, 512); //частями по 512 байт
                        handlerEvent.Buffer = buf;
                        handlerEvent.BytesRead = count;
                        handlerEvent.Offset = count;
                        handler(handlerEvent);


                        while (count > 0)
                        {
                            if (request.GetUseDefaultCredentials()) // если запрос отменили
                            {
                                
                                handlerEvent.Stage = RequestEventType.HandlerStage.Abort;
                                handler(handlerEvent);
                                break;

                            }

                            buf = new byte[512];
                            count = dataStream.Read(buf, 0, 512);
                            handlerEvent.Offset = count;
                            handlerEvent.Buffer = buf;
                            handlerEvent.BytesRead = handlerEvent.BytesRead + count;
                            handler(handlerEvent);

                           
                        }
                        completed = true;

                    }
                }

            }
            catch (WebException ex)
            {
                if (ex.Response != null)
                {
                    HttpResponse.SetHeaders(ex.Response.Headers);
                    HttpResponse.SetStatusCode(((HttpWebResponse)ex.Response).StatusCode);
                    HttpResponse.SetRawResponse(((HttpWebResponse)ex.Response).StatusDescription);

                }
                HttpResponse.SetUrl(ReadResponseBody(request.GetMethod(), ex.Response, request.GetEncoding()));
                HttpResponse.SetState((ResponseState)ex.Status);
                HttpResponse.SetBody(ex.Message);
                completed = false;
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + HttpResponse.GetState() + " The request timed out. URL: " + request.GetUrl() + " RequestLength: ", ex);
            }
            catch (Exception ex)
            {

                HttpResponse.SetUrl(string.Empty);
                HttpResponse.SetState(ResponseState.UnknownError);
                HttpResponse.SetBody(ex.Message);
                completed = false;
                if (!request.GetAllowBuffering()) MyLog.Log("# Error " + HttpResponse.GetState() + " The request timed out. URL: " + request.GetUrl() + " ", ex);

            
            }
            finally
            {
                try
                {

                    if (completed)
                    {
                        HttpResponse.SetState(0);
                        handlerEvent.Stage = RequestEventType.HandlerStage.End;
                        handler(handlerEvent);

                    }
                    else
                    {
                        handlerEvent.Stage = RequestEventType.HandlerStage.Error;
                        handler(handlerEvent);
                    }

                    if (HttpWebRequest != null)
                    {
                        System.Net.ServicePoint sp = HttpWebRequest.ServicePoint;
                        string connectionGroup = HttpWebRequest.ConnectionGroupName;
                        if (sp != null && sp.CurrentConnections > 10) { sp.CloseConnectionGroup(connectionGroup); }

                        HttpWebRequest.Abort();
                        HttpWebRequest = null;

                    }

                }
                catch (Exception ex) { if (!request.GetAllowBuffering()) MyLog.Log("ClientSSL-Stream-" + request.GetUrl(), ex); }
             
            }
            return (HttpResponse);
        }


        internal static HttpWebRequest CreateRequest(HttpRequestBuilder request)
        {
            HttpWebRequest Resquest = WebRequest.Create(request.GetUrl()) as HttpWebRequest;
            Resquest.AllowAutoRedirect = request.GetKeepAlive();
            if (request.GetRetryCount() > 0) { Resquest.Timeout = request.GetRetryCount(); }
            Resquest.ProtocolVersion = request.GetHttpVersion();
            Resquest.Method = request.GetMethod().ToString();
            if (string.IsNullOrEmpty(request.GetHost()))
               Resquest.ContentType = "application/x-www-form-urlencoded";
            else
                Resquest.ContentType = request.GetHost();

            //заголовки
            if (request.GetHeaders().Count <= 0) 
                Resquest.Headers.Set("Cache-Control", "no-cache, no-store");
            else
                Resquest.Headers.Add(request.GetHeaders());
           
            Resquest.KeepAlive = request.GetAutoDecompress();

            //браузер
            BrowserProfile UserAgent = request.GetParameters();         
            if (UserAgent != null)
            {
                Resquest.Accept = UserAgent.GetAccept();
                Resquest.UserAgent = UserAgent.GetUserAgent();
            }
            //прокси
            if (ProxyState.ProxyEnabled == false) // убрать прокси
            {
                Resquest.Proxy = null;
            }
            else if ((ProxyState.ProxyEnabled == true) && request.GetProxy() != null)
            {
                Resquest.Proxy = request.GetProxy();
            }

            Resquest.ServicePoint.Expect100Continue = request.GetAllowAutoRedirect();
            Resquest.ServicePoint.ConnectionLimit = int.MaxValue;
            if (!string.IsNullOrEmpty(request.GetBody())) { Resquest.Referer = request.GetBody(); }
            Resquest.CookieContainer = new CookieContainer();
            if (request.GetCookies() != null && request.GetCookies().Count > 0) { Resquest.CookieContainer.Add(request.GetCookies()); }

            //схема шифрования
            if (request.GetPreAuthenticate())
            {
                if (ProxyState.SecurityLevel != 2)
                    ServicePointManager.SecurityProtocol = request.GetSecurityProtocol();
            }

            if (request.Data != null && request.Data.Length != 0)
            {
                Resquest.ContentLength = request.Data.Length;
                using (Stream requestStream = Resquest.GetRequestStream()) { requestStream.Write(request.Data, 0, request.Data.Length); }
            }

            return (Resquest);
        }

        private static string ReadResponseBody(RequestMethod method, WebResponse response, System.Text.Encoding encoding)
        {
            string body = string.Empty;

            if (method == RequestMethod.HEAD) { return string.Empty; }
            if (response == null) return String.Empty;

            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
            {
                body = reader.ReadToEnd();
            }

            return (body);
        }
       
    }
}
