/*
 * Searches the CaiLanZi price rows and shows them in a custom-paged grid. With Mode=List, the
 * first load lists rows whose Area_desc matches the Area query value. Otherwise the page shows a
 * search form: a drop-down holds markets or products, depending on Main, and a multi-select list
 * holds the other kind. GetSearchString turns the query values and form fields into one WHERE
 * clause. The full SELECT is kept in lblSql so later page changes rerun it. Grid commands open
 * PriceChart in a popup for the clicked row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Down
{
	/// <summary>
	/// PriceInfo 的摘要说明。
	/// </summary>
	public class PriceInfo : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.TextBox txtEndDate;
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.TextBox txtPriceStart;
		protected System.Web.UI.WebControls.TextBox txtPriceEnd;
		protected WebDialog.Dialog Dialog1;
		protected System.Web.UI.WebControls.DataGrid dgPrice;
		protected System.Web.UI.WebControls.Panel Place;
		protected System.Web.UI.WebControls.Label lblSql;
		protected System.Web.UI.WebControls.Panel Foot;
		protected System.Web.UI.WebControls.DropDownList ddlMain;
		protected System.Web.UI.WebControls.ListBox lbOther;
		protected System.Web.UI.WebControls.Label lblOther;
		protected System.Web.UI.WebControls.Label lblMain;
		protected System.Web.UI.WebControls.Label lblNotice;
		protected System.Web.UI.WebControls.Label lblTitle;
	
		/// <summary>
		/// Rows per grid page. The PageSize query value replaces it on every request, and a
		/// non-numeric value makes int.Parse throw.
		/// </summary>
		private int pagesize = 10;
		private string mode = string.Empty;
		private string main = string.Empty;
		private string area = string.Empty;
		/// <summary>
		/// Read by bool.Parse in List mode, so a non-empty value must be true or false in any
		/// letter case.
		/// </summary>
		private string FirstFlag = string.Empty;
		

		private void Page_Load(object sender, System.EventArgs e)
		{
					
			if(Request["PageSize"] != null && Request["PageSize"].ToString() != string.Empty)
				pagesize = int.Parse(Request["PageSize"].ToString());

			if(Request["Mode"] != null && Request["Mode"].ToString() != string.Empty)
				mode = Request["Mode"].ToString().Replace("'", string.Empty);

			// Area is URL-decoded before apostrophes are removed, so an encoded apostrophe is
			// stripped too.
			if(Request["Area"] != null && Request["Area"].ToString() != string.Empty)
				area = HttpUtility.UrlDecode((Request["Area"].ToString())).Replace("'", string.Empty);

			if(Request["Main"] != null && Request["Main"].ToString() != string.Empty)
				main = Request["Main"].ToString().Replace("'", string.Empty);

			if(Request["FirstFlag"] != null && Request["FirstFlag"].ToString() != string.Empty)
				FirstFlag = Request["FirstFlag"].ToString().Replace("'", string.Empty);

			if(!IsPostBack)
			{
				if(mode == "List")
				{
					Place.Visible = false;
					Foot.Visible = true;

					string where = GetSearchString();
					string countSql = "SELECT count(*) FROM [CaiLanZi]" + where;
					string sql = "SELECT * FROM [CaiLanZi]" + where + " Order BY ID_Page DESC";

					// The count sets VirtualItemCount, which drives the grid's pager. It is also
					// passed to SQLHelper along with the page size, page index 0 and the key
					// column ID_Page.
					this.dgPrice.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, CommandType.Text, countSql).ToString());
					// The query text is kept in the label so dgPrice_PageIndexChanged can rerun
					// the same query on a later postback.
					lblSql.Text = sql;
					this.dgPrice.CurrentPageIndex = 0;
					this.dgPrice.PageSize = pagesize;
                    dgPrice.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sql, pagesize, 0, dgPrice.VirtualItemCount, "ID_Page");
					this.dgPrice.DataBind();

					this.dgPrice.Columns[4].Visible = false;
					this.dgPrice.Columns[5].Visible = false;
				}
				else
				{
					Place.Visible = true;
					Foot.Visible = false;

					Bind();
				}
			}
		}


		#region 绑定
		/// <summary>
		/// Fills the two pickers: with Main=Market the drop-down lists markets and the list box
		/// lists products, and any other value swaps them. GetSearchString reads the same Main
		/// value, so the pickers and the WHERE clause agree.
		/// </summary>
		private void Bind()
		{
			if(main == "Market")
			{		
				ddlMain.DataSource = GetMarket();
				ddlMain.DataTextField = "Area";
				ddlMain.DataBind();
				
				lbOther.DataSource = GetProduct();
				lbOther.DataTextField = "Product";
				lbOther.DataBind();

				lblMain.Text = "市场名称：";
				lblOther.Text = "产品名称：";
				lblTitle.Text = "按市场查询";
				lblNotice.Text = "注：产品的选择为多选，按住\"Ctrl\"键，用鼠标选择。";
			}
			else
			{
				ddlMain.DataSource = GetProduct();
				ddlMain.DataTextField = "Product";
				ddlMain.DataBind();
				
				lbOther.DataSource = GetMarket();
				lbOther.DataTextField = "Area";
				lbOther.DataBind();

				lblMain.Text = "产品名称：";
				lblOther.Text = "市场名称：";
				lblTitle.Text = "按产品查询";
				lblNotice.Text = "注：市场的选择为多选，按住\"Ctrl\"键，用鼠标选择。";
			}
		}


		#region 获得市场
		private DataTable GetMarket()
		{
			string sql = "SELECT DISTINCT(Area_desc) AS Area FROM [CaiLanZi] order by Area_desc";
			return SQLHelper.ExecuteDataTable(StringHelper.Datastring, CommandType.Text, sql);
		}
		#endregion

		#region 获得产品
		private DataTable GetProduct()
		{
			string sql = "SELECT DISTINCT(Product_desc) AS Product FROM [CaiLanZi] order by Product_desc";
			return SQLHelper.ExecuteDataTable(StringHelper.Datastring, CommandType.Text, sql);
		}
		#endregion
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
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			this.dgPrice.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgPrice_ItemCommand);
			this.dgPrice.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgPrice_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion





		#region 查询操作
		/// <summary>
		/// Runs only after Check accepts the price fields. It then rebuilds the count and the query
		/// and starts again at page 0.
		/// </summary>
		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				string where = GetSearchString();
				string countSql = "SELECT count(*) FROM [CaiLanZi]" + where;
				string sql = "SELECT * FROM [CaiLanZi]" + where + " Order BY ID_Page DESC";

				this.dgPrice.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, CommandType.Text, countSql).ToString());
				lblSql.Text = sql;
				this.dgPrice.CurrentPageIndex = 0;
                dgPrice.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sql, pagesize, 0, dgPrice.VirtualItemCount, "ID_Page");
				this.dgPrice.DataBind();
			}
		}


		#region 获得查询条件

		/// <summary>
		/// Doubles each apostrophe so a value fits inside a single-quoted SQL literal; null becomes
		/// an empty string.
		/// </summary>
		private static string Quote(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}

		/// <summary>
		/// Every condition is appended with a leading " AND", and the first one is cut off at the
		/// end, so the order of the blocks does not matter. Example: area x with minimum price 5
		/// gives " AND Area_desc LIKE '%x%' AND price &gt; 5", which becomes " WHERE  Area_desc
		/// LIKE '%x%' AND price &gt; 5". With no condition, an empty string comes back and the
		/// SELECT has no WHERE.
		/// </summary>
		private string GetSearchString()
		{			
			string result = string.Empty;

            if (mode == "List")
            {
                if (area != string.Empty)
                    if (FirstFlag != string.Empty && bool.Parse(FirstFlag))						//Does only matching first characters				
                        result += string.Format(" AND Area_desc LIKE '{0}%'", area);
                    else																		//Matching all characters
                        result += string.Format(" AND Area_desc LIKE '%{0}%'", area);
            }
            else
            {
                if (main == "Market")
                {
                    // The drop-down value is always added, so outside List mode the clause is
                    // never empty.
                    result += string.Format(" AND Area_desc = '{0}'", Quote(this.ddlMain.SelectedValue));

                    string o = string.Empty;

                    // Selected items are joined with OR, Remove(0, 4) drops the first " OR ", and
                    // parentheses make the group one AND term. Picks a and b give " AND
                    // (Product_desc = 'a' OR Product_desc = 'b')". With nothing selected, no
                    // filter is added on that field.
                    foreach (ListItem li in lbOther.Items)
                    {
                        if (li.Selected)
                        {
                            o += string.Format(" OR Product_desc = '{0}'", Quote(li.Text));
                        }
                    }

                    if (o != string.Empty)
                    {
                        o = o.Remove(0, 4);
                        o = " AND (" + o + ")";

                        result += o;
                    }
                }
                else
                {
                    result += string.Format(" AND Product_desc = '{0}'", Quote(this.ddlMain.SelectedValue));

                    string o = string.Empty;

                    // Same OR grouping as the market branch, here over Area_desc.
                    foreach (ListItem li in lbOther.Items)
                    {
                        if (li.Selected)
                        {
                            o += string.Format(" OR Area_desc = '{0}'", Quote(li.Text));
                        }
                    }

                    if (o != string.Empty)
                    {
                        o = o.Remove(0, 4);
                        o = " AND (" + o + ")";

                        result += o;
                    }
                }
            }

			// Bounds are strict, so a row priced exactly at a bound is left out.
			if(txtPriceStart.Text != string.Empty)
				result += string.Format(" AND price > {0}", txtPriceStart.Text);
			if(txtPriceEnd.Text != string.Empty)
				result += string.Format(" AND price < {0}", txtPriceEnd.Text);

			// Date bounds are strict as well, so rows whose Time_id equals either bound are
			// excluded.
			if(txtStartDate.Text != string.Empty)
				result += string.Format(" AND Time_id > '{0}'", Quote(txtStartDate.Text));
			if(txtEndDate.Text != string.Empty)
				result += string.Format(" AND Time_id < '{0}'", Quote(txtEndDate.Text));

			
			if(result != string.Empty)
			{
				result = result.Remove(0, 4);
				result = " WHERE " + result;
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Empty price fields pass. A non-empty one must parse as a double; otherwise Dialog1 shows
		/// a message and the search is skipped. Only the first invalid field is reported.
		/// </summary>
		private bool Check()
		{
			if(txtPriceStart.Text != string.Empty)
			{
				try
				{
					double.Parse(txtPriceStart.Text);
				}
				catch
				{
					Dialog1.ShowMessage("价格最低部分请填写有效数字。");
					return false;
				}
			}
			if(txtPriceEnd.Text != string.Empty)
			{
				try
				{
					double.Parse(txtPriceEnd.Text);
				}
				catch
				{
					Dialog1.ShowMessage("价格最高部分请填写有效数字。");
					return false;
				}
			}
			return true;
		}
		#endregion

		#region DataGrid操作
		/// <summary>
		/// Reruns the SQL saved in lblSql for the new page. The row count is the one stored by the
		/// last search, not a new count.
		/// </summary>
		private void dgPrice_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			this.dgPrice.CurrentPageIndex = e.NewPageIndex;
            dgPrice.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, lblSql.Text, pagesize, e.NewPageIndex, dgPrice.VirtualItemCount, "ID_Page");
			this.dgPrice.DataBind();
		}

		/// <summary>
		/// Cells 0 and 1 of the clicked row supply product and market, and cell 3 the day.
		/// PriceChart inserts dashes at fixed positions, so the dates must be eight-digit yyyyMMdd
		/// text. The popup gets width 700 and height 550.
		/// </summary>
		private void dgPrice_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			if(e.CommandName == "Price")
			{
				Response.Write(string.Format("<script>window.open ('{0}', 'newwindow', " +
					"'height={2}, width={1}, top=0, left=0, toolbar=no, menubar=no, scrollbars=yes, resizable=no," +
					"location=no, status=no')</script>", string.Format("PriceChart.aspx?Type=price&Product={0}&Market={1}&StartDate={2}&EndDate={3}",Server.UrlEncode(e.Item.Cells[0].Text),Server.UrlEncode(e.Item.Cells[1].Text),txtStartDate.Text,txtEndDate.Text), 700, 550));
			}
			else if(e.CommandName == "Market")
			{
				Response.Write(string.Format("<script>window.open ('{0}', 'newwindow', " +
					"'height={2}, width={1}, top=0, left=0, toolbar=no, menubar=no, scrollbars=yes, resizable=no," +
					"location=no, status=no')</script>", string.Format("PriceChart.aspx?Type=product&Product={0}&NowDate={1}",Server.UrlEncode(e.Item.Cells[0].Text),Server.UrlEncode(e.Item.Cells[3].Text)), 700, 550));
			}
		}
		#endregion
	}
}
