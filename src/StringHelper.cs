/*
 * Holds shared static data: the database connection string read from application settings, and a
 * set of place-name arrays.
 */
namespace Down
{
	/// <summary>
	/// StringHelper 的摘要说明。
	/// </summary>
	public class StringHelper
	{
        /// <summary>
        /// 获得数据库连接字符串
        /// </summary>
        public static string Datastring
        {
            get { return StringHelper.datastring; }
        }

        /// <summary>
        /// Read once when the type is first used. If the ThreeInOneDatabase setting is missing,
        /// ToString on null makes type initialization fail, and every later use of StringHelper
        /// throws.
        /// </summary>
        private static string datastring = System.Configuration.ConfigurationSettings.AppSettings["ThreeInOneDatabase"].ToString();
        /// <summary>
        /// These are public, mutable arrays shared across the process, so any code can change their
        /// entries. The same province name appears in several of the lists below, so membership in
        /// one list does not exclude membership in another.
        /// </summary>
        public static string[] areastring = { "全国", "南方", "北方", "东北", "华北", "华中", "华东", "华南", "西南", "西北", "黄淮地区", "长江中下游地区" };
        public static string[] countrystring = { "北京", "天津", "河北", "山西", "内蒙古", "辽宁", "吉林", "黑龙江",  "上海", "江苏", "浙江", "安徽", "福建", "江西", "山东", "河南", "湖北", "湖南", "广东","广西", "海南", "重庆", "四川", "云南", "贵州",  "西藏", "陕西", "甘肃", "青海", "宁夏", "新疆", "台湾", "香港", "澳门" };
        public static string[] nanfangstring = { "上海", "江苏", "浙江", "福建", "江西",  "湖北", "湖南", "广东","广西", "海南", "重庆", "四川", "云南", "贵州" };
        public static string[] beifangstring = { "北京", "天津", "河北", "山西", "内蒙古", "辽宁", "吉林", "黑龙江",  "安徽", "山东", "河南", "西藏", "陕西", "甘肃", "青海", "宁夏", "新疆", };
        public static string[] dongbeistring = { "内蒙古", "辽宁", "吉林", "黑龙江", };
        public static string[] huabeistring = { "北京", "天津", "河北", "山西", "内蒙古",  "山东", "河南" };
        public static string[] huazhongstring = { "安徽", "江西",  "河南", "湖北", "湖南" };
        public static string[] huadongstring = {"上海", "江苏", "浙江", "安徽", "福建", "江西", };
        public static string[] huananstring = { "福建", "广东", "广西", "海南"};
        public static string[] xinanstring = { "重庆", "四川", "云南", "贵州","西藏"};
        public static string[] xibeistring = { "西藏","陕西", "甘肃", "青海", "宁夏", "新疆", };
        public static string[] huanghuaistring = { "河北", "江苏", "安徽", "山东",  "河南" };
        public static string[] changjiangstring = { "上海", "江苏", "浙江", "安徽", "江西","湖北", "湖南", };
	}
}
