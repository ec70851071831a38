/*
 * Maintains the Customize list of Technological.Instance, a set of custom ID strings shown in
 * dgTECHIDList. Adding, replacing and deleting each change the shared instance, call SaveToFile
 * and rebind the grid. Selecting a row loads its ID into the text box and keeps the original in
 * lblIDSelected, so Save can delete the old value and add the new one. DownloadWebService.Download
 * iterates the saved list and fetches one archive for each ID.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using GCMS.Classes;

namespace Down
{
	/// <summary>
	/// ConfigTechnologicalID 的摘要说明。
	/// </summary>
	public class ConfigTechnologicalID : System.Web.UI.Page
	{
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.DataGrid dgTECHIDList;
		protected System.Web.UI.WebControls.TextBox txtCustomizeID;
		protected System.Web.UI.WebControls.Label lblIDSelected;
		protected System.Web.UI.WebControls.Button btnSave;
	
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			AppConfig.CheckSystemActionPremission("自定义功能" , "三电合一");
			// The grid is bound only on the first request; after that, each change rebinds it
			// explicitly.
			if(!IsPostBack)
			{
				BindGrid();

			}
		}

		private void BindGrid()
		{
			Down.Entity.Technological technologicalID=Down.Entity.Technological.Instance ; 
			// Customize is bound directly, and cell 1 of each row is read back as the ID, so the
			// column order matters.
			this.dgTECHIDList.DataSource=technologicalID.Customize ; 
			this.dgTECHIDList.DataBind() ; 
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
			this.dgTECHIDList.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgTECHIDList_ItemCommand);
			this.dgTECHIDList.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgTECHIDList_ItemDataBound);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void dgTECHIDList_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName=="Select")
			{
			    this.txtCustomizeID.Text=e.Item.Cells[1].Text;
				// The label is copied from the text box right away, so it keeps the ID as selected
				// even if the box is edited before Save.
				this.lblIDSelected.Text=this.txtCustomizeID.Text;
				SetControls(true);
				return ;
			}
			if(e.CommandName=="Delete")
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				// Deletes by the row's ID cell, persists the change and refreshes the grid without
				// leaving edit mode.
				tech.DeleteCustomize(e.Item.Cells[1].Text);
				tech.SaveToFile();
				this.BindGrid() ; 
				return ;
			}		
		}

		private void dgTECHIDList_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Unlike the rule pages, which pass 3, this grid passes column index 2 to the
			// confirmation helper, matching its smaller column layout.
			GYQM.BS.PageController.DataGridConfirm(e , 2 , 1 , "确认删除 {0} 么？" );
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			SetControls(false);
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				tech.AddCustomize(this.txtCustomizeID.Text ) ;
				tech.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("添加科技信息定制ID成功！");
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				// Deleting the remembered ID and then adding the typed one turns Save into a
				// rename: selecting X and saving Y leaves Y in place of X.
				tech.DeleteCustomize(this.lblIDSelected.Text) ;
				tech.AddCustomize(this.txtCustomizeID.Text );
				tech.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("修改配置信息成功！");
			}
		}
		#region 自定义子程序

		private bool Check()
		{
			// An empty ID is rejected. Whitespace or duplicate IDs are not checked here.
			if(this.txtCustomizeID.Text==string.Empty)
			{
				Dialog1.ShowMessage("请输入定制ID。");
				return false;
			}
			return true;
		}

		private void SetControls(bool isEdit)
		{
			if(isEdit)
			{
				this.btnAdd.Enabled=false;
				this.btnSave.Enabled=true;
				this.btnCancel.Enabled=true;
			}
			else
			{
				this.btnAdd.Enabled=true;
				this.btnSave.Enabled=false;
				this.btnCancel.Enabled=false;
				this.txtCustomizeID.Text=string.Empty;
				this.dgTECHIDList.SelectedIndex=-1;
			}
		}
		#endregion
	}
}
