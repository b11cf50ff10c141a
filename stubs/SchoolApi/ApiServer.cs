// 学校 Web API 与文件服务器的替身（stand-in）：HttpListener 服务、路由、请求与应答。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchoolApi
{
    /// <summary>
    /// 一个 API 区域的路由（Routes/*.cs 各一个），服务启动时自动注册
    /// </summary>
    public interface IRoutes
    {
        void Register(ApiServer api);
    }

    /// <summary>
    /// ResponseStatusCode 的取值
    /// </summary>
    public static class Status
    {
        public const int Success = 1;
        public const int ParamError = 2;
        public const int TokenOld = 4;
    }

    /// <summary>
    /// {ResponseStatus, ErrorMessage, Data}，即 HttpResponseModel
    /// </summary>
    public class ApiReply
    {
        public int ResponseStatus { get; set; }
        public string ErrorMessage { get; set; }
        public object Data { get; set; }

        public static ApiReply Ok(object data)
        {
            return new ApiReply { ResponseStatus = Status.Success, Data = data };
        }

        public static ApiReply Fail(int status, string message)
        {
            return new ApiReply { ResponseStatus = status, ErrorMessage = message };
        }
    }

    /// <summary>
    /// 一次请求：查询参数与表单参数、JSON 正文、上传的文件内容、令牌所属用户
    /// </summary>
    public class ApiRequest
    {
        public Dictionary<string, string> Parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body = string.Empty;
        public byte[] FileBytes;
        public string UserId;

        public string this[string name]
        {
            get { string v; return Parameters.TryGetValue(name, out v) ? v : null; }
        }

        public int Int(string name)
        {
            int v;
            int.TryParse(this[name], out v);
            return v;
        }

        /// <summary>
        /// startNum、endNum（从 1 起的闭区间）所指的一页
        /// </summary>
        public IEnumerable<T> Page<T>(IEnumerable<T> list)
        {
            return list.Skip(Int("startNum") - 1).Take(Int("endNum") - Int("startNum") + 1);
        }

        public JObject Json()
        {
            return string.IsNullOrWhiteSpace(Body) ? new JObject() : JObject.Parse(Body);
        }

        internal static ApiRequest Read(HttpListenerRequest request)
        {
            var r = new ApiRequest();
            r.AddQuery(request.Url.Query.TrimStart('?'));
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = request.ContentType ?? string.Empty;
            if (type.StartsWith("multipart/form-data"))
                r.FileBytes = FirstPart(body, "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"'));
            else if (type.StartsWith("application/x-www-form-urlencoded"))
                r.AddQuery(Encoding.UTF8.GetString(body));
            else
                r.Body = Encoding.UTF8.GetString(body);
            return r;
        }

        void AddQuery(string query)
        {
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split(new[] { '=' }, 2);
                Parameters[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : string.Empty;
            }
        }

        static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        /// <summary>
        /// multipart 正文中第一段的内容（分片上传只带一个文件）
        /// </summary>
        static byte[] FirstPart(byte[] body, string boundary)
        {
            int start = IndexOf(body, Encoding.ASCII.GetBytes(boundary), 0);
            int dataStart = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start) + 4;
            int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n" + boundary), dataStart);
            if (start < 0 || dataStart < 4 || end < 0) return null;
            var data = new byte[end - dataStart];
            Array.Copy(body, dataStart, data, 0, data.Length);
            return data;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(from, 0); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// 学校 Web API、软件 API 与文件服务器合一的服务：/api/区域/动作 交给路由，其余 GET 读取已上传的文件
    /// </summary>
    public class ApiServer
    {
        readonly Dictionary<string, Func<ApiRequest, ApiReply>> routes = new Dictionary<string, Func<ApiRequest, ApiReply>>(StringComparer.OrdinalIgnoreCase);
        HttpListener listener;

        public Store Store { get; private set; }
        public string BaseAddress { get; private set; }

        public ApiServer(Settings settings)
        {
            Store = new Store(settings);
            foreach (var type in typeof(ApiServer).Assembly.GetTypes().Where(t => typeof(IRoutes).IsAssignableFrom(t) && t.IsClass))
            {
                ((IRoutes)Activator.CreateInstance(type)).Register(this);
            }
        }

        public void Add(string route, Func<ApiRequest, ApiReply> handler)
        {
            routes[route] = handler;
        }

        /// <summary>
        /// 开始监听（端口为 0 时取一个空闲端口），返回基地址，如 http://127.0.0.1:8090
        /// </summary>
        public string Start()
        {
            int port = Store.Settings.Port;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = string.Format("http://{0}:{1}", Store.Settings.Address, port);
            Store.BaseUrl = BaseAddress;
            listener = new HttpListener();
            listener.Prefixes.Add(BaseAddress + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
            return BaseAddress;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                var parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                // 签名请求的 /{appId}/{sign}/{ticks} 尾部在前三段之后，去掉
                Func<ApiRequest, ApiReply> handler;
                if (parts.Length >= 3 && parts[0] == "api" && routes.TryGetValue("/" + string.Join("/", parts, 0, 3), out handler))
                {
                    var request = ApiRequest.Read(context.Request);
                    ApiReply reply;
                    lock (Store)
                    {
                        reply = CheckToken(context.Request.Headers["auth"], request) ?? handler(request);
                    }
                    Send(response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply)));
                    return;
                }
                MemoryStream file = null;
                lock (Store)
                {
                    if (context.Request.HttpMethod == "GET") Store.Files.TryGetValue(path, out file);
                }
                if (file != null)
                    Send(response, 200, "application/octet-stream", file.ToArray());
                else
                {
                    Console.WriteLine("404 {0} {1}", context.Request.HttpMethod, path);
                    Send(response, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Send(response, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
            }
        }

        /// <summary>
        /// JWT：带 auth 头的请求须持有本服务签发且未过期的令牌
        /// </summary>
        ApiReply CheckToken(string token, ApiRequest request)
        {
            if (token == null) return null;
            Token t;
            if (!Store.Tokens.TryGetValue(token, out t)) return ApiReply.Fail(Status.ParamError, "令牌无效");
            if (t.Expires < DateTime.UtcNow) return ApiReply.Fail(Status.TokenOld, "令牌已过期");
            request.UserId = t.UserId;
            return null;
        }

        static void Send(HttpListenerResponse response, int status, string type, byte[] data)
        {
            try
            {
                response.StatusCode = status;
                response.ContentType = type;
                response.ContentLength64 = data.Length;
                response.OutputStream.Write(data, 0, data.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
