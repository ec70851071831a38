/*
 * Singleton for query statistics. One incoming record is split into a row for each entry of its
 * semicolon-separated querycontents. GetInfo reads back the main rows of a given day together with
 * the matching KejiXX question.
 */
using System;
using System.Data;
using System.Data.SqlClient;//插入数据
using System.Collections;


namespace Down.Entity
{
	/// <summary>
	/// Tongji 的摘要说明。
	/// </summary>
	[Serializable]
	public class Tongji : InfoTableBase
	{
		private static Tongji instance = null;
		private Tongji()
		{

		}

		public static Tongji Instance
		{
			get
			{
				if(instance == null)
					instance = new Tongji();
				return instance;
			}
		}

		#region 保存信息
		public override void SaveNewsToDatabase(Hashtable info)
		{	
			string strSql = "INSERT INTO [Tongji] (";
			string strValue = " VALUES (";

			string[] Querycontents=new string[]{""};
			ArrayList values = new ArrayList();
		
			foreach(DictionaryEntry info1 in info)
			{	
				strSql +=string.Format("[{0}]",info1.Key.ToString().Replace("]","]]"))+",";
				if(info1.Key.ToString().ToLower()=="querycontents")
				{
					// Trailing semicolons are dropped before splitting, so a;b; yields two rows, a
					// and b.
					Querycontents=info1.Value.ToString().TrimEnd(';').Split(";".ToCharArray());
					strValue += "@QueryContents,";
				}
				else
				{
					strValue += "@p" + values.Count + ",";
					values.Add(info1.Value);
				}
			}
	
			strSql+="[Main]";
			strValue+="@Main";
			strSql+=")";
			strValue+=")";
			// Every row shares the other values. Only the first row gets Main 1 and the rest get
			// 0. With no querycontents key the array keeps its single empty entry, so one main row
			// is still inserted.
			for(int i=0;i<Querycontents.Length;i++)
			{
				if(i==0)
					SQLHelper.ExecuteNonQuery(datastring,CommandType.Text,strSql+strValue,CreateRowParameters(values,Querycontents[i],"1"));
				else
					SQLHelper.ExecuteNonQuery(datastring,CommandType.Text,strSql+strValue,CreateRowParameters(values,Querycontents[i],"0"));
				
			}
		}

		private static SqlParameter[] CreateRowParameters(ArrayList values,string queryContent,string main)
		{
			SqlParameter[] parameters = new SqlParameter[values.Count + 2];
			for(int j=0;j<values.Count;j++)
				parameters[j] = CreateParameter("@p" + j, values[j]);
			parameters[values.Count] = CreateParameter("@QueryContents", queryContent);
			parameters[values.Count + 1] = CreateParameter("@Main", main);
			return parameters;
		}

		#endregion
		#region 获取掌机下载信息
		public DataTable GetInfo(DateTime lastUpdate)
		{
			// A DATEDIFF of zero days keeps records from the same calendar day as lastUpdate. Only
			// Main rows are kept, so each split record appears once.
			string strSql=string.Format("SELECT tongji.*,KejiXX.Question from Tongji left outer join (select * from KejiXX where Info_ID <>'') as KejiXX on Tongji.querycontents=KejiXX.Info_ID  WHERE DATEDIFF(d,'{0}',Tongji.phonedate) = 0 AND Tongji.Main = 1",lastUpdate.ToString());
			return SQLHelper.ExecuteDataTable(datastring,CommandType.Text,strSql);
		}
		#endregion
	}
}
