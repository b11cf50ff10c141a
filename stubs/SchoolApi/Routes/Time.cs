// 学校 Web API 的替身（stand-in）：/api/Time 服务器时间。
using System;

namespace SchoolApi.Routes
{
    public class TimeRoutes : IRoutes
    {
        public void Register(ApiServer api)
        {
            api.Add("/api/Time/GetServerTime", GetServerTime);
        }

        /// <summary>
        /// Data 为字符串数组，第一项是服务器的 UTC 时间
        /// </summary>
        ApiReply GetServerTime(ApiRequest r)
        {
            return ApiReply.Ok(new[] { DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff") });
        }
    }
}
