/*
 * Describes four requests under /api/Account for a teacher's own account. Only
 * GetPersonalInfoHandler adds a parameter, teacherId. The password, photo and info update requests
 * set Route alone in their constructors.
 */
using IxroVo;


namespace Quabetor.HttpRequest.Handlers
{
    public class UpdatePasswordHandler : HttpRequestHandler
    {
        public UpdatePasswordHandler()
        {
            Route = "/api/Account/UpdatePassword";
        }
    }
    public class GetPersonalInfoHandler : HttpRequestHandler
    {
        public GetPersonalInfoHandler(string teacherId)
        {
            Route = "/api/Account/GetPersonalInfo";
            AddParameter("teacherId", teacherId);
        }
    }
    public class UpdatePersonalPhotoHandler : HttpRequestHandler
    {
        public UpdatePersonalPhotoHandler()
        {
            Route = "/api/Account/UpdatePersonalPhoto";
        }
    }
    public class UpdatePersonalInfoHandler : HttpRequestHandler
    {
        public UpdatePersonalInfoHandler()
        {
            Route = "/api/Account/UpdatePersonalInfo";
        }
    }
}
