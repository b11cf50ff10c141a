/*
 * Describes the school requests under /api/School for school details, the logo and the machine
 * configuration. The three read requests each take only schoolId and add it under that name. The
 * three update requests set Route alone.
 */
using IxroVo;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSchoolInfoHandler : HttpRequestHandler
    {
        public GetSchoolInfoHandler(string schoolId)
        {
            Route = "/api/School/GetSchoolInfo";
            AddParameter("schoolId", schoolId);
        }
    }
    /// <summary>
    /// Differs from GetSchoolInfoHandler only in its route; both send the same single schoolId
    /// parameter.
    /// </summary>
    public class GetSchoolInfoForUpdateHandler : HttpRequestHandler
    {
        public GetSchoolInfoForUpdateHandler(string schoolId)
        {
            Route = "/api/School/GetSchoolInfoForUpdate";
            AddParameter("schoolId", schoolId);
        }
    }
    public class UpdateSchoolInfoHandler : HttpRequestHandler
    {
        public UpdateSchoolInfoHandler()
        {
            Route = "/api/School/UpdateSchoolInfo";
        }
    }
    public class UpdateSchoolLogoHandler : HttpRequestHandler
    {
        public UpdateSchoolLogoHandler()
        {
            Route = "/api/School/UpdateSchoolLogo";
        }
    }
    public class GetMachineConfigInfoHandler : HttpRequestHandler
    {
        public GetMachineConfigInfoHandler(string schoolId)
        {
            Route = "/api/School/GetMachineConfigInfo";
            AddParameter("schoolId", schoolId);
        }
    }
    public class UpdateMachineConfigHandler : HttpRequestHandler
    {
        public UpdateMachineConfigHandler()
        {
            Route = "/api/School/UpdateMachineConfig";
        }
    }
}
