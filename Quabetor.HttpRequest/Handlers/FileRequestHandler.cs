/*
 * Base class for file-service requests: its constructor sets ApiWebSite to the configured file
 * URL, so every derived handler sends to that address.
 */
using System.Web;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.CoreBase;
namespace Quabetor.HttpRequest.Handlers
{
    public class FileRequestHandler : HttpRequestBase
    {
        public FileRequestHandler()
        {
            ApiWebSite = ConfigBase.SoftConfigInfo.FileUrl;
        }
    }
}
