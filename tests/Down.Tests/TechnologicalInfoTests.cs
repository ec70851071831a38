/*
 * Checks the page that shows one KejiXX row by its Info_ID, and SQLHelper's paging query over that
 * table.
 */
using System;
using System.Data;
using Xunit;

namespace Down.Tests
{
	public class TechnologicalInfoTests
	{
		static void Store(string infoID, string question)
		{
			// The 5000-character answer checks that long text reaches the page whole.
			Db.Insert("KejiXX", "ID", "1", "Info_ID", infoID, "Info_Group", "种植业", "Info_Sort", "粮食作物", "Info_Division", "水稻", "Info_Section", "栽培技术",
				"Info_Unit", "育秧", "Operation_Phase", "播种期", "Info_Adaptation", "北京,河北,", "Load_Date", new DateTime(2026, 3, 5, 9, 30, 0),
				"Question", question, "Answer", new string('答', 5000));
		}

		[Fact]
		public void ShowsTheStoredRowEncodedAndEmptyLabelsForAnUnknownId()
		{
			string id = "info-" + Guid.NewGuid().ToString("N");
			Store(id, "水稻<何时>播种？");
			var b = new Browser();
			var page = b.Get("TechnologicalInfo.aspx?id=" + id);
			// Markup in the question is expected HTML-encoded.
			Assert.Contains("<span id=\"lblQuestion\">水稻&lt;何时&gt;播种？</span>", page);
			Assert.Contains("<span id=\"lblAnswer\">" + new string('答', 5000) + "</span>", page);
			Assert.Contains("<span id=\"lblInfo_Adaptation\">北京,河北,</span>", page);
			// The date is expected in the zh-CN default format, whatever the test machine's
			// culture.
			Assert.Contains("<span id=\"lblLoad_Date\">" + new DateTime(2026, 3, 5, 9, 30, 0).ToString(new System.Globalization.CultureInfo("zh-CN")) + "</span>", page);
			Assert.Contains("<span id=\"lblInfo_Group\">种植业</span>", page);
			Assert.Contains("<span id=\"lblOperation_Phase\">播种期</span>", page);

			// An unknown id renders empty labels; no id at all gives an alert.
			page = b.Get("TechnologicalInfo.aspx?id=none-" + id);
			Assert.Contains("<span id=\"lblQuestion\"></span>", page);
			Assert.Contains("<span id=\"lblOperation_Phase\"></span>", page);
			Assert.Contains("alert('参数错误。')", b.Get("TechnologicalInfo.aspx"));
		}

		[Fact]
		public void PagingQueryGivesTheRowsOfThePageNewestFirst()
		{
			string prefix = "page-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Db.Run("DELETE FROM [KejiXX]");
			for (int i = 1; i <= 25; i++)
				Store(prefix + "-" + i, "q" + i);
			string sql = "SELECT * FROM [KejiXX] ORDER BY ID_Page DESC";

			// The arguments read as a page size of 10, a zero-based page index of 1, and 25 rows
			// in all. Newest first by ID_Page, which is expected to grow with insertion, page 0
			// holds rows 25 to 16, so page 1 holds rows 15 down to 6.
			DataTable second = SQLHelper.ExecuteDataTable(Db.Connection, sql, 10, 1, 25, "ID_Page");
			Assert.Equal(10, second.Rows.Count);
			for (int i = 0; i < 10; i++)
				Assert.Equal(prefix + "-" + (15 - i), second.Rows[i]["Info_ID"]);

			// Page 2 is the short last page: the remaining five rows, 5 down to 1.
			DataTable last = SQLHelper.ExecuteDataTable(Db.Connection, sql, 10, 2, 25, "ID_Page");
			Assert.Equal(5, last.Rows.Count);
			Assert.Equal(prefix + "-5", last.Rows[0]["Info_ID"]);
			Assert.Equal(prefix + "-1", last.Rows[4]["Info_ID"]);
		}
	}
}
