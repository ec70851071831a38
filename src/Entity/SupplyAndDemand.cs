/*
 * Singleton that inserts downloaded supply-and-demand records into GongQiu, one column per
 * hashtable key, and prunes old records by publish time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Down.Entity
{
	/// <summary>
	/// SupplyAndDemand 的摘要说明。
	/// </summary>
	[Serializable]
	public class SupplyAndDemand : InfoTableBase
	{
		private static SupplyAndDemand instance;


		private SupplyAndDemand()
		{
			// Runs after the base constructor has loaded the settings with XmlManager.GetValue,
			// and passes the instance to XmlManager.SetValue.
			XmlManager.SetValue(this);
		}

		public static SupplyAndDemand Instance
		{
			get 
			{
				if(instance == null)
					instance = new SupplyAndDemand();
				return instance;
			}
		}

		public override void SaveNewsToDatabase(Hashtable info)
		{
			string strSql = "INSERT INTO [GongQiu] (";
			string strValue = " VALUES (";
			List<SqlParameter> parameters = new List<SqlParameter>();

			foreach(DictionaryEntry info1 in info)
			{
				// Each key becomes a bracketed column with ] doubled, paired with the numbered
				// parameter added in the same iteration.
				strSql += string.Format("[{0}]",info1.Key.ToString().Replace("]","]]"))+",";
				string paramName = "@p" + parameters.Count;
				strValue += paramName + ",";
				parameters.Add(CreateParameter(paramName, info1.Value));
			}

			strSql=strSql.TrimEnd(",".ToCharArray());
			strValue=strValue.TrimEnd(",".ToCharArray());
			strSql+=")";
			strValue+=")";
			SQLHelper.ExecuteNonQuery(datastring,CommandType.Text,strSql+strValue,parameters.ToArray());
		}
		
		
        #region 删除老供求信息
        public void deleteOldGongQiuInfo(int GongQiuHoldMonth)
        {
            // ToShortDateString follows the current culture, so the cutoff literal uses the
            // server's short date format. A value of 6 removes records published more than six
            // months ago.
            string strSql = string.Format("DELETE FROM [GongQiu] WHERE i_publish_time < '{0}'", DateTime.Now.AddMonths(GongQiuHoldMonth*-1).ToShortDateString());
            SQLHelper.ExecuteNonQuery(datastring, CommandType.Text, strSql);
        }
        #endregion
    
    }
}
