/*
 * Request handlers for account, home page and notice endpoints. Each constructor sets Route and
 * adds its arguments as Parameters in the order given, after the base HttpRequestHandler
 * constructor has set ApiWebSite. Callers then choose the send method, and so the authentication,
 * on the instance. Handlers without arguments add no parameters, so their requests carry only what
 * a Post method's obj body supplies.
 */
namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 登录
    /// </summary>
    public class LoginHandler : HttpRequestHandler
    {
        /// <summary>
        /// Adds no parameters, so Parameters stays null and a GET method sends only the bare route.
        /// </summary>
        public LoginHandler() { Route = "/api/Account/Login"; }
    }

    /// <summary>
    /// 登录成长管理系统
    /// </summary>
    public class LoginGrowingAdminHandler : HttpRequestHandler
    {
        /// <summary>
        /// When the request is sent through Get or a JWT method, the password value is masked in
        /// output.txt because its name contains "password"; userName is logged as given.
        /// </summary>
        public LoginGrowingAdminHandler(string userName, string password)
        {
            Route = "/api/Account/LoginGrowingAdmin";
            AddParameter("userName", userName);
            AddParameter("password", password);
        }
    }

    /// <summary>
    /// 短信发送验证码
    /// </summary>
    public class SendPhoneCodeHandler : HttpRequestHandler
    {
        /// <summary>
        /// The phone number is added exactly as passed, with no formatting or checking here.
        /// </summary>
        public SendPhoneCodeHandler(string phone)
        {
            Route = "/api/Account/SendPhoneCode";
            AddParameter("phone", phone);
        }
    }

    /// <summary>
    /// 语音发送验证码
    /// </summary>
    public class SendVoicePhoneCodeHandler : HttpRequestHandler
    {
        /// <summary>
        /// Takes a codeId rather than a phone number; ValidCodeHandler uses the same parameter
        /// name.
        /// </summary>
        public SendVoicePhoneCodeHandler(string codeId)
        {
            Route = "/api/Account/SendVoicePhoneCode";
            AddParameter("codeId", codeId);
        }
    }

    /// <summary>
    /// 校验验证码
    /// </summary>
    public class ValidCodeHandler : HttpRequestHandler
    {
        /// <summary>
        /// The two keys are distinct, so AddParameter's duplicate-key exception cannot occur here.
        /// </summary>
        public ValidCodeHandler(string codeId, string code)
        {
            Route = "/api/Account/ValidCode";
            AddParameter("codeId", codeId);
            AddParameter("code", code);
        }
    }
    
    /// <summary>
    /// 根据手机号码获取用户
    /// </summary>
    public class GetPhoneUserHandler : HttpRequestHandler
    {
        public GetPhoneUserHandler(string phone)
        {
            Route = "/api/Account/GetPhoneUser";
            AddParameter("phone", phone);
        }
    }

    /// <summary>
    /// 直接修改密码
    /// </summary>
    public class UpdatePasswordDirectlyHandler : HttpRequestHandler
    {
        /// <summary>
        /// No parameters; a Post method sends the data as whatever obj the caller serializes into
        /// the body.
        /// </summary>
        public UpdatePasswordDirectlyHandler()
        {
            Route = "/api/Account/UpdatePasswordDirectly";
        }
    }

    /// <summary>
    /// 绑定手机号码
    /// </summary>
    public class BindPhoneHandler : HttpRequestHandler
    {
        public BindPhoneHandler()
        {
            Route = "/api/Account/BindPhone";
        }
    }
    

    /// <summary>
    /// 重新获取JWT
    /// </summary>
    public class GetNewTokenHandler : HttpRequestHandler
    {
        /// <summary>
        /// HttpRequestBase.ReGet and RePost use this handler through GetWithSign. oldToken captures
        /// ConfigBase.JWTToken at construction, before ReGet overwrites it, so the expired token is
        /// the one sent alongside userId.
        /// </summary>
        public GetNewTokenHandler(string userId)
        {
            Route = "/api/Account/GetNewToken";
            AddParameter("userId", userId);
            AddParameter("oldToken", IxroVo.CoreLibrary.CoreBase.ConfigBase.JWTToken);
        }
    }

    /// <summary>
    /// 得到教师账户信息
    /// </summary>
    public class GetTeacherAccountInfoHandler : HttpRequestHandler
    {
        /// <summary>
        /// teacherId and platId are passed through unchanged as strings.
        /// </summary>
        public GetTeacherAccountInfoHandler(string teacherId, string platId)
        {
            Route = "/api/Account/GetTeacherAccountInfo";
            AddParameter("teacherId", teacherId);
            AddParameter("platId", platId);
        }
    }

    /// <summary>
    /// 得到首页信息
    /// </summary>
    public class GetCountModelHandler : HttpRequestHandler
    {
        /// <summary>
        /// yearId is the only parameter; the ranking and search-option handlers below share this
        /// one-parameter form under other routes.
        /// </summary>
        public GetCountModelHandler(string yearId)
        {
            Route = "/api/HomePage/GetCountModel";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 得到学生考勤统计
    /// </summary>
    public class GetStudentAttendStatisticsHandler : HttpRequestHandler
    {
        /// <summary>
        /// Dates are strings passed unchanged, so the caller sets their format. All five keys are
        /// added even when a value is null, which a signed URL writes as "key=".
        /// </summary>
        public GetStudentAttendStatisticsHandler(string schoolId, string gradeId, string classId, string startDate, string endDate)
        {
            Route = "/api/HomePage/GetStudentAttendStatistics";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("startDate", startDate);
            AddParameter("endDate", endDate);
        }
    }

    /// <summary>
    /// 得到班级统计
    /// </summary>
    public class GetClassStatisticsHandler : HttpRequestHandler
    {
        /// <summary>
        /// Takes the same five parameters as GetStudentAttendStatisticsHandler under a different
        /// route.
        /// </summary>
        public GetClassStatisticsHandler(string schoolId, string gradeId, string classId, string startDate, string endDate)
        {
            Route = "/api/HomePage/GetClassStatistics";
            AddParameter("schoolId", schoolId);
            AddParameter("gradeId", gradeId);
            AddParameter("classId", classId);
            AddParameter("startDate", startDate);
            AddParameter("endDate", endDate);
        }
    }

    /// <summary>
    /// 得到教师排行榜
    /// </summary>
    public class GetTeacherRankingHandler : HttpRequestHandler
    {
        public GetTeacherRankingHandler(string yearId)
        {
            Route = "/api/HomePage/GetTeacherRanking";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 得到家长排行榜
    /// </summary>
    public class GetParentRankingHandler : HttpRequestHandler
    {
        public GetParentRankingHandler(string yearId)
        {
            Route = "/api/HomePage/GetParentRanking";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 得到班级排行榜
    /// </summary>
    public class GetClassRankingHandler : HttpRequestHandler
    {
        public GetClassRankingHandler(string yearId)
        {
            Route = "/api/HomePage/GetClassRanking";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 得到查询选项
    /// </summary>
    public class GetSearchOptionsHandler : HttpRequestHandler
    {
        public GetSearchOptionsHandler(string yearId)
        {
            Route = "/api/HomePage/GetSearchOptions";
            AddParameter("yearId", yearId);
        }
    }

    /// <summary>
    /// 获取公告数量
    /// </summary>
    public class GetNoticeNumHandler : HttpRequestHandler
    {
        /// <summary>
        /// An empty searchContent still adds the key, which gives "searchContent=" in a signed URL.
        /// </summary>
        public GetNoticeNumHandler(string schoolId, string searchContent)
        {
            Route = "/api/Notice/GetNoticeNum";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
        }
    }

    /// <summary>
    /// 获取公告列表
    /// </summary>
    public class GetNoticeListHandler : HttpRequestHandler
    {
        /// <summary>
        /// startNum and endNum are converted with int.ToString(), e.g. 0 and 20 become "0" and
        /// "20".
        /// </summary>
        public GetNoticeListHandler(string schoolId, string searchContent, int startNum, int endNum)
        {
            Route = "/api/Notice/GetNoticeList";
            AddParameter("schoolId", schoolId);
            AddParameter("searchContent", searchContent);
            AddParameter("startNum", startNum.ToString());
            AddParameter("endNum", endNum.ToString());
        }
    }

    /// <summary>
    /// 新增公告
    /// </summary>
    public class AddNoticeHandler : HttpRequestHandler
    {
        public AddNoticeHandler()
        {
            Route = "/api/Notice/AddNotice";
        }
    }

    /// <summary>
    /// 获取更新的公告
    /// </summary>
    public class GetNoticeForUpdateHandler : HttpRequestHandler
    {
        /// <summary>
        /// Fetches one notice by noticeId; UpdateNoticeHandler and DelNoticeHandler below take no
        /// parameters and rely on a Post body.
        /// </summary>
        public GetNoticeForUpdateHandler(string noticeId)
        {
            Route = "/api/Notice/GetNoticeForUpdate";
            AddParameter("noticeId", noticeId);
        }
    }

    /// <summary>
    /// 更新公告
    /// </summary>
    public class UpdateNoticeHandler : HttpRequestHandler
    {
        public UpdateNoticeHandler()
        {
            Route = "/api/Notice/UpdateNotice";
        }
    }
    
    /// <summary>
    /// 删除公告
    /// </summary>
    public class DelNoticeHandler : HttpRequestHandler
    {
        public DelNoticeHandler()
        {
            Route = "/api/Notice/DelNotice";
        }
    }
}
