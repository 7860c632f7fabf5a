// Stands in for the launcher's update server, an outside server that can't be had here:
// serves the version records (soft/config/{tag}) and the packages from a local folder on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace UpdateServer
{
    /// <summary>
    /// 本地更新服务：GET {url}soft/config/{tag} 读 {folder}/config/{tag}.json，其余 GET 返回 {folder} 下的文件
    /// </summary>
    public class Server : IDisposable
    {
        /// <summary>
        /// 启动程序的 EResultStatus：Success = 0，Failure = 2
        /// </summary>
        private const int StatusSuccess = 0;
        private const int StatusFailure = 2;
        private const string ConfigPath = "soft/config/";
        /// <summary>
        /// 中文与引号按原样写出，不转成 \uXXXX
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly string _Folder;
        private readonly Uri _BaseUri;
        private readonly HttpListener _Listener = new HttpListener();
        private Task _Loop;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aFolder">数据目录（config/*.json 与安装包）</param>
        /// <param name="aUrl">监听地址，只限本机，如 http://127.0.0.1:18080/</param>
        public Server(string aFolder, string aUrl)
        {
            this._Folder = Path.GetFullPath(aFolder);
            this._BaseUri = new Uri(aUrl.EndsWith("/") ? aUrl : aUrl + "/");
            if (!this._BaseUri.IsLoopback || this._BaseUri.Scheme != Uri.UriSchemeHttp)
            {
                throw new ArgumentException("only http on a loopback address is served: " + aUrl, nameof(aUrl));
            }
            this._Listener.Prefixes.Add(this._BaseUri.ToString());
        }

        /// <summary>
        /// 开始监听
        /// </summary>
        public void Start()
        {
            this._Listener.Start();
            this._Loop = Task.Run(this.Serve);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            if (this._Listener.IsListening)
            {
                this._Listener.Stop();
                try { this._Loop?.Wait(); } catch (AggregateException) { }
            }
        }

        public void Dispose()
        {
            this.Stop();
            this._Listener.Close();
        }

        private async Task Serve()
        {
            while (this._Listener.IsListening)
            {
                HttpListenerContext _Context;
                try
                {
                    _Context = await this._Listener.GetContextAsync();
                }
                catch (Exception) when (!this._Listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => this.Handle(_Context));
            }
        }

        private void Handle(HttpListenerContext aContext)
        {
            HttpListenerResponse _Response = aContext.Response;
            try
            {
                // 启动程序把 host 与 "/soft/config/" 直接拼接，地址里可能出现双斜杠
                string _Path = Uri.UnescapeDataString(aContext.Request.Url.AbsolutePath);
                if (_Path.StartsWith(this._BaseUri.AbsolutePath))
                {
                    _Path = _Path.Substring(this._BaseUri.AbsolutePath.Length);
                }
                _Path = _Path.TrimStart('/');

                if (aContext.Request.HttpMethod != "GET")
                {
                    _Response.StatusCode = 405;
                }
                else if (_Path.StartsWith(ConfigPath))
                {
                    byte[] _Json = Encoding.UTF8.GetBytes(this.ConfigReply(_Path.Substring(ConfigPath.Length)));
                    _Response.ContentType = "application/json; charset=utf-8";
                    _Response.ContentLength64 = _Json.Length;
                    _Response.OutputStream.Write(_Json, 0, _Json.Length);
                }
                else
                {
                    string _File = this.LocalPath(_Path);
                    if (_File == null || !File.Exists(_File))
                    {
                        _Response.StatusCode = 404;
                    }
                    else
                    {
                        using (FileStream _Stream = File.OpenRead(_File))
                        {
                            _Response.ContentType = "application/octet-stream";
                            _Response.ContentLength64 = _Stream.Length;
                            _Stream.CopyTo(_Response.OutputStream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{aContext.Request.Url}: {ex.Message}");
                try { _Response.StatusCode = 500; } catch (InvalidOperationException) { }
            }
            finally
            {
                try { _Response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// 版本信息应答：Body 是版本记录 JSON 的字符串；没有该标签时返回 Failure，Body 为 null
        /// </summary>
        private string ConfigReply(string aTag)
        {
            string _File = this.LocalPath(Path.Combine("config", aTag + ".json"));
            JsonObject _Header = new JsonObject
            {
                ["Status"] = StatusSuccess,
                ["Timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                ["Oprs"] = 0,
                ["Oprtime"] = 0,
                ["Succ"] = 0,
                ["Desc"] = "",
                ["Falures"] = null
            };
            JsonObject _Result = new JsonObject { ["Status"] = StatusSuccess, ["Header"] = _Header, ["Body"] = null };

            if (aTag.Length == 0 || _File == null || !File.Exists(_File))
            {
                _Result["Status"] = StatusFailure;
                _Header["Status"] = StatusFailure;
                _Header["Desc"] = "unknown tag: " + aTag;
                return _Result.ToJsonString(JsonOptions);
            }

            JsonObject _Record = JsonNode.Parse(File.ReadAllText(_File)).AsObject();
            if (_Record["UpdateUrlPartial"] is JsonValue _Value && _Value.TryGetValue(out string _Url) && _Url.Length > 0
                && !(Uri.TryCreate(_Url, UriKind.Absolute, out Uri _Abs) && !_Abs.IsFile))
            {
                _Record["UpdateUrlPartial"] = new Uri(this._BaseUri, _Url.TrimStart('/')).ToString();
            }
            _Result["Body"] = _Record.ToJsonString(JsonOptions);
            return _Result.ToJsonString(JsonOptions);
        }

        /// <summary>
        /// 数据目录下的文件路径；越出数据目录时返回 null
        /// </summary>
        private string LocalPath(string aRelative)
        {
            string _Full = Path.GetFullPath(Path.Combine(this._Folder, aRelative));
            return _Full.StartsWith(this._Folder + Path.DirectorySeparatorChar) ? _Full : null;
        }
    }
}
