/*
 * Lists rows of the KejiXX table in a 10-row custom-paged grid, filtered to all rows, rows whose
 * ID is 'LocalMessage', or all other rows. SetAll, SetLocal and SetOther each run a count query,
 * then fetch one page. Each also stores its SQL text and filter code in labels, so later postbacks
 * (paging, deletes) reuse the same listing. Rows can be deleted singly, by checkbox or by date
 * range. Checked local rows can be uploaded by reading each row and posting its fields as a form
 * through UpMessage.
 */
using System;
using System.Data.SqlClient;

namespace Down
{
	public class TechnologicalList : System.Web.UI.Page
	{
		/// <summary>
		/// Filled from the query string only during the first load; sqlstr here is a filter code
		/// ("0", "1" or "2"), not SQL text, and the Set methods declare their own local sqlstr.
		/// </summary>
		private string pageindex = string.Empty;
		private string sqlstr =string.Empty;
		protected System.Web.UI.WebControls.Label lblTitle;
		/// <summary>
		/// Holds the SQL of the current listing; label text survives postbacks in view state, which
		/// is how paging and delete handlers know what to re-query.
		/// </summary>
		protected System.Web.UI.WebControls.Label lblSqlstr;
		protected System.Web.UI.WebControls.Button btnLocal;
		protected System.Web.UI.WebControls.Button btnOther;
		protected System.Web.UI.WebControls.Button btnAll;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btnUp;
		protected System.Web.UI.WebControls.DataGrid dgInfo;
		/// <summary>
		/// Holds the filter code of the current listing ("0" all, "1" other, "2" local), sent to
		/// the edit page so it can return to the same view.
		/// </summary>
		protected System.Web.UI.WebControls.Label lblSqlstrType;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtStartDate;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox txtEndDate;
		protected System.Web.UI.WebControls.Button btnDeleteAll;
		protected WebDialog.Dialog Dialog1;
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
                if (Request["pageindex"] != null && Request["pageindex"].ToString() != string.Empty) pageindex = Request["pageindex"].ToString();
                if (Request["sqlstr"] != null && Request["sqlstr"].ToString() != string.Empty) sqlstr = Request["sqlstr"].ToString();
				// Missing values default to page 0 of the full listing; a non-numeric pageindex
				// makes int.Parse throw below.
				if (pageindex == string.Empty) pageindex = "0";
				if (sqlstr == string.Empty) sqlstr = "0";
				// Code "1" selects non-local rows, "2" local rows, and anything else, including
				// "0", all rows.
				switch (sqlstr)
				{
					case "1":
                        SetOther(int.Parse(pageindex));
						break;
					case "2":
                        SetLocal(int.Parse(pageindex));
						break;
					default:
                        SetAll(int.Parse(pageindex));
						break;
				}
			}
            // These confirm prompts sit outside the IsPostBack check, so they are registered on
            // every request, not only the first.
            GYQM.BS.PageController.ButtonConfirm(btnDelete, "确认要删除所有选中项吗？");
            GYQM.BS.PageController.ButtonConfirm(btnUp, "确认上传所有选中项吗？非本站信息将无法上传。");
            GYQM.BS.PageController.ButtonConfirm(btnDeleteAll, "确认要删除所选时间段内所有信息吗？");
		}

        /// <summary>
        /// Shows every row, newest ID_Page first, and records filter code "0".
        /// </summary>
        private void SetAll(int page)
        {
            lblTitle.Text = "当前显示：所有记录。";
            string sqlstrcount = "SELECT count(*) FROM [KejiXX]";
            string sqlstr = "SELECT * FROM [KejiXX] ORDER BY ID_Page DESC";
            // VirtualItemCount tells the grid the full row count for custom paging; for example,
            // 23 rows at 10 per page gives pages 0 to 2.
            dgInfo.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, System.Data.CommandType.Text, sqlstrcount, null).ToString());

            lblSqlstr.Text = sqlstr;
            lblSqlstrType.Text = "0";
            dgInfo.CurrentPageIndex = page;
            // ExecuteDataTable is given the SQL, page size 10, page index, total count and the
            // ID_Page key, and returns only the rows of the requested page.
            dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sqlstr, 10, page, dgInfo.VirtualItemCount, "ID_Page", null);
            dgInfo.DataBind();
        }

        /// <summary>
        /// Shows only rows whose ID equals 'LocalMessage' and records filter code "2".
        /// </summary>
        private void SetLocal(int page)
        {
            lblTitle.Text = "当前显示：本站记录。";
            string sqlstrcount = "SELECT count(*) FROM [KejiXX] WHERE ID = 'LocalMessage'";
            string sqlstr = "SELECT * FROM [KejiXX]  WHERE ID = 'LocalMessage' ORDER BY ID_Page DESC";
            dgInfo.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, System.Data.CommandType.Text, sqlstrcount, null).ToString());

            lblSqlstr.Text = sqlstr;
            lblSqlstrType.Text = "2";
            dgInfo.CurrentPageIndex = page;
            dgInfo.DataSource = SQLHelper.ExecuteDataSet(StringHelper.Datastring, System.Data.CommandType.Text, sqlstr, 10, 0, null);
            dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sqlstr, 10, page, dgInfo.VirtualItemCount, "ID_Page", null);
            dgInfo.DataBind();
        }
        /// <summary>
        /// Shows the complement of SetLocal, rows whose ID is not 'LocalMessage', and records
        /// filter code "1".
        /// </summary>
        private void SetOther(int page)
        {
            lblTitle.Text = "当前显示：非本站记录。";
            string sqlstrcount = "SELECT count(*) FROM [KejiXX] WHERE ID <> 'LocalMessage'";
            string sqlstr = "SELECT * FROM [KejiXX] WHERE ID <> 'LocalMessage' ORDER BY ID_Page DESC";
            dgInfo.VirtualItemCount = int.Parse(SQLHelper.ExecuteScalar(StringHelper.Datastring, System.Data.CommandType.Text, sqlstrcount, null).ToString());

            lblSqlstr.Text = sqlstr;
            lblSqlstrType.Text = "1";
            dgInfo.CurrentPageIndex = page;
            dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, sqlstr, 10, page, dgInfo.VirtualItemCount, "ID_Page", null);
            dgInfo.DataBind();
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
			this.btnLocal.Click += new System.EventHandler(this.btnLocal_Click);
			this.btnOther.Click += new System.EventHandler(this.btnOther_Click);
			this.btnAll.Click += new System.EventHandler(this.btnAll_Click);
			this.dgInfo.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgInfo_ItemCommand);
			this.dgInfo.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgInfo_PageIndexChanged);
			this.dgInfo.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgInfo_ItemDataBound);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			this.btnDeleteAll.Click += new System.EventHandler(this.btnDeleteAll_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void btnAll_Click(object sender, System.EventArgs e)
		{
            SetAll(0);
		}

		private void btnOther_Click(object sender, System.EventArgs e)
		{
            SetOther(0);
		}

		private void btnLocal_Click(object sender, System.EventArgs e)
		{
            SetLocal(0);
		}

		/// <summary>
		/// Re-runs the stored SQL from lblSqlstr for the new page; VirtualItemCount is the value
		/// set by the last Set call.
		/// </summary>
		private void dgInfo_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dgInfo.CurrentPageIndex = e.NewPageIndex;
            dgInfo.DataSource = SQLHelper.ExecuteDataTable(StringHelper.Datastring, lblSqlstr.Text, 10, e.NewPageIndex, dgInfo.VirtualItemCount, "ID_Page", null);
			dgInfo.DataBind();
		}

		private void dgInfo_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			// Header, footer and pager items have no data cells, so only data rows get the script
			// attributes.
			if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem )
			{
				System.Web.UI.WebControls.HyperLink hp =((System.Web.UI.WebControls.HyperLink)e.Item.Cells[2].Controls[0]);
				// Cell 5 holds the row's Info_ID, passed to the popup detail page; cell 2 holds
				// the title hyperlink.
				hp.Attributes.Add("OnClick",string.Format("open('TechnologicalInfo.aspx?id={0}','信息定制','toolbar=no,width=430,height=450,scrollbars=yes')",e.Item.Cells[5].Text));
				System.Web.UI.WebControls.LinkButton lbk =((System.Web.UI.WebControls.LinkButton)e.Item.Cells[4].Controls[0]);
				// The title text is put into the delete confirm prompt on the link button in cell
				// 4.
				lbk.Attributes.Add("OnClick",string.Format("return confirm('确认删除“{0}”吗？');",hp.Text));
			}
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
            // Each row's checkbox with ID "del" marks it; each checked row is deleted by its
            // Info_ID from cell 5 in its own statement.
            foreach (System.Web.UI.WebControls.DataGridItem dgi in dgInfo.Items)
            {
                System.Web.UI.WebControls.CheckBox cbk = (System.Web.UI.WebControls.CheckBox)dgi.FindControl("del");
                if (cbk.Checked)
                    SQLHelper.ExecuteNonQuery(StringHelper.Datastring, System.Data.CommandType.Text, "DELETE FROM [KejiXX] WHERE Info_ID = @Info_ID", new SqlParameter[] { new SqlParameter("@Info_ID", dgi.Cells[5].Text) });
            }
            // After deleting, the grid returns to page 0 of the same stored SQL.
            dgInfo.CurrentPageIndex = 0;
            dgInfo.DataSource = SQLHelper.ExecuteDataSet(StringHelper.Datastring, System.Data.CommandType.Text, lblSqlstr.Text, 10, 0, null);
            dgInfo.DataBind();
            Response.Write("<script>alert('删除成功！');</script>");
		}

        private void dgInfo_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
        {
            // "Delete" removes one row by Info_ID and returns to page 0. "Edit" redirects with the
            // id, current page and filter code, so the edit page can send the user back to the
            // same view.
            if (e.CommandName == "Delete")
            {
                SQLHelper.ExecuteNonQuery(StringHelper.Datastring, System.Data.CommandType.Text, "DELETE FROM [KejiXX] WHERE Info_ID = @Info_ID", new SqlParameter[] { new SqlParameter("@Info_ID", e.Item.Cells[5].Text) });

                dgInfo.CurrentPageIndex = 0;
                dgInfo.DataSource = SQLHelper.ExecuteDataSet(StringHelper.Datastring, System.Data.CommandType.Text, lblSqlstr.Text, 10, 0, null);
                dgInfo.DataBind();
                Response.Write("<script>alert('删除成功！');</script>");
            }
            else if (e.CommandName == "Edit")
                Response.Redirect("UpTechnological.aspx?id=" + e.Item.Cells[5].Text + "&pageindex=" + dgInfo.CurrentPageIndex + "&sqlstr=" + lblSqlstrType.Text);
        }

        /// <summary>
        /// Uploads checked rows: each is re-read by Info_ID, and only rows whose first column is
        /// 'LocalMessage' are sent through UpMessage. Titles are collected separately as uploaded
        /// or refused.
        /// </summary>
        private void btnUp_Click(object sender, System.EventArgs e)
        {
            string errstr = string.Empty;
            string succstr = string.Empty;
            foreach (System.Web.UI.WebControls.DataGridItem dgi in dgInfo.Items)
            {
                System.Web.UI.WebControls.CheckBox cbk = (System.Web.UI.WebControls.CheckBox)dgi.FindControl("del");
                if (cbk.Checked)
                {
                    using (System.Data.IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring, System.Data.CommandType.Text, "SELECT * FROM [KejiXX] WHERE Info_ID = @Info_ID", new SqlParameter[] { new SqlParameter("@Info_ID", dgi.Cells[5].Text) }))
                    {
                        // An Info_ID with no matching row adds nothing to either list.
                        if (dr.Read())
                            if (dr.GetString(0) != "LocalMessage")
                            {
                                System.Web.UI.WebControls.HyperLink hp = (System.Web.UI.WebControls.HyperLink)dgi.Cells[2].Controls[0];
                                errstr += hp.Text + ",";
                            }
                            else
                            {
                                UpMessage(dr);
                                System.Web.UI.WebControls.HyperLink hp = (System.Web.UI.WebControls.HyperLink)dgi.Cells[2].Controls[0];
                                succstr += hp.Text + ",";
                            }
                        dr.Close();
                    }
                }
            }
            // Each title was added with a trailing comma, so "A,B," becomes "A,B".
            errstr = errstr.TrimEnd(",".ToCharArray());
            succstr = succstr.TrimEnd(",".ToCharArray());
            // An empty list is replaced by a fixed word so the alert never shows a blank.
            if (errstr == string.Empty) errstr = "无";
            if (succstr == string.Empty) succstr = "无";
            Response.Write(string.Format("<script>alert('上传成功：{0}  非本站信息：{1}');</script>", succstr, errstr));
        }

        /// <summary>
        /// Reads one KejiXX row by column position and posts it as a form through a logged-in
        /// client. Because the query is SELECT *, these ordinals depend on the table's column
        /// order.
        /// </summary>
        private void UpMessage(System.Data.IDataReader dr)
        {
            string wenti = dr.GetString(12);
            string daan = dr.GetString(13);
            string selfanwei = dr.GetString(10);
            string yuyin = dr.GetString(2);
            string kind1 = dr.GetString(3);
            string kind2 = dr.GetString(4);
            string kind3 = dr.GetString(5);
            string kind4 = dr.GetString(6);
            string kind5 = dr.GetString(7);
            string kind6 = dr.GetString(8);
            // Empty third and fourth kinds get a fixed default value before lookup.
            if (kind3 == string.Empty) kind3 = "综合";
            if (kind4 == string.Empty) kind4 = "综合";

            ClassUpTechnological up = new ClassUpTechnological();
            // Each kind value is looked up under the previous one, starting from parent "0", so
            // the six levels form one chain.
            string kind1value = up.GetKind("0", kind1);
            string kind2value = up.GetKind(kind1value, kind2);
            string kind3value = up.GetKind(kind2value, kind3);
            string kind4value = up.GetKind(kind3value, kind4);
            string kind5value = up.GetKind(kind4value, kind5);
            string kind6value = up.GetKind(kind5value, kind6);

            // The login happens once per uploaded row, just before that row's request.
            SRWebClient wc = up.LoginToThreeInOne();

            RequestData data = new RequestData();
            data.AddField("kind1", kind1value);
            data.AddField("kind2", kind2value);
            data.AddField("kind3", kind3value);
            data.AddField("kind4", kind4value);
            data.AddField("kind5", kind5value);
            data.AddField("kind6", kind6value);
            data.AddField("wenti", wenti);
            data.AddField("daan", daan);
            data.AddField("selfanwei", selfanwei);
            data.AddField("su", "提交");
            data.AddField("yuyin", yuyin);
            wc.Request("http://sdhy.agri.gov.cn/sdhy/member/shangchuan/article_input.jsp", data);
        }

        private void btnDeleteAll_Click(object sender, System.EventArgs e)
        {
            // Both dates are required; a missing date only shows a dialog message and deletes
            // nothing.
            if (txtStartDate.Text == string.Empty)
                Dialog1.ShowMessage("请选择开始日期。");
            else if (txtEndDate.Text == string.Empty)
                Dialog1.ShowMessage("请选择结束日期。");
            else
            {
                // Both bounds are exclusive, so rows whose Load_Date equals either date are kept.
                string SQLWhere = "DELETE FROM [KejiXX] WHERE Load_Date > @StartDate AND Load_Date < @EndDate";
                SqlParameter[] parms = new SqlParameter[] { new SqlParameter("@StartDate", txtStartDate.Text), new SqlParameter("@EndDate", txtEndDate.Text) };
                SQLHelper.ExecuteNonQuery(StringHelper.Datastring, System.Data.CommandType.Text, SQLWhere, parms);
                // Reloads the full listing from page 0 whatever filter was showing before.
                SetAll(0);
                Response.Write("<script>alert('删除成功！');</script>");
            }
        }
	}
}
