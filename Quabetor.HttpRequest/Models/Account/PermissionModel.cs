/*
 * Describes one permission or module entry; entries nest children of the same type in
 * SubModuleList, forming the tree that AccountModel.PermissionList holds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quabetor.HttpRequest.Models.Account
{
    /// <summary>
    /// Opt-in serialization means Json.NET reads and writes only the five members marked
    /// JsonProperty, so ModuleIcon and SubModuleList are skipped.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PermissionModel
    {
        [JsonProperty]
        public string Id { get; set; }
        [JsonProperty]
        public int PermissionNum { get; set; }
        [JsonProperty]
        public string ParentId { get; set; }
        [JsonProperty]
        public string PermissionName { get; set; }
        [JsonProperty]
        public string PermissionTitle { get; set; }

        public string ModuleIcon { get; set; }

        /// <summary>
        /// 子模块
        /// </summary>
        public List<PermissionModel> SubModuleList { get; set; }
    }
}
