/*
 * Lets an administrator edit the shared SupplyAndDemand settings: a grid of source-to-target
 * rules, plus a StructID, title and keyword. Every handler takes the single
 * SupplyAndDemand.Instance, changes it, calls SaveToFile and, for rule changes, rebinds the grid,
 * so the grid shows the saved state. Selecting a row copies its cells into the text boxes and
 * keeps the original key in lblSADSelected, which btnSave_Click uses to replace that rule.
 * SetControls switches the buttons between add mode and edit mode. The permission check in
 * Page_Load is called on every request, ahead of the click and grid handlers.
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
	/// ConfigSupplyAndDemand 的摘要说明。
	/// </summary>
	public class ConfigSupplyAndDemand : System.Web.UI.Page
	{
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.TextBox txtSource;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtTarget;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.TextBox txtStructID;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.DataGrid dgSADList;
		protected System.Web.UI.WebControls.Label lblSADSelected;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtTitle;
		protected System.Web.UI.WebControls.TextBox txtKeyword;
		protected System.Web.UI.WebControls.Button btnSetStructID;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			AppConfig.CheckSystemActionPremission("自定义功能" , "三电合一" );
			// The fields are filled only on the first request; on postbacks view state keeps the
			// user's edits, which would otherwise be overwritten before the click handlers read
			// them.
			if(!IsPostBack)
			{
				BindGrid();

				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance ; 
				this.txtStructID.Text=supplyDemand.StructID.ToString().Trim();
				this.txtTitle.Text=supplyDemand.Title;
				this.txtKeyword.Text=supplyDemand.Keyword;
			}
		}
		private void BindGrid()
		{
			Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance ; 
			// Rules is bound as it is; cell 1 and cell 2 of each row are later read back as the
			// rule's source and target, so the grid columns must keep that order.
			this.dgSADList.DataSource=supplyDemand.Rules ; 
			this.dgSADList.DataBind() ; 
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
			this.dgSADList.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSADList_ItemCommand);
			this.dgSADList.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgSADList_ItemDataBound);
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
				// int.Parse throws on empty, non-numeric or out-of-range text such as "abc" or
				// "99999999999"; the catch shows a message and returns before anything is saved.
				structID=int.Parse(this.txtStructID.Text);
			}
			catch
			{
				Dialog1.ShowMessage("对应栏目StructID请输入有效的数字。");
				return ;
			}
			// A blank title blocks the save. A StructID of 0 parses but matches neither branch, so
			// nothing is saved and no message appears.
			if(txtTitle.Text==string.Empty)
				Dialog1.ShowMessage("请添写标题字段。");
			else if(structID!=0)
			{
				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance;
				supplyDemand.StructID=structID;
				supplyDemand.Title=this.txtTitle.Text;
				supplyDemand.Keyword=this.txtKeyword.Text;
				supplyDemand.SaveToFile();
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
				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance;
				supplyDemand.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				supplyDemand.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("添加科技信息属性成功！");
			}
		
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance;
				// The key remembered at selection is deleted before the new pair is set, so the
				// edit can change the source itself: selecting A and saving it as B removes A and
				// adds B.
				supplyDemand.DeleteRuleValue(this.lblSADSelected.Text) ; 
				supplyDemand.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				supplyDemand.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("修改配置信息成功！");
			}
		}
		#region 自定义子程序
		private bool Check()
		{
			// Both fields must be non-empty; whitespace-only text passes because the test is an
			// exact comparison with the empty string.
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
		/// Edit mode leaves the text boxes as the selected row filled them. Leaving edit mode
		/// clears them and the grid selection, so the next Add starts blank.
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
				this.dgSADList.SelectedIndex=-1;
			}
		}
		#endregion

		private void dgSADList_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// The indexes 3 and 1 passed to the shared helper, together with the confirmation text
			// containing {0}, are tied to the grid's column layout; reordering the columns means
			// changing them.
			GYQM.BS.PageController.DataGridConfirm(e , 3 , 1 , "确认删除 {0} 么？" );
		}

		private void dgSADList_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName=="Select")
			{
				this.txtSource.Text=e.Item.Cells[1].Text;
				this.txtTarget.Text=e.Item.Cells[2].Text;
				// The original key is kept in a label because its text survives the postback of
				// the later Save click, even after the user has edited txtSource.
				this.lblSADSelected.Text=e.Item.Cells[1].Text;
				SetControls(true);
				return ;
			}
			if(e.CommandName=="Delete")
			{
				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance;
				// The delete is keyed by the row's source cell and saved at once. The form is not
				// reset, so an edit in progress keeps its fields.
				supplyDemand.DeleteRuleValue(e.Item.Cells[1].Text);
				supplyDemand.SaveToFile();
				this.BindGrid() ; 
				return ;
			}
		}
	}
}
