/*
 * Field guidance item serialized under opt-in Newtonsoft.Json rules. Only the JsonProperty members
 * are read or written, so IsSelected is view-only state that is never sent or loaded.
 */
using IxroVo.ShareLibrary.Models.TeachManage;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quabetor.Modules.TeachManage.Models
{
    /// <summary>
    /// 课标指导要点模型
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GuideModel : ObservableObject
    {
        /// <summary>
        /// 领域Id
        /// </summary>
        [JsonProperty]
        public string FieldId { get; set; }

        /// <summary>
        /// 领域名称
        /// </summary>
        [JsonProperty]
        public string FieldName { get; set; }

        /// <summary>
        /// 领域简拼名称
        /// </summary>
        [JsonProperty]
        public string FieldShortName { get; set; }

        /// <summary>
        /// 领域颜色
        /// </summary>
        [JsonProperty]
        public string FieldColor { get; set; }

        /// <summary>
        /// 指导要点列表
        /// </summary>
        [JsonProperty]
        public List<GuideTargetModel> TaregetList { get; set; }

        private bool isSelected;

        /// <summary>
        ///是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // Uses the expression overload, so the raised name follows a rename of the
                // property instead of relying on a string literal.
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
