/*
 * Runs the download, purge and upload jobs end to end. Each test writes the files that Portal
 * serves, resets the tables to known old rows, and triggers a job by a SOAP call or through pages
 * with Browser. It then checks rows through Db and settings through Settings. The tests share the
 * database, the Portal files and the settings file, so each one first clears or rewrites what it
 * later checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Down.Tests.Browser;

namespace Down.Tests
{
	public class DownloadTests
	{
		/// <summary>
		/// Read once when the class loads. Every day file name and every expected date in this
		/// class is derived from this value.
		/// </summary>
		static readonly DateTime Today = DateTime.Now.Date;

		static Dictionary<string, string> Article(string infoID, string question, string source = "其它站")
		{
			// The id is "2009030" plus the length of infoID, so "a-1" gives 20090303 and "a-own"
			// gives 20090305. Source "downus" marks an article from the site itself.
			return Set("id", "2009030" + infoID.Length, "info_id", infoID, "voice_service_number", "", "info_group", "种植业", "info_sort", "粮食作物",
				"info_division", "水稻", "info_section", "栽培技术", "info_unit", "育秧", "operation_phase", "播种期", "info_source", source,
				"info_adaptation", "北京,", "load_date", "2026-12-01 10:00:00", "question", question, "answer", "答" + question, "count", "3");
		}

		// The portal's articles for IDs A and B and its day files for the given days back from today.
		static void PortalFiles(params int[] daysBack)
		{
			Portal.Clear();
			// ID A holds one foreign article and one from the site itself. ID B holds a new
			// article and b-old, whose Info_ID matches the row that ClearTables seeds.
			Portal.File("dingzhi/A/a.xml", Article("a-1", "问a1"), Article("a-own", "本站问题", "downus"));
			Portal.File("dingzhi/B/b.xml", Article("b-1", "问b1"), Article("b-old", "新问题"));
			foreach (int back in daysBack)
			{
				// Each day back produces one supply and demand file and one price file, both named
				// with that day in yyyyMMdd form.
				string day = Today.AddDays(-back).ToString("yyyyMMdd");
				Portal.File("gongqiu_xml_" + day + ".xml", Set("kind_name", "供应", "i_title", "标题" + day, "i_contactor", "张三", "i_phone", "123",
					"i_publish_time", Today.AddDays(-back).ToString("yyyy-MM-dd") + " 08:00:00"));
				Portal.File("price_xml_" + day + ".xml", Set("time_id", day, "product_id", "1001", "product_desc", "白菜", "area_id", "110101", "area_desc", "北京新发地", "price", "1.5"));
			}
		}

		static void ClearTables()
		{
			Db.Run("DELETE FROM [KejiXX]");
			Db.Run("DELETE FROM [GongQiu]");
			Db.Run("DELETE FROM [CaiLanZi]");
			// Each table gets one row past its keep period and one within it. The purge checks
			// below expect the first to go and the second to stay.
			Db.Insert("KejiXX", "ID", "1", "Info_ID", "b-old", "Question", "旧问题", "IsUpLoad", "1");
			Db.Insert("CaiLanZi", "Product_desc", "旧", "Time_id", Today.AddMonths(-13).ToString("yyyyMMdd"), "price", 1.0);
			Db.Insert("CaiLanZi", "Product_desc", "上月", "Time_id", Today.AddMonths(-1).ToString("yyyyMMdd"), "price", 1.0);
			Db.Insert("GongQiu", "i_title", "旧", "i_publish_time", Today.AddMonths(-3));
			Db.Insert("GongQiu", "i_title", "上月", "i_publish_time", Today.AddMonths(-1));
		}

		static void Local(string question, DateTime loadDate)
		{
			// Local entries have ID LocalMessage and IsUpLoad "0", which is what the upload step
			// looks for. Their Info_ID is "L" plus the question.
			Db.Insert("KejiXX", "ID", "LocalMessage", "Info_ID", "L" + question, "Voice_Service_Number", "8001", "Info_Group", "种植业", "Info_Sort", "粮食作物",
				"Info_Division", "水稻", "Info_Section", "栽培技术", "Info_Unit", "育秧", "Operation_Phase", "播种期", "Info_Adaptation", "北京,",
				"Load_Date", loadDate, "Question", question, "Answer", "答" + question, "IsUpLoad", "0");
		}

		static string Stored()
		{
			var rows = new List<string>();
			foreach (string table in new[] { "KejiXX", "GongQiu", "CaiLanZi" })
			{
				// For CaiLanZi, the product name is joined to its day so that rows for different
				// days give different strings.
				string column = table == "KejiXX" ? "Question" : table == "GongQiu" ? "i_title" : "Product_desc || Time_id";
				foreach (System.Data.DataRow r in SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT " + column + " FROM [" + table + "] ORDER BY 1").Rows)
					rows.Add(r[0].ToString());
			}
			return string.Join(",", rows);
		}

		[Fact]
		public void WorkDownloadsPurgesAndUploadsOnceADay()
		{
			PortalFiles(1, 2, 3);
			ClearTables();
			Local("问L1", Today.AddDays(-3));
			Local("问L2", Today.AddDays(-2));
			Local("问L3", Today.AddDays(-1));
			Portal.Configure(Today.AddDays(-3), "downpass", "InsertThreeInOne", "A", "B");
			Portal.Soap("WorkService.asmx", "Work");

			string d1 = Today.AddDays(-1).ToString("yyyyMMdd"), d2 = Today.AddDays(-2).ToString("yyyyMMdd"), d3 = Today.AddDays(-3).ToString("yyyyMMdd");
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'a-1' AND Question = '问a1' AND Info_Source = '其它站'"));
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'b-1'"));
			// The site's own article (source downus) must not be stored. b-old, already present,
			// must not be stored a second time.
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID = 'a-own'"));
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'b-old'"));
			// The GongQiu titles left must be the one-month row plus the three downloaded days,
			// with the three-month row purged. Keeping only strings equal to "旧" picks the GongQiu
			// title, because CaiLanZi strings carry their day after the name.
			Assert.Equal(string.Join(",", new[] { "上月", "标题" + d1, "标题" + d2, "标题" + d3 }.OrderBy(s => s, StringComparer.Ordinal)),
				string.Join(",", Stored().Split(',').Where(s => s.StartsWith("标题") || s == "上月" || s == "旧").OrderBy(s => s, StringComparer.Ordinal)));
			Assert.Equal(0, Db.Count("CaiLanZi", "Product_desc = '旧'"));
			Assert.Equal(1, Db.Count("CaiLanZi", "Product_desc = '上月'"));
			Assert.Equal(3, Db.Count("CaiLanZi", "Product_desc = '白菜' AND Time_id IN ('" + d1 + "','" + d2 + "','" + d3 + "')"));
			Assert.Equal(Today, DateTime.Parse(Settings.Value("//DownloadRules/LastDownTime")));

			var uploads = Portal.Uploads();
			Assert.Equal(new[] { "问L1", "问L2" }, uploads.Select(u => u["wenti"]));
			// The categories set in Local must reach the portal as the codes 1 through
			// 101010100101, along with the answer, the area and the voice number.
			Assert.Equal("1|101|10101|1010101|1010101001|101010100101|答问L1|北京,|8001", string.Join("|", new[] { "kind1", "kind2", "kind3", "kind4", "kind5", "kind6", "daan", "fanwei", "yuyin" }.Select(k => uploads[0][k])));
			Assert.Equal(2, Db.Count("KejiXX", "ID = 'LocalMessage' AND IsUpLoad = '1'"));
			Assert.Equal(1, Db.Count("KejiXX", "Question = '问L3' AND IsUpLoad = '0'"));

			string stored = Stored(), uploaded = Settings.Value("//UpTechnologicalRules/LastUpLoadTime");
			// Waits just over a second, so that a second upload would write a different
			// LastUpLoadTime. The checks that follow then show the second Work call changed
			// nothing the same day.
			System.Threading.Thread.Sleep(1100);
			Portal.Soap("WorkService.asmx", "Work");
			Assert.Equal(stored, Stored());
			Assert.Equal(2, Portal.Uploads().Count);
			Assert.Equal(uploaded, Settings.Value("//UpTechnologicalRules/LastUpLoadTime"));

			ClearTables();
			// With the wrong password nothing is downloaded, so only the seeded b-old row remains.
			Portal.Configure(Today.AddDays(-3), "wrong", "InsertThreeInOne", "A", "B");
			Portal.Soap("WorkService.asmx", "Work");
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID <> 'b-old'"));
			Assert.Equal(0, Db.Count("GongQiu", "i_title LIKE '标题%'"));
			Assert.Equal(0, Db.Count("CaiLanZi", "Product_desc = '白菜'"));

			PortalFiles(1);
			// Only the file for one day back exists, so the last download time must stay at two
			// days back. Once that file appears, the next run must fetch both days and move the
			// time to today.
			Portal.Configure(Today.AddDays(-2), "downpass", "InsertThreeInOne");
			Portal.Soap("WorkService.asmx", "Work");
			Assert.Equal(Today.AddDays(-2), DateTime.Parse(Settings.Value("//DownloadRules/LastDownTime")));
			PortalFiles(1, 2);
			Portal.Soap("WorkService.asmx", "Work");
			Assert.Equal(1, Db.Count("GongQiu", "i_title = '标题" + d2 + "'"));
			Assert.Equal(1, Db.Count("GongQiu", "i_title = '标题" + d1 + "'"));
			Assert.Equal(Today, DateTime.Parse(Settings.Value("//DownloadRules/LastDownTime")));
		}

		[Fact]
		public void DownloadServiceFetchesTheDayFilesAndInGcmsModeNoArticles()
		{
			PortalFiles(1);
			ClearTables();
			Portal.Configure(Today.AddDays(-1), "downpass", "InsertThreeInOne", "A");
			Portal.Soap("DownloadService/DownloadWebService.asmx", "Download");
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'a-1'"));
			Assert.Equal(1, Db.Count("GongQiu", "i_title LIKE '标题%'"));
			Assert.Equal(1, Db.Count("CaiLanZi", "Product_desc = '白菜'"));
			Assert.Equal(0, Db.Count("CaiLanZi", "Product_desc = '旧'"));
			Assert.Equal(Today, DateTime.Parse(Settings.Value("//DownloadRules/LastDownTime")));

			ClearTables();
			// In InsertGCMS mode, no subscribed articles are stored and the old price row is not
			// purged. The day files are still loaded.
			Portal.Configure(Today.AddDays(-1), "downpass", "InsertGCMS", "A");
			Portal.Soap("DownloadService/DownloadWebService.asmx", "Download");
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID = 'a-1'"));
			Assert.Equal(1, Db.Count("CaiLanZi", "Product_desc = '旧'"));
			Assert.Equal(1, Db.Count("GongQiu", "i_title LIKE '标题%'"));
			Assert.Equal(1, Db.Count("CaiLanZi", "Product_desc = '白菜'"));

			// Only the file for one day back exists here, so the recorded time stays at two days
			// back.
			Portal.Configure(Today.AddDays(-2), "downpass", "InsertThreeInOne");
			Portal.Soap("DownloadService/DownloadWebService.asmx", "Download");
			Assert.Equal(Today.AddDays(-2), DateTime.Parse(Settings.Value("//DownloadRules/LastDownTime")));
		}

		[Fact]
		public void TheQandAPagesUploadLocalEntries()
		{
			Portal.Clear();
			Portal.Configure(Today, "downpass", "InsertThreeInOne");
			Db.Run("DELETE FROM [KejiXX]");
			var b = new Browser();
			b.Get("UpTechnological.aspx");
			// Each level is set and then posted back in order. This is what gives the next
			// dropdown its options, and ddlKind6 below relies on it.
			foreach (var level in new[] { "ddlKind1:1", "ddlKind2:101", "ddlKind3:10101", "ddlKind4:1010101", "ddlKind5:1010101001" })
			{
				b.Fields[level.Split(':')[0]] = level.Split(':')[1];
				b.PostBack(level.Split(':')[0], "");
			}
			b.Click("btnAddPri", Set("ddlProvince", "北京"));
			Assert.Contains("科技信息已上传！", b.Click("Button1", Set("ddlKind6", "101010100102", "txtQuestion", "苗期管理？", "txtAnswer", "勤浇水。", "txtNumber", "8009", "ckIsUpload", "on")));
			var up = Portal.Uploads().Single();
			Assert.Equal("1|101|10101|1010101|1010101001|101010100102|苗期管理？|勤浇水。|北京,|8009", string.Join("|", new[] { "kind1", "kind2", "kind3", "kind4", "kind5", "kind6", "wenti", "daan", "selfanwei", "yuyin" }.Select(k => up[k])));
			Assert.Equal(1, Db.Count("KejiXX", "Question = '苗期管理？' AND IsUpLoad = '1'"));

			Local("本站的问题", Today.AddDays(-1));
			Db.Insert("KejiXX", "ID", "2009", "Info_ID", "other", "Question", "外站的问题", "IsUpLoad", "0");
			b.Get("TechnologicalList.aspx");
			b.Fields[b.RowCheckBox("<td>L本站的问题</td>")] = "on";
			b.Fields[b.RowCheckBox("<td>other</td>")] = "on";
			// The page must upload the site's own entry and name the other site's entry without
			// uploading it. Uploads accumulate, so the list also still holds the earlier upload.
			Assert.Contains("上传成功：本站的问题  非本站信息：外站的问题", b.Click("btnUp"));
			Assert.Equal(new[] { "苗期管理？", "本站的问题" }, Portal.Uploads().Select(u => u["wenti"]));
		}

		// Empties the price tables, keeping Price_Class's top classes.
		static void ClearPriceTables()
		{
			foreach (string table in new[] { "Price_List", "CaiLanZi", "Price_Market" })
				Db.Run("DELETE FROM [" + table + "]");
			// Top classes have ParentID "0". They are kept because new products are filed under
			// them.
			Db.Run("DELETE FROM [Price_Class] WHERE ParentID <> '0'");
		}

		[Fact]
		public void DownloadServiceStoresLocalPricesInThePriceTables()
		{
			Portal.Clear();
			string day = Today.AddDays(-1).ToString("yyyyMMdd");
			Portal.File("price_xml_" + day + ".xml",
				Set("time_id", day, "product_id", "1001", "product_desc", "白菜", "area_id", "650101", "area_desc", "乌鲁木齐北园春", "price", "1.5"),
				Set("time_id", day, "product_id", "3001", "product_desc", "猪肉", "area_id", "650102", "area_desc", "乌鲁木齐九鼎", "price", "20"),
				Set("time_id", day, "product_id", "1002", "product_desc", "萝卜", "area_id", "110101", "area_desc", "北京新发地", "price", "2"));
			ClearPriceTables();
			Portal.Configure(Today.AddDays(-1), "downpass", "GetLocalPrice");
			Portal.Soap("DownloadService/DownloadWebService.asmx", "Download");

			var classes = SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT ID, NAME, ParentID, DefaultUnit FROM [Price_Class]").Select();
			var markets = SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT ID, NAME FROM [Price_Market]").Select();
			var prices = SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT ClassID, Price2, MarketID, PostDate FROM [Price_List] ORDER BY Price2").Select();
			Func<object, string> className = id => classes.Single(c => c["ID"].ToString() == id.ToString())["NAME"].ToString();
			// Only the rows for areas 650101 and 650102 get a product class, market and price. The
			// third row, for area 110101, adds none.
			Assert.Equal("白菜|公斤|蔬菜,猪肉|斤|畜产品", string.Join(",", classes.Where(c => c["ParentID"].ToString() != "0").OrderBy(c => (int)c["ID"])
				.Select(c => c["NAME"] + "|" + c["DefaultUnit"] + "|" + className(c["ParentID"]))));
			Assert.Equal("白菜|1.5|乌鲁木齐北园春,猪肉|20|乌鲁木齐九鼎", string.Join(",", prices.Select(p => className(p["ClassID"]) + "|" + p["Price2"] + "|"
				+ markets.Single(m => m["ID"].ToString() == p["MarketID"].ToString())["NAME"])));
			Assert.Equal(Today.AddDays(-1), prices[0]["PostDate"]);
			// This mode writes nothing to CaiLanZi.
			Assert.Equal(0, Db.Count("CaiLanZi", "1 = 1"));
		}

		[Fact]
		public void PriceListAddsALocalPriceUnderItsProductClassAndMarket()
		{
			ClearPriceTables();
			PriceTests.Price("1001", "白菜", "650101", "乌鲁木齐北园春", 1, "20261201");
			Portal.Configure(Today.AddDays(-1), "downpass", "GetLocalPrice");
			var b = new Browser();
			b.Get("PriceList.aspx");
			Assert.Contains("添加价格信息成功！", b.Click("btnAdd", Set("ddlProduct", "1001", "ddlMarket", "650101", "txtPrice", "12.5", "txtDate", "2026-12-30")));
			Assert.Equal(1, Db.Count("Price_List", "Price2 = 12.5 AND PostDate = '2026-12-30' AND ClassID = (SELECT ID FROM [Price_Class] WHERE NAME = '白菜')"
				+ " AND MarketID = (SELECT ID FROM [Price_Market] WHERE NAME = '乌鲁木齐北园春')"));
			// ID is cast because ParentID holds text, as the comparison with '0' in
			// ClearPriceTables also shows.
			Assert.Equal(1, Db.Count("Price_Class", "NAME = '白菜' AND DefaultUnit = '公斤' AND ParentID = (SELECT CAST(ID AS varchar(10)) FROM [Price_Class] WHERE NAME = '蔬菜')"));
		}

		[Fact]
		public void WebForm1ImportsThePortalFileAtItsFixedPath()
		{
			Db.Run("DELETE FROM [KejiXX]");
			string folder = System.IO.Path.Combine(Paths.Site, "C:");
			// The portal file is written under a folder named "C:" inside the site folder. The
			// finally block deletes that folder whether or not the assertion passes.
			Portal.File(System.IO.Path.Combine(folder, "Inetpub/wwwroot/projects/ThreeInOne/ThreeInOne/Down/xml/portal_2009_03_03.xml"), Article("w-1", "问w1"), Article("w-2", "问w2"));
			try
			{
				new Browser().Get("WebForm1.aspx");
				Assert.Equal(2, Db.Count("KejiXX", "Info_ID IN ('w-1', 'w-2') AND Info_Group = '种植业'"));
			}
			finally
			{
				System.IO.Directory.Delete(folder, true);
			}
		}
	}
}
