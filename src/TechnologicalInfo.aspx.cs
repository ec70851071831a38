/*
 * Page that shows one KeJiXX record, picked by the id request value, in a set of labels. Page_Load
 * reads the id, and on first load SetInfo fetches the row through SQLHelper.ExecuteReader and
 * fills each label.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Down;
using System.Data.SqlClient;
using GYQM.BS;
using GCMS.Classes;
namespace Down
{
	/// <summary>
	/// TechnologicalInfo 的摘要说明。
	/// </summary>
	public class TechnologicalInfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblQuestion;
		protected System.Web.UI.WebControls.Label lblAnswer;
		protected System.Web.UI.WebControls.Label lblInfo_Adaptation;
		protected System.Web.UI.WebControls.Label lblLoad_Date;
		protected System.Web.UI.WebControls.Label lblInfo_Group;
		protected System.Web.UI.WebControls.Label lblInfo_Sort;
		protected System.Web.UI.WebControls.Label lblInfo_Division;
		protected System.Web.UI.WebControls.Label lblInfo_Section;
		protected System.Web.UI.WebControls.Label lblInfo_Unit;
		protected System.Web.UI.WebControls.Label lblOperation_Phase;
		string id=string.Empty;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing or empty id only queues a script that alerts and closes the window.
			// Execution continues, so SetInfo still runs with an empty id, matches no row, and
			// leaves the labels unchanged.
			if(Request["id"]!=null && Request["id"].ToString()!=string.Empty)
				id=Request["id"].ToString();
			else
				Response.Write("<script>alert('参数错误。');window.close();</script>");
			
			if(!IsPostBack)
			    SetInfo(id);
		}
		private void SetInfo(string infoid)
		{
			string strSelect="SELECT * FROM [KeJiXX] WHERE Info_id = @Info_id";
			// The id is sent as a parameter, so its text is never spliced into the SQL.
			IDataReader dr = Down.SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,strSelect,new SqlParameter("@Info_id",infoid));
			// Only the first matching row is shown. Each column maps DBNull to empty text, and
			// other values are HTML-encoded before they reach a label.
			if(dr.Read())
			{
				lblQuestion.Text= dr["Question"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Question"].ToString());
				lblAnswer.Text = dr["Answer"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Answer"].ToString());
				lblInfo_Adaptation.Text = dr["Info_Adaptation"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Adaptation"].ToString());
				lblLoad_Date.Text= dr["Load_Date"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Load_Date"].ToString());
				lblInfo_Group.Text= dr["Info_Group"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Group"].ToString());
				lblInfo_Sort.Text= dr["Info_Sort"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Sort"].ToString());
				lblInfo_Division.Text= dr["Info_Division"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Division"].ToString());
				lblInfo_Section.Text= dr["Info_Section"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Section"].ToString());
				lblInfo_Unit.Text= dr["Info_Unit"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Info_Unit"].ToString());
				lblOperation_Phase.Text= dr["Operation_Phase"]==System.DBNull.Value?string.Empty:HttpUtility.HtmlEncode(dr["Operation_Phase"].ToString());
			}
			// Closing the reader also closes its connection, because ExecuteReader opened it with
			// CommandBehavior.CloseConnection.
			dr.Close();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }
		#endregion
    }
}
