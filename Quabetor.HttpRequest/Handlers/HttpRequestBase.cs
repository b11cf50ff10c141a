/*
 * Builds and sends HTTP requests to a configured API site with RestSharp, in three authentication
 * modes: none, a signed URL, and a JWT sent in an "auth" header. A subclass sets Route and fills
 * Parameters through AddParameter, then calls one of the Get/Post methods. Each method builds a
 * fresh RestClient and request, parses an HTTP 200 body into HttpResponseModel, and otherwise
 * returns or passes null. Signed URLs come from GetSignUrl, which puts Parameters into the query
 * string and hashes it with the shared APPID and SECRETKEY. JWT calls that get a TOKENTOOLD status
 * refresh the shared ConfigBase.JWTToken through GetNewTokenHandler and retry once, and every send
 * is appended to output.txt by Output under a static write lock.
 */
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Handlers;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 强化版根URL util
    /// </summary>
    public class HttpRequestBase
    {
        //接口基路径
        internal string Route = string.Empty;
        /// <summary>
        /// Static and shared by every instance. Both values enter GetSignUrl: the app id also
        /// becomes the first extra path segment of signed URLs, and the secret key, lowercased, is
        /// the prefix of the hashed string.
        /// </summary>
        public static readonly string APPID = "YOUR_APP_ID";
        public static readonly string SECRETKEY = "YOUR_SECRET_KEY";

        private static readonly Encoding DefaultEncoding = Encoding.UTF8;

        //时间相关
        public static long TimeTicks = 0;

        /// <summary>
        /// Base address for every RestClient. It is static, so all instances share it, and it is
        /// reassigned from configuration whenever any HttpRequestHandler is constructed.
        /// </summary>
        public static string ApiWebSite = string.Empty;

        //接口参数
        internal Dictionary<string, string> Parameters;

        /// <summary>
        /// Creates the dictionary on first use, so Parameters stays null for handlers that add
        /// nothing. Dictionary.Add throws on a repeated or null key, so each key can be added once
        /// per instance.
        /// </summary>
        internal void AddParameter(string key, string value)
        {
            if (Parameters == null)
            {
                Parameters = new Dictionary<string, string>();
            }
            Parameters.Add(key, value);
        }

        /// <summary>
        /// 带签名验证URL
        /// </summary>
        /// <returns></returns>
        private string GetSignUrl()
        {
            // The placeholders {0}, {1} and {2} are filled later with the app id, the signature
            // and the client tick count, as three extra path segments after Route.
            string Url = Route + "/{0}/{1}/{2}";
            // Values are URL-encoded, which turns braces in them into percent escapes, so they
            // cannot act as format placeholders in the string.Format calls below; keys are
            // inserted as given.
            string queryString = DictionaryToString(Parameters);
            // With no parameters the URL ends at the third placeholder and has no '?'.
            if (!string.IsNullOrEmpty(queryString))
            {
                Url = string.Format("{0}?{1}",Url, queryString);
            }
            ///签名认证
            //当前客户端时间
            var clientTimeTick = DateTime.UtcNow.Ticks + TimeTicks;
            // Client time is DateTime.UtcNow.Ticks (100-ns units) plus the shared TimeTicks
            // offset. The signing string is the URL with an empty signature slot, stripped of
            // slashes, backslashes and spaces and lowercased; e.g. Route /api/a, app id ab, tick 5
            // and query x=1 give /api/a/ab//5?x=1 and then "apiaab5?x=1".
            string siginStr = string.Format(Url, APPID, string.Empty, clientTimeTick).Replace("/", string.Empty).Replace("\\", string.Empty).Replace(" ", string.Empty).ToLower();
            // The signature is MD5EncryptHelper.Encry applied to the lowercased secret key
            // followed by that signing string, with the result lowercased.
            string authorization = MD5EncryptHelper.Encry(SECRETKEY.ToLower() + siginStr).ToLower();
            // The sent URL keeps the original case and slashes and puts the app id, the signature
            // and the same tick value into the three segments, e.g. /api/a/ab/<signature>/5?x=1.
            return string.Format(Url, APPID, authorization, clientTimeTick);
        }

        /// <summary>
        /// 字典转字符串
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        private string DictionaryToString(Dictionary<string, string> dic)
        {
            StringBuilder str = new StringBuilder();
            // Joins entries as key=value pairs in the dictionary's enumeration order; the same
            // string is both sent and signed, so the order agrees between them. A null or empty
            // dictionary gives an empty string, and a null value gives "key=" because
            // UrlEncode(null) returns null.
            if (dic != null && dic.Count > 0)
            {
                int index = 0;
                foreach (var key in dic.Keys)
                {
                    // Only the first pair is written without the leading '&'; index counts the
                    // pairs already written.
                    if (index > 0)
                    {
                        str.AppendFormat("&{0}={1}", key, System.Web.HttpUtility.UrlEncode(dic[key]));
                    }
                    else
                    {
                        str.AppendFormat("{0}={1}", key, System.Web.HttpUtility.UrlEncode(dic[key]));
                    }
                    index++;
                }
            }
            return str.ToString();
        }

        #region 无任何认证
        /// <summary>
        /// 无任何认证 GET
        /// </summary>
        /// <returns></returns>
        public HttpResponseModel Get()
        {
            // Returns null when the status is not 200 or when sending or parsing throws; the
            // exception is only logged.
            HttpResponseModel model = null;
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.GET);
            try
            {
                // Parameters are added as RestSharp GetOrPost parameters, which a GET sends in the
                // query string; nothing is signed on this path.
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                IRestResponse response = client.Execute(request);
                // Logged with mode 0 once Execute has returned.
                Output(client, request, 0);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    // Data is replaced with an empty string, so a non-null result from a GET
                    // method here never carries a null Data.
                    if (model.Data == null)
                    {
                        model.Data = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }

        /// <summary>
        /// 无任何验证 GET 异步
        /// </summary>
        /// <param name="callback"></param>
        public void GetAsync(Action<HttpResponseModel> callback)
        {
            // Builds the same request as Get, but ExecuteAsync returns at once and the lambda runs
            // when the response arrives; the callback receives null for any status other than 200.
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.GET);
            // This try covers only building and dispatching the request; an exception thrown
            // inside the response lambda, including one from callback, is not caught here.
            try
            {
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                client.ExecuteAsync<HttpResponseModel>(request, response =>
                {
                    HttpResponseModel model = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                        if (model.Data == null)
                        {
                            model.Data = string.Empty;
                        }
                    }
                    if (callback != null)
                    {
                        callback(model);
                    }
                });
                // Logged right after dispatch, so the entry may be written before the response
                // arrives.
                Output(client, request, 0);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion

        #region 签名(Sign)认证
        /// <summary>
        /// 签名(Sign)认证 GET
        /// </summary>
        /// <returns></returns>
        public HttpResponseModel GetWithSign()
        {
            HttpResponseModel model = null;
            // Parameters travel inside the signed URL's query string, so they are not added to the
            // request again. A fresh tick is taken on each call, so each call produces a different
            // URL and signature.
            string url = GetSignUrl();
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(url, Method.GET);
            try
            {
                IRestResponse response = client.Execute(request);
                // Mode 1 marks the entry as Sign-authenticated in output.txt.
                Output(client, request, 1);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    if (model.Data == null)
                    {
                        model.Data = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }
        /// <summary>
        /// 签名(Sign)认证 POST
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public HttpResponseModel PostWithSign(object obj)
        {
            HttpResponseModel model = null;
            string url = GetSignUrl();
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(url, Method.POST);
            try
            {
                // A null obj sends the POST with no body; otherwise obj is serialized to JSON and
                // sent as the body with content type application/json.
                if (obj != null)
                {
                    string stringToPost = JsonHelper.ToJson(obj);
                    request.AddParameter("application/json", stringToPost, ParameterType.RequestBody);
                }
                IRestResponse response = client.Execute(request);
                Output(client, request, 1);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Unlike the GET methods, Data is left as deserialized and may be null.
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }
        /// <summary>
        /// 签名(Sign)认证 GET异步
        /// </summary>
        /// <param name="callback"></param>
        public void GetWithSignAsync(Action<HttpResponseModel> callback)
        {
            // The URL, and with it the timestamp and signature, is fixed here before dispatch.
            string url = GetSignUrl();
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(url, Method.GET);
            try
            {
                client.ExecuteAsync<HttpResponseModel>(request, response =>
                {
                    HttpResponseModel model = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                        if (model.Data == null)
                        {
                            model.Data = string.Empty;
                        }
                    }
                    if (callback != null)
                    {
                        callback(model);
                    }
                });
                Output(client, request, 1);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// 签名(Sign)认证 POST异步
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="callback"></param>
        public void PostWithSignAsync(object obj, Action<HttpResponseModel> callback)
        {
            string url = GetSignUrl();
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(url, Method.POST);
            try
            {
                if (obj != null)
                {
                    string stringToPost = JsonHelper.ToJson(obj);
                    request.AddParameter("application/json", stringToPost, ParameterType.RequestBody);
                }
                // The callback gets the parsed model on 200, with Data left as deserialized, or
                // null otherwise.
                client.ExecuteAsync<HttpResponseModel>(request, response =>
                {
                    HttpResponseModel model = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    }
                    if (callback != null)
                    {
                        callback(model);
                    }
                });
                Output(client, request, 1);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion

        #region JWT验证
        /// <summary>
        /// JWT验证 GET
        /// </summary>
        /// <returns></returns>
        public HttpResponseModel GetWithJWT()
        {
            HttpResponseModel model = null;
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.GET);
            // The token is read from the shared ConfigBase.JWTToken when the request is built.
            request.AddHeader("auth", ConfigBase.JWTToken);
            try
            {
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                IRestResponse response = client.Execute(request);
                Output(client, request, 2);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    // A 200 response whose ResponseStatus is TOKENTOOLD triggers one
                    // refresh-and-retry through ReGet. The retried result is not checked for
                    // TOKENTOOLD again, and it is null if the refresh or the retry fails.
                    if (model.ResponseStatus == (int)ResponseStatusCode.TOKENTOOLD)
                    {
                        //说明数据过期，获取请求必须重新获取令牌
                        model = ReGet();
                    }
                    // The null check is needed because ReGet may return null.
                    if (model != null && model.Data == null)
                    {
                        model.Data = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }
        /// <summary>
        /// JWT验证 POST
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public HttpResponseModel PostWithJWT(object obj)
        {
            HttpResponseModel model = null;
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.POST);
            request.AddHeader("auth", ConfigBase.JWTToken);
            try
            {
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                if (obj != null)
                {
                    string stringToPost = JsonHelper.ToJson(obj);
                    request.AddParameter("application/json", stringToPost, ParameterType.RequestBody);
                }
                IRestResponse response = client.Execute(request);
                Output(client, request, 2);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    // Uses the same single retry as GetWithJWT, resending obj through RePost with
                    // this instance's Route and Parameters.
                    if (model.ResponseStatus == (int)ResponseStatusCode.TOKENTOOLD)
                    {
                        //说明数据过期，获取请求必须重新获取令牌
                        model = RePost(obj);
                    }
                    if (model != null && model.Data == null)
                    {
                        model.Data = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }
        /// <summary>
        /// JWT验证 GET异步
        /// </summary>
        /// <param name="callback"></param>
        public void GetWithJWTAsync(Action<HttpResponseModel> callback)
        {
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.GET);
            try
            {
                request.AddHeader("auth", ConfigBase.JWTToken);
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                client.ExecuteAsync<HttpResponseModel>(request, response =>
                {
                    HttpResponseModel model = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                        // ReGet runs synchronously inside the response lambda, so the callback
                        // waits for the token refresh and the second request.
                        if (model.ResponseStatus == (int)ResponseStatusCode.TOKENTOOLD)
                        {
                            //说明数据过期，获取请求必须重新获取令牌
                            model = ReGet();
                        }
                        if (model != null && model.Data == null)
                        {
                            model.Data = string.Empty;
                        }
                    }
                    if (callback != null)
                    {
                        callback(model);
                    }
                });
                Output(client, request, 2);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        /// <summary>
        /// JWT验证 POST异步
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="callback"></param>
        public void PostWithJWTAsync(object obj, Action<HttpResponseModel> callback)
        {
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(Route, Method.POST);
            try
            {
                request.AddHeader("auth", ConfigBase.JWTToken);
                if (Parameters != null)
                {
                    foreach (var item in Parameters)
                    {
                        request.AddParameter(item.Key, item.Value);
                    }
                }
                if (obj != null)
                {
                    string stringToPost = JsonHelper.ToJson(obj);
                    request.AddParameter("application/json", stringToPost, ParameterType.RequestBody);
                }
                client.ExecuteAsync<HttpResponseModel>(request, response =>
                {
                    HttpResponseModel model = null;
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                        // RePost likewise blocks the response lambda until the retried POST
                        // completes.
                        if (model.ResponseStatus == (int)ResponseStatusCode.TOKENTOOLD)
                        {
                            //说明数据过期，获取请求必须重新获取令牌
                            model = RePost(obj);
                        }
                        if (model != null && model.Data == null)
                        {
                            model.Data = string.Empty;
                        }
                    }
                    if (callback != null)
                    {
                        callback(model);
                    }
                });
                Output(client, request, 2);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }
        #endregion

        /// <summary>
        /// 文件POST请求 根据文件字节数组生成请求时要发送的参数
        /// </summary>
        /// <param name="chunk">文件字节数组</param>
        /// <param name="saveName">文件名</param>
        /// <returns></returns>
        public HttpResponseModel PostFile(byte[] chunk, string saveName)
        {
            HttpResponseModel model = null;
            // Signed like PostWithSign, so any Parameters ride in the query string of the URL.
            string url = GetSignUrl();
            var client = new RestClient(ApiWebSite);
            IRestRequest request = new RestRequest(url, Method.POST);
            try
            {
                // The bytes go as a file part whose field name and file name are both saveName,
                // typed application/x-gzip; a null chunk posts only the signed URL.
                if (chunk != null)
                {
                    request.AddFileBytes(saveName, chunk, saveName, "application/x-gzip");
                }
                IRestResponse response = client.Execute(request);
                Output(client, request, 1);
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return model;
        }

        /// <summary>
        /// 重新获取签发token
        /// </summary>
        private HttpResponseModel ReGet()
        {
            HttpResponseModel model = null;
            // GetNewTokenHandler signs its request instead of sending a JWT, so the refresh cannot
            // itself return TOKENTOOLD into this path and recurse. Constructing it also reassigns
            // the static ApiWebSite from configuration.
            GetNewTokenHandler handler = new GetNewTokenHandler(ConfigBase.UserId);
            HttpResponseModel responseToken = handler.GetWithSign();
            if (responseToken != null && responseToken.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                // The new token replaces the shared ConfigBase.JWTToken for every later JWT
                // request, not only this retry.
                ConfigBase.JWTToken = responseToken.Data.ToString();
                try
                {
                    // The retry repeats this instance's Route and Parameters with the new header
                    // and logs in mode 2. It returns the parsed model on 200 and leaves
                    // normalizing Data to the caller.
                    var client = new RestClient(ApiWebSite);
                    IRestRequest request = new RestRequest(Route, Method.GET);
                    request.AddHeader("auth", ConfigBase.JWTToken);
                    if (Parameters != null)
                    {
                        foreach (var item in Parameters)
                        {
                            request.AddParameter(item.Key, item.Value);
                        }
                    }
                    IRestResponse response = client.Execute(request);
                    Output(client, request, 2);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            return model;
        }

        /// <summary>
        /// 重新获取签发token
        /// </summary>
        private HttpResponseModel RePost(object obj)
        {
            HttpResponseModel model = null;
            GetNewTokenHandler handler = new GetNewTokenHandler(ConfigBase.UserId);
            // Performs the same token refresh as ReGet, then rebuilds the POST with obj serialized
            // again as the JSON body.
            HttpResponseModel responseToken = handler.GetWithSign();
            if (responseToken != null && responseToken.ResponseStatus == (int)ResponseStatusCode.Success)
            {
                ConfigBase.JWTToken = responseToken.Data.ToString();
                try
                {
                    var client = new RestClient(ApiWebSite);
                    IRestRequest request = new RestRequest(Route, Method.POST);
                    request.AddHeader("auth", ConfigBase.JWTToken);
                    if (Parameters != null)
                    {
                        foreach (var item in Parameters)
                        {
                            request.AddParameter(item.Key, item.Value);
                        }
                    }
                    if (obj != null)
                    {
                        string stringToPost = JsonHelper.ToJson(obj);
                        request.AddParameter("application/json", stringToPost, ParameterType.RequestBody);
                    }
                    IRestResponse response = client.Execute(request);
                    Output(client, request, 2);
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        model = JsonHelper.ToObject<HttpResponseModel>(response.Content);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            }
            return model;
        }

        #region 日志记录
        /// <summary>
        /// Static, so one lock serializes log writes from all instances and threads, including sync
        /// calls and async dispatches; each entry is appended whole.
        /// </summary>
        private readonly static System.Threading.ReaderWriterLockSlim LogWriteLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 输出请求 记录访问内容
        /// </summary>
        /// <param name="client"></param>
        /// <param name="request"></param>
        /// <param name="signOrJwt">0：无验证 1：Sign签名验证 2：JWT签发令牌</param>
        private void Output(RestClient client, IRestRequest request, int signOrJwt)
        {
            try
            {
                // The lock is released in finally, so a failing path lookup or write still frees
                // it.
                LogWriteLock.EnterWriteLock();
                // output.txt sits in the same directory as the file named by
                // ConfigBase.AppUserInfoIniFilePath.
                string logPath = Path.Combine(Path.GetDirectoryName(ConfigBase.AppUserInfoIniFilePath), "output.txt");
                DateTime now = DateTime.Now;
                string msg = string.Format("请求时间：{0} {1}.{2}\r\n", now.ToLongDateString(), now.ToLongTimeString(), now.Millisecond.ToString());
                msg += string.Format("请求API：{0}{1}\r\n", client.BaseUrl, request.Resource);
                msg += string.Format("请求Method：{0}\r\n", request.Method);
                // Mode 1 prints Sign and mode 0 prints no authentication; any other value, such as
                // the 2 used by the JWT calls, prints Jwt.
                msg += string.Format("验证方式：{0}\r\n", signOrJwt == 1 ? "Sign认证" : (signOrJwt == 0 ? "无验证" : "Jwt认证"));
                if (request.Parameters != null && request.Parameters.Count > 0)
                {
                    // Only the first body parameter is logged, with its value as sent.
                    if (request.Parameters.Any(p => p.Type == ParameterType.RequestBody))
                    {
                        RestSharp.Parameter bodyPara = request.Parameters.FirstOrDefault(p => p.Type == ParameterType.RequestBody);
                        msg += string.Format("请求Body：{0}\r\n", bodyPara.Value);
                    }
                    // GetOrPost parameters are the ones copied from Parameters. Signed requests
                    // carry theirs in the URL, which is already logged through request.Resource.
                    List<Parameter> paras = request.Parameters.Where(p => p.Type == ParameterType.GetOrPost).ToList();
                    if (paras != null && paras.Count > 0)
                    {
                        msg += string.Format("请求参数个数：{0}\r\n", paras.Count);
                        foreach (var para in paras)
                        {
                            // A name containing "password" or "token" in any case has its value
                            // printed as ******, e.g. password and oldToken. The "auth" header is
                            // a header parameter, not GetOrPost, so it is not listed.
                            bool isSecret = para.Name != null && (para.Name.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0 || para.Name.IndexOf("token", StringComparison.OrdinalIgnoreCase) >= 0);
                            msg += string.Format("   {0}：{1}\r\n", para.Name, isSecret ? "******" : para.Value);
                        }
                    }
                }

                msg += "\r\n";
                // Bytes use Encoding.Default, so the file's text encoding follows the platform
                // default.
                byte[] msgBytes = Encoding.Default.GetBytes(msg);

                // OpenOrCreate plus a seek to the end appends each entry without truncating
                // earlier ones. FileShare.Write lets other writers open the file at the same time.
                using (FileStream fs = new FileStream(logPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write))
                {
                    fs.Seek(0, SeekOrigin.End);
                    fs.Write(msgBytes, 0, msgBytes.Length);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            finally
            {
                LogWriteLock.ExitWriteLock();
            }
        }
        #endregion
    }
}
