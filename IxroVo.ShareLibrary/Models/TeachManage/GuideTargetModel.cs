/*
 * Flat record for one guideline target. Each object carries its field, type and target names with
 * their own order numbers, plus a short name and a field color, all serialized opt-in. Only
 * IsSelected notifies bindings, and it is kept out of JSON.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;

namespace IxroVo.ShareLibrary.Models.TeachManage
{
    /// <summary>
    /// 指导纲要目标树状model
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GuideTargetModel : ObservableObject
    {
        [JsonProperty]
        public string Id { get; set; }
        [JsonProperty]
        public string FieldName { get; set; }
        [JsonProperty]
        public int FieldOrderNum { get; set; }
        [JsonProperty]
        public string TypeName { get; set; }
        [JsonProperty]
        public int TypeOrderNum { get; set; }
        [JsonProperty]
        public string TargetName { get; set; }
        [JsonProperty]
        public int TargetOrderNum { get; set; }
        [JsonProperty]
        public string ShortName { get; set; }
        [JsonProperty]
        public string FieldColor { get; set; }

        /// <summary>
        /// UI-only selection state. It has no JsonProperty, so it resets to false whenever the
        /// object is deserialized.
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// 是否是选中
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
