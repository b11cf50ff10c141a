// 学校 Web API 的替身（stand-in）：/api/CookBook 食物与每周食谱。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class CookBookRoutes : IRoutes
    {
        /// <summary>
        /// 餐段 1~6（CookType / TypeOrder）的名称
        /// </summary>
        static readonly string[] TypeNames = { "早餐", "早点", "午餐", "午点", "晚餐", "晚点" };

        class Food
        {
            public string FoodId, FoodName, FoodIcon, SchoolId, AdderId;
            public DateTime AddDate;
        }

        /// <summary>
        /// 食谱的一项：某年级某天某餐段的一种食物
        /// </summary>
        class Cookbook
        {
            public string Id, FoodId, GradeId, AdderId;
            public DateTime CookDate;
            public int CookType;
        }

        readonly List<Food> foods = new List<Food>();
        readonly List<Cookbook> cookbooks = new List<Cookbook>();

        public void Register(ApiServer api)
        {
            api.Add("/api/CookBook/GetAllFoodList", r => ApiReply.Ok(FoodsOf(r["schoolId"], null).Select(ToModel).ToList()));
            api.Add("/api/CookBook/GetFoodCount", r => ApiReply.Ok(FoodsOf(r["schoolId"], r["searchContent"]).Count()));
            api.Add("/api/CookBook/GetFoodList", r => ApiReply.Ok(r.Page(FoodsOf(r["schoolId"], r["searchContent"])).Select(ToModel).ToList()));
            api.Add("/api/CookBook/AddFood", AddFood);
            api.Add("/api/CookBook/UpdateFood", UpdateFood);
            api.Add("/api/CookBook/DelFood", DelFood);
            api.Add("/api/CookBook/AddCookbook", AddCookbook);
            api.Add("/api/CookBook/DelCookbook", r => ApiReply.Ok(cookbooks.RemoveAll(c => c.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add("/api/CookBook/CopyCookbook", CopyCookbook);
            api.Add("/api/CookBook/GetFoodWeekListForAdmin", GetFoodWeekListForAdmin);
        }

        #region 食物
        /// <summary>
        /// 学校的食物，名称含 search 的，新加的在前
        /// </summary>
        IEnumerable<Food> FoodsOf(string schoolId, string search)
        {
            return foods.AsEnumerable().Reverse().Where(f => f.SchoolId == schoolId && (string.IsNullOrEmpty(search) || f.FoodName.Contains(search)));
        }

        /// <summary>
        /// FoodModel：各餐段的次数由食谱算出
        /// </summary>
        object ToModel(Food f)
        {
            Func<int, int> num = type => cookbooks.Count(c => c.FoodId == f.FoodId && c.CookType == type);
            return new
            {
                f.FoodId,
                f.FoodName,
                f.FoodIcon,
                f.AddDate,
                BreakfastNum = num(1),
                DessertNum = num(2),
                LunchNum = num(3),
                SnackNum = num(4),
                DinnerNum = num(5),
                NightDinnerNum = num(6)
            };
        }

        bool NameTaken(string schoolId, string name, string exceptId)
        {
            return foods.Any(f => f.SchoolId == schoolId && f.FoodName == name && f.FoodId != exceptId);
        }

        /// <summary>
        /// AddFoodModel；同校重名的不加，答复 false
        /// </summary>
        ApiReply AddFood(ApiRequest r)
        {
            var f = JsonConvert.DeserializeObject<Food>(r.Body);
            if (string.IsNullOrWhiteSpace(f.FoodName) || NameTaken(f.SchoolId, f.FoodName, null)) return ApiReply.Ok(false);
            f.AddDate = DateTime.Now;
            foods.Add(f);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// AddFoodModel（FoodId 为要改名的食物）；改成同校另一食物的名称时答复 false
        /// </summary>
        ApiReply UpdateFood(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<Food>(r.Body);
            var f = foods.FirstOrDefault(x => x.FoodId == m.FoodId);
            if (f == null || string.IsNullOrWhiteSpace(m.FoodName) || NameTaken(f.SchoolId, m.FoodName, f.FoodId)) return ApiReply.Ok(false);
            f.FoodName = m.FoodName;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 正文为食物 Id；食谱中的这种食物一并删去
        /// </summary>
        ApiReply DelFood(ApiRequest r)
        {
            string id = JsonConvert.DeserializeObject<string>(r.Body);
            cookbooks.RemoveAll(c => c.FoodId == id);
            return ApiReply.Ok(foods.RemoveAll(f => f.FoodId == id) > 0);
        }
        #endregion

        #region 食谱
        /// <summary>
        /// AddCookbookModel：CookType 为餐段 1~6
        /// </summary>
        ApiReply AddCookbook(ApiRequest r)
        {
            var m = r.Json();
            int type = (int)m["CookType"];
            if (!foods.Any(f => f.FoodId == (string)m["FoodId"]) || type < 1 || type > TypeNames.Length) return ApiReply.Ok(false);
            cookbooks.Add(new Cookbook
            {
                Id = (string)m["Id"],
                FoodId = (string)m["FoodId"],
                GradeId = (string)m["GradeId"],
                AdderId = (string)m["AdderId"],
                CookDate = ((DateTime)m["CookDate"]).Date,
                CookType = type
            });
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 把一个年级 startDate~endDate 的食谱复制到另一年级，替换那几天原有的
        /// </summary>
        ApiReply CopyCookbook(ApiRequest r)
        {
            var m = r.Json();
            string from = (string)m["fromGradeId"], to = (string)m["toGradeId"];
            DateTime start = DateTime.Parse((string)m["startDate"]).Date, end = DateTime.Parse((string)m["endDate"]).Date;
            Func<Cookbook, bool> inRange = c => c.CookDate >= start && c.CookDate <= end;
            cookbooks.RemoveAll(c => c.GradeId == to && inRange(c));
            cookbooks.AddRange(cookbooks.Where(c => c.GradeId == from && inRange(c)).ToList().Select(c => new Cookbook
            {
                Id = Store.NewId(),
                FoodId = c.FoodId,
                GradeId = to,
                AdderId = (string)m["adderId"],
                CookDate = c.CookDate,
                CookType = c.CookType
            }));
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 年级从 chooseDate 起 7 天的食谱，按天与餐段分组为 FoodDayTypeModel；食物为 DicModel，Tag 为食谱项 Id
        /// </summary>
        ApiReply GetFoodWeekListForAdmin(ApiRequest r)
        {
            DateTime start = DateTime.Parse(r["chooseDate"]).Date;
            var list = cookbooks.Where(c => c.GradeId == r["gradeId"] && c.CookDate >= start && c.CookDate < start.AddDays(7))
                .GroupBy(c => new { c.CookDate, c.CookType })
                .OrderBy(g => g.Key.CookDate).ThenBy(g => g.Key.CookType)
                .Select(g => new
                {
                    g.Key.CookDate,
                    TypeId = g.Key.CookType.ToString(),
                    TypeName = TypeNames[g.Key.CookType - 1],
                    TypeOrder = g.Key.CookType,
                    GradeId = r["gradeId"],
                    FoodList = g.Select(c => new { Id = c.FoodId, DicName = foods.First(f => f.FoodId == c.FoodId).FoodName, Tag = c.Id }).ToList()
                }).ToList();
            return ApiReply.Ok(list);
        }
        #endregion
    }
}
