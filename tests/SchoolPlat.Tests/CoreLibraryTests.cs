/*
 * Tests the core library's helper classes: an INI file holding the remembered login, pinyin
 * conversion of Chinese text, and mobile phone number checks. Each test gets its own scratch
 * folder, which is made before the test runs and deleted with its contents afterwards.
 */
using IxroVo.CoreLibrary.PublicLib;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// IxroVo.CoreLibrary 帮助类
    /// </summary>
    public class CoreLibraryTests : IDisposable
    {
        /// <summary>
        /// Each test class instance gets its own folder, named with a new GUID, so no test sees
        /// another's INI file.
        /// </summary>
        private readonly string tempDir = Path.Combine(Path.GetTempPath(), "CoreLibraryTests_" + Guid.NewGuid().ToString("N"));

        public CoreLibraryTests()
        {
            Directory.CreateDirectory(tempDir);
        }

        public void Dispose()
        {
            // Deletes the folder recursively, together with the INI file and the sub folder it was
            // written into.
            Directory.Delete(tempDir, true);
        }

        [Fact]
        public void Ini_RememberedPassword_WrittenReadDefaultedAndDeleted()
        {
            // 登录记住密码：DES加密后写入账号节，取消记住时删除该键
            var ini = new IniHelper(Path.Combine(tempDir, "sub", "AppUserInfo.ini"));
            // A key that has never been written returns the default that was passed in.
            Assert.Equal("False", ini.ReadString("admin", "AnnalPassword", "False"));

            ini.WriteString("最后登录人", "LastLoginUser", "admin");
            ini.WriteString("admin", "AnnalPassword", "True");
            ini.WriteString("admin", "Password", DESEncryptHelper.Encrypt("pa=ss"));
            // Writing the same key a second time replaces its value, so "teacher" is read back,
            // not "admin".
            ini.WriteString("最后登录人", "LastLoginUser", "teacher");

            // A second instance on the same path reads only what the first one wrote to the file.
            var reread = new IniHelper(Path.Combine(tempDir, "sub", "AppUserInfo.ini"));
            Assert.Equal("teacher", reread.ReadString("最后登录人", "LastLoginUser", string.Empty));
            Assert.Equal("pa=ss", DESEncryptHelper.Decrypt(reread.ReadString("admin", "Password", string.Empty)));
            Assert.Equal("x", reread.ReadString("admin", "UserId", "x"));

            // The key is deleted through one instance and checked through the other, so both
            // instances must work on the file itself.
            reread.DeleteKey("admin", "Password");
            Assert.Equal(string.Empty, ini.ReadString("admin", "Password", string.Empty));
            // Deleting one key leaves the other keys in the same section as they were.
            Assert.Equal("True", ini.ReadString("admin", "AnnalPassword", "False"));
        }

        [Fact]
        public void SpellHelper_InitialsAndFullSpelling()
        {
            Assert.Equal("zs", SpellHelper.GetAbbreviation("张三"));
            Assert.Equal("zhangsan", SpellHelper.GetFullCode("张三"));
            Assert.Equal("wxm", SpellHelper.GetAbbreviation("王小明"));
            Assert.Equal("wangxiaoming", SpellHelper.GetFullCode("王小明"));
            // A digit has no spelling and is kept as it is after the pinyin.
            Assert.Equal("zaoban1", SpellHelper.GetFullCode("早班1"));
        }

        [Fact]
        public void ValidateHelper_MobilePhoneNumber()
        {
            Assert.True(ValidateHelper.IsMobilePhoneNumber("13800138000"));
            // This is 11 digits, but a second digit of 2 is rejected.
            Assert.False(ValidateHelper.IsMobilePhoneNumber("12800138000"));
            // Ten digits are one short, so this is rejected.
            Assert.False(ValidateHelper.IsMobilePhoneNumber("1380013800"));
            Assert.False(ValidateHelper.IsMobilePhoneNumber("1380013800a"));
        }
    }
}
