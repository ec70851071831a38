/*
 * Stores downloaded price records in one of two ways, chosen by DownloadRules.DownloadMode. In the
 * default mode each record is copied column for column into CaiLanZi. In GetLocalPrice mode only
 * records whose area_id starts with a fixed prefix go into Price_List, with product and market
 * names turned into IDs through the Price_Class and Price_Market lookup tables; unknown names are
 * inserted first. The lookup tables are cached on the singleton and reloaded after each insert.
 * The query and cleanup methods read and prune CaiLanZi by its Time_id column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web;
namespace Down.Entity
{
	/// <summary>
	/// Price 的摘要说明。
	/// </summary>
	[Serializable]
	public class Price : InfoTableBase
	{
		private static Price instance = null;
        /// <summary>
        /// Cached ID and Name rows of Price_Class for SiteID 2, refreshed after each new class is
        /// inserted.
        /// </summary>
        public DataTable dtPrice_Class;
        public DataTable dtPrice_Market;
        private Price()
		{
            DownloadRules dr = DownloadRules.Instance;
            // The tables are loaded only in GetLocalPrice mode, and a failed query is ignored,
            // which leaves them null. The mode is read once, when the singleton is created.
            if (dr.DownloadMode == "GetLocalPrice")
            {
                try
                {
                    dtPrice_Class = SQLHelper.ExecuteDataTable(datastring, CommandType.Text, "SELECT ID,Name FROM Price_Class WHERE SiteID = '2'");
                    dtPrice_Market = SQLHelper.ExecuteDataTable(datastring, CommandType.Text, "SELECT ID,Name FROM Price_Market WHERE SiteID = '2'");
                }
                catch
                {
                    
                }
             }
		}

		public static Price Instance
		{
			get
			{
				if(instance == null)
					instance = new Price();
				return instance;
			}
		}

		#region 保存产品信息
		public override void SaveNewsToDatabase(Hashtable info)
		{
            DownloadRules dr = DownloadRules.Instance;
            // The Excel workbook supplies default units for new products. A non-empty
            // ConsultExcelFileName replaces the default file name within the same folder.
            string excelfilepath = "~/DownloadService/ProductInfo.xls";
            try
            {
                if (dr.ConsultExcelFileName != null && dr.ConsultExcelFileName != "")
                    excelfilepath = "~/DownloadService/" + dr.ConsultExcelFileName;
            }
            catch
            {
                
            }
            // MapPath goes through the current HTTP request, so this method needs a web request
            // context.
            excelfilepath = HttpContext.Current.Server.MapPath(excelfilepath);
            
            // Any mode other than GetLocalPrice copies every key into CaiLanZi, building columns
            // and numbered parameters in the same loop so they stay paired.
            if (dr.DownloadMode != "GetLocalPrice")
            {
                string strSql = "INSERT INTO [CaiLanZi] (";
                string strValue = " VALUES (";
                List<SqlParameter> parameters = new List<SqlParameter>();

                foreach (DictionaryEntry info1 in info)
                {
                    strSql += string.Format("[{0}]", info1.Key.ToString().Replace("]", "]]")) + ",";
                    string paramName = "@p" + parameters.Count;
                    strValue += paramName + ",";
                    parameters.Add(CreateParameter(paramName, info1.Value));
                }

                strSql = strSql.TrimEnd(",".ToCharArray());
                strValue = strValue.TrimEnd(",".ToCharArray());
                strSql += ")";
                strValue += ")";
                SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, strSql + strValue, parameters.ToArray());
            }
            else
            {
                string strAreaID = "650000";
                // If the last two digits add up to zero they are both zero. TrimEnd('0') then
                // strips every trailing zero, so 650000 becomes the prefix 65.
                if (0 == (int.Parse(strAreaID[strAreaID.Length - 1].ToString()) + int.Parse(strAreaID[strAreaID.Length - 2].ToString())))
                {
                    strAreaID = strAreaID.TrimEnd('0').TrimEnd('0');
                }
                // Records outside the prefix are skipped without any insert; a missing area_id key
                // makes this line throw.
                if (info["area_id"].ToString().StartsWith(strAreaID))
                {
                    StringBuilder strSql = new StringBuilder("INSERT INTO [Price_List] (");
                    StringBuilder strValue = new StringBuilder(" VALUES (");
                    List<SqlParameter> parameters = new List<SqlParameter>();
                    // Read before the loop because the hashtable has no fixed order, and
                    // product_id needs the name even when product_desc comes later.
                    string strProductName = info["product_desc"].ToString();
                    foreach (DictionaryEntry info1 in info)
                    {

                        // Only time_id, product_id, price and area_desc add columns. area_id and
                        // product_desc are handled elsewhere, and any other key is dropped.
                        switch (info1.Key.ToString().ToLower())
                        {
                            case "time_id":
                                strSql.AppendFormat("[PostDate],");
                                strValue.Append("@PostDate,");
                                parameters.Add(CreateParameter("@PostDate", info1.Value.ToString()));
                                break;
                            case "product_id":
                                int iProduct_ID = int.Parse(info1.Value.ToString());
                                int iClassID = 0;
                                string typeName = "其它";
                                // The first digit of the product code chooses a category name: 1
                                // to 5 each select their own name, while 6 to 9, 0 or any other
                                // character keep the default.
                                switch (info1.Value.ToString()[0].ToString())
                                {
                                    case "1":
                                        typeName = "蔬菜";
                                        break;
                                    case "2":
                                        typeName = "瓜果";
                                        break;
                                    case "3":
                                        typeName = "畜产品";
                                        break;
                                    case "4":
                                        typeName = "水产品";
                                        break;
                                    case "5":
                                        typeName = "粮油";
                                        break;
                                    case "6":
                                        typeName = "其它";
                                        break;
                                    case "7":
                                        typeName = "其它";
                                        break;
                                    case "8":
                                        typeName = "其它";
                                        break;
                                    case "9":
                                        typeName = "其它";
                                        break;
                                }
                                // The category ID becomes the parent of any new product class; it
                                // stays 0 when no class has that name.
                                DataRow[] drs = dtPrice_Class.Select("NAME = '" + typeName + "'");
                                if (drs.Length > 0)
                                    iClassID = int.Parse(drs[0][0].ToString());

                                strSql.AppendFormat("[ClassID],");
                                DataRow[] drs2 = dtPrice_Class.Select("NAME = '" + strProductName.Replace("'", "''") + "'");
                                
                                GetProductClass.GetProductInfo objGenProInfo = new GetProductClass.GetProductInfo();
                                // For an unknown product, insert it under the category with its
                                // unit taken from the Excel sheet, reload the cache, then look it
                                // up again.
                                if (drs2.Length <= 0)
                                {
                                    objGenProInfo = new GetProductClass.GetProductInfo();
                                    string defaultUnit = objGenProInfo.GetThisProductUnit(iProduct_ID.ToString(), excelfilepath);
                                    string strSql1 = "INSERT INTO [Price_Class] (SiteID,NAME,ParentID,DefaultUnit) VALUES ('{0}',@Name,'{1}',@DefaultUnit)";
                                    string sqlExecute = string.Format(strSql1, 2, iClassID);
                                    SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, sqlExecute, new SqlParameter[] { CreateParameter("@Name", strProductName), CreateParameter("@DefaultUnit", defaultUnit) });
                                    dtPrice_Class = SQLHelper.ExecuteDataTable(datastring, CommandType.Text, "SELECT ID,Name FROM Price_Class WHERE SiteID = '2'");
                                    drs2 = dtPrice_Class.Select("NAME = '" + strProductName.Replace("'", "''") + "'");
                                    if (drs2.Length <= 0)
                                    {
                                        // If the name is still not found, the row named 未命名 is
                                        // used. Failing that, ClassID is written as 0 and break
                                        // leaves the case early.
                                        drs2 = dtPrice_Class.Select("NAME = '未命名'");
                                        if (drs2.Length <= 0)
                                        {
                                            strValue.AppendFormat("'0',");
                                            break;
                                        }
                                    }
                                }
                                // The class ID goes into the statement as a quoted literal rather
                                // than as a parameter.
                                strValue.AppendFormat("'" + drs2[0][0].ToString() + "',");
                                break;
                            case "price":
                                strSql.AppendFormat("[Price2],");
                                strValue.Append("@Price2,");
                                parameters.Add(CreateParameter("@Price2", info1.Value.ToString()));
                                break;
                            case "area_id":
                                break;
                            case "product_desc":
                                strProductName = info1.Value.ToString();
                                break;
                            case "area_desc":
                                strSql.AppendFormat("[MarketID],");
                                // Markets follow the same find, insert, reload and find-again
                                // steps as products, so the new row's ID is picked up from the
                                // refreshed cache.
                                DataRow[] drs1 = dtPrice_Market.Select("NAME = '" + info1.Value.ToString().Replace("'", "''") + "'");
                                if (drs1.Length <= 0)
                                {
                                    string sqlExecute = string.Format("INSERT INTO [Price_Market] (SiteID,NAME) VALUES ('{0}',@Name)", 2);
                                    SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, sqlExecute, new SqlParameter[] { CreateParameter("@Name", info1.Value) });
                                    dtPrice_Market = SQLHelper.ExecuteDataTable(datastring, CommandType.Text, "SELECT ID,Name FROM Price_Market WHERE SiteID = '2'");
                                    drs1 = dtPrice_Market.Select("NAME = '" + info1.Value.ToString().Replace("'", "''") + "'");
                                }
                                strValue.AppendFormat("'" + drs1[0][0].ToString() + "',");
                                break;
                        }
                    }
                    // Turns the trailing comma of each builder into the closing parenthesis, so
                    // ([PostDate],[Price2], becomes ([PostDate],[Price2]).
                    strSql = strSql.Replace(',', ')', strSql.Length - 1, 1);
                    strValue = strValue.Replace(',', ')', strValue.Length - 1, 1);
                    SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, strSql.ToString() + strValue.ToString(), parameters.ToArray());
                }
            }
		}
		#endregion

		#region 根据日期查询数据
		/// <summary>
		/// Matches CaiLanZi rows by product and market strictly between the two dates. Both bounds
		/// are exclusive and are sent as eight-digit yyyyMMdd strings, the same form
		/// deleteOldPriceInfo compares against.
		/// </summary>
		public DataTable SelectByDate(string product,string market,DateTime startDate,DateTime endDate)
		{
			string strSql="SELECT * FROM [CaiLanZi] WHERE Product_desc=@Product AND Area_desc=@Market AND (Time_id>@StartDate AND Time_id<@EndDate)";
			SqlParameter[] parameters = new SqlParameter[]
			{
				CreateParameter("@Product",product),
				CreateParameter("@Market",market),
				CreateParameter("@StartDate",startDate.ToString("yyyy-MM-dd").Replace("-",string.Empty)),
				CreateParameter("@EndDate",endDate.ToString("yyyy-MM-dd").Replace("-",string.Empty))
			};
			return SQLHelper.ExecuteDataTable(datastring,CommandType.Text,strSql,parameters);
		}
		#endregion

		#region 根据具体产品、日期查询数据
		/// <summary>
		/// Returns the rows for one product on a single day, with the day sent as a yyyyMMdd
		/// string.
		/// </summary>
		public DataTable SelectByTable(string product,DateTime timeid)
		{
			string SQL="SELECT * FROM [CaiLanZi] WHERE Product_desc=@Product AND Time_id=@TimeID";
			SqlParameter[] parameters = new SqlParameter[]
			{
				CreateParameter("@Product",product),
				CreateParameter("@TimeID",timeid.ToString("yyyy-MM-dd").Replace("-",string.Empty))
			};
			return SQLHelper.ExecuteDataTable(datastring,CommandType.Text,SQL,parameters);
		}
		#endregion

        #region 删除老价格数据
        public void deleteOldPriceInfo(int priceHoldMonth)
        {
            // The cutoff is today minus priceHoldMonth months, as yyyyMMdd. A value of 3 deletes
            // rows more than three months old, and 0 deletes everything before today.
            string strSql = string.Format("DELETE FROM [CaiLanZi] WHERE Time_id < '{0}'", DateTime.Now.AddMonths(priceHoldMonth * -1).ToString("yyyyMMdd"));
            SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, strSql);
        }
        #endregion
	}
}
