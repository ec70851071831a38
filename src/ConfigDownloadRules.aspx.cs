/*
 * Lets an authorised user edit the download settings kept in the DownloadRules singleton and start
 * a background download run. Page_Load checks permission, fills the form only on the first
 * request, and on every request sets the buttons from the static downstate. Saving runs Check
 * first and writes the settings to file only when every field parses. The download button starts
 * WorkService.BeginWork asynchronously and marks the state Downing; the callback changes it to
 * Completed! once the work reports it is done.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Down.Entity;
using Down;
namespace Down
{
	/// <summary>
	/// ConfigDownloadRules 的摘要说明。
	/// </summary>
	public class ConfigDownloadRules : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox txtSpan;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.TextBox txtUserName;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Label lblLastDownload;
		protected System.Web.UI.WebControls.Button btnDown;
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.Button btnGetState;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label lblstate;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox txtDownloadTime;
		protected System.Web.UI.WebControls.Label lable;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.Label Label9;
		protected System.Web.UI.WebControls.TextBox tbxHoldPriceMonth;
		protected System.Web.UI.WebControls.TextBox tbxHoldGongQiuMonth;
		/// <summary>
		/// Static, so one value is shared by every request and user of the application. It is the
		/// only link between the asynchronous callback and later page loads.
		/// </summary>
		private static string downstate=string.Empty;
		

		private void Page_Load(object sender, System.EventArgs e)
		{	
			GCMS.Classes.AppConfig.CheckSystemActionPremission("自定义功能","三电合一");
			// The form is filled only on the first request, so values typed before a postback are
			// not overwritten by the stored settings.
			if(!IsPostBack)
			{
				DownloadRules dr = DownloadRules.Instance;	
				txtSpan.Text = dr.DownloadSpan.ToString();
				lblLastDownload.Text = dr.LastDownloadTime.Date.ToString();
				txtUserName.Text = dr.UserName;
				txtPassword.Text = dr.Password;
				// Only the time-of-day part of DownloadTime is shown, in hh:mm:ss form, which
				// DateTime.Parse accepts again on save.
				txtDownloadTime.Text = dr.DownloadTime.TimeOfDay.ToString();
				tbxHoldPriceMonth.Text = dr.PriceInfoHoldMonth.ToString();
				tbxHoldGongQiuMonth.Text = dr.GongQiuInfoHoldMonth.ToString();
			}
			// Runs on postbacks too. Pressing the state button, which has no handler wired here,
			// just reposts and re-reads downstate.
			SetButton(downstate);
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
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(this.Check())
			{
				DownloadRules dr = DownloadRules.Instance;
				dr.UserName = txtUserName.Text;
				dr.Password = txtPassword.Text;
				dr.DownloadSpan = int.Parse(txtSpan.Text);
				dr.DownloadTime = DateTime.Parse(txtDownloadTime.Text);
				dr.PriceInfoHoldMonth = int.Parse(tbxHoldPriceMonth.Text);
				dr.GongQiuInfoHoldMonth = int.Parse(tbxHoldGongQiuMonth.Text);
				// Persists the updated singleton; before this call the changes exist only in
				// memory.
				dr.SaveToFile();
				Dialog1.ShowMessage("更新下载设置成功！");
			}
		}

		/// <summary>
		/// Checks the fields in the order span, user name, time, password, months, and shows one
		/// message for the first failure. Parse results are discarded, so btnSave_Click parses
		/// again knowing each value is valid.
		/// </summary>
		private bool Check()
		{
			try{
				int.Parse(txtSpan.Text);
			}catch{
				Dialog1.ShowMessage("下载间隔请输入有效数字。");
				return false;
			}
			if(txtUserName.Text == string.Empty)
			{
				Dialog1.ShowMessage("请输入三电合一用户名。");
				return false;
			}
			try{
				DateTime.Parse(txtDownloadTime.Text);
			}catch{
				Dialog1.ShowMessage("请输入有效的时间格式：00:00:00（小时:分钟:秒）。");
				return false;
			}
			if(txtPassword.Text == string.Empty)
			{
				Dialog1.ShowMessage("请输入三电合一密码。");
				return false;
			}
			try
			{
				int.Parse(tbxHoldPriceMonth.Text );
				int.Parse(tbxHoldGongQiuMonth.Text );
			}
			catch
			{
				Dialog1.ShowMessage("月份请输入有效数字。");
				return false;
			}
			
			return true;
		}

		private void btnDown_Click(object sender, System.EventArgs e)
		{
			DownloadWorker.WorkService work = new DownloadWorker.WorkService();
			AsyncCallback callback = new AsyncCallback(CallBack);	
			IAsyncResult iar = work.BeginWork(callback, null);
			
			downstate = "Downing";	
			
			this.SetButton(downstate);
			
		}

		private static void CallBack( IAsyncResult iar )
		{
			if( object.Equals( iar, null ) ) return;
			// Touches no controls, because the page that started the work has already been
			// rendered; it only changes the shared state that later loads read.
			if( iar.IsCompleted )
			{
				downstate = "Completed!";
			}
		}

		private void SetButton(string state)
		{	
			// Any state other than Downing, including Completed! and the initial empty string,
			// re-enables downloading and shows the ready message.
			if(state == "Downing")
			{
				btnDown.Enabled = false;
				btnGetState.Enabled=true;
				this.lblstate.Text="下载中，请刷新状态。";
			}
			else
			{
				btnDown.Enabled = true;
				btnGetState.Enabled =false;
				this.lblstate.Text="准备完毕，可以下载";
			}
		}
	}
}
