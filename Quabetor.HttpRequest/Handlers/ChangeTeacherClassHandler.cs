/*
 * Sets the inherited Route to the Teacher ChangeTeacherClass path and adds no parameters of its
 * own.
 */
using Quabetor.HttpRequest;
using RestSharp;

namespace Quabetor.HttpRequest.Handlers
{
    public class ChangeTeacherClassHandler : HttpRequestHandler
    {
        public ChangeTeacherClassHandler()
        {
            Route = "/api/Teacher/ChangeTeacherClass";
        }
    }
}
