/*
 * Edits the shared Price configuration: a grid of source-to-target rules, plus the StructID, title
 * and keyword kept with them. Every handler fetches Price.Instance, changes it, calls SaveToFile
 * and, for rule changes, rebinds dgPriceList from Rules. Selecting a row fills txtSource and
 * txtTarget from its cells and keeps the original key in lblPriceSelected for btnSave_Click.
 * SetControls moves the buttons between add and edit mode. The same Price instance is used by the
 * download service when it imports price files.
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
	/// ConifgPrice 的摘要说明。
	/// </summary>
	public class ConifgPrice : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtTarget;
		protected System.Web.UI.WebControls.DataGrid dgPriceList;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.Button btnCancel;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.Label lblPriceSelected;
		protected System.Web.UI.WebControls.TextBox txtKeyword;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtTitle;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox txtStructID;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Button btnSetStructID;
		protected System.Web.UI.WebControls.TextBox txtSource;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The permission helper is called before the fields are loaded and before any button
			// handler runs on this request.
			AppConfig.CheckSystemActionPremission("自定义功能" , "三电合一");
			// 在此处放置用户代码以初始化页面
			if(!IsPostBack)
			{
				// Filling the inputs only on the first request lets postbacks keep what the user
				// typed.
				BindGrid() ;
				Down.Entity.Price price=Down.Entity.Price.Instance ; 
				this.txtStructID.Text=price.StructID.ToString().Trim();
				this.txtTitle.Text=price.Title;
				this.txtKeyword.Text=price.Keyword;
			}
		}

		private void BindGrid()
		{
			Down.Entity.Price price=Down.Entity.Price.Instance ; 
			// The grid shows Rules directly; the handlers below treat cell 1 as the key and cell 2
			// as the target.
			this.dgPriceList.DataSource=price.Rules ; 
			this.dgPriceList.DataBind() ; 
			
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
			this.dgPriceList.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgPriceList_ItemCommand);
			this.dgPriceList.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgPriceList_ItemDataBound);
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnSetStructID.Click += new System.EventHandler(this.btnSetStructID_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.Price price=Down.Entity.Price.Instance;
				// The pair is stored under the source text, written to file, and the form then
				// returns to add mode with cleared inputs.
				price.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				price.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("添加价格属性成功！");
			}
		}
		#region 自定义子程序
		private bool Check()
		{
			// Both the source and the target must be non-empty strings; the first missing one
			// produces the message, and the check stops there.
			if(this.txtSource.Text==string.Empty)
			{
				Dialog1.ShowMessage("请输入价格属性。");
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
		/// Edit mode disables Add so a selected row can only be saved or cancelled. Add mode clears
		/// the inputs and removes the grid selection.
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
				this.dgPriceList.SelectedIndex=-1;
			}
		}
		#endregion

		private void dgPriceList_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			if(e.CommandName=="Select")
			{
				this.txtSource.Text=e.Item.Cells[1].Text;
				this.txtTarget.Text=e.Item.Cells[2].Text;
				// The label keeps the key as it was when selected, so Save can remove that entry
				// even if the source text has been changed.
				this.lblPriceSelected.Text=e.Item.Cells[1].Text;
				SetControls(true);
				return ;
			}
			if(e.CommandName=="Delete")
			{
				Down.Entity.Price price=Down.Entity.Price.Instance;
				// The removal is saved to file immediately; the input fields are left untouched.
				price.DeleteRuleValue(e.Item.Cells[1].Text);
				price.SaveToFile();
				this.BindGrid() ; 
				return ;
			}		
		}

		private void dgPriceList_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{  
			// Column indexes 3 and 1 are passed to the shared confirmation helper and must match
			// the grid's column layout.
			GYQM.BS.PageController.DataGridConfirm(e , 3 , 1 , "确认删除 {0} 么？" );
		}

		private void btnSetStructID_Click(object sender, System.EventArgs e)
		{
			int structID=0;
			try
			{
				// A parse failure on empty, non-numeric or too-large text shows a message and
				// leaves the settings unchanged.
				structID=int.Parse(this.txtStructID.Text);
			}
			catch
			{
				Dialog1.ShowMessage("对应栏目StructID请输入有效的数字。");
				return ;
			}
			// The title must be filled. An ID of 0 passes parsing but takes neither branch, so
			// nothing is saved.
			if(txtTitle.Text==string.Empty)
				Dialog1.ShowMessage("请添写标题字段。");
			else if(structID!=0)
			{
				Down.Entity.Price price=Down.Entity.Price.Instance;
				price.StructID=structID;
				price.Title=this.txtTitle.Text;
				price.Keyword=this.txtKeyword.Text;
				price.SaveToFile();
				Dialog1.ShowMessage("更新对应栏目structid成功！");
			}
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			SetControls(false);
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				Down.Entity.Price price=Down.Entity.Price.Instance;
				// Deleting the selected key before setting the new pair allows the source to be
				// renamed without leaving a stale rule.
				price.DeleteRuleValue(this.lblPriceSelected.Text) ; 
				price.SetRuleValue(this.txtSource.Text , this.txtTarget.Text);
				price.SaveToFile();
				BindGrid();
				SetControls(false);
				Dialog1.ShowMessage("修改配置信息成功！");
			}
		}
	}
}
