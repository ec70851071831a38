/*
 * Singleton that inserts one published-info record into the Fabu table, turning each hashtable key
 * into a column and each value into a numbered parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;//插入数据

namespace Down.Entity
{
	/// <summary>
	/// Fabu 的摘要说明。
	/// </summary>
	[Serializable]
	public class Fabu : InfoTableBase
	{
		private static Fabu instance = null;


		public Fabu()
		{
			
		}

		public static Fabu Instance
		{
			get
			{
				if(instance == null)
					instance = new Fabu();
				return instance;
			}
		}

		#region 保存发布信息

		public override void SaveNewsToDatabase(Hashtable info)
		{	
			// Read on every save. The value is put in front of the wavfilepath entry, so the
			// stored path is the configured base followed by the downloaded value.
			string url = System.Configuration.ConfigurationSettings.AppSettings["WavUrl"].ToString();
			string strSql = "INSERT INTO [Fabu] (";
			string strValue = " VALUES (";			
			List<SqlParameter> parameters = new List<SqlParameter>();
		
			foreach(DictionaryEntry info1 in info)
			{	
				strSql +=string.Format("[{0}]",info1.Key.ToString().Replace("]","]]"))+",";
				string paramName = "@p" + parameters.Count;
				strValue += paramName + ",";
				// The key match ignores case, so WavFilePath and wavfilepath both get the prefix.
				if(info1.Key.ToString().ToLower()=="wavfilepath")
					parameters.Add(CreateParameter(paramName, url+info1.Value));
				else
					parameters.Add(CreateParameter(paramName, info1.Value));
			}

			strSql=strSql.TrimEnd(",".ToCharArray());
			strValue=strValue.TrimEnd(",".ToCharArray());
			strSql+=")";
			strValue+=")";
			SQLHelper.ExecuteNonQuery(datastring,CommandType.Text,strSql+strValue,parameters.ToArray());
		}

		#endregion
	}
}
