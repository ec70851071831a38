/*
 * Forwards a product-and-day query to the Price singleton, converting the loosely typed arguments
 * with ToString and DateTime.Parse.
 */
using System;
using System.Data;
using System.Web;
namespace Down.Entity
{
	/// <summary>
	/// ProductManager 的摘要说明。
	/// </summary>
	public class ProductManager
	{

		public ProductManager()
		{
		}
		#region 根据产品和日期查询数据
		public DataTable SelectByProduct(object product,object timeid)
		{
			Price a = Price.Instance;
			return a.SelectByTable(product.ToString(),DateTime.Parse(timeid.ToString()));
		}
		#endregion
	}
}
