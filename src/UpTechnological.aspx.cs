/*
 * Creates or edits one technology question-and-answer entry in the KeJiXX table, classified by six
 * cascading catalog lists, tagged with a set of regions, and optionally posted to a remote form.
 * Page_Load reads the query values and, on first load, fills the catalog, area and province lists;
 * when an id is given, SetInfo first loads the stored row into the form. Each catalog list's
 * change handler rebinds the next level from the Catalog rows whose ParentID is the selected ID.
 * The region list box is built up by the add, delete and clear buttons, and GetArea turns it into
 * one string. Button1_Click validates the form, saves with PostMessage or UpdateMessage, and
 * optionally calls UpMessage.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Down.Entity;
using System.Data.SqlClient;

namespace Down
{
	/// <summary>
	/// A new page object serves each request, so these fields hold only that request's values; the
	/// form controls keep their contents across postbacks.
	/// </summary>
	public class UpTechnological : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlForm myform;
		protected System.Web.UI.WebControls.TextBox txtQuestion;
		protected System.Web.UI.WebControls.TextBox txtAnswer;
		protected System.Web.UI.WebControls.DropDownList ddlArea;
		protected System.Web.UI.WebControls.DropDownList ddlProvince;
		protected System.Web.UI.WebControls.ListBox lbList;
		protected System.Web.UI.WebControls.Button btnAdd;
		protected System.Web.UI.WebControls.Button btnDelete;
		protected System.Web.UI.WebControls.Button btnAddPri;
		protected System.Web.UI.WebControls.Button btnClean;
		protected System.Web.UI.WebControls.DropDownList ddlKind1;
		protected System.Web.UI.WebControls.DropDownList ddlKind2;
		protected System.Web.UI.WebControls.DropDownList ddlKind3;
		protected System.Web.UI.WebControls.DropDownList ddlKind4;
		protected System.Web.UI.WebControls.DropDownList ddlKind5;
		protected System.Web.UI.WebControls.DropDownList ddlKind6;
		protected System.Web.UI.WebControls.TextBox txtNumber;
		protected System.Web.UI.WebControls.CheckBox ckIsUpload;
		/// <summary>
		/// Filled in btnAdd_Click on every click. Because the table starts empty for each request,
		/// the Add calls there never meet an existing key.
		/// </summary>
		private Hashtable areaList = new Hashtable();
		/// <summary>
		/// Empty means a new entry. A non-empty value selects the update path and is the Info_ID
		/// used in SetInfo and UpdateMessage.
		/// </summary>
		private string id = string.Empty;
		/// <summary>
		/// pageindex and sqlstr are used only to build the return URL after a successful edit.
		/// </summary>
		private string pageindex = string.Empty;
		private string sqlstr = string.Empty;

		/// <summary>
		/// The permission check runs before anything else.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			GCMS.Classes.AppConfig.CheckSystemActionPremission("自定义功能","三电合一");
			// These are read on every request, postbacks included, because the fields start empty
			// on each new page object and Button1_Click needs id, pageindex and sqlstr.
			if(Request["id"] != null && Request["id"].ToString() != string.Empty)
				id = Request["id"].ToString();

			if(Request["pageindex"] != null && Request["pageindex"].ToString() != string.Empty)
				pageindex = Request["pageindex"].ToString();

			if(Request["sqlstr"] != null && Request["sqlstr"].ToString() != string.Empty)
				sqlstr = Request["sqlstr"].ToString();

			// Order matters on first load: BindKind1 must fill ddlKind1 before SetInfo looks up
			// the stored top-level ID in it, and SetKind runs last so each list gets its
			// empty-valued prompt at index 0 above any items bound by SetInfo.
			if(!IsPostBack)
			{
				BindKind1();
				if(id != string.Empty)
					SetInfo();
				BindDDL();
				SetKind();
			}
		}

		/// <summary>
		/// Loads the entry whose Info_id equals id. When no row matches, the form keeps its empty
		/// values.
		/// </summary>
		private void SetInfo()
		{
			IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [KeJiXX] WHERE Info_id = @InfoID",new SqlParameter[]{new SqlParameter("@InfoID",id)});
			if(dr.Read())
			{
				// The ordinals follow the column order of the INSERT in PostMessage: 0 ID, 2
				// Voice_Service_Number, 3 to 8 the six kind names, 10 Info_Adaptation, 12
				// Question, 13 Answer.
				txtQuestion.Text = dr.GetString(12);
				txtAnswer.Text = dr.GetString(13);
				string arealist = dr[10] == System.DBNull.Value ? string.Empty : dr.GetString(10);
				txtNumber.Text = dr[2] == System.DBNull.Value ? string.Empty : dr.GetString(2);
				// Stored regions may be separated by commas or semicolons. Each piece becomes one
				// list item; empty pieces, such as the one after the closing comma, are dropped.
				foreach(string str in arealist.Split(",;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
				{
					ListItem li = new ListItem();
					li.Text = str;
					lbList.Items.Add(li);
				}

				// Rows written by PostMessage always have ID 'LocalMessage'. Any other row gets
				// the upload box disabled.
				if(dr.GetString(0) != "LocalMessage")
					ckIsUpload.Enabled = false;

				string kind1 = dr.GetString(3);
				string kind2 = dr.GetString(4);
				string kind3 = dr.GetString(5);
				string kind4 = dr.GetString(6);
				string kind5 = dr.GetString(7);
				string kind6 = dr.GetString(8);
				// An empty third or fourth level is matched against the catalog under this fixed
				// name instead.
				if(kind3 == string.Empty)
					kind3 = "综合";
				if(kind4 == string.Empty)
					kind4 = "综合";
				ClassUpTechnological classuptech = new ClassUpTechnological();
				string k1 = classuptech.GetKind("0",kind1);

				
				// When the resolved ID is one of the top-level items, each later level is rebound
				// from the ID found one level up, and the stored name is selected by its text.
				if(ddlKind1.Items.FindByValue(k1) != null)
				{
					ddlKind1.SelectedValue = k1;
					// An exception ends the cascade at the level where it happened. Earlier lists
					// keep what they were given, and the page still loads.
					try
					{
						string k2 = BindKind(k1,kind2,ddlKind2);
						string k3 = BindKind(k2,kind3,ddlKind3);
						string k4 = BindKind(k3,kind4,ddlKind4);
						string k5 = BindKind(k4,kind5,ddlKind5);
						string k6 = BindKind(k5,kind6,ddlKind6);
					}
					catch
					{}
				}
				else
				{
					try
					{
						// Otherwise the stored names are added as plain items whose value equals
						// their text, so these lists hold names rather than catalog IDs.
						ddlKind1.Items.Add(kind1);
						ddlKind1.SelectedValue = kind1;
						ddlKind2.Items.Add(kind2);
						ddlKind2.SelectedValue = kind2;
						ddlKind3.Items.Add(kind3);
						ddlKind3.SelectedValue = kind3;
						ddlKind4.Items.Add(kind4);
						ddlKind4.SelectedValue = kind4;
						ddlKind5.Items.Add(kind5);
						ddlKind5.SelectedValue = kind5;
						ddlKind6.Items.Add(kind6);
						ddlKind6.SelectedValue = kind6;
					}
					catch
					{}
				}
			}
			dr.Close();
		}

		/// <summary>
		/// Binds target to the Catalog rows under parentID and selects the item whose text equals
		/// name. It returns that item's ID, or an empty string when no item matches; SetInfo then
		/// uses an empty result as the next level's parent ID.
		/// </summary>
		private string BindKind(string parentID,string name,DropDownList target)
		{
			string k = string.Empty;
			IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",parentID)});
			target.DataSource = dr;
			target.DataTextField = "Name";
			target.DataValueField = "ID";
			target.DataBind();
			dr.Close();
			// The loop does not stop at the first match. When several items share the name, the ID
			// returned is the last one's.
			foreach(ListItem li in target.Items)
			{
				if(li.Text == name)
				{
					li.Selected = true;
					k = li.Value;
				}
			}
			return k;
		}

		/// <summary>
		/// Fills the area and province lists from StringHelper values and puts a prompt at the top
		/// of each.
		/// </summary>
		private void BindDDL()
		{
			ddlArea.Items.Clear();
			ddlProvince.Items.Clear();
			ddlArea.DataSource = StringHelper.areastring;
			ddlArea.DataBind();
			// With only Text set, a ListItem's Value equals its Text. btnAddPri_Click relies on
			// this when it compares the selected value with the province prompt, and btnAdd_Click
			// finds no areaList key for the area prompt.
			ListItem i1 = new ListItem();
			i1.Text = "请选择范围";
			ddlArea.Items.Insert(0,i1);

			ddlProvince.DataSource = StringHelper.countrystring;
			ddlProvince.DataBind();
			ListItem i2 = new ListItem();
			i2.Text = "请选择省份";
			ddlProvince.Items.Insert(0,i2);
		}

		/// <summary>
		/// Each prompt has an empty value. Check and the change handlers treat an empty
		/// SelectedValue as "nothing chosen" at that level.
		/// </summary>
		private void SetKind()
		{
			ListItem li = new ListItem("行业总类","");
			ddlKind1.Items.Insert(0,li);
			li = new ListItem("行业大类","");
			ddlKind2.Items.Insert(0,li);
			li = new ListItem("行业小类","");
			ddlKind3.Items.Insert(0,li);
			li = new ListItem("行业细类","");
			ddlKind4.Items.Insert(0,li);
			li = new ListItem("信息单元","");
			ddlKind5.Items.Insert(0,li);
			li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

		/// <summary>
		/// Loads the top level, the Catalog rows whose ParentID is '0', using Name as text and ID
		/// as value.
		/// </summary>
		private void BindKind1()
		{
			IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = '0'",null);
			ddlKind1.DataSource = dr;
			ddlKind1.DataTextField = "Name";
			ddlKind1.DataValueField = "ID";
			ddlKind1.DataBind();
			dr.Close();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler and the control events
		/// are attached before Load fires. ddlKind6 has no change handler because it is the last
		/// level.
		/// </summary>
		protected override void OnInit(EventArgs e)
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
			this.ddlKind1.SelectedIndexChanged += new System.EventHandler(this.ddlKind1_SelectedIndexChanged);
			this.ddlKind2.SelectedIndexChanged += new System.EventHandler(this.ddlKind2_SelectedIndexChanged);
			this.ddlKind3.SelectedIndexChanged += new System.EventHandler(this.ddlKind3_SelectedIndexChanged);
			this.ddlKind4.SelectedIndexChanged += new System.EventHandler(this.ddlKind4_SelectedIndexChanged);
			this.ddlKind5.SelectedIndexChanged += new System.EventHandler(this.ddlKind5_SelectedIndexChanged);
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			this.btnAddPri.Click += new System.EventHandler(this.btnAddPri_Click);
			this.btnClean.Click += new System.EventHandler(this.btnClean_Click);
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Saves the entry: an update when an id was passed, otherwise an insert. When the box is
		/// checked, the entry is also uploaded. A saved edit returns to the list at the same page
		/// and query; a failed one stays on this page and shows the message. A new entry keeps the
		/// user on this page, clears the form and shows the result message. The region list is not
		/// cleared.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e)
		{
			if(Check())
			{
				string msg = string.Empty;

				if(id != string.Empty)
					msg += UpdateMessage();
				else
					msg += PostMessage();

				if(ckIsUpload.Checked)
					msg += UpMessage();

				// The redirect depends on UpdateMessage's exact success text. Changing that
				// message turns every successful edit into an alert. The upload message, if any,
				// comes after it, so it does not affect this test.
				if(id != string.Empty && msg.StartsWith("编辑科技信息成功"))
					Response.Redirect("TechnologicalList.aspx?pageindex="+pageindex+"&sqlstr="+sqlstr);
				else if(id != string.Empty)
					Response.Write("<script>alert(\""+msg+"\");</script>");
				else
				{
					SetDefault();
					Response.Write("<script>alert(\""+msg+"\");</script>");
				}
			}
		}

		/// <summary>
		/// Inserts a new row and returns a message for the alert. Any exception from the insert
		/// becomes the failure message.
		/// </summary>
		private string PostMessage()
		{
			DownloadRules rules = DownloadRules.Instance;

			// Caps the user-name prefix at six characters. For a four-letter name, l is 4 and the
			// whole name is used.
			int l = 6;
			if(rules.UserName.Length < 6)
				l = rules.UserName.Length;

			// Builds Info_ID from the sixth-level ID, the first six characters of the user name,
			// and the time as yyyyMMddHHmmss. For user "zhang" at 14:05:09 on 2 March 2010, the
			// tail is "zhang" + "20100302140509".
			string sqlkind = ddlKind6.SelectedValue + rules.UserName.Substring(0,l) + DateTime.Now.ToString("yyyyMMddHHmmss");
			string sql = "";

			if(ckIsUpload.Checked)
				sql = "INSERT INTO [KeJiXX](ID,Info_ID,Voice_Service_Number,Info_Group,Info_Sort,Info_Division,Info_Section,Info_Unit,Operation_Phase,Info_Source,Info_Adaptation,Load_Date,Question,Answer,Operation_Section,IsUpLoad) VALUES ('LocalMessage',@InfoID,@Number,@Kind1,@Kind2,@Kind3,@Kind4,@Kind5,@Kind6,@Source,@Area,@LoadDate,@Question,@Answer,'','1')";
			else
				sql = "INSERT INTO [KeJiXX](ID,Info_ID,Voice_Service_Number,Info_Group,Info_Sort,Info_Division,Info_Section,Info_Unit,Operation_Phase,Info_Source,Info_Adaptation,Load_Date,Question,Answer,Operation_Section,IsUpLoad) VALUES ('LocalMessage',@InfoID,@Number,@Kind1,@Kind2,@Kind3,@Kind4,@Kind5,@Kind6,@Source,@Area,@LoadDate,@Question,@Answer,'','0')";

			// The six kind parameters take the selected items' texts, the catalog names, while
			// Info_ID takes the sixth-level ID. Load_Date is stored as DateTime.Now.ToString(), so
			// its format follows the server's culture settings.
			SqlParameter[] parms = new SqlParameter[]
			{
				new SqlParameter("@InfoID",sqlkind),
				new SqlParameter("@Number",txtNumber.Text),
				new SqlParameter("@Kind1",ddlKind1.SelectedItem.Text),
				new SqlParameter("@Kind2",ddlKind2.SelectedItem.Text),
				new SqlParameter("@Kind3",ddlKind3.SelectedItem.Text),
				new SqlParameter("@Kind4",ddlKind4.SelectedItem.Text),
				new SqlParameter("@Kind5",ddlKind5.SelectedItem.Text),
				new SqlParameter("@Kind6",ddlKind6.SelectedItem.Text),
				new SqlParameter("@Source",rules.UserName.Substring(0,l)),
				new SqlParameter("@Area",GetArea()),
				new SqlParameter("@LoadDate",DateTime.Now.ToString()),
				new SqlParameter("@Question",txtQuestion.Text),
				new SqlParameter("@Answer",txtAnswer.Text)
			};

			try
			{
				SQLHelper.ExecuteNonQuery(StringHelper.Datastring,CommandType.Text,sql,parms);
				return "发布科技信息成功！";
			}
			catch
			{
				return "发布科技信息失败，请检查是否配置下载参数。";
			}
		}

		/// <summary>
		/// Rewrites the editable columns of the row whose Info_ID equals id. Info_ID, Info_Source
		/// and Load_Date keep their stored values.
		/// </summary>
		private string UpdateMessage()
		{
			string sql = "";

			if(ckIsUpload.Checked)
				sql = "UPDATE [KeJiXX] SET Voice_Service_Number = @Number,Info_Group = @Kind1,Info_Sort = @Kind2,Info_Division = @Kind3,Info_Section = @Kind4,Info_Unit = @Kind5,Operation_Phase = @Kind6,Info_Adaptation = @Area,Question = @Question,Answer = @Answer,IsUpLoad = '1' WHERE Info_ID = @InfoID";
			else
				sql = "UPDATE [KeJiXX] SET Voice_Service_Number = @Number,Info_Group = @Kind1,Info_Sort = @Kind2,Info_Division = @Kind3,Info_Section = @Kind4,Info_Unit = @Kind5,Operation_Phase = @Kind6,Info_Adaptation = @Area,Question = @Question,Answer = @Answer,IsUpLoad = '0' WHERE Info_ID = @InfoID";

			SqlParameter[] parms = new SqlParameter[]
			{
				new SqlParameter("@InfoID",id),
				new SqlParameter("@Number",txtNumber.Text),
				new SqlParameter("@Kind1",ddlKind1.SelectedItem.Text),
				new SqlParameter("@Kind2",ddlKind2.SelectedItem.Text),
				new SqlParameter("@Kind3",ddlKind3.SelectedItem.Text),
				new SqlParameter("@Kind4",ddlKind4.SelectedItem.Text),
				new SqlParameter("@Kind5",ddlKind5.SelectedItem.Text),
				new SqlParameter("@Kind6",ddlKind6.SelectedItem.Text),
				new SqlParameter("@Area",GetArea()),
				new SqlParameter("@Question",txtQuestion.Text),
				new SqlParameter("@Answer",txtAnswer.Text)
			};

			try
			{
				SQLHelper.ExecuteNonQuery(StringHelper.Datastring,CommandType.Text,sql,parms);
				return "编辑科技信息成功！";
			}
			catch
			{
				return "编辑科技信息失败，请检查是否配置下载参数。";
			}
		}

		/// <summary>
		/// Logs in through ClassUpTechnological and posts the entry as form fields. It returns a
		/// fixed message without looking at the response.
		/// </summary>
		private string UpMessage()
		{
			ClassUpTechnological up = new ClassUpTechnological();
			SRWebClient srw = up.LoginToThreeInOne();

			RequestData iRequest = new RequestData();
			// The six kind fields are prefixes of the sixth-level ID with lengths 1, 3, 5, 7 and
			// 10, then the whole ID. For "ABCDEFGHIJKL" they are "A", "ABC", "ABCDE", "ABCDEFG",
			// "ABCDEFGHIJ" and the full value. An ID shorter than ten characters throws here,
			// after the row has already been saved.
			iRequest.AddField("kind1",ddlKind6.SelectedValue.Substring(0,1));
			iRequest.AddField("kind2",ddlKind6.SelectedValue.Substring(0,3));
			iRequest.AddField("kind3",ddlKind6.SelectedValue.Substring(0,5));
			iRequest.AddField("kind4",ddlKind6.SelectedValue.Substring(0,7));
			iRequest.AddField("kind5",ddlKind6.SelectedValue.Substring(0,10));
			iRequest.AddField("kind6",ddlKind6.SelectedValue);
			iRequest.AddField("wenti",txtQuestion.Text);
			iRequest.AddField("daan",txtAnswer.Text);
			iRequest.AddField("selfanwei",GetArea());
			iRequest.AddField("su","提交");
			iRequest.AddField("yuyin",txtNumber.Text);
			srw.Request("http://sdhy.agri.gov.cn/sdhy/member/shangchuan/article_input.jsp",iRequest);

			return "科技信息已上传！";
		}

		/// <summary>
		/// Joins the region texts with a comma after each one. Items "A" and "B" give "A,B,", and
		/// an empty list gives an empty string. SetInfo's split drops the trailing empty piece when
		/// the value is read back.
		/// </summary>
		private string GetArea()
		{
			string area = string.Empty;
			if(lbList.Items.Count > 0)
			{
				foreach(ListItem li in lbList.Items)
				{
					area += li.Text + ",";
				}
			}

			return area;
		}

		/// <summary>
		/// Puts the text boxes and all eight drop-down lists back into their first-load state. The
		/// upload box is left as it was.
		/// </summary>
		private void SetDefault()
		{
			txtQuestion.Text = string.Empty;
			txtAnswer.Text = string.Empty;
			txtNumber.Text = string.Empty;
			BindDDL();
			ddlKind1.Items.Clear();
			ddlKind2.Items.Clear();
			ddlKind3.Items.Clear();
			ddlKind4.Items.Clear();
			ddlKind5.Items.Clear();
			ddlKind6.Items.Clear();
			BindKind1();
			SetKind();
		}

		/// <summary>
		/// Checks run in order, and only the first failing one shows its alert. A sixth level whose
		/// value is empty counts as no classification.
		/// </summary>
		private bool Check()
		{
			if(ddlKind6.SelectedValue == string.Empty)
			{
				Response.Write("<script>alert(\"请正确选择行业分类。\");</script>");
				return false;
			}
			
			else if(txtQuestion.Text == string.Empty)
			{
				Response.Write("<script>alert(\"请填写问题。\");</script>");
				return false;
			}
			else if(txtAnswer.Text == string.Empty)
			{
				Response.Write("<script>alert(\"请填写答案。\");</script>");
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Maps each area name to a StringHelper value, which the cast below requires to be a
		/// string array. The keys must match the texts bound into ddlArea, or no regions are added.
		/// </summary>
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

			if(areaList[ddlArea.SelectedValue] != null)
			{
				string[] areas = (string[])areaList[ddlArea.SelectedValue];
				foreach(string s in areas)
				{
					// Items added here carry only Text, so their values equal their names, and
					// this check skips regions already in the list.
					if(lbList.Items.FindByValue(s) == null)
					{
						ListItem li = new ListItem();
						li.Text = s;
						lbList.Items.Add(li);
					}
				}
			}

		}

		/// <summary>
		/// The selected items are gathered first and removed afterward, because removing them
		/// inside the first loop would change the collection while it is being enumerated.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			ArrayList al = new ArrayList();
			foreach(ListItem li in lbList.Items)
			{
				if(li.Selected)
					al.Add(li);
			}

			foreach(ListItem li in al)
			{
				lbList.Items.Remove(li);
			}
		}

		private void btnClean_Click(object sender, System.EventArgs e)
		{
			lbList.Items.Clear();
		}

		/// <summary>
		/// Adds the chosen province unless the prompt is selected or the province is already
		/// listed.
		/// </summary>
		private void btnAddPri_Click(object sender, System.EventArgs e)
		{
			if(ddlProvince.SelectedValue != "请选择省份" && lbList.Items.FindByValue(ddlProvince.SelectedValue) == null)
			{
				ListItem li = new ListItem();
				li.Text = ddlProvince.SelectedValue;
				lbList.Items.Add(li);
			}
		}

		/// <summary>
		/// Every level below the first is cleared. Only ddlKind2 is rebound, from the children of
		/// the chosen ID, and all cleared lists get their prompts back. Choosing the prompt leaves
		/// each lower list with just its prompt. The next four handlers repeat this pattern one
		/// level lower each time.
		/// </summary>
		private void ddlKind1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlKind2.Items.Clear();
			ddlKind3.Items.Clear();
			ddlKind4.Items.Clear();
			ddlKind5.Items.Clear();
			ddlKind6.Items.Clear();
			if(ddlKind1.SelectedValue != string.Empty)
			{
				IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",ddlKind1.SelectedValue)});
				ddlKind2.DataSource = dr;
				ddlKind2.DataTextField = "Name";
				ddlKind2.DataValueField = "ID";
				ddlKind2.DataBind();
				dr.Close();
			}

			ListItem li = new ListItem("行业大类","");
			ddlKind2.Items.Insert(0,li);
			li = new ListItem("行业小类","");
			ddlKind3.Items.Insert(0,li);
			li = new ListItem("行业细类","");
			ddlKind4.Items.Insert(0,li);
			li = new ListItem("信息单元","");
			ddlKind5.Items.Insert(0,li);
			li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

		private void ddlKind2_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlKind3.Items.Clear();
			ddlKind4.Items.Clear();
			ddlKind5.Items.Clear();
			ddlKind6.Items.Clear();
			if(ddlKind2.SelectedValue != string.Empty)
			{
				IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",ddlKind2.SelectedValue)});
				ddlKind3.DataSource = dr;
				ddlKind3.DataTextField = "Name";
				ddlKind3.DataValueField = "ID";
				ddlKind3.DataBind();
				dr.Close();
			}
			ListItem li = new ListItem("行业小类","");
			ddlKind3.Items.Insert(0,li);
			li = new ListItem("行业细类","");
			ddlKind4.Items.Insert(0,li);
			li = new ListItem("信息单元","");
			ddlKind5.Items.Insert(0,li);
			li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

		private void ddlKind3_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlKind4.Items.Clear();
			ddlKind5.Items.Clear();
			ddlKind6.Items.Clear();
			if(ddlKind3.SelectedValue != string.Empty)
			{
				IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",ddlKind3.SelectedValue)});
				ddlKind4.DataSource = dr;
				ddlKind4.DataTextField = "Name";
				ddlKind4.DataValueField = "ID";
				ddlKind4.DataBind();
				dr.Close();
			}
			ListItem li = new ListItem("行业细类","");
			ddlKind4.Items.Insert(0,li);
			li = new ListItem("信息单元","");
			ddlKind5.Items.Insert(0,li);
			li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

		private void ddlKind4_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlKind5.Items.Clear();
			ddlKind6.Items.Clear();
			if(ddlKind4.SelectedValue != string.Empty)
			{
				IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",ddlKind4.SelectedValue)});
				ddlKind5.DataSource = dr;
				ddlKind5.DataTextField = "Name";
				ddlKind5.DataValueField = "ID";
				ddlKind5.DataBind();
				dr.Close();
			}
			ListItem li = new ListItem("信息单元","");
			ddlKind5.Items.Insert(0,li);
			li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

		/// <summary>
		/// Last step of the cascade: only ddlKind6 is rebound. Its value is what Check requires and
		/// what PostMessage and UpMessage use.
		/// </summary>
		private void ddlKind5_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ddlKind6.Items.Clear();
			if(ddlKind5.SelectedValue != string.Empty)
			{
				IDataReader dr = SQLHelper.ExecuteReader(StringHelper.Datastring,CommandType.Text,"SELECT * FROM [Catalog] WHERE ParentID = @ParentID",new SqlParameter[]{new SqlParameter("@ParentID",ddlKind5.SelectedValue)});
				ddlKind6.DataSource = dr;
				ddlKind6.DataTextField = "Name";
				ddlKind6.DataValueField = "ID";
				ddlKind6.DataBind();
				dr.Close();
			}
			ListItem li = new ListItem("技术环节","");
			ddlKind6.Items.Insert(0,li);
		}

	}
}
