/*
 * Maintains the CaiLanZi price rows. A grid shows all rows 20 per page, highest ID_Page first.
 * Rows can be deleted singly, by ticked check boxes, or by a Time_id range, and added from the
 * product, market, price and date inputs. Every change rebinds through BindPage, which recounts
 * the rows each time. Deletes select rows by the text of grid cells 1 to 4. The drop-downs are
 * filled from the distinct values already in the table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Down.Entity;
using GYQM.BS;

namespace Down
{
	/// <summary>
	/// PriceList 的摘要说明。
	/// </summary>
	public class PriceList : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox txtPrice;
		protected System.Web.UI.WebControls.TextBox txtDate;
		protected System.Web.UI.WebControls.DropDownList ddlProduct;
		protected System.Web.UI.WebControls.DropDownList ddlMarket;
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox txtEndDate;
		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.Button btnDeleteAll;
		
		#region 属性成员
		protected System.Web.UI.WebControls.DataGrid dgPrice;
		#endregion

		#region 窗体加载事件
		/// <summary>
		/// The grid and drop-downs are bound only on the first request; the confirm handlers are
		/// attached on every request.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				BindPage(0);
				BindDDL();
			}
			this.btnDeleteAll.Attributes.Add("OnClick", "return confirm('确定要删除指定时间范围内的所有价格信息吗？');");
			PageController.ButtonConfirm(btnDelete, "确认要删除所有选中项吗？");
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
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.dgPrice.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgPrice_ItemCommand);
			this.dgPrice.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgPrice_PageIndexChanged);
			this.dgPrice.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgPrice_ItemDataBound);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		#region 对DataGrid操作
		private void dgPrice_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The count is decremented by hand so PageAfterDelete can tell whether the current
			// page still exists; BindPage then recounts from the table.
			if(e.CommandName == "Delete")
			{
				this.Delete(e.Item.Cells[1].Text, e.Item.Cells[2].Text, e.Item.Cells[3].Text, e.Item.Cells[4].Text);
				this.dgPrice.VirtualItemCount = this.dgPrice.VirtualItemCount -1;
				this.PageAfterDelete();
				Response.Write("<script>alert('删除成功！');</script>");
			}
		}
		#endregion

		#region 绑定下拉列表
		/// <summary>
		/// Each list gets a first item with value "0", which CheckInput treats as no choice and
		/// SetDefault selects again. The same ListItem instance goes into both lists.
		/// </summary>
		private void BindDDL()
		{
            string sql = "select distinct(product_id),Product_desc from [cailanzi] order by product_id";
            ddlProduct.Items.Clear();
            ddlProduct.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, CommandType.Text, sql);
            ddlProduct.DataTextField = "Product_desc";
            ddlProduct.DataValueField = "product_id";
            ddlProduct.DataBind();
			
			sql = "select distinct(area_id),Area_desc from [cailanzi] order by area_id";
            ddlMarket.Items.Clear();
            ddlMarket.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, CommandType.Text, sql);
            ddlMarket.DataTextField = "Area_desc";
            ddlMarket.DataValueField = "area_id";
            ddlMarket.DataBind();

			ListItem liChoose = new ListItem();
			liChoose.Text = "请选择";
			liChoose.Value = "0";

            ddlProduct.Items.Insert(0, liChoose);
            ddlMarket.Items.Insert(0, liChoose);
		}
		#endregion



		#region 删除后判断
		/// <summary>
		/// Finds the last page index at 20 rows per page. 40 rows give 40/20 = 2 with remainder 0,
		/// so the last index is 1. 41 rows give 2, and 0 rows give -1, raised to 0. If the current
		/// page is at or past that index, the last page is shown; otherwise the current one is.
		/// </summary>
		private void PageAfterDelete()
		{
			int maxpage = this.dgPrice.VirtualItemCount/20;
			int remain = this.dgPrice.VirtualItemCount%20;

			if(remain == 0)
				maxpage--;
			if(maxpage < 0)
				maxpage = 0;

			if(maxpage <= this.dgPrice.CurrentPageIndex)
				this.BindPage(maxpage);
			else
				this.BindPage(this.dgPrice.CurrentPageIndex);
		}
		#endregion

		#region 选择性删除
		/// <summary>
		/// Walks only the rows on the current page, and each row must contain a CheckBox with ID
		/// del.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			foreach(DataGridItem dgtemp in this.dgPrice.Items)
			{
				CheckBox cb = (CheckBox)dgtemp.FindControl("del");
				if(cb.Checked)
				{
					this.Delete(dgtemp.Cells[1].Text, dgtemp.Cells[2].Text, dgtemp.Cells[3].Text, dgtemp.Cells[4].Text);
					this.dgPrice.VirtualItemCount = this.dgPrice.VirtualItemCount -1;
				}
			}
		
			this.PageAfterDelete();
			Response.Write("<script>alert('删除成功！');</script>");
		}
		#endregion

		#region 绑定页面
		/// <summary>
		/// The page size 20 here must match the 20 used in PageAfterDelete.
		/// </summary>
		private void BindPage(int pageindex)
		{
			string sql = "SELECT * FROM [CaiLanZi] ORDER BY ID_Page DESC";
			string countSql = "SELECT Count(*) FROM [CaiLanZi]";
			
			this.dgPrice.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, CommandType.Text, countSql).ToString());
			this.dgPrice.CurrentPageIndex = pageindex;
            this.dgPrice.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sql, 20, pageindex, dgPrice.VirtualItemCount, "ID_Page");	
			this.dgPrice.DataBind();
		}
		#endregion

		private void dgPrice_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			this.BindPage(e.NewPageIndex);
		}

		#region 根据关键字段删除相应的信息
		/// <summary>
		/// Every row equal to all four values is removed, and the parameters carry the cell text as
		/// strings.
		/// </summary>
		private void Delete(string product, string area, string price, string time)
		{
			string sql = "DELETE FROM [CaiLanZi] WHERE Product_desc=@product AND Area_desc=@area AND price=@price AND Time_id=@time";
			SqlParameter[] parms = new SqlParameter[]
			{
				new SqlParameter("@product", product),
				new SqlParameter("@area", area),
				new SqlParameter("@price", price),
				new SqlParameter("@time", time)
			};
            
            SQLHelper.ExecuteNonQuery(StringHelper.Datastring, CommandType.Text, sql, parms);
		}
		#endregion

		#region 为DataGrid赋予删除提示
		/// <summary>
		/// Only data rows get the prompt, not header or footer rows. The sixth cell's first control
		/// must be the delete LinkButton. The prompt names cell 1, the value Delete takes as
		/// product.
		/// </summary>
		private void dgPrice_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				LinkButton lb = (LinkButton)e.Item.Cells[5].Controls[0];
				lb.Attributes.Add("OnClick", string.Format("return confirm('确认删除“{0}”吗？');", e.Item.Cells[1].Text));
			}
		}
		#endregion

		#region 添加按钮操作
		/// <summary>
		/// Time_id is stored as yyyyMMdd text, the eight-digit form PriceChart expects. After
		/// saving, the inputs reset and the grid returns to page 0.
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if(CheckInput())
			{
				System.Collections.Hashtable u = new System.Collections.Hashtable();

				u.Add("product_id", ddlProduct.SelectedItem.Value);
				u.Add("price", txtPrice.Text);
				u.Add("area_id", ddlMarket.SelectedItem.Value);
				u.Add("product_desc", ddlProduct.SelectedItem.Text);
				u.Add("Area_desc", ddlMarket.SelectedItem.Text);
				u.Add("Time_id", DateTime.Parse(txtDate.Text).ToString("yyyyMMdd"));


				Down.Entity.Price p = Down.Entity.Price.Instance;

				p.SaveNewsToDatabase(u);

				this.SetDefault();

				this.BindPage(0);

				Dialog1.ShowMessage("添加价格信息成功！");
			}
		}
		#endregion

		#region 还原成默认
		private void SetDefault()
		{
			ddlMarket.SelectedValue = "0";
			ddlProduct.SelectedValue = "0";
			txtPrice.Text = string.Empty;
			txtDate.Text = string.Empty;
		}
		#endregion

		#region 检查输入信息的有效性
		/// <summary>
		/// Checks product, market, price and date in that order and reports only the first problem.
		/// The price must parse as a decimal.
		/// </summary>
		private bool CheckInput()
		{
			if(ddlProduct.SelectedValue == "0")
			{
				Dialog1.ShowMessage("请选择产品。");
				return false;
			}
			else if(ddlMarket.SelectedValue == "0")
			{
				Dialog1.ShowMessage("请选择市场。");
				return false;
			}
			else if(txtPrice.Text == string.Empty)
			{
				Dialog1.ShowMessage("请输入价格。");
				return false;
			}
			else
			{
				try
				{
					decimal.Parse(txtPrice.Text);
				}
				catch
				{
					Dialog1.ShowMessage("输入的价格无效");
					return false;
				}

				if(txtDate.Text == string.Empty)
				{
					Dialog1.ShowMessage("请选择日期。");
					return false;
				}

				else
					return true;
			}
		}
		#endregion

		#region 删除 指定时间范围内数据按钮操作
		/// <summary>
		/// Both bounds are strict, so rows on the start or end Time_id are kept. The text box
		/// values go to the query as given.
		/// </summary>
		private void btnDeleteAll_Click(object sender, System.EventArgs e)
		{
			if(txtStartDate.Text == string.Empty)
				Dialog1.ShowMessage("请选择开始日期。");
			else if(txtEndDate.Text == string.Empty)
				Dialog1.ShowMessage("请选择结束日期。");
			else
			{
				string sql = "DELETE FROM [CaiLanZi] WHERE Time_id > @start AND Time_id < @end";
				SqlParameter[] parms = new SqlParameter[]
				{
					new SqlParameter("@start", txtStartDate.Text),
					new SqlParameter("@end", txtEndDate.Text)
				};

				SQLHelper.ExecuteNonQuery(StringHelper.Datastring, CommandType.Text, sql, parms);
				this.BindPage(0);
				Response.Write("<script>alert('删除成功！');</script>");
			}
		}
		#endregion
	}
}
