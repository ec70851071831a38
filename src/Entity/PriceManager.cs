/*
 * Gives callers holding loosely typed values a date-range query on the Price singleton, converting
 * each argument with ToString and DateTime.Parse.
 */
using System;
using System.Data;
using System.Web;

namespace Down.Entity
{
	/// <summary>
	/// PriceManager 的摘要说明。
	/// </summary>
	public class PriceManager
	{
        public PriceManager()
		{
			
		}
		#region 根据日期查询数据
        public DataTable SelectByDate(object product, object market, object startDate,object endDate)
		{
			Price a = Price.Instance;
			return a.SelectByDate(product.ToString(),market.ToString(),DateTime.Parse(startDate.ToString()),DateTime.Parse(endDate.ToString()));
		}
		#endregion
	}
}
