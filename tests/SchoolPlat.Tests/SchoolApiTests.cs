using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using Quabetor.HttpRequest.Models.Upload;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// Start and login against stubs/SchoolApi through Quabetor.HttpRequest's handlers.
    /// </summary>
    [Collection("Api")]
    public class SchoolApiTests
    {
        private readonly ApiFixture api;

        public SchoolApiTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public void Login_WithRightPassword_GivesToken()
        {
            var login = api.Login();

            Assert.Equal(E_Login.登录成功, login.LoginStatus);
            Assert.False(string.IsNullOrEmpty(login.Token));
        }

        [Theory]
        [InlineData("admin", "wrong", E_Login.密码错误)]
        [InlineData("nobody", "123456", E_Login.用户不存在)]
        public void Login_WithWrongUserOrPassword_GivesItsStatus(string userName, string password, E_Login expected)
        {
            var login = api.Login(userName, password);

            Assert.Equal(expected, login.LoginStatus);
            Assert.True(string.IsNullOrEmpty(login.Token));
        }

        [Fact]
        public void Login_WithEmptyFields_IsRefused()
        {
            var result = new LoginHandler().PostWithSign(new LoginModel { UserName = string.Empty, Pwd = string.Empty, PlatId = HttpRequestBase.APPID });

            Assert.Equal((int)ResponseStatusCode.PARAMERROR, result.ResponseStatus);
        }

        [Fact]
        public void GetTeacherAccountInfo_AfterLogin_GivesPermissionCatalogue()
        {
            api.Login();

            var result = new GetTeacherAccountInfoHandler(ConfigBase.UserId, HttpRequestBase.APPID).GetWithJWT();
            var model = JsonHelper.ToObject<AccountModel>(result.Data.ToString());

            // Top-level entries have no parent; the menu names LoadModule opens sit under them.
            var tops = model.PermissionList.Where(p => string.IsNullOrWhiteSpace(p.ParentId)).ToList();
            Assert.Contains(tops, p => p.PermissionName == "系统设置");
            Assert.Contains(model.PermissionList, p => p.PermissionName == "食谱管理" && tops.Any(t => t.Id == p.ParentId));
            Assert.Equal(api.Server.Store.School.Name, model.SchoolName);
        }

        [Fact]
        public void JwtCall_WithExpiredToken_IsRetriedWithNewToken()
        {
            var settings = api.Server.Store.Settings;
            int lifetime = settings.TokenSeconds;
            settings.TokenSeconds = -1;
            api.Login();
            settings.TokenSeconds = lifetime;
            string expired = ConfigBase.JWTToken;

            var result = new GetTeacherAccountInfoHandler(ConfigBase.UserId, HttpRequestBase.APPID).GetWithJWT();

            Assert.Equal(1, result.ResponseStatus);
            Assert.NotEqual(expired, ConfigBase.JWTToken);
        }

        [Fact]
        public void GetServerTime_GivesOffsetToServerClock()
        {
            // As App.OnStartup computes it; the stand-in's clock is this machine's UTC clock.
            var r = new GetServerTimeHandler().Get();
            HttpRequestBase.TimeTicks = Convert.ToDateTime(JsonHelper.ToObject<List<string>>(r.Data.ToString())[0]).Ticks - DateTime.UtcNow.Ticks;

            Assert.True(Math.Abs(HttpRequestBase.TimeTicks) < TimeSpan.TicksPerSecond * 5);
        }

        [Fact]
        public void UploadCarveFile_InChunks_ComesBackWhole()
        {
            string local = Path.GetTempFileName();
            var split = new FileSplit(local);
            var data = new byte[split.PieceSize * 2 + 123];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(local, data);
            split = new FileSplit(local);
            string serverPath = ConfigBase.SoftConfigInfo.PathNotice + "chunks.bin";

            // The loop of UCUploadAttachment.Upload: the server's StartOffset moves it on.
            int uploadedSize = 0;
            while (uploadedSize < split.FileSize)
            {
                var handler = new UploadCarveFileHandler(serverPath, uploadedSize, uploadedSize + split.PieceSize >= split.FileSize ? 1 : 0, 0);
                var result = handler.PostFile(split.GetPieceByOffset(uploadedSize), "chunks.bin");
                uploadedSize = JsonHelper.ToObject<FileResponseModel>(result.Data.ToString()).StartOffset;
            }

            Assert.Equal(data, new WebClient().DownloadData(ConfigBase.SoftConfigInfo.BaseUrl + serverPath));
        }
    }
}
