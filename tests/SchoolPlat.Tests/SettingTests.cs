/*
 * Exercises personal info, school info, machine settings, roles and holidays through the handlers
 * against the fixture's SchoolApi server. The constructor logs in and sets ConfigBase.SchoolId,
 * which the handler arguments read. Each test writes through an update or add handler and then
 * reads back through the matching get or list handler. Tests that change shared values restore
 * them or use a unique name or a distant year, so other tests in the collection are not affected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Account;
using Quabetor.HttpRequest.Models.Holiday;
using Quabetor.HttpRequest.Models.PersonalInfo;
using Quabetor.HttpRequest.Models.Role;
using Quabetor.HttpRequest.Models.SchoolInfo;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// Setting: personal info, school info, roles and holidays, driven through the handlers their view models and
    /// dialogs call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class SettingTests
    {
        private readonly ApiFixture api;

        public SettingTests(ApiFixture api)
        {
            this.api = api;
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// Personal info of the logged-in user, which the edit tests read before and after their
        /// updates.
        /// </summary>
        static PersonalModel PersonalInfo()
        {
            return Data<PersonalModel>(new GetPersonalInfoHandler(ConfigBase.UserId).GetWithJWT());
        }

        #region 个人信息
        [Fact]
        public void EditPersonalInfo_ShowsNewNameAndSex()
        {
            var before = PersonalInfo();
            // DepartmentId is copied from the current info, so the update changes only the name
            // and sex. The check on 559 then expects the same department name.
            var model = new UpdatePersonalModel { Id = ConfigBase.UserId, TeacherName = "王老师", Sex = "男", DepartmentId = before.DepartmentId };

            Assert.True(Done(new UpdatePersonalInfoHandler().PostWithJWT(model)));

            var after = PersonalInfo();
            Assert.Equal("王老师", after.TeacherName);
            Assert.Equal("男", after.Sex);
            Assert.Equal(before.DepartmentName, after.DepartmentName);
        }

        [Fact]
        public void ChangeHeadPhoto_Uploaded_IsShown()
        {
            var data = new byte[] { 1, 2, 3 };
            // Uploads the bytes under the teacher photo path. The returned server path is what the
            // update posts.
            string serverFile = Upload(ConfigBase.SoftConfigInfo.PathTeacherPhoto, data, ".png");

            var model = new UpdatePersonalPhotoModel { UserId = ConfigBase.UserId, PhotoPath = serverFile };
            Assert.True(Done(new UpdatePersonalPhotoHandler().PostWithJWT(model)));

            string headPhoto = PersonalInfo().HeadPhoto;
            // HeadPhoto must be a downloadable URL that serves the uploaded bytes unchanged.
            Assert.Equal(data, new WebClient().DownloadData(headPhoto));
        }

        [Fact]
        public void ChangePassword_WithRightOldPassword_LetsNewOneLogIn()
        {
            // The current password is read from the server settings, so it can be restored at the
            // end.
            string password = api.Server.Store.Settings.Account.Password;
            // The old password is sent as its MD5 through MD5EncryptHelper.Encry, while the new
            // one is sent as given.
            Func<string, string, E_UpdatePassword> update = (oldPassword, newPassword) => Data<E_UpdatePassword>(new UpdatePasswordHandler().PostWithJWT(
                new UpdatePasswordModel { UserId = ConfigBase.UserId, OldPassword = MD5EncryptHelper.Encry(oldPassword), Password = newPassword }));

            Assert.Equal(E_UpdatePassword.修改成功, update(password, "654321"));
            Assert.Equal(E_Login.登录成功, api.Login(null, "654321").LoginStatus);
            // Switching back keeps the default password valid for the logins in other tests.
            Assert.Equal(E_UpdatePassword.修改成功, update("654321", password));
        }
        #endregion

        #region 幼儿园信息
        [Fact]
        public void EditSchool_WithChosenArea_ShowsJoinedAddressAndLevel()
        {
            // 广东省 is chosen by name, then the first city, the last county and the last school
            // level. Their string ids are parsed into the model's int fields.
            var province = Data<List<DicModel>>(new GetProvinceListHandler().GetWithJWT()).First(p => p.DicName == "广东省");
            var city = Data<List<DicModel>>(new GetCityListHandler(province.Id).GetWithJWT()).First();
            var county = Data<List<DicModel>>(new GetCountyListHandler(city.Id).GetWithJWT()).Last();
            var level = Data<List<DicModel>>(new GetSchoolLevelListHandler().GetWithJWT()).Last();
            // The model is read first, so fields not set here keep their stored values.
            var model = Data<UpdateSchoolModel>(new GetSchoolInfoForUpdateHandler(ConfigBase.SchoolId).GetWithJWT());
            model.PresidentName = "李园长";
            model.TelPhoneNumber = "13912345678";
            model.SchoolAddress = "花园路1号";
            model.ProvinceId = int.Parse(province.Id);
            model.CityId = int.Parse(city.Id);
            model.CountyId = int.Parse(county.Id);
            model.SchoolLevel = int.Parse(level.Id);

            Assert.True(Done(new UpdateSchoolInfoHandler().PostWithJWT(model)));

            var school = Data<SchoolInfoModel>(new GetSchoolInfoHandler(ConfigBase.SchoolId).GetWithJWT());
            // The address is shown as province, city, county and street joined with no separator.
            Assert.Equal(province.DicName + city.DicName + county.DicName + "花园路1号", school.SchoolAddress);
            Assert.Equal(level.DicName, school.SchoolLevel);
            Assert.Equal("李园长", school.PresidentName);
        }

        [Fact]
        public void ChangeLogo_IsShownWithSchool()
        {
            string serverFile = Upload(ConfigBase.SoftConfigInfo.PathSchoolLogo, new byte[] { 1, 2, 3 }, ".png");
            var para = new Dictionary<string, string> { { "schoolId", ConfigBase.SchoolId }, { "logo", serverFile } };

            Assert.True(Done(new UpdateSchoolLogoHandler().PostWithJWT(para)));

            // The logo comes back as BaseUrl followed by the stored path.
            Assert.Equal(ConfigBase.SoftConfigInfo.BaseUrl + serverFile, Data<SchoolInfoModel>(new GetSchoolInfoHandler(ConfigBase.SchoolId).GetWithJWT()).SchoolLogo);
        }

        [Fact]
        public void EditMachine_IsReadBackAndShownAsText()
        {
            // Distinct times let each of the four fields be told apart when read back.
            var model = new MachineConfigModel { SchoolId = ConfigBase.SchoolId, InRing = 1, OutRing = 0, InTime = "07:30", OutTime = "16:45", OnTime = "06:00", OffTime = "19:00" };

            Assert.True(Done(new UpdateMachineConfigHandler().PostWithJWT(model)));

            var config = Data<MachineConfigModel>(new GetMachineConfigInfoHandler(ConfigBase.SchoolId).GetWithJWT());
            Assert.Equal(new[] { "07:30", "16:45", "06:00", "19:00" }, new[] { config.InTime, config.OutTime, config.OnTime, config.OffTime });
            var school = Data<SchoolInfoModel>(new GetSchoolInfoHandler(ConfigBase.SchoolId).GetWithJWT());
            // InRing 1 is shown as the text 滴声, and the school info reports the InTime as
            // LastestInTime.
            Assert.Equal("滴声", school.InRing);
            Assert.Equal("07:30", school.LastestInTime);
        }
        #endregion

        #region 角色管理
        static List<ModuleModel> Modules(string roleId)
        {
            // Modules come back grouped as parents with SubModuleList children, each flagged
            // IsAllow for the given role.
            return Data<List<ModuleModel>>(new GetSchoolModuleListByRoleHandler(ConfigBase.SchoolId, roleId, HttpRequestBase.APPID).GetWithJWT());
        }

        [Fact]
        public void Role_AddTickModulesSaveAndDelete()
        {
            // A unique name keeps this role apart from others added to the shared store.
            var role = new AddRoleModel { RoleId = Guid.NewGuid().ToString(), RoleName = Unique("保育员"), SchoolId = ConfigBase.SchoolId };
            Assert.True(Done(new AddRoleHandler().PostWithJWT(role)));
            Func<List<DicModel>> roles = () => Data<List<DicModel>>(new GetRoleListHandler(ConfigBase.SchoolId, false).GetWithJWT());
            Assert.Contains(roles(), r => r.Id == role.RoleId);

            // UCRoleModuleViewModel.SaveCommand: the ticked children (a parent only when all its children are ticked)
            var setting = Modules(role.RoleId).Single(m => m.ModuleTitle == "系统设置");
            var ticked = setting.SubModuleList.Where(m => m.ModuleTitle == "个人信息" || m.ModuleTitle == "角色管理").Select(m => m.ModuleId).ToList();
            Assert.True(Done(new AddRoleModuleHandler().PostWithJWT(new AddRoleModuleModel { RoleId = role.RoleId, ModuleIdList = ticked })));
            // The allowed children read back must equal the ticked ids in the same order.
            Assert.Equal(ticked, Modules(role.RoleId).SelectMany(m => m.SubModuleList).Where(m => m.IsAllow).Select(m => m.ModuleId).ToList());

            // DelRoleHandler posts the bare role id.
            Assert.True(Done(new DelRoleHandler().PostWithJWT(role.RoleId)));
            Assert.DoesNotContain(roles(), r => r.Id == role.RoleId);
        }
        #endregion

        #region 假日设定
        static List<HolidaysListModel> Holidays(int year, string month)
        {
            return Data<List<HolidaysListModel>>(new GetHolidaysListHandler(ConfigBase.SchoolId, year.ToString(), month).GetWithJWT());
        }

        [Fact]
        public void AddHolidayAndWorkDay_AreListedByYear_DeleteRemovesGroup()
        {
            // Three years ahead, a year the other tests do not use, so the year's list holds only
            // these two entries.
            int year = DateTime.Now.Year + 3;
            // Spans May 30 to June 1, crossing a month boundary. The work day on the next line is
            // a one-day range.
            var holiday = new AddHolidaysModel { SchoolId = ConfigBase.SchoolId, HolidaysName = "端午节", StartDate = new DateTime(year, 5, 30), EndDate = new DateTime(year, 6, 1), IsWork = false, ObjectType = E_Holidays_Object.仅学生, GroupId = Guid.NewGuid().ToString() };
            var workDay = new AddHolidaysModel { SchoolId = ConfigBase.SchoolId, HolidaysName = "调休", StartDate = new DateTime(year, 6, 8), EndDate = new DateTime(year, 6, 8), IsWork = true, ObjectType = E_Holidays_Object.全部, GroupId = Guid.NewGuid().ToString() };
            Assert.True(Done(new AddHolidaysHandler().PostWithJWT(holiday)));
            Assert.True(Done(new AddHolidaysHandler().PostWithJWT(workDay)));

            // UCHolidayListViewModel: the year, then its months with "全部" (empty id) first
            Assert.Contains(Data<List<DicModel>>(new GetHolidayYearListHandler().GetWithJWT()), y => y.Id == year.ToString());
            var list = Holidays(year, string.Empty);
            // Listed by start date: the holiday on May 30 comes before the work day on June 8.
            Assert.Equal(new[] { "端午节", "调休" }, list.Select(h => h.HolidaysName).ToArray());
            Assert.Equal(E_Holidays_Object.仅学生, list[0].ObjectType);
            Assert.True(list[1].IsWork);

            // Deletion is by GroupId, so only the holiday's group is removed and the work day
            // stays.
            Assert.True(Done(new DelHolidaysHandler().PostWithJWT(holiday.GroupId)));

            Assert.Equal(new[] { "调休" }, Holidays(year, string.Empty).Select(h => h.HolidaysName).ToArray());
        }
        #endregion
    }
}
