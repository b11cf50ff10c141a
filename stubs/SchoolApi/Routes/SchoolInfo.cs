// 学校 Web API 的替身（stand-in）：/api/School 幼儿园信息、Logo 与校园机设置，以及修改幼儿园信息所用的
// /api/Filter 级别与省、市、县列表。
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class SchoolInfoRoutes : IRoutes
    {
        /// <summary>
        /// 幼儿园级别：Id、名称
        /// </summary>
        static readonly string[][] Levels = { new[] { "1", "省级示范园" }, new[] { "2", "市级示范园" }, new[] { "3", "一级园" }, new[] { "4", "二级园" }, new[] { "5", "三级园" } };

        /// <summary>
        /// 地区：Id、名称、上级 Id（省的上级为空）
        /// </summary>
        static readonly string[][] Areas =
        {
            new[] { "11", "北京市", "" }, new[] { "1101", "北京市", "11" }, new[] { "110101", "东城区", "1101" }, new[] { "110102", "西城区", "1101" },
            new[] { "44", "广东省", "" }, new[] { "4401", "广州市", "44" }, new[] { "440104", "越秀区", "4401" }, new[] { "440106", "天河区", "4401" },
            new[] { "4403", "深圳市", "44" }, new[] { "440304", "福田区", "4403" }, new[] { "440305", "南山区", "4403" }
        };

        /// <summary>
        /// UpdateSchoolModel 与 MachineConfigModel 中 Store.School 没有的字段
        /// </summary>
        class Detail
        {
            public int SchoolLevel = 1, ProvinceId, CityId, CountyId, InRing, OutRing;
            public string PresidentName, TelPhoneNumber, SchoolAddress, InTime = string.Empty, OutTime = string.Empty, OnTime = string.Empty, OffTime = string.Empty;
        }

        Store db;
        readonly Detail detail = new Detail();

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/School/GetSchoolInfo", GetSchoolInfo);
            api.Add("/api/School/GetSchoolInfoForUpdate", r => ApiReply.Ok(new
            {
                SchoolId = db.School.Id,
                SchoolName = db.School.Name,
                detail.SchoolLevel,
                detail.PresidentName,
                detail.TelPhoneNumber,
                detail.SchoolAddress,
                detail.ProvinceId,
                detail.CityId,
                detail.CountyId
            }));
            api.Add("/api/School/UpdateSchoolInfo", UpdateSchoolInfo);
            api.Add("/api/School/UpdateSchoolLogo", UpdateSchoolLogo);
            api.Add("/api/School/GetMachineConfigInfo", r => ApiReply.Ok(new
            {
                SchoolId = db.School.Id,
                detail.InTime,
                detail.OutTime,
                detail.InRing,
                detail.OutRing,
                detail.OnTime,
                detail.OffTime
            }));
            api.Add("/api/School/UpdateMachineConfig", UpdateMachineConfig);
            api.Add("/api/Filter/GetSchoolLevelList", r => ApiReply.Ok(Levels.Select(l => new { Id = l[0], DicName = l[1] }).ToList()));
            api.Add("/api/Filter/GetProvinceList", r => ApiReply.Ok(AreasOf(string.Empty)));
            api.Add("/api/Filter/GetCityList", r => ApiReply.Ok(AreasOf(r["provinceId"])));
            api.Add("/api/Filter/GetCountyList", r => ApiReply.Ok(AreasOf(r["cityId"])));
        }

        static List<object> AreasOf(string parentId)
        {
            return Areas.Where(a => a[2] == parentId).Select(a => (object)new { Id = a[0], DicName = a[1] }).ToList();
        }

        static string NameOf(string[][] table, int id)
        {
            var row = table.FirstOrDefault(a => a[0] == id.ToString());
            return row == null ? string.Empty : row[1];
        }

        /// <summary>
        /// SchoolInfoModel：级别、地址（省市县名加详细地址）与铃声为显示文字
        /// </summary>
        ApiReply GetSchoolInfo(ApiRequest r)
        {
            return ApiReply.Ok(new
            {
                SchoolId = db.School.Id,
                SchoolName = db.School.Name,
                SchoolLogo = db.Url(db.School.Logo),
                SchoolLevel = NameOf(Levels, detail.SchoolLevel),
                detail.PresidentName,
                PhoneNumber = detail.TelPhoneNumber,
                SchoolAddress = NameOf(Areas, detail.ProvinceId) + NameOf(Areas, detail.CityId) + NameOf(Areas, detail.CountyId) + detail.SchoolAddress,
                LastestInTime = detail.InTime,
                EarliestOutTime = detail.OutTime,
                detail.OnTime,
                detail.OffTime,
                InRing = detail.InRing == 0 ? "默认" : "滴声",
                OutRing = detail.OutRing == 0 ? "默认" : "滴声"
            });
        }

        /// <summary>
        /// UpdateSchoolModel：正文中有的字段写入（SchoolName 写到 Store.School）
        /// </summary>
        ApiReply UpdateSchoolInfo(ApiRequest r)
        {
            string name = (string)r.Json()["SchoolName"];
            if (string.IsNullOrWhiteSpace(name)) return ApiReply.Ok(false);
            db.School.Name = name;
            JsonConvert.PopulateObject(r.Body, detail);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 正文为 {schoolId, logo}
        /// </summary>
        ApiReply UpdateSchoolLogo(ApiRequest r)
        {
            string logo = (string)r.Json()["logo"];
            if (string.IsNullOrEmpty(logo)) return ApiReply.Ok(false);
            db.School.Logo = logo;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// MachineConfigModel
        /// </summary>
        ApiReply UpdateMachineConfig(ApiRequest r)
        {
            JsonConvert.PopulateObject(r.Body, detail);
            return ApiReply.Ok(true);
        }
    }
}
