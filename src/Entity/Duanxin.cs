/*
 * Singleton that writes one text-message record into the Duanxin table, using each key of the
 * supplied hashtable as a column name and its value as a parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;//插入数据

namespace Down.Entity
{
	/// <summary>
	/// Duanxin 的摘要说明。
	/// </summary>
	[Serializable]
	public class Duanxin : InfoTableBase
	{
		private static Duanxin instance = null;

		public Duanxin()
		{
			

		}

		public static Duanxin Instance
		{
			get
			{
				if(instance == null)
					instance = new Duanxin();
				return instance;
			}
		}

		#region 保存短信信息

		public override void SaveNewsToDatabase(Hashtable info)
		{	
			#region 短信部分
			string strSql = "INSERT INTO [Duanxin] (";
			string strValue = " VALUES (";
			List<SqlParameter> parameters = new List<SqlParameter>();

			foreach(DictionaryEntry info1 in info)
			{
				// The column and its parameter are added in the same iteration, so they stay
				// paired whatever order the hashtable yields. For example, keys a and b give
				// ([a],[b]) VALUES (@p0,@p1), with any ] doubled inside a name.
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
			#endregion
		}


		#endregion
	}
}
