/*
 * Singleton for technology-info records. It keeps a list of customised IDs that XmlManager loads
 * and saves alongside the base rules. A downloaded record is inserted into KeJiXX unless it came
 * from this site's own account or its info_id is already stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;//插入数据
using System.Web;

using Down.Entity;
namespace Down.Entity
{
	/// <summary>
	/// Technological 的摘要说明。
	/// </summary>
	[Serializable]
	public class Technological:InfoTableBase
	{
		private static Technological instance = null;

		private ArrayList customize;

		/// <summary>
		/// Reference to the DownloadRules singleton, whose user name is read on every save.
		/// </summary>
		DownloadRules dr=null;
		

		private Technological()
		{
			this.customize=new ArrayList();
			XmlManager.GetCustomize(this);
			dr=DownloadRules.Instance;
			
		}

		public ArrayList Customize
		{
			get{return customize;}
		}

		public static Technological Instance
		{
			get
			{
				if(instance == null)
					instance = new Technological();
				return instance;
			}
		}
		public void AddCustomize(string id)
		{
			customize.Add(id);
		}
		public void DeleteCustomize(string id)
		{
			customize.Remove(id);
		}
		/// <summary>
		/// Writes the base rules first and then the customised ID list, so one call stores both
		/// parts of the settings.
		/// </summary>
		public override void SaveToFile()
		{
			base.SaveToFile ();
			XmlManager.SetCustomize(this);
		}

		#region 保存科技信息

		public override void SaveNewsToDatabase(Hashtable info)
		{	
			//如果是从本站下载上去的，就不再下载
			//如果当前用户名等于下载过来的用户名，则不下载
			if(info["info_source"]!=null && info["info_source"].ToString()==dr.UserName.Remove(6,2))
			{
				return ;
			}
			
			//如果数据库里面有记录，则不进行保存
			string count=SQLHelper.ExecuteScalar(datastring,CommandType.Text,"Select count(*) From KejiXX Where Info_ID=@Info_ID",new SqlParameter[]{CreateParameter("@Info_ID",info["info_id"])}).ToString();
			if(int.Parse(count)>=1)
			{
				return ;
			}
			
			string strSql = "INSERT INTO [KeJiXX] (";
			string strValue = " VALUES (";
			List<SqlParameter> parameters = new List<SqlParameter>();
			foreach(DictionaryEntry info1 in info)
			{
				strSql +=string.Format("[{0}]",info1.Key.ToString().Replace("]","]]"))+",";
				string paramName = "@p" + parameters.Count;
				strValue += paramName + ",";
				// Only count keeps its original value. Every other value becomes a string with
				// single quotes replaced by double quotes.
				if(info1.Key.ToString().ToLower()=="count")
					parameters.Add(CreateParameter(paramName, info1.Value));
				else
					parameters.Add(CreateParameter(paramName, info1.Value.ToString().Replace("'","\"")));
				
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
