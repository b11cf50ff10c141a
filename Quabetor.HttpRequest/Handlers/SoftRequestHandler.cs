/*
 * Base class for software-service requests: the constructor sets ApiWebSite to
 * ConfigBase.SoftApiAddress, so derived handlers are sent to that configured address.
 */
using System.Web;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;
using Quabetor.HttpRequest.Models;
using IxroVo.CoreLibrary.CoreBase;
namespace Quabetor.HttpRequest.Handlers
{
    public class SoftRequestHandler : HttpRequestBase
    {
        public SoftRequestHandler()
        {
            ApiWebSite = ConfigBase.SoftApiAddress; 
        }
    }
}
