/*
 * Handlers for the duty item endpoints: a list query keyed by school, plus add, use-default,
 * update and delete operations. Only the list constructor adds a parameter. The other four set
 * their route and nothing else.
 */
using Quabetor.HttpRequest;
using Quabetor.HttpRequest.Handlers;

namespace Quabetor.HttpRequest.Handlers
{
    /// <summary>
    /// 获取职责清单
    /// </summary>
    public class GetDutyItemListHandler : HttpRequestHandler
    {
        /// <summary>
        /// schoolId goes to AddParameter unchanged, with no null or empty check here.
        /// </summary>
        public GetDutyItemListHandler(string schoolId)
        {
            Route = "/api/DutyItem/GetDutyItemList";
            AddParameter("schoolId", schoolId);
        }
    }

    /// <summary>
    /// 添加职责
    /// </summary>
    public class AddDutyItemHandler : HttpRequestHandler
    {
        public AddDutyItemHandler()
        {
            Route = "/api/DutyItem/AddDutyItem";
        }
    }

    /// <summary>
    /// 使用默认职责
    /// </summary>
    public class UseDefaultDutyItemHandler : HttpRequestHandler
    {
        public UseDefaultDutyItemHandler()
        {
            Route = "/api/DutyItem/UseDefaultDutyItem";
        }
    }

    /// <summary>
    /// 修改职责
    /// </summary>
    public class UpdateDutyItemHandler : HttpRequestHandler
    {
        public UpdateDutyItemHandler()
        {
            Route = "/api/DutyItem/UpdateDutyItem";
        }
    }
    /// <summary>
    /// 职责图片删除
    /// </summary>
    public class DelDutyItemHandler : HttpRequestHandler
    {
        public DelDutyItemHandler()
        {
            Route = "/api/DutyItem/DelDutyItem";
        }
    }
}
