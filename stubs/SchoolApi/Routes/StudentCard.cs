// 学校 Web API 的替身（stand-in）：/api/StudentCard 接送卡（卡号记在关系人 Relation.CardNo 上）。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class StudentCardRoutes : IRoutes
    {
        BaseInfo data;

        public void Register(ApiServer api)
        {
            data = BaseInfo.Of(api.Store);
            api.Add("/api/StudentCard/GetStudentCardList", GetStudentCardList);
            api.Add("/api/StudentCard/GetStudentCardByCardNo", GetStudentCardByCardNo);
            // 0 新卡，2 已绑定
            api.Add("/api/StudentCard/GetCardStatus", r => ApiReply.Ok(IsBound(r["cardNo"]) ? 2 : 0));
            api.Add("/api/StudentCard/BindCard", BindCard);
            api.Add("/api/StudentCard/AddUser", AddUser);
            // 正文为 CardId（即持卡关系人的 Id）
            api.Add("/api/StudentCard/UnBindCard", r => ApiReply.Ok(Free(data.Relations.Where(x => x.Id == JsonConvert.DeserializeObject<string>(r.Body) && !string.IsNullOrEmpty(x.CardNo)))));
            // 正文为卡号
            api.Add("/api/StudentCard/UnBindCardByCardNo", r => ApiReply.Ok(Free(data.Relations.Where(x => x.CardNo == JsonConvert.DeserializeObject<string>(r.Body)))));
        }

        Relation HolderOf(string cardNo)
        {
            return string.IsNullOrEmpty(cardNo) ? null : data.Relations.FirstOrDefault(x => x.CardNo == cardNo);
        }

        /// <summary>
        /// 卡号已绑在关系人或教师（TeacherAttendRoutes 的教师卡）身上
        /// </summary>
        bool IsBound(string cardNo)
        {
            return HolderOf(cardNo) != null || TeacherAttendRoutes.TeacherCardsOf(data.Db).Contains(cardNo);
        }

        static bool Free(IEnumerable<Relation> holders)
        {
            var list = holders.ToList();
            list.ForEach(x => x.CardNo = null);
            return list.Count > 0;
        }

        /// <summary>
        /// CardInfoModel：CurrentStatus 1 正常（有卡），2 未发卡；SignCount 为这张卡的刷卡次数
        /// </summary>
        object CardOf(Relation x, Student s)
        {
            bool hasCard = !string.IsNullOrEmpty(x.CardNo);
            return new
            {
                StudentName = s.Name,
                CardId = hasCard ? x.Id : null,
                CardNo = x.CardNo,
                RelationId = x.Id,
                RelationName = x.RelationName,
                Phone = data.ParentOf(x).Phone,
                CurrentStatus = hasCard ? 1 : 2,
                SignCount = hasCard ? StudentAttendRoutes.SignsOf(data.Db).Count(g => g.CardNo == x.CardNo) : 0
            };
        }

        /// <summary>
        /// StudentCardModel：CardList 为各关系人（未解除的）一项
        /// </summary>
        object ModelOf(Student s)
        {
            var relations = data.Relations.Where(x => x.StudentId == s.Id && x.IsDel == 0).ToList();
            var sc = data.CurrentClassOf(s.Id);
            var c = sc == null ? null : data.ClassOf(sc.ClassId);
            return new
            {
                GrowingNo = s.GrowingNo,
                StudentId = s.Id,
                StudentName = s.Name,
                Header = data.Db.Url(s.HeadPhoto),
                Sex = s.Sex,
                Birthday = s.Birthday.ToString("yyyy-MM-dd"),
                CardTotalNum = relations.Count(x => !string.IsNullOrEmpty(x.CardNo)),
                RelationNum = relations.Count,
                SchoolName = data.Db.School.Name,
                ClassName = c == null ? null : c.Name,
                CardList = relations.Select(x => CardOf(x, s)).ToList()
            };
        }

        /// <summary>
        /// 在班的正常幼儿（classId 为空时所有班），searchContent 按姓名或编号找
        /// </summary>
        ApiReply GetStudentCardList(ApiRequest r)
        {
            string classId = r["classId"], search = r["searchContent"];
            return ApiReply.Ok(data.Students.Where(s =>
            {
                var sc = data.CurrentClassOf(s.Id);
                return s.Status == 0 && sc != null && (string.IsNullOrEmpty(classId) || sc.ClassId == classId)
                    && (string.IsNullOrEmpty(search) || s.Name.Contains(search) || (s.GrowingNo ?? string.Empty).Contains(search));
            }).Select(ModelOf).ToList());
        }

        ApiReply GetStudentCardByCardNo(ApiRequest r)
        {
            var holder = HolderOf(r["cardNo"]);
            if (holder == null) return ApiReply.Fail(Status.ParamError, "该卡未绑定");
            return ApiReply.Ok(ModelOf(data.Students.First(s => s.Id == holder.StudentId)));
        }

        /// <summary>
        /// {relationId, cardNo}：卡已被别人绑定时不绑；答复 CardInfoModel
        /// </summary>
        ApiReply BindCard(ApiRequest r)
        {
            var m = r.Json();
            var relation = data.Relations.FirstOrDefault(x => x.Id == (string)m["relationId"] && x.IsDel == 0);
            string cardNo = (string)m["cardNo"];
            if (relation == null || string.IsNullOrEmpty(cardNo)) return ApiReply.Fail(Status.ParamError, "关系人不存在");
            if (IsBound(cardNo) && HolderOf(cardNo) != relation) return ApiReply.Fail(Status.ParamError, "该卡已被绑定");
            relation.CardNo = cardNo;
            return ApiReply.Ok(CardOf(relation, data.Students.First(s => s.Id == relation.StudentId)));
        }

        /// <summary>
        /// {phone, studentId, relationName, cardNo}：新关系人带一张卡；答复 E_Relation_Status
        /// （1 重复关系名，2 重复手机号，3 成功，4 出错）；同一手机号码为同一家长账号
        /// </summary>
        ApiReply AddUser(ApiRequest r)
        {
            var m = r.Json();
            string studentId = (string)m["studentId"], name = (string)m["relationName"], phone = (string)m["phone"], cardNo = (string)m["cardNo"];
            var relations = data.Relations.Where(x => x.StudentId == studentId && x.IsDel == 0).ToList();
            if (!data.Students.Any(s => s.Id == studentId) || string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(cardNo) || IsBound(cardNo)) return ApiReply.Ok(4);
            if (relations.Any(x => x.RelationName == name)) return ApiReply.Ok(1);
            if (!string.IsNullOrEmpty(phone) && relations.Any(x => data.ParentOf(x).Phone == phone)) return ApiReply.Ok(2);
            var parent = data.ParentByPhone(phone);
            data.Relations.Add(new Relation { Id = Store.NewId(), StudentId = studentId, UserId = parent.Id, RelationName = name, CardNo = cardNo, RelationDate = DateTime.Now });
            return ApiReply.Ok(3);
        }
    }
}
