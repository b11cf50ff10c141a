using System;
using System.Collections.Generic;
using System.Linq;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models.CookBook;
using Xunit;
using static SchoolPlat.Tests.ApiFixture;

namespace SchoolPlat.Tests
{
    /// <summary>
    /// Cookbook: 食物管理 (UCFoodManageViewModel) and 食谱管理 (UCCookbookViewModel, UCEditCookbookViewModel), driven
    /// through the handlers their view models call, with the arguments they pass, against stubs/SchoolApi.
    /// </summary>
    [Collection("Api")]
    public class CookbookTests
    {
        public CookbookTests(ApiFixture api)
        {
            api.Login();
            ConfigBase.SchoolId = api.Server.Store.School.Id;
        }

        /// <summary>
        /// AddFood of both view models: the search text becomes the new food's name
        /// </summary>
        static AddFoodModel FoodModel(string name, string foodId = null)
        {
            return new AddFoodModel { FoodId = foodId ?? Guid.NewGuid().ToString(), FoodName = name, SchoolId = ConfigBase.SchoolId, AdderId = ConfigBase.UserId };
        }

        /// <summary>
        /// UCFoodManageViewModel.LoadFoodList: page n of 50 is items (n-1)*50+1 .. n*50
        /// </summary>
        static List<FoodModel> FoodPage(string search, int page)
        {
            return Data<List<FoodModel>>(new GetFoodListHandler(ConfigBase.SchoolId, search.Trim(), (page - 1) * 50 + 1, page * 50).GetWithJWT());
        }

        /// <summary>
        /// UCCookbookViewModel.LoadCookbookList: the grade's week from its first day
        /// </summary>
        static List<FoodDayTypeModel> Week(string gradeId, DateTime startDate)
        {
            return Data<List<FoodDayTypeModel>>(new GetFoodWeekListForAdminHandler(gradeId, startDate).GetWithJWT());
        }

        #region 食物管理
        [Fact]
        public void FoodManage_AddedFoods_AreCountedSearchedAndPaged()
        {
            string prefix = Unique("菜");
            for (int i = 1; i <= 51; i++) Assert.True(Done(new AddFoodHandler().PostWithJWT(FoodModel(prefix + i))));

            Assert.Equal(51, Convert.ToInt32(new GetFoodCountHandler(ConfigBase.SchoolId, prefix).GetWithJWT().Data));
            Assert.Equal(50, FoodPage(prefix, 1).Count);
            Assert.Single(FoodPage(prefix, 2));
        }

        [Fact]
        public void FoodManage_RenameInGrid_ThenDelete()
        {
            var food = FoodModel(Unique("面条"));
            new AddFoodHandler().PostWithJWT(food);

            // UpdateFood sends the edited row as an AddFoodModel with its FoodId.
            string newName = food.FoodName + "汤";
            Assert.True(Done(new UpdateFoodHandler().PostWithJWT(FoodModel(newName, food.FoodId))));
            Assert.Equal(food.FoodId, FoodPage(newName, 1).Single().FoodId);

            Assert.True(Done(new DelFoodHandler().PostWithJWT(food.FoodId)));
            Assert.Empty(FoodPage(newName, 1));
        }
        #endregion

        #region 食谱管理
        [Fact]
        public void Cookbook_FoodAddedToSlot_ShowsInWeek_IsCopiedToOtherGrade_AndRemoved()
        {
            // UCCookbookViewModel.LoadWeekList: weeks of the term as "start~end"
            string[] week = PublicHelper.GetWeekList(PublicHelper.GetBeginDate(DateTime.Today), DateTime.Today.AddDays(14))[0].Split('~');
            DateTime startDate = DateTime.Parse(week[0]);
            string gradeId = Guid.NewGuid().ToString(), otherGradeId = Guid.NewGuid().ToString();
            var food = FoodModel(Unique("青菜"));
            new AddFoodHandler().PostWithJWT(food);

            // UCEditCookbookViewModel.AddCookbook on Tuesday's lunch slot (TypeOrder 3)
            var entry = new AddCookbookModel { Id = Guid.NewGuid().ToString(), FoodId = food.FoodId, GradeId = gradeId, AdderId = ConfigBase.UserId, CookDate = startDate.AddDays(1), CookType = "3" };
            Assert.True(Done(new AddCookbookHandler().PostWithJWT(entry)));
            var slot = Week(gradeId, startDate).Single();
            Assert.Equal(startDate.AddDays(1), slot.CookDate.Date);
            Assert.Equal(3, slot.TypeOrder);
            Assert.Equal(food.FoodName, slot.FoodList.Single().DicName);
            Assert.Equal(entry.Id, slot.FoodList.Single().Tag);

            // CopyCookbookCommand: one request per ticked grade, bounded by the week's dates
            var param = new Dictionary<string, string> { { "fromGradeId", gradeId }, { "toGradeId", otherGradeId }, { "startDate", week[0] }, { "endDate", week[1] }, { "adderId", ConfigBase.UserId } };
            new CopyCookbookHandler().PostWithJWT(param);
            Assert.Equal(food.FoodName, Week(otherGradeId, startDate).Single().FoodList.Single().DicName);
            // The editor sorts its food list by the use count of the slot's meal.
            var all = Data<List<FoodModel>>(new GetAllFoodListHandler(ConfigBase.SchoolId).GetWithJWT());
            Assert.Equal(2, all.Single(f => f.FoodId == food.FoodId).LunchNum);

            // DeleteSelelectedFoodCommand deletes by the entry id kept in Tag.
            Assert.True(Done(new DelCookbookHandler().PostWithJWT(slot.FoodList.Single().Tag)));
            Assert.Empty(Week(gradeId, startDate));
        }
        #endregion
    }
}
