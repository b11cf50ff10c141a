using Quabetor.HttpRequest.Models;
using System;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// Request body for a theme; UseToGradeLevels holds grade levels as strings, and IsPublish is
    /// an int flag rather than a bool.
    /// </summary>
    public class AddThemeModel
    {
        /// <summary>
        /// 主题Id
        /// </summary>
        public string ThemeId { get; set; }

        /// <summary>
        /// 主题名称
        /// </summary>
        public string ThemeName { get; set; }

        /// <summary>
        /// 主题内容
        /// </summary>
        public string ThemeContent { get; set; }

        /// <summary>
        /// 添加人Id
        /// </summary>
        public string AdderId { get; set; }

        /// <summary>
        /// 应用年级
        /// </summary>
        public List<String> UseToGradeLevels { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<FileModel> FileList { get; set; }

        /// <summary>
        /// 是否发布
        /// </summary>
        public int IsPublish { get; set; }

        /// <summary>
        /// 幼儿园Id
        /// </summary>
        public string SchoolId { get; set; }
    }
}
