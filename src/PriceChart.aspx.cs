/*
 * Renders a price chart chosen by the Type query value. With "price", Stat1 gets one product's
 * prices in one market over a date range, titled by Time_id. With "product", it gets one product's
 * prices on one day across markets, titled by Area_desc. A missing Type, or a missing Product or
 * Market under "price", leaves only an error title. Dates arrive as eight digits in the form
 * yyyyMMdd. Omitted dates default to the last month up to now, or to today.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Down.Entity;

namespace Down
{
	/// <summary>
	/// PriceChart 的摘要说明。
	/// </summary>
	public class PriceChart : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblTitle;
		protected ViewStat.Stat Stat1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			string type = string.Empty;

			// Both checks are needed because a missing key gives null and an empty one gives an
			// empty string. Either case ends the request with the error title.
			if(Request["Type"] != null && Request["Type"].ToString() != string.Empty)
				type = Request["Type"].ToString().Replace("'", string.Empty);
			else
			{
				lblTitle.Text = "参数错误，无法显示图表。";
				return;
			}

			if(!IsPostBack)
			{
				if(type.ToLower() == "price")
				{
					string product = (Request["Product"] == null) ? string.Empty : Request["Product"].ToString();
					string market = (Request["Market"] == null) ? string.Empty : Request["Market"].ToString();
					// The dash goes in at index 6 first, so index 4 still points into the original
					// digits: yyyyMMdd becomes yyyyMM-dd, then yyyy-MM-dd before parsing.
					System.DateTime st = (Request["StartDate"] == null || Request["StartDate"].ToString() == string.Empty) ? 
						DateTime.Now.AddMonths(-1) : DateTime.Parse(Request["StartDate"].ToString().Insert(6,"-").Insert(4, "-"));
					System.DateTime et = (Request["EndDate"] == null || Request["EndDate"].ToString() == string.Empty) ? 
						DateTime.Now : DateTime.Parse(Request["EndDate"].ToString().Insert(6,"-").Insert(4, "-"));

					if(product == string.Empty || market == string.Empty)
					{
						lblTitle.Text = "参数错误，无法显示图表。";
						return;
					}

					lblTitle.Text = string.Format("{0}的{1}在{2}到{3}之间的价格走势", Server.HtmlEncode(market), Server.HtmlEncode(product), st.ToShortDateString(), et.ToShortDateString());

					
					//Draw graphs
					Stat1.OutPut = true;

					PriceManager pm = new PriceManager();

					this.Stat1.KeyName = "price";
					this.Stat1.TitleName = "Time_id";
					this.Stat1.Type = "Poly";
					this.Stat1.ShowName = true;
					this.Stat1.DtSource = pm.SelectByDate(product, market, st, et);
				}
				else if(type.ToLower() == "product")
				{
					string product = (Request["Product"] == null) ? string.Empty : Request["Product"].ToString();
					// NowDate is read without a null check, so this branch needs the key to be
					// present. An empty value keeps today.
					string DT = Request["NowDate"].ToString();
					DateTime nn = DateTime.Now;
					if(DT != string.Empty)
						nn = DateTime.Parse(DT.Insert(6,"-").Insert(4, "-"));


					lblTitle.Text = string.Format("{0}在{1}各市场价格比较", Server.HtmlEncode(product), nn.ToShortDateString());


					//Draw graphs
					Stat1.OutPut = true;

					ProductManager pm = new ProductManager();

					this.Stat1.KeyName = "price";
					this.Stat1.TitleName = "Area_desc";
					this.Stat1.Type = "Bar";

					Stat1.DtSource = pm.SelectByProduct(product, nn.ToShortDateString());
					this.Stat1.ShowName = true;
				}
			}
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
