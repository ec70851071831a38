/*
 * Page that lists GongQiu records in a DataGrid, twenty per page, and deletes them singly, by
 * checked rows, or by publish-time range. Paging sets VirtualItemCount from a count query and
 * fetches only the current page's rows through SQLHelper.ExecuteDataSet. Every delete path runs
 * its SQL through SQLHelper and then rebinds, with PageAfterDelete picking a page that still
 * exists.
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
using WebDialog;
using GCMS.Classes.DataEntity;
using Microsoft.Web.UI.WebControls;

namespace Down
{
	/// <summary>
	/// SupplyAndDemandList 的摘要说明。
	/// </summary>
	public class SupplyAndDemandList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox txtEndDate;
		protected System.Web.UI.WebControls.Button btnDeleteAll;
        protected System.Web.UI.WebControls.DataGrid dgPrice;
        protected WebDialog.Dialog Dialog1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Called on every request, postbacks included, before binding and before event
			// handlers run.
			AppConfig.CheckSystemActionPremission("自定义功能","三电合一");
			if(!Page.IsPostBack)
				BindPage(0);
			PageController.ButtonConfirm(this.btnDeleteAll,"确认要删除所选时间段内信息吗？");
			PageController.ButtonConfirm(this.btnDelete,"确认要删除所有选中项吗？");
		}

		#region 数据读取绑定
		/// <summary>
		/// 与数据库通信，读取数据。每页只绑定20行数据。
		/// </summary>
		/// <param name="pageindex">指定显示第几页</param>
		private void BindPage(int pageindex)
		{
			string strSelect="SELECT * FROM [GongQiu] ORDER BY i_publish_time DESC";
			string strCount="SELECT Count(*) FROM [GongQiu]";
			// The total is read first so the grid knows how many pages exist; passing null gives
			// no parameters.
			this.dgPrice.VirtualItemCount=int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, CommandType.Text,strCount,null).ToString());
			this.dgPrice.CurrentPageIndex=pageindex;

            // Fetches 20 rows starting at pageindex*20, so pageindex 2 gives rows 40 to 59 in
            // newest-first order.
            this.dgPrice.DataSource = SQLHelper.ExecuteDataSet(StringHelper.Datastring, CommandType.Text, strSelect, 20, pageindex, null);
			this.dgPrice.DataBind();
		}
		#endregion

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
			this.dgPrice.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgPrice_ItemCommand);
			this.dgPrice.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgPrice_PageIndexChanged);
			this.dgPrice.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgPrice_ItemDataBound);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
		#region 处理分页符事件
		/// <summary>
		/// 处理分页符事件
		/// </summary>
		private void dgPrice_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			BindPage(e.NewPageIndex);
		}
		#endregion
		#region 删除方法
		/// <summary>
		/// 删除方法
		/// </summary>
		/// <param name="kind">供需类型</param>
		/// <param name="title">标题</param>
		/// <param name="contactor">联系人</param>
		/// <param name="tel">电话</param>
		/// <param name="time">发布时间</param>
		private void Delete(string kind,string title ,string contactor,string tel,string time)
		{
			// A row is identified by its five displayed cell texts rather than by a key, so every
			// row matching all five is removed. DATEDIFF in seconds equal to zero matches any
			// publish time within the same second as @time.
			string strDelete="DELETE FROM [GongQiu] WHERE Kind_name=@kind AND i_title=@title AND i_contactor=@contactor AND i_phone=@tel AND DATEDIFF(ss, i_publish_time,@time) = 0";
			SqlParameter[] parms = {
				new SqlParameter("@kind",kind),
				new SqlParameter("@title",title),
				new SqlParameter("@contactor",contactor),
				new SqlParameter("@tel",tel),
				new SqlParameter("@time",time)
			};
			SQLHelper.ExecuteNonQuery(StringHelper.Datastring,CommandType.Text,strDelete,parms);
		}
		#endregion
		#region 添加确认提示信息对话框
		/// <summary>
		/// 添加确认提示信息对话框
		/// </summary>
		private void dgPrice_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(e.Item.ItemType==ListItemType.Item || e.Item.ItemType== ListItemType.AlternatingItem)
			{
				// Assumes column 6 holds the delete LinkButton and column 2 holds the title. The
				// title is JavaScript-encoded before it goes into the confirm script.
				LinkButton lbtn = (LinkButton)e.Item.Cells[6].Controls[0];
				lbtn.Attributes.Add("OnClick",string.Format("return confirm('确认删除“{0}”吗？');",HttpUtility.JavaScriptStringEncode(e.Item.Cells[2].Text)));
			}
		}
		#endregion
		#region 删除按钮
		/// <summary>
		/// 删除按钮
		/// </summary>
		private void dgPrice_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName=="Delete")
			{
				this.Delete(e.Item.Cells[1].Text,e.Item.Cells[2].Text,e.Item.Cells[3].Text,e.Item.Cells[4].Text,e.Item.Cells[5].Text);
				// Decremented only so PageAfterDelete can judge the new last page; BindPage then
				// reloads the real count from the database.
				this.dgPrice.VirtualItemCount--;
				this.PageAfterDelete();  
				Response.Write("<script>alert('删除成功！');</script>");
			} 
		}
		#endregion
		#region 批量删除
		/// <summary>
		/// 批量删除
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			foreach(DataGridItem dgItem in this.dgPrice.Items)
			{	
				// Only rows on the current page are visited, and each row must contain a CheckBox
				// with ID del.
				CheckBox ck=(CheckBox)dgItem.FindControl("del");
				if(ck.Checked)
				{   
					this.Delete(dgItem.Cells[1].Text,dgItem.Cells[2].Text,dgItem.Cells[3].Text,dgItem.Cells[4].Text,dgItem.Cells[5].Text);
					this.dgPrice.VirtualItemCount--;
				}
			}
			this.PageAfterDelete();
			Response.Write("<script>alert('删除成功！');</script>");
		}
		#endregion
		#region 删除后调整页面
		/// <summary>
		/// 删除后页面调整
		/// </summary>
		private void PageAfterDelete()
		{
			// Computes the last zero-based page index. For example, 41 rows give 41/20 = 2 with
			// remainder 1, so index 2. 40 rows give 2 with remainder 0, so index 1. 0 rows give
			// -1, which is clamped to 0.
			int pageCount=this.dgPrice.VirtualItemCount/20;
			int yua=this.dgPrice.VirtualItemCount%20;
			if(yua==0)
				pageCount=pageCount-1;
			if(pageCount<0)
				pageCount=0;
			// If the current page no longer exists, jump to the last page; otherwise rebind the
			// current page.
			if(pageCount<=this.dgPrice.CurrentPageIndex)
			{
				this.BindPage(pageCount);
			}
			else
			{
				this.BindPage(this.dgPrice.CurrentPageIndex);
			}
		}
		#endregion

		#region 按时间段删除
		/// <summary>
		/// 删除
		/// </summary>
		private void btnDeleteAll_Click(object sender, System.EventArgs e)
		{	
			if(this.txtStartDate.Text==string.Empty)
			{
				this.Dialog1.ShowMessage("请选择开始日期。");
				return;
			}
			if(this.txtEndDate.Text==string.Empty)
			{
				this.Dialog1.ShowMessage("请选择结束日期。");
				return;
			}

			// Both bounds are strict, so records published exactly at the start or end value are
			// kept. The textbox text is sent as a string for SQL Server to convert.
			string strDelete="DELETE FROM [GongQiu] WHERE i_publish_time > @startDate AND i_publish_time < @endDate";
			SqlParameter[] parms = {
				new SqlParameter("@startDate",this.txtStartDate.Text),
				new SqlParameter("@endDate",this.txtEndDate.Text)
			};
			SQLHelper.ExecuteNonQuery(StringHelper.Datastring,CommandType.Text,strDelete,parms);
			
			// Goes back to the first page, since the row count may have dropped by any amount.
			this.BindPage(0);

			Response.Write("<script>alert('删除成功！');</script>");
		}
		#endregion

	}
}
