/*
 * Edits the shared Technological configuration: a grid of source-to-target rules, plus the
 * StructID, title and keyword stored with them. Each action takes Technological.Instance, changes
 * it, persists it with SaveToFile and, for rule changes, rebinds dgTECHList from its Rules. A
 * row's Select command loads its two value cells into the form and keeps the original key in
 * lblTECHSelected for btnSave_Click. SetControls toggles the buttons between adding and editing
 * and clears the form when it leaves edit mode.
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
	/// ConfigTechnological 的摘要说明。
	/// </summary>
	public class ConfigTechnological : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblTECHSelected;
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.TextBox txtSource;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtTarget;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.TextBox txtKeyword;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtTitle;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox txtStructID;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Button btnSetStructID;
		protected System.Web.UI.WebControls.DataGrid dgTECHList;
	
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			AppConfig.CheckSystemActionPremission("自定义功能" , "三电合一" );
			// Loading from the instance only when the request is not a postback keeps a user's
			// unsaved edits from being replaced before the button handlers run.
			if(!IsPostBack)
			{
				BindGrid();

				Down.Entity.Technological technological=Down.Entity.Technological.Instance ; 
				this.txtStructID.Text=technological.StructID.ToString().Trim();
				this.txtTitle.Text=technological.Title;
				this.txtKeyword.Text=technological.Keyword;
			}
		}

		private void BindGrid()
		{
			Down.Entity.Technological technological=Down.Entity.Technological.Instance ; 
			// Cell 1 of each bound row is read back as the rule key and cell 2 as its target, so
			// these handlers depend on the column order.
			this.dgTECHList.DataSource=technological.Rules ; 
			this.dgTECHList.DataBind() ; 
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
			this.dgTECHList.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgTECHList_ItemCommand);
			this.dgTECHList.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgTECHList_ItemDataBound);
			this.btnSetStructID.Click += new System.EventHandler(this.btnSetStructID_Click);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnSetStructID_Click(object sender, System.EventArgs e)
		{
			int structID=0;
			try
			{
				// Text that does not parse as an int, including an empty box, ends the handler
				// with a message and saves nothing.
				structID=int.Parse(this.txtStructID.Text);
			}
			catch
			{
				Dialog1.ShowMessage("对应栏目StructID请输入有效的数字。");
				return ;
			}
			// The title is required. An ID of 0 is accepted by the parser but skipped here,
			// leaving the stored values unchanged without any message.
			if(txtTitle.Text==string.Empty)
				Dialog1.ShowMessage("请添写标题字段。");
			else if(structID!=0)
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				tech.StructID=structID;
				tech.Title=this.txtTitle.Text;
				tech.Keyword=this.txtKeyword.Text;
				tech.SaveToFile();
				Dialog1.ShowMessage("更新对应栏目structid成功！");
			}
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
				tech.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				tech.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("添加科技信息属性成功！");
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				// Removing the previously selected key first means an edit that renames the source
				// does not leave the old rule behind. With an unchanged key the rule is simply
				// replaced.
				tech.DeleteRuleValue(this.lblTECHSelected.Text) ; 
				tech.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				tech.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("修改配置信息成功！");
			}
		}
		#region 自定义子程序
		private bool Check()
		{
			// Only the exact empty string is rejected, so values made of spaces are stored.
			if(this.txtSource.Text==string.Empty)
			{
				Dialog1.ShowMessage("请输入科技属性。");
				return false;
			}
			if(this.txtTarget.Text==string.Empty)
			{
				Dialog1.ShowMessage("请输入栏目属性。");
				return false;
			}
			return true;
		}
		/// <summary>
		/// true: only Save and Cancel are usable while a row is being edited. false: back to add
		/// mode, with the inputs and the grid selection cleared.
		/// </summary>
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
				this.txtSource.Text=string.Empty;
				this.txtTarget.Text=String.Empty;
				this.dgTECHList.SelectedIndex=-1;
			}
		}
		#endregion

		private void dgTECHList_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName=="Select")
			{
				this.txtSource.Text=e.Item.Cells[1].Text;
				this.txtTarget.Text=e.Item.Cells[2].Text;
				// Holding the key in a label lets it survive to the Save postback unchanged, even
				// though txtSource may be edited in between.
				this.lblTECHSelected.Text=e.Item.Cells[1].Text;
				SetControls(true);
				return ;
			}
			if(e.CommandName=="Delete")
			{
				Down.Entity.Technological tech=Down.Entity.Technological.Instance;
				// The deletion is persisted immediately and only the grid is refreshed; the form's
				// current contents and mode stay as they were.
				tech.DeleteRuleValue(e.Item.Cells[1].Text);
				tech.SaveToFile();
				this.BindGrid() ; 
				return ;
			}
		}

		private void dgTECHList_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Arguments 3 and 1 correspond to positions in the grid's columns for the delete
			// confirmation; they must follow any change to the column layout.
			GYQM.BS.PageController.DataGridConfirm(e , 3 , 1 , "确认删除 {0} 么？" );
		}


	}
}
