// 学校 Web API 的替身（stand-in）：/api/DutyItem 值日项的列表、添加/修改（同一 Id 即修改）、删除与默认值日项。
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class DutyItemRoutes : IRoutes
    {
        /// <summary>
        /// DutyItemModel 的字段
        /// </summary>
        class DutyItem
        {
            public string Id, ItemName, GradeLevels, GradeNames, Intro, SchoolId;
        }

        readonly List<DutyItem> items = new List<DutyItem>();
        Store db;

        public void Register(ApiServer api)
        {
            db = api.Store;
            api.Add("/api/DutyItem/GetDutyItemList", r => ApiReply.Ok(items.Where(x => x.SchoolId == r["schoolId"]).ToList()));
            api.Add("/api/DutyItem/AddDutyItem", AddDutyItem);
            api.Add("/api/DutyItem/DelDutyItem", r => ApiReply.Ok(items.RemoveAll(x => x.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add("/api/DutyItem/UseDefaultDutyItem", UseDefaultDutyItem);
        }

        /// <summary>
        /// 同名值日项（不同 Id）不加，答复 false；Id 已有则改
        /// </summary>
        ApiReply AddDutyItem(ApiRequest r)
        {
            var d = JsonConvert.DeserializeObject<DutyItem>(r.Body);
            if (string.IsNullOrWhiteSpace(d.ItemName) || items.Any(x => x.SchoolId == d.SchoolId && x.ItemName == d.ItemName && x.Id != d.Id)) return ApiReply.Ok(false);
            int i = items.FindIndex(x => x.Id == d.Id);
            if (i >= 0) items[i] = d; else items.Add(d);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 学校还没有值日项时加入默认值日项（适用于当前学年的全部年级），答复该校的值日项
        /// </summary>
        ApiReply UseDefaultDutyItem(ApiRequest r)
        {
            string schoolId = JsonConvert.DeserializeObject<string>(r.Body);
            if (!items.Any(x => x.SchoolId == schoolId))
            {
                var grades = BaseInfo.Of(db).Grades.Where(g => g.YearId == db.School.CurrentYearId).OrderBy(g => g.Level).ToList();
                foreach (var name in new[] { "擦桌子", "浇花", "整理图书", "分发餐具" })
                {
                    items.Add(new DutyItem { Id = Store.NewId(), ItemName = name, SchoolId = schoolId, Intro = string.Empty,
                        GradeLevels = string.Join(",", grades.Select(g => g.Level)), GradeNames = string.Join(",", grades.Select(g => g.Name)) });
                }
            }
            return ApiReply.Ok(items.Where(x => x.SchoolId == schoolId).ToList());
        }
    }
}
