/*
 * Searches KejiXX rows and shows them in a custom-paged grid, working in one of two modes chosen
 * by the query string. With Mode=List it lists rows at once without paging. Otherwise it builds a
 * four-level category tree (Info_Group, Info_Sort, Info_Division, Info_Section) and area
 * dropdowns, and the search button turns checked nodes, the area list and a date range into a
 * WHERE clause. The generated SQL is kept in lblSql so paging postbacks can re-run it.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace Down
{
	public class Tree : System.Web.UI.Page
	{
		protected Microsoft.Web.UI.WebControls.TreeView ClassTree;
		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.TextBox txtEndDate;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnClean;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btnAddPri;
		protected System.Web.UI.WebControls.Button btnSearch;
		protected System.Web.UI.WebControls.ListBox lbList;
		protected System.Web.UI.WebControls.DropDownList ddlArea;
		protected System.Web.UI.WebControls.DropDownList ddlProvince;
		protected System.Web.UI.WebControls.Label lblSql;
		protected System.Web.UI.WebControls.Panel Place;
		protected System.Web.UI.WebControls.Panel Foot;
		protected System.Web.UI.WebControls.DataGrid dgInfo;

		/// <summary>
		/// Filled fresh by btnAdd_Click on each click; page instances are per request, so the keys
		/// never collide.
		/// </summary>
		private Hashtable areaList = new Hashtable();
		#region Keys
		/// <summary>
		/// These settings are read from the query string on every request, including postbacks, so
		/// they are never stored in view state.
		/// </summary>
		private int pagesize = 10;
		private string mode=string.Empty;
		public bool iSShowAllInfo=false;
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
            // int.Parse and bool.Parse throw on malformed PageSize or ISShowAllInfo values.
            if (Request["PageSize"] != null && Request["PageSize"].ToString() != string.Empty) pagesize = int.Parse(Request["PageSize"].ToString());
            if (Request["Mode"] != null && Request["Mode"].ToString() != string.Empty) mode = Request["Mode"].ToString();
			if(Request["ISShowAllInfo"]!=null && Request["ISShowAllInfo"].ToString() != string.Empty) iSShowAllInfo= bool.Parse(Request["ISShowAllInfo"].ToString());
			if(!IsPostBack)
			{
				// List mode hides the search panel, turns paging off and shows only the first
				// pagesize rows.
				if(mode=="List")
				{
					Place.Visible=false;
					dgInfo.AllowPaging=false;
					dgInfo.Columns[1].Visible=false;
					Foot.Visible=true;
                    string Sqlcount = string.Empty;
                    string Sql = string.Empty;
					// By default only rows with a non-empty Voice_Service_Number are listed,
					// newest ID_Page first. Show-all lists every row by Load_Date and hides grid
					// column 3.
					if(!iSShowAllInfo)
					{
                        Sqlcount = "SELECT count(*) FROM [KejiXX] where Voice_Service_Number IS NOT NULL AND Voice_Service_Number<>''";
                        Sql = "SELECT * FROM [KejiXX] where Voice_Service_Number IS NOT NULL AND Voice_Service_Number<>'' Order By ID_Page Desc";

					}
					else
					{
                        Sqlcount = "SELECT count(*) FROM [KejiXX]";
                        Sql = "SELECT * FROM [KejiXX] Order By Load_Date Desc";
						dgInfo.Columns[3].Visible=false;
					}
					dgInfo.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, System.Data.CommandType.Text, Sqlcount, null).ToString());
					lblSql.Text=Sql;
					dgInfo.CurrentPageIndex = 0;
					dgInfo.PageSize=pagesize;
					dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring,Sql, pagesize,0,dgInfo.VirtualItemCount,"ID_Page", null);
					dgInfo.DataBind();

				}
				else
				{
					BindTree();
					BindDDL();
				}
			}
		}

		private void BindDDL()
		{
            // Each list gets a placeholder item at index 0; btnAddPri compares against the
            // province placeholder text.
            ddlArea.DataSource = StringHelper.areastring;
            ddlArea.DataBind();
            System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem();
            li.Text = "请选择范围";
            ddlArea.Items.Insert(0, li);

            ddlProvince.DataSource = StringHelper.countrystring;
            ddlProvince.DataBind();
            System.Web.UI.WebControls.ListItem li2 = new System.Web.UI.WebControls.ListItem();
            li2.Text = "请选择省份";
            ddlProvince.Items.Insert(0, li2);
        }

		/// <summary>
		/// Adds one checkable node per distinct non-blank Info_Group, then fills each subtree
		/// through BindNode starting at depth 2.
		/// </summary>
		private void BindTree()
		{
            ClassTree.Nodes.Clear();
			System.Data.IDataReader dr=SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT DISTINCT Info_Group AS Text FROM KeJiXX ORDER BY text", null);
			while(dr.Read())
			{
				if(dr[0].ToString().Trim()!=string.Empty)
				{
					Microsoft.Web.UI.WebControls.TreeNode node = new Microsoft.Web.UI.WebControls.TreeNode();
					node.Expanded=false;
					node.Text = dr[0].ToString();
					node.CheckBox=true;
					ClassTree.Nodes.Add(node);
					BindNode(node, 2);
				}
			}
			dr.Close();
		}

		/// <summary>
		/// Depth 2, 3 and 4 load distinct Info_Sort, Info_Division and Info_Section values.
		/// Recursion stops at depth 4, so the tree is at most four levels deep.
		/// </summary>
		private void BindNode(Microsoft.Web.UI.WebControls.TreeNode node, int deep)
		{
            node.Nodes.Clear();
			System.Data.IDataReader dr=null;
			switch(deep)
			{
				case 2:
					// Children are matched on the parent node's text alone, not on the full path
					// above it.
					dr=SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT DISTINCT Info_Sort AS Text FROM KeJiXX WHERE Info_Group=@Text ORDER BY text", new SqlParameter[] { new SqlParameter("@Text", node.Text) });
					break;
				case 3:
					dr=SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT DISTINCT Info_Division AS Text FROM KeJiXX WHERE Info_Sort=@Text ORDER BY text", new SqlParameter[] { new SqlParameter("@Text", node.Text) });
					break;
				case 4:
					dr=SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT DISTINCT Info_Section AS Text FROM KeJiXX WHERE Info_division=@Text ORDER BY text", new SqlParameter[] { new SqlParameter("@Text", node.Text) });
					break;
				default:
					dr=SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT DISTINCT Info_Group AS Text FROM KeJiXX ORDER BY text", null);
					break;
			}

			while(dr.Read())
			{
				// Blank or whitespace values get no node at any level.
				if(dr[0].ToString().Trim()!=string.Empty)
				{
					Microsoft.Web.UI.WebControls.TreeNode childnode = new Microsoft.Web.UI.WebControls.TreeNode();
					childnode.Expanded=false;
					childnode.Text = dr[0].ToString();
					childnode.CheckBox=true;
					node.Nodes.Add(childnode);
					if(deep<4)
						BindNode(childnode, deep+1);
				}
			}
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
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnClean.Click += new System.EventHandler(this.btnClean_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnAddPri.Click += new System.EventHandler(this.btnAddPri_Click);
			this.btnSearch.Click += new System.EventHandler(this.Button1_Click);
			this.dgInfo.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgInfo_PageIndexChanged);
			this.dgInfo.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgInfo_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Runs the built filter with the ordering chosen by iSShowAllInfo, stores the SQL in
		/// lblSql and shows page 0.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e)
		{
			string SQL=GetSearchString();
            string Sqlcount = "SELECT count(*) FROM [KejiXX]" + SQL;
            string by = " Order By ID_Page Desc";
			if(iSShowAllInfo) by=" Order By Load_Date Desc";
            string Sql = "SELECT * FROM [KejiXX]" + SQL + by;
			dgInfo.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, System.Data.CommandType.Text, Sqlcount, null).ToString());
			lblSql.Text=Sql;
			dgInfo.CurrentPageIndex = 0;
			dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring,Sql, pagesize,0,dgInfo.VirtualItemCount,"ID_Page", null);
			dgInfo.DataBind();
		}

		/// <summary>
		/// Each piece starts with " AND "; TrimStart removes leading spaces and the letters A, N
		/// and D. With show-all and only a date filter, " AND (Load_Date &gt; 'x')" becomes " WHERE
		/// (Load_Date &gt; 'x')". With the default base the leading space is trimmed and 'V' stops
		/// it.
		/// </summary>
		private string GetSearchString()
		{
			string SQLWhere = " Voice_Service_Number IS NOT NULL AND Voice_Service_Number<>''" ;
			if(iSShowAllInfo) SQLWhere="";
			
			SQLWhere+=GetClassString();
			SQLWhere+=GetAreaString();
			SQLWhere+=GetDateString();
			if(SQLWhere!=string.Empty)
			{
				SQLWhere = SQLWhere.TrimStart(" AND".ToCharArray());
				SQLWhere = " WHERE " + SQLWhere;
			}
			return SQLWhere;
		}

		/// <summary>
		/// Checked top-level nodes are ORed on Info_Group. Deeper conditions from PopTreeSelected
		/// follow with AND. For example, G1 checked and sort S1 checked under it give " AND
		/// (Info_Group = 'G1' AND (Info_Sort = 'S1'))".
		/// </summary>
		private string GetClassString()
		{
			string ResultStr = string.Empty;
			string Tempstr = string.Empty;
			foreach(Microsoft.Web.UI.WebControls.TreeNode node in ClassTree.Nodes)
			{
				if(node.Checked)
				{
					if(Tempstr!=string.Empty) Tempstr+=" OR ";
					// Single quotes in node text are doubled before being placed in the SQL
					// literal.
					Tempstr+=string.Format("Info_Group = '{0}'",node.Text.Replace("'", "''"));
				}
				Tempstr+=PopTreeSelected(node, 2);
			}
			if(Tempstr!=string.Empty)
			{
				Tempstr = Tempstr.TrimStart(" AND".ToCharArray());
				ResultStr = " AND (" + Tempstr + ")";
			}

			return ResultStr;
		}

		/// <summary>
		/// Uses the column for the depth of node's children. The checked children are ORed into one
		/// group, placed in front of the conditions built from deeper levels. Unchecked children
		/// still contribute their descendants' conditions.
		/// </summary>
		private string PopTreeSelected(Microsoft.Web.UI.WebControls.TreeNode node, int deep)
		{
			string keystr = string.Empty;
			switch(deep)
			{
				case 2:
					keystr="Info_Sort";
					break;
				case 3:
					keystr="Info_Division";
					break;
				case 4:
					keystr="Info_Section";
					break;
				default:
					keystr="Info_Group";
					break;
			}
			string Tempstr = string.Empty;
			string Checkedstr = string.Empty;
			foreach(Microsoft.Web.UI.WebControls.TreeNode childnode in node.Nodes)
			{
				if(childnode.Checked)
				{
					if(Checkedstr!=string.Empty) Checkedstr+=" OR ";
					Checkedstr+=string.Format("{0} = '{1}'",keystr, childnode.Text.Replace("'", "''"));
				}
				if(deep<4)
					Tempstr+=PopTreeSelected(childnode,deep+1);

			}
			if(Checkedstr!=string.Empty)
				Tempstr = " AND (" + Checkedstr + ")" + Tempstr;
			return Tempstr;
		}

		private string GetDateString()
		{
			string Tempstr = string.Empty;
			// Either bound may be given alone; both are exclusive and compared with Load_Date as
			// quoted text.
			if(txtStartDate.Text!=string.Empty || txtEndDate.Text!=string.Empty)
			{
				Tempstr+=" AND (";
				string TempDate=string.Empty;
				if(txtStartDate.Text!=string.Empty)
					TempDate += "Load_Date > '" + txtStartDate.Text.Replace("'", "''") + "'";
				if(txtEndDate.Text!=string.Empty)
				{
					if(TempDate!=string.Empty) TempDate+=" AND ";
					TempDate+="Load_Date < '" + txtEndDate.Text.Replace("'", "''") + "'";
				}
				Tempstr+= TempDate + ")";
			}

			return Tempstr;
		}

		/// <summary>
		/// Each listed area matches rows whose Info_Adaptation contains it as a substring, via
		/// CHARINDEX; the areas are ORed together. An empty list adds nothing.
		/// </summary>
		private string GetAreaString()
		{
			string ResultStr=string.Empty;
			if(lbList.Items.Count!=0)
			{
				ResultStr+=" AND (";
				string Tempstr=string.Empty;
				foreach(System.Web.UI.WebControls.ListItem li in lbList.Items)
				{
					if(Tempstr!=string.Empty) Tempstr+=" OR ";
					Tempstr+= string.Format("(CHARINDEX('{0}', Info_Adaptation) <> 0)",li.Text.Replace("'", "''"));
				}
				
				ResultStr+= Tempstr + ")";

			}
			return ResultStr;
		}

		private void btnClean_Click(object sender, System.EventArgs e)
		{
			lbList.Items.Clear();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			// Selected items are gathered first because removing from lbList.Items while
			// enumerating it would throw.
			ArrayList CorArr = new ArrayList();
			foreach(System.Web.UI.WebControls.ListItem li in lbList.Items)
				if(li.Selected) CorArr.Add(li);
			foreach (System.Web.UI.WebControls.ListItem li in CorArr)
				lbList.Items.Remove(li);
		}

		private void btnAddPri_Click(object sender, System.EventArgs e)
		{
            // Items are created with Text only, so their Value equals the Text; FindByValue
            // therefore catches duplicates. The placeholder is never added.
            if (ddlProvince.SelectedValue != "请选择省份" && lbList.Items.FindByValue(ddlProvince.SelectedValue) == null)
            {
                System.Web.UI.WebControls.ListItem li2 = new System.Web.UI.WebControls.ListItem();
                li2.Text = ddlProvince.SelectedValue;
                lbList.Items.Add(li2);
            }
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			areaList.Add("全国",StringHelper.countrystring);
			areaList.Add("南方",StringHelper.nanfangstring);
			areaList.Add("北方",StringHelper.beifangstring);
			areaList.Add("东北",StringHelper.dongbeistring);
			areaList.Add("华北",StringHelper.huabeistring);

			areaList.Add("华中",StringHelper.huazhongstring);
			areaList.Add("华东",StringHelper.huadongstring);
			areaList.Add("华南",StringHelper.huananstring);
			areaList.Add("西南",StringHelper.xinanstring);
			areaList.Add("西北",StringHelper.xibeistring);
			areaList.Add("黄淮地区",StringHelper.huanghuaistring);
			areaList.Add("长江中下游地区",StringHelper.changjiangstring);
			
			// A selection that is not a key in the table, such as the placeholder, returns null
			// and adds nothing; the matching value is cast to a string array of area names.
			if(areaList[ddlArea.SelectedValue]!=null)
			{
				string[] Values = (string[])areaList[ddlArea.SelectedValue];
				foreach(string value in Values)
					if(lbList.Items.FindByValue(value)==null)
					{
						System.Web.UI.WebControls.ListItem lili = new System.Web.UI.WebControls.ListItem();
						lili.Text = value;
						lbList.Items.Add(lili);
					}
			}
		}

		private void dgInfo_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgInfo.CurrentPageIndex = e.NewPageIndex;
			// Re-runs the stored lblSql with the page size from the query string and the count
			// from the last search.
			dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring,lblSql.Text, pagesize,e.NewPageIndex,dgInfo.VirtualItemCount,"ID_Page", null);
			dgInfo.DataBind();
		}

		private void dgInfo_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem )
			{
				((System.Web.UI.WebControls.HyperLink)e.Item.Cells[0].Controls[0]).Attributes.Add("OnClick",string.Format("open('TechnologicalInfo.aspx?id={0}','信息定制','toolbar=no,width=430,height=450,scrollbars=yes')",e.Item.Cells[2].Text));
			}
		}
	}
}
