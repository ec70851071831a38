/*
 * Exercises the price pages and the supply-and-demand list in a browser, against rows written
 * straight into CaiLanZi and GongQiu. Each test seeds its rows through the helpers, drives the
 * page with clicks and postbacks, and then checks both the rendered HTML and the table contents
 * through Db. Some tests clear their table first, while others add rows on top of whatever is
 * already there.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;
using static Down.Tests.Browser;

namespace Down.Tests
{
	public class PriceTests
	{
		/// <summary>
		/// day is the eight-digit Time_id that the pages show and order by.
		/// </summary>
		internal static void Price(string productID, string product, string areaID, string area, double price, string day)
		{
			Db.Insert("CaiLanZi", "product_id", productID, "Product_desc", product, "area_id", areaID, "Area_desc", area, "price", price, "Time_id", day);
		}

		static int Count(string where)
		{
			return Db.Count("CaiLanZi", where);
		}

		[Fact]
		public void PriceListPagesAddsAndDeletes()
		{
			Db.Run("DELETE FROM [CaiLanZi]");
			for (int i = 1; i <= 22; i++)
				Price("1001", "白菜", "650101", "乌鲁木齐北园春", i, "202612" + i.ToString("00"));
			var b = new Browser();
			b.Get("PriceList.aspx");
			// The market name appears once more outside the rows, so subtracting one leaves 20: a
			// full first page of the 22 rows.
			Assert.Equal(20, Regex.Matches(b.Html, "乌鲁木齐北园春").Count - 1);
			// Newest first: day 22 comes before day 3, and days 2 and 1 fall to page 2.
			Assert.True(b.Html.IndexOf("<td>20261222</td>") < b.Html.IndexOf("<td>20261203</td>"));
			Assert.DoesNotContain("<td>20261202</td>", b.Html);
			Assert.Contains("<option value=\"1001\">白菜</option>", b.Html);
			// Goes to page 2, which holds only the two oldest days.
			b.PostBack(b.RowLink("", "2"), "");
			Assert.Contains("<td>20261202</td>", b.Html);
			Assert.Contains("<td>20261201</td>", b.Html);
			Assert.DoesNotContain("<td>20261203</td>", b.Html);

			Assert.Contains("添加价格信息成功！", b.Click("btnAdd", Set("ddlProduct", "1001", "ddlMarket", "650101", "txtPrice", "12.5", "txtDate", "2026-12-30")));
			// The dashed date typed into the form is expected to come back as the compact Time_id.
			Assert.Equal(1, Count("price = 12.5 AND Time_id = '20261230' AND Product_desc = '白菜' AND Area_desc = '乌鲁木齐北园春'"));

			b.PostBack(b.RowLink("<td>12.5</td>", "删除"), "");
			Assert.Equal(0, Count("price = 12.5"));
			Assert.Equal(22, Count("1 = 1"));

			b.Fields[b.RowCheckBox("<td>20261222</td>")] = "on";
			b.Fields[b.RowCheckBox("<td>20261221</td>")] = "on";
			b.Click("btnDelete");
			Assert.Equal(0, Count("Time_id IN ('20261222', '20261221')"));
			Assert.Equal(20, Count("1 = 1"));

			Assert.Contains("请选择开始日期。", b.Click("btnDeleteAll", Set("txtStartDate", "", "txtEndDate", "20261206")));
			// Both bounds are exclusive: a range from day 3 to day 6 deletes only days 4 and 5.
			b.Click("btnDeleteAll", Set("txtStartDate", "20261203", "txtEndDate", "20261206"));
			Assert.Equal(0, Count("Time_id IN ('20261204', '20261205')"));
			Assert.Equal(1, Count("Time_id = '20261203'"));
			Assert.Equal(1, Count("Time_id = '20261206'"));
		}

		[Fact]
		public void PriceListRejectsAMissingProductAndABadPrice()
		{
			Price("1002", "萝卜", "650102", "乌鲁木齐九鼎", 3, "20261101");
			var b = new Browser();
			b.Get("PriceList.aspx");
			Assert.Contains("请选择产品。", b.Click("btnAdd", Set("ddlProduct", "0", "ddlMarket", "650102", "txtPrice", "1", "txtDate", "2026-12-01")));
			Assert.Contains("输入的价格无效", b.Click("btnAdd", Set("ddlProduct", "1002", "ddlMarket", "650102", "txtPrice", "abc", "txtDate", "2026-12-01")));
			// Exactly one row for this product, the seeded one, means neither rejected add was
			// stored.
			Assert.Equal(1, Count("Product_desc = '萝卜'"));
		}

		[Fact]
		public void PriceInfoSearchesByMarketOrProductListsByAreaAndOpensTheCharts()
		{
			Db.Run("DELETE FROM [CaiLanZi]");
			Price("1", "白菜", "1", "北京新发地", 2, "20261201");
			Price("2", "萝卜", "1", "北京新发地", 3, "20261202");
			Price("3", "土豆", "1", "北京新发地", 4, "20261203");
			Price("1", "白菜", "2", "新疆北园春", 5, "20261204");
			Price("1", "白菜", "1", "北京新发地", 9, "20261205");
			var b = new Browser();
			b.Get("PriceInfo.aspx?Main=Market");
			// Trace: the market is fixed, the products are limited to the two listed, and the
			// price runs from 1 to 8. So day 1 (price 2) and day 2 (price 3) match, day 3's
			// product was not chosen, day 4 is another market, and day 5's price of 9 is too high.
			b.Click("btnSearch", Set("ddlMain", "北京新发地", "lbOther", "白菜\n萝卜", "txtPriceStart", "1", "txtPriceEnd", "8", "txtStartDate", "20261130", "txtEndDate", "20261210"));
			Assert.Contains("<td>20261201</td>", b.Html);
			Assert.Contains("<td>20261202</td>", b.Html);
			Assert.DoesNotContain("<td>20261203</td>", b.Html);
			Assert.DoesNotContain("<td>20261204</td>", b.Html);
			Assert.DoesNotContain("<td>20261205</td>", b.Html);

			b.PostBack(b.RowLink("<td>20261201</td>", "价格走势"), "");
			// The chart links carry the search's product, market and dates, URL-encoded, inside a
			// window.open script.
			Assert.Contains("window.open ('PriceChart.aspx?Type=price&Product=" + HttpUtility.UrlEncode("白菜") + "&Market=" + HttpUtility.UrlEncode("北京新发地") + "&StartDate=20261130&EndDate=20261210'", b.Html);
			b.PostBack(b.RowLink("<td>20261201</td>", "市场比较"), "");
			Assert.Contains("window.open ('PriceChart.aspx?Type=product&Product=" + HttpUtility.UrlEncode("白菜") + "&NowDate=20261201'", b.Html);

			b.Get("PriceInfo.aspx?Main=Product");
			b.Click("btnSearch", Set("ddlMain", "白菜", "lbOther", "新疆北园春"));
			Assert.Contains("<td>20261204</td>", b.Html);
			Assert.DoesNotContain("<td>20261201</td>", b.Html);

			Assert.Contains("价格最低部分请填写有效数字。", b.Click("btnSearch", Set("txtPriceStart", "x")));

			// List mode with a page size of 2: the matching area's rows are days 1, 2, 3 and 5, so
			// page 1 shows days 5 and 3 and page 2 shows days 2 and 1.
			b.Get("PriceInfo.aspx?Mode=List&FirstFlag=true&PageSize=2&Area=" + Uri.EscapeDataString("北京"));
			Assert.DoesNotContain("id=\"Place\"", b.Html);
			Assert.Contains("<td>20261205</td>", b.Html);
			Assert.Contains("<td>20261203</td>", b.Html);
			Assert.DoesNotContain("<td>20261202</td>", b.Html);
			b.PostBack(b.RowLink("", "2"), "");
			Assert.Contains("<td>20261202</td>", b.Html);
			Assert.Contains("<td>20261201</td>", b.Html);
			Assert.DoesNotContain("<td>20261204</td>", b.Html);

			// As asserted, FirstFlag=true matches area names that start with Area and false
			// matches Area anywhere, so the partial name finds the day-4 market only when it is
			// false.
			b.Get("PriceInfo.aspx?Mode=List&FirstFlag=true&Area=" + Uri.EscapeDataString("北园"));
			Assert.DoesNotContain("<td>20261204</td>", b.Html);
			b.Get("PriceInfo.aspx?Mode=List&FirstFlag=false&Area=" + Uri.EscapeDataString("北园"));
			Assert.Contains("<td>20261204</td>", b.Html);
		}

		[Fact]
		public void PriceChartDrawsAProductsPricesOrItsMarketsOfADay()
		{
			// The table is not cleared here; the test relies on no other row having this product
			// name.
			Price("7", "茄子", "1", "北京新发地", 1.5, "20261101");
			Price("7", "茄子", "1", "北京新发地", 2.5, "20261103");
			Price("7", "茄子", "2", "新疆北园春", 4, "20261103");
			Price("7", "茄子", "1", "北京新发地", 3.5, "20261120");
			var b = new Browser();
			b.Get("PriceInfo.aspx?Main=Product");
			b.Click("btnSearch", Set("ddlMain", "茄子", "lbOther", "北京新发地", "txtStartDate", "20261031", "txtEndDate", "20261110"));
			b.PostBack(b.RowLink("<td>20261101</td>", "价格走势"), "");
			var page = b.Get(Regex.Match(b.Html, "window.open \\('(PriceChart.aspx[^']*)'").Groups[1].Value);
			// Only the chosen market's rows inside the search dates appear, in date order; the
			// day-20 row falls outside the range.
			Assert.Contains("北京新发地的茄子在2026/10/31到2026/11/10之间的价格走势", page);
			Assert.Contains("<tr><td>20261101</td><td>1.5</td></tr><tr><td>20261103</td><td>2.5</td></tr></table>", page);

			page = b.Get("PriceChart.aspx?Type=product&Product=" + Uri.EscapeDataString("茄子") + "&NowDate=20261103");
			Assert.Contains("茄子在2026/11/3各市场价格比较", page);
			Assert.Contains("<tr><td>北京新发地</td><td>2.5</td></tr><tr><td>新疆北园春</td><td>4</td></tr></table>", page);

			Assert.Contains("参数错误，无法显示图表。", b.Get("PriceChart.aspx"));
			// An ampersand in the product or market is expected HTML-encoded in the title.
			Assert.Contains("京&amp;津的葱&amp;蒜在", b.Get("PriceChart.aspx?Type=price&Product=" + Uri.EscapeDataString("葱&蒜") + "&Market=" + Uri.EscapeDataString("京&津")));
			Assert.Contains("葱&amp;蒜在2026/11/3各市场价格比较", b.Get("PriceChart.aspx?Type=product&Product=" + Uri.EscapeDataString("葱&蒜") + "&NowDate=20261103"));
		}

		[Fact]
		public void SupplyAndDemandListShowsNewestFirstAndDeletes()
		{
			Db.Run("DELETE FROM [GongQiu]");
			for (int i = 1; i <= 5; i++)
				Notice("标题" + i, new DateTime(2026, 11, i, 8, 30, 15));
			// A second notice with the same title one second later shows that the row delete
			// removes one exact row, not every row with that title.
			Notice("标题3", new DateTime(2026, 11, 3, 8, 30, 16));
			Notice("Fuji's", new DateTime(2026, 10, 1));
			var b = new Browser();
			b.Get("SupplyAndDemandList.aspx");
			Assert.Contains("确认删除“Fuji\\u0027s”吗", b.Html);
			Assert.True(b.Html.IndexOf("标题5") < b.Html.IndexOf("标题1"));

			b.PostBack(b.RowLink("2026/11/3 8:30:15", "删除"), "");
			Assert.Equal(1, Db.Count("GongQiu", "i_title = '标题3'"));
			Assert.Contains("2026/11/3 8:30:16", b.Html);

			b.Fields[b.RowCheckBox("标题5")] = "on";
			b.Click("btnDelete");
			Assert.Equal(0, Db.Count("GongQiu", "i_title = '标题5'"));

			Assert.Contains("请选择结束日期。", b.Click("btnDeleteAll", Set("txtStartDate", "2026-11-01", "txtEndDate", "")));
			// Trace: a range from noon of day 1 to the end of day 3 removes title 2 and the
			// remaining title 3. Title 1, at 8:30, falls before the start, title 4 falls after the
			// end, and Fuji's is a month earlier.
			b.Click("btnDeleteAll", Set("txtStartDate", "2026-11-01 12:00", "txtEndDate", "2026-11-03 23:59"));
			Assert.Equal("Fuji's,标题1,标题4", string.Join(",", Titles()));
		}

		static void Notice(string title, DateTime published)
		{
			Db.Insert("GongQiu", "Kind_name", "供应", "i_title", title, "i_contactor", "张三", "i_phone", "123", "i_publish_time", published);
		}

		static List<string> Titles()
		{
			var list = new List<string>();
			// Sorted by title, so the expected list does not depend on the order of insertion.
			foreach (System.Data.DataRow r in SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT i_title FROM [GongQiu] ORDER BY i_title").Rows)
				list.Add(r[0].ToString());
			return list;
		}
	}
}
