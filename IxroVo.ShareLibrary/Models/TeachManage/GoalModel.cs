/*
 * An education goal record with opt-in JSON for its ID, name, intro, order number, object ID and
 * guideline target list. OrderNum and GuideTargetList notify through the lambda overload of
 * RaisePropertyChanged, which reads the property name from the expression. IsSelected notifies by
 * string name and is not serialized.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxroVo.ShareLibrary.Models.TeachManage
{
    /// <summary>
    /// 教育目标model
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GoalModel : ObservableObject
    {
        [JsonProperty]
        public string Id { get; set; }
        [JsonProperty]
        public string Name { get; set; }
        [JsonProperty]
        public string Intro { get; set; }

        private int orderNum;

        [JsonProperty]
        public int OrderNum
        {
            get { return orderNum; }
            set 
            {
                orderNum = value;
                base.RaisePropertyChanged<int>(() => OrderNum);
            }
        }

        [JsonProperty]
        public string ObjectId { get; set; }

        private List<GuideTargetModel> guideTargetList;

        /// <summary>
        /// Replacing the whole list raises PropertyChanged. Adding or removing items does not,
        /// because List&lt;T&gt; has no change events.
        /// </summary>
        [JsonProperty]
        public List<GuideTargetModel> GuideTargetList
        {
            get { return guideTargetList; }
            set {
                guideTargetList = value;
                base.RaisePropertyChanged<List<GuideTargetModel>>(() => GuideTargetList);
            }
        }

        private bool isSelected;
        /// <summary>
        /// 是否选中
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
