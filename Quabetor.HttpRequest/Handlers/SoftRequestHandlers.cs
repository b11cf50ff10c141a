/*
 * Two requests to the software service, both of which send APPID along with their own route. The
 * server-time handler also runs its request asynchronously. Its callback stores in TimeTicks how
 * far the server clock is from the local UTC clock.
 */
using System;
using System.Collections.Generic;
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Models;
using Newtonsoft.Json;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.CoreLibrary.CoreBase;

namespace Quabetor.HttpRequest.Handlers
{
    public class GetSoftInfoByIdHandler : SoftRequestHandler
    {
        public GetSoftInfoByIdHandler(string versionNum, string userId, int userType)
        {
            this.Route = "/api/Soft/GetSoftInfoById";
            this.AddParameter("appId", APPID);
            this.AddParameter("versionNum", versionNum);
            this.AddParameter("userId", userId);
            this.AddParameter("userType", userType.ToString());
        }
    }

    /// <summary>
    /// 获取服务器时间
    /// </summary>
    public class GetServerTimeHandler : SoftRequestHandler
    {
        public GetServerTimeHandler()
        {
            Route = "/api/Time/GetServerTime";
            AddParameter("appId", APPID);
        }

        public void GetResponseAsync()
        {
            GetAsync((result) => {
                if (result != null && result.ResponseStatus == 1)
                {
                    // The callback expects Data to be a JSON string array whose first entry is the
                    // time text.
                    var timeString = JsonHelper.ToObject<List<string>>(result.Data.ToString());
                    var time = Convert.ToDateTime(timeString[0]);
                    // The offset is in 100 ns ticks, so a parsed time 2 seconds ahead of
                    // DateTime.UtcNow gives 20,000,000. It changes only when the result is
                    // non-null and ResponseStatus is 1; otherwise the previous value stays.
                    TimeTicks = time.Ticks - DateTime.UtcNow.Ticks;
                }
            });
        }
    }
}
