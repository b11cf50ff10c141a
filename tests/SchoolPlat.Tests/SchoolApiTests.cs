/*
 * Checks login, expired-token renewal and the server clock offset against the SchoolApi server
 * held by the shared ApiFixture. The handlers read and write process-wide statics in ConfigBase
 * and HttpRequestBase, such as the JWT token, the user id and TimeTicks. Results therefore depend
 * on the order of calls: a login stores the token, and later handler calls use it.
 */
using System;
using System.Collections.Generic;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.Account;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// Start and login against stubs/SchoolApi through Quabetor.HttpRequest's handlers.
    /// </summary>
    [Collection("Api")]
    public class SchoolApiTests
    {
        /// <summary>
        /// Shared by every class in the "Api" collection, so server state and settings changed here
        /// are seen by the other test classes.
        /// </summary>
        private readonly ApiFixture api;

        public SchoolApiTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void Login_WithRightPassword_GivesToken()
        {
            // Default credentials from the fixture. The status and token come back on the login
            // model.
            var login = api.Login();

            Assert.Equal(E_Login.登录成功, login.LoginStatus);
            Assert.False(string.IsNullOrEmpty(login.Token));
        }

        [Fact]
        public void Login_WithWrongPassword_GivesItsStatusAndNoToken()
        {
            // Only the password differs from the successful case. The status reports the wrong
            // password, and the Token is left null or empty.
            var login = api.Login(password: "wrong");

            Assert.Equal(E_Login.密码错误, login.LoginStatus);
            Assert.True(string.IsNullOrEmpty(login.Token));
        }

        [Fact]
        public void JwtCall_WithExpiredToken_IsRetriedWithNewToken()
        {
            // TokenSeconds is set to -1 so the token issued by the next login has already expired.
            // It is restored right after, so logins in later tests get a normal lifetime.
            var settings = api.Server.Store.Settings;
            int lifetime = settings.TokenSeconds;
            settings.TokenSeconds = -1;
            api.Login();
            settings.TokenSeconds = lifetime;
            // Login has just stored the expired token in ConfigBase, and it is kept for
            // comparison.
            string expired = ConfigBase.JWTToken;

            // Expected to succeed with ResponseStatus 1 and a new token in ConfigBase. That shows
            // GetWithJWT got a fresh token and repeated the call instead of failing.
            var result = new GetTeacherAccountInfoHandler(ConfigBase.UserId, HttpRequestBase.APPID).GetWithJWT();

            Assert.Equal(1, result.ResponseStatus);
            Assert.NotEqual(expired, ConfigBase.JWTToken);
        }

        [Fact]
        public void GetServerTime_GivesOffsetToServerClock()
        {
            // As App.OnStartup computes it; the stand-in's clock is this machine's UTC clock.
            var r = new GetServerTimeHandler().Get();
            // The Data is a JSON string array whose first item is the server time. The offset is
            // server ticks minus local UTC ticks. For example, server 10:00:02 against local
            // 10:00:00 gives 2 seconds, which is 20,000,000 ticks.
            HttpRequestBase.TimeTicks = Convert.ToDateTime(JsonHelper.ToObject<List<string>>(r.Data.ToString())[0]).Ticks - DateTime.UtcNow.Ticks;

            // Five seconds covers the round trip and any parsing delay between the two clock
            // reads.
            Assert.True(Math.Abs(HttpRequestBase.TimeTicks) < TimeSpan.TicksPerSecond * 5);
        }
    }
}
