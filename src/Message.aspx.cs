/*
 * Shows a message and an image chosen from request values.
 */
using System;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using GYQM.BS;

namespace Down
{
	public class Message : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Label lblMessage;
	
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Request searches the query string, form, cookies and server variables. The text is
			// HTML-encoded so it shows literally, and an absent or empty value keeps the label's
			// markup text.
			if (Request["Message"]!=null && Request["Message"].ToString()!=string.Empty)
				lblMessage.Text=Server.HtmlEncode(Request["Message"].ToString());

			string imgUrl="";
			// Example: type=ok gives the app path plus /images/ok.jpg, and without type alert.jpg
			// is used.
			if (Request["type"]!=null)
				imgUrl=AppInfo.GetAppPath()+"/images/"+Request["type"]+".jpg";
			else
				imgUrl=AppInfo.GetAppPath()+"/images/alert.jpg";

			Image1.ImageUrl =imgUrl;
		}
	}
}
