/*
 * Logs into the remote site with the credentials held by the DownloadRules singleton and returns
 * the client that sent that request. It also looks up a Catalog row by parent ID and name and
 * returns one of its columns as the kind ID.
 */
using System.Data;
using System.Data.SqlClient;//插入数据
using Down.Entity ;

namespace Down
{
	public class ClassUpTechnological
	{
		public ClassUpTechnological()
		{
			
		}
		

		#region 登录三电合一
		public SRWebClient LoginToThreeInOne()
		{
			// The user name and password come from the shared DownloadRules settings, so they are
			// whatever was last loaded or saved there.
			DownloadRules dr = DownloadRules.Instance;
			RequestData data = new RequestData();
			//用户名和密码  
			data.AddField("username",dr.UserName);
			data.AddField("password",dr.Password);
			SRWebClient sr = new SRWebClient();//使用SRWebClient类请求登陆网站
			sr.Request("http://sdhy.agri.gov.cn/sdhy/member/inc/login.jsp",data);//将用户名和密码传给登陆页面
			return sr;//返回登陆的网页
		}
		#endregion

		public string GetKind(string parentID,string name)
		{
			string strSql = "SELECT * FROM [Catalog] WHERE ParentID = @ParentID AND Name = @Name";
			SqlParameter[] parameters = new SqlParameter[]
			{
				new SqlParameter("@ParentID", parentID == null ? string.Empty : parentID),
				new SqlParameter("@Name", name == null ? string.Empty : name)
			};
			IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,strSql,parameters);
			string id = string.Empty;
			// Only the first matching row is read. Index 2 is the third column of SELECT *, and an
			// empty string comes back when no row matches; null arguments are searched as empty
			// strings.
			if(dr.Read())
				id = dr.GetString(2);
			dr.Close();
			return id;
		}
	}
}
