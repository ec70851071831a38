/*
 * Exercises the technology-information pages in a browser: the list with its filters and deletes,
 * the tree search with its region list, and the cascading category form that writes and edits
 * KejiXX rows. Each test empties KejiXX, seeds rows through Keji, and then checks both the HTML
 * and the table through Db. The region list and the tree's checkboxes are read out of the HTML
 * with regular expressions, so any change to that markup breaks these helpers.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static Down.Tests.Browser;

namespace Down.Tests
{
	public class TechnologicalTests
	{
		/// <summary>
		/// Info_Sort and Info_Division are derived from group, so every seeded group also has nodes
		/// named after it plus those suffixes.
		/// </summary>
		static void Keji(string id, string infoID, string question, DateTime loadDate, string number = "", string group = "种植业", string section = "栽培技术", string regions = "北京,")
		{
			Db.Insert("KejiXX", "ID", id, "Info_ID", infoID, "Voice_Service_Number", number, "Info_Group", group, "Info_Sort", group + "类",
				"Info_Division", group + "科", "Info_Section", section, "Info_Unit", "", "Operation_Phase", "", "Info_Adaptation", regions,
				"Load_Date", loadDate, "Question", question, "Answer", "答" + question, "IsUpLoad", "0");
		}

		static string Row(string infoID)
		{
			// Wrapping the id in cell tags keeps T1 from matching T12, and P1 from matching P10.
			return "<td>" + infoID + "</td>";
		}

		[Fact]
		public void TechnologicalListFiltersPagesOpensEditsAndDeletes()
		{
			Db.Run("DELETE FROM [KejiXX]");
			for (int i = 1; i <= 12; i++)
				Keji(i <= 7 ? "LocalMessage" : "2009030300" + i, "T" + i, "问题" + i, new DateTime(2026, 10, i));
			var b = new Browser();
			b.Get("TechnologicalList.aspx");
			// Ten rows a page, newest first: T12 down to T3 on page 1, then T2 and T1 on page 2.
			Assert.True(b.Html.IndexOf(Row("T12")) < b.Html.IndexOf(Row("T3")));
			Assert.DoesNotContain(Row("T2"), b.Html);
			Assert.Contains("open(&#39;TechnologicalInfo.aspx?id=T12&#39;", b.Html);
			b.PostBack(b.RowLink("", "2"), "");
			Assert.Contains(Row("T2"), b.Html);
			Assert.DoesNotContain(Row("T3"), b.Html);

			b.Click("btnLocal");
			Assert.Contains(Row("T7"), b.Html);
			Assert.DoesNotContain(Row("T8"), b.Html);
			b.Click("btnOther");
			Assert.Contains(Row("T8"), b.Html);
			Assert.DoesNotContain(Row("T7"), b.Html);
			// Resets the filter so that the deletes below see all rows.
			b.Click("btnAll");

			b.PostBack(b.RowLink(Row("T12"), "删除"), "");
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID = 'T12'"));
			b.Fields[b.RowCheckBox(Row("T11"))] = "on";
			b.Fields[b.RowCheckBox(Row("T10"))] = "on";
			b.Click("btnDelete");
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID IN ('T11', 'T10')"));
			Assert.Equal(9, Db.Count("KejiXX", "1 = 1"));

			Assert.Contains("请选择开始日期。", b.Click("btnDeleteAll", Set("txtStartDate", "", "txtEndDate", "2026-10-05")));
			// The bounds are exclusive again: days 2 to 5 remove only T3 and T4.
			b.Click("btnDeleteAll", Set("txtStartDate", "2026-10-02", "txtEndDate", "2026-10-05"));
			Assert.Equal(0, Db.Count("KejiXX", "Info_ID IN ('T3', 'T4')"));
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'T2'"));
			Assert.Equal(1, Db.Count("KejiXX", "Info_ID = 'T5'"));

			b.Click("btnOther");
			b.PostBack(b.RowLink(Row("T9"), "编辑"), "");
			// The edit link carries the page index and the list filter, which is sqlstr=1 after
			// btnOther.
			Assert.EndsWith("UpTechnological.aspx?id=T9&pageindex=0&sqlstr=1", b.Url);
			Assert.Equal("问题9", b.Fields["txtQuestion"]);
		}

		static string Regions(Browser b)
		{
			return Regex.Match(b.Html, "<select name=\"lbList\".*?</select>", RegexOptions.Singleline).Value;
		}

		static string TreeBox(Browser b, string text)
		{
			// The text goes into the pattern unescaped, so it must contain no regex characters.
			return Regex.Match(b.Html, "<input name=\"([^\"]*)\" type=\"checkbox\" /><a[^>]*>" + text + "</a>").Groups[1].Value;
		}

		[Fact]
		public void TreeSearchesByCategoryRegionAndDateAndPages()
		{
			Db.Run("DELETE FROM [KejiXX]");
			Keji("1", "A", "问A", new DateTime(2026, 11, 1), "8001", regions: "北京,河北,");
			Keji("1", "B", "问B", new DateTime(2026, 11, 2), "", regions: "北京,");
			// B has no service number, and C has another group and region; these differences
			// decide what the searches below show.
			Keji("1", "C", "问C", new DateTime(2026, 11, 3), "8002", "养殖业", "疫病防治", "广东,");
			Keji("1", "D", "问D", new DateTime(2026, 11, 20), "8003", regions: "广东,");
			Keji("1", "E", "问E", new DateTime(2026, 11, 4), "8004");
			Db.Run("UPDATE [KejiXX] SET Info_Sort = '蔬菜类' WHERE Info_ID = 'E'");
			var b = new Browser();
			b.Get("Tree.aspx");
			Assert.Contains(">栽培技术</a>", b.Html);
			Assert.Contains(">疫病防治</a>", b.Html);
			Assert.Contains("open(&#39;TechnologicalInfo.aspx?id=A&#39;", b.Click("btnSearch", Set(TreeBox(b, "种植业"), "on")));
			Assert.Contains(Row("A"), b.Html);
			Assert.Contains(Row("D"), b.Html);
			Assert.DoesNotContain(Row("B"), b.Html);
			Assert.DoesNotContain(Row("C"), b.Html);

			// Adding an area adds all of its provinces to lbList. Deleting three of them leaves
			// others such as the one D matches but A does not.
			b.Click("btnAdd", Set("ddlArea", "华南"));
			Assert.Contains("<option value=\"海南\">海南</option>", Regions(b));
			b.Click("btnDelete", Set("lbList", "福建\n广西\n海南"));
			Assert.Contains("<option value=\"广东\">广东</option>", Regions(b));
			Assert.DoesNotContain("广西", Regions(b));
			b.Click("btnSearch", Set(TreeBox(b, "种植业"), "on"));
			Assert.Contains(Row("D"), b.Html);
			Assert.DoesNotContain(Row("A"), b.Html);
			b.Click("btnAddPri", Set("ddlProvince", "北京"));
			b.Click("btnSearch", Set(TreeBox(b, "种植业"), "on"));
			Assert.Contains(Row("A"), b.Html);
			Assert.Contains(Row("D"), b.Html);
			// A start date keeps only D, the one row after it.
			b.Click("btnSearch", Set(TreeBox(b, "种植业"), "on", "txtStartDate", "2026-11-10"));
			Assert.Contains(Row("D"), b.Html);
			Assert.DoesNotContain(Row("A"), b.Html);
			b.Click("btnClean");
			Assert.DoesNotContain("<option", Regions(b));
			b.Get("Tree.aspx");
			// Checking category-level nodes matches by Info_Sort: E's updated sort brings it in,
			// and C's other group keeps it out.
			b.Click("btnSearch", Set(TreeBox(b, "种植业类"), "on", TreeBox(b, "蔬菜类"), "on"));
			Assert.Contains(Row("A"), b.Html);
			Assert.Contains(Row("E"), b.Html);
			Assert.DoesNotContain(Row("C"), b.Html);

			// With ISShowAllInfo=true, B appears, so the default tree leaves out rows without a
			// service number.
			b.Get("Tree.aspx?ISShowAllInfo=true");
			b.Click("btnSearch", Set(TreeBox(b, "种植业"), "on"));
			Assert.Contains(Row("B"), b.Html);
			Assert.DoesNotContain(Row("C"), b.Html);

			// List mode drops the Place block and, like the default tree, hides B.
			b.Get("Tree.aspx?Mode=List");
			Assert.DoesNotContain("id=\"Place\"", b.Html);
			Assert.Contains(Row("C"), b.Html);
			Assert.DoesNotContain(Row("B"), b.Html);

			// Eleven rows of one new group: page 1 holds P11 down to P2, and page 2 holds only P1.
			for (int i = 1; i <= 11; i++)
				Keji("1", "P" + i, "问P" + i, new DateTime(2026, 9, i), "9" + i, "林业");
			b.Get("Tree.aspx");
			b.Click("btnSearch", Set(TreeBox(b, "林业"), "on"));
			Assert.DoesNotContain(Row("P1"), b.Html);
			b.PostBack(b.RowLink("", "2"), "");
			Assert.Contains(Row("P1"), b.Html);
			Assert.DoesNotContain(Row("P2"), b.Html);
			Assert.DoesNotContain(Row("A"), b.Html);
		}

		static void Choose(Browser b, string list, string value)
		{
			// Setting the value and posting back with the list as the event target mimics an
			// auto-postback change.
			b.Fields[list] = value;
			b.PostBack(list, "");
		}

		[Fact]
		public void UpTechnologicalWritesANewEntryAndEditsAListedOne()
		{
			Db.Run("DELETE FROM [KejiXX]");
			var b = new Browser();
			b.Get("UpTechnological.aspx");
			Assert.Contains("<option value=\"1\">种植业</option>", b.Html);
			// Each level's code extends its parent's code, as in 1, 101 and 10101.
			Choose(b, "ddlKind1", "1");
			Choose(b, "ddlKind2", "101");
			Choose(b, "ddlKind3", "10101");
			Choose(b, "ddlKind4", "1010101");
			Choose(b, "ddlKind5", "1010101001");
			Assert.Contains("<option value=\"101010100102\">苗期</option>", b.Html);
			// Changing the first level rebuilds the second and clears every deeper level.
			Choose(b, "ddlKind1", "2");
			Assert.Contains("<option value=\"201\">畜牧</option>", b.Html);
			Assert.DoesNotContain("苗期", b.Html);
			Assert.DoesNotContain("育秧", b.Html);
			// Saving without a sixth-level choice fails.
			Assert.Contains("请正确选择行业分类。", b.Click("Button1", Set("txtQuestion", "问", "txtAnswer", "答")));
			Choose(b, "ddlKind1", "1");
			Choose(b, "ddlKind2", "101");
			Choose(b, "ddlKind3", "10101");
			Choose(b, "ddlKind4", "1010101");
			Choose(b, "ddlKind5", "1010101001");
			Assert.Contains("请填写问题。", b.Click("Button1", Set("ddlKind6", "101010100101", "txtQuestion", "", "txtAnswer", "答")));
			Assert.Contains("请填写答案。", b.Click("Button1", Set("ddlKind6", "101010100101", "txtQuestion", "问", "txtAnswer", "")));
			b.Click("btnAddPri", Set("ddlProvince", "北京"));
			b.Click("btnAddPri", Set("ddlProvince", "河北"));
			// Taken before saving, so that the date part of the new Info_ID can be predicted.
			DateTime before = DateTime.Now;
			Assert.Contains("发布科技信息成功！", b.Click("Button1", Set("ddlKind6", "101010100101", "txtQuestion", "水稻何时播种？", "txtAnswer", "清明前后。", "txtNumber", "8001")));
			Assert.Equal("", b.Fields["txtQuestion"]);
			var row = SQLHelper.ExecuteDataTable(Db.Connection, System.Data.CommandType.Text, "SELECT * FROM [KejiXX]").Rows[0];
			Assert.Equal("LocalMessage", row["ID"]);
			// Info_ID is the sixth-level code, then downus, then the save date as yyyyMMdd, then
			// six more digits.
			Assert.Matches("^101010100101downus" + before.ToString("yyyyMMdd") + "\\d{6}$", (string)row["Info_ID"]);
			Assert.Equal("种植业|粮食作物|水稻|栽培技术|育秧|播种期", string.Join("|", row["Info_Group"], row["Info_Sort"], row["Info_Division"], row["Info_Section"], row["Info_Unit"], row["Operation_Phase"]));
			Assert.Equal("北京,河北,", row["Info_Adaptation"]);
			Assert.Equal("0", row["IsUpLoad"]);
			Assert.Equal("downus", row["Info_Source"]);

			for (int i = 1; i <= 10; i++)
				Keji("LocalMessage", "L" + i, "问L" + i, new DateTime(2026, 10, i));
			string id = (string)row["Info_ID"];
			// The entry is edited by id; pageindex and sqlstr only set where the save returns to.
			b.Get("UpTechnological.aspx?id=" + id + "&pageindex=1&sqlstr=2");
			Assert.Equal("水稻何时播种？", b.Fields["txtQuestion"]);
			Assert.Equal("清明前后。", b.Fields["txtAnswer"]);
			Assert.Equal("8001", b.Fields["txtNumber"]);
			Assert.Equal("101010100101", b.Fields["ddlKind6"]);
			Assert.Contains("<option value=\"河北\">河北</option>", Regions(b));
			b.Click("Button1", Set("txtQuestion", "水稻几时播种？"));
			// After saving, the page returns to the list at the same page and filter, here the
			// local records.
			Assert.EndsWith("TechnologicalList.aspx?pageindex=1&sqlstr=2", b.Url);
			Assert.Contains("当前显示：本站记录。", b.Html);
			Assert.Contains(Row(id), b.Html);
			Assert.DoesNotContain(Row("L1"), b.Html);
			// The edit changed only the question and kept the Info_ID and the regions.
			Assert.Equal(1, Db.Count("KejiXX", "Question = '水稻几时播种？' AND Info_Adaptation = '北京,河北,' AND Info_ID = '" + id + "'"));
		}
	}
}
