/*
 * Points the shared static ApiWebSite at the configured API URL whenever any handler is
 * constructed.
 */
using IxroVo.CoreLibrary.CoreBase;

namespace Quabetor.HttpRequest.Handlers
{
    public class HttpRequestHandler : HttpRequestBase
    {
        public HttpRequestHandler() 
        {
            //初始化接口根路径
            ApiWebSite = ConfigBase.SoftConfigInfo.ApiUrl;
        }
    }
}
