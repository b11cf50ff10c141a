/*
 * Sets the inherited Route to the class-adding AddClass path and adds no parameters of its own.
 */
using Quabetor.HttpRequest;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class AddClassHandler:HttpRequestHandler
    {
        public AddClassHandler()
        {
            Route = "/api/Class/AddClass";
        }
    }
}
