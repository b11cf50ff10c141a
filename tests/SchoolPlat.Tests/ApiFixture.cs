using System;
using System.IO;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.Models;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.HttpRequest.Models.Account;
using SchoolApi;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// Starts stubs/SchoolApi in-process on a free loopback port and points ConfigBase at it the way
    /// App.OnStartup does (SoftApiAddress, then SoftConfigInfo from GetSoftInfoById).
    /// Test classes share it with [Collection("Api")].
    /// </summary>
    public class ApiFixture : IDisposable
    {
        public ApiServer Server { get; private set; }

        public ApiFixture()
        {
            var settings = Settings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.json"));
            settings.Port = 0;
            Server = new ApiServer(settings);
            ConfigBase.SoftApiAddress = Server.Start();
            var r = new GetSoftInfoByIdHandler("0", string.Empty, 0).GetWithSign();
            ConfigBase.SoftConfigInfo = JsonHelper.ToObject<SoftInfoModel>(r.Data.ToString());
        }

        /// <summary>
        /// Logs in as LoginWindowViewModel does (default: the settings' first account); on success
        /// sets ConfigBase.UserId and JWTToken as LoginSuccess does.
        /// </summary>
        public LoginResultModel Login(string userName = null, string password = null)
        {
            var account = Server.Store.Settings.Account;
            var model = new LoginModel
            {
                UserName = userName ?? account.LoginName,
                Pwd = MD5EncryptHelper.Encry((password ?? account.Password) + HttpRequestBase.APPID),
                PlatId = HttpRequestBase.APPID
            };
            var result = new LoginHandler().PostWithSign(model);
            var login = JsonHelper.ToObject<LoginResultModel>(result.Data.ToString());
            if (login.LoginStatus == E_Login.登录成功)
            {
                ConfigBase.UserId = login.TeacherId;
                ConfigBase.JWTToken = login.Token;
            }
            return login;
        }

        /// <summary>
        /// The answer's Data as the view models parse it, once the call has succeeded.
        /// </summary>
        public static T Data<T>(HttpResponseModel result)
        {
            Assert.Equal(1, result.ResponseStatus);
            return JsonHelper.ToObject<T>(result.Data.ToString());
        }

        /// <summary>
        /// A write's answer as the view models read it: Convert.ToBoolean(result.Data)
        /// </summary>
        public static bool Done(HttpResponseModel result)
        {
            Assert.Equal(1, result.ResponseStatus);
            return Convert.ToBoolean(result.Data);
        }

        /// <summary>
        /// The chunked upload loop of the screens (UploadCarveFileHandler over FileSplit); gives the server path
        /// </summary>
        public static string Upload(string serverDirectory, byte[] data, string extension)
        {
            string local = Path.GetTempFileName();
            File.WriteAllBytes(local, data);
            string serverPath = serverDirectory + Guid.NewGuid() + extension;
            var fileSplit = new FileSplit(local);
            int uploadedSize = 0;
            while (uploadedSize < fileSplit.FileSize)
            {
                var handler = new UploadCarveFileHandler(serverPath, uploadedSize, uploadedSize + fileSplit.PieceSize < fileSplit.FileSize ? 0 : 1, 1);
                uploadedSize = Data<FileResponseModel>(handler.PostFile(fileSplit.GetPieceByOffset(uploadedSize), Path.GetFileName(serverPath))).StartOffset;
            }
            return serverPath;
        }

        /// <summary>
        /// A name no other test uses.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
