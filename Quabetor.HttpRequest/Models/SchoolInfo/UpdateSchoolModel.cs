/*
 * Carries the edited profile of one school, identified by SchoolId: name, an integer level, head's
 * name, phone, address, and integer province, city and county ids. It shares fields with
 * SchoolInfoModel but differs in types and names: SchoolLevel is an int, and the phone is
 * TelPhoneNumber instead of PhoneNumber. The three region ids are zero when not set.
 */
namespace Quabetor.HttpRequest.Models.SchoolInfo
{
    public class UpdateSchoolModel
    {
        public string SchoolId
        {
            get;
            set;
        }


        /// <summary>
        /// 学校名
        /// </summary>
        public string SchoolName
        {
            get;
            set;
        }



        /// <summary>
        /// 学校等级
        /// </summary>
        public int SchoolLevel
        {
            get;
            set;
        }



        /// <summary>
        /// 园长姓名
        /// </summary>
        public string PresidentName
        {
            get;
            set;
        }



        /// <summary>
        /// 电话号码
        /// </summary>
        public string TelPhoneNumber
        {
            get;
            set;
        }


        /// <summary>
        /// 学校地址
        /// </summary>
        public string SchoolAddress
        {
            get;
            set;
        }



        /// <summary>
        /// 省份ID
        /// </summary>
        public int ProvinceId
        {
            get;
            set;
        }



        /// <summary>
        /// 城市ID
        /// </summary>
        public int CityId
        {
            get;
            set;
        }



        /// <summary>
        /// 地区ID
        /// </summary>
        public int CountyId
        {
            get;
            set;
        }
    }
}
