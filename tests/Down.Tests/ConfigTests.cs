/*
 * Drives the configuration pages through Browser against the running site. Each step checks the
 * page message and also reads the stored settings back through Settings. The first test rejects a
 * bad span, saves valid download rules, starts a download and polls until the page reports it is
 * ready. The second adds, edits and deletes subscribed IDs. The theory repeats add, select, save
 * and delete, plus the StructID form, for three rule pages, each stored under its own element.
 * Random Guid suffixes keep one run's entries apart from rows left by earlier runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using static Down.Tests.Browser;

namespace Down.Tests
{
	public class ConfigTests
	{
		[Fact]
		public void DownloadSettingsAreShownCheckedSavedAndTheDownloadIsStarted()
		{
			var b = new Browser();
			b.Get("ConfigDownloadRules.aspx");
			Assert.Equal(Settings.Value("//DownloadRules/UserName"), b.Fields["txtUserName"]);
			string span = Settings.Value("//DownloadRules/DownLoadSpan");

			// A non-numeric span must be refused with a message, and the stored span must stay
			// what it was before.
			Assert.Contains("下载间隔请输入有效数字。", b.Click("btnSave", Set("txtSpan", "abc")));
			Assert.Equal(span, Settings.Value("//DownloadRules/DownLoadSpan"));

			Assert.Contains("更新下载设置成功！", b.Click("btnSave", Set("txtSpan", "3", "txtDownloadTime", "03:30:00", "tbxHoldPriceMonth", "6", "tbxHoldGongQiuMonth", "4")));
			Assert.Equal("3", Settings.Value("//DownloadRules/DownLoadSpan"));
			Assert.Equal("03:30:00", Settings.Value("//DownloadRules/DownloadTime"));
			Assert.Equal("6", Settings.Value("//DownloadRules/PriceInfoHoldMonth"));
			Assert.Equal("4", Settings.Value("//DownloadRules/GongQiuInfoHoldMonth"));
			b.Get("ConfigDownloadRules.aspx");
			Assert.Equal("3", b.Fields["txtSpan"]);
			Assert.Equal("03:30:00", b.Fields["txtDownloadTime"]);

			Assert.Contains("下载中，请刷新状态。", b.Click("btnDown"));
			// Polls up to 120 times with 500 ms pauses, about one minute, before the final
			// assertion fails.
			for (int i = 0; i < 120 && !b.Get("ConfigDownloadRules.aspx").Contains("准备完毕，可以下载"); i++)
				Thread.Sleep(500);
			Assert.Contains("准备完毕，可以下载", b.Html);
		}

		[Fact]
		public void SubscribedIdsAreAddedChangedAndDeleted()
		{
			// Here a is "A" plus six hex characters, c is "C" plus a, and bId is "B" plus a.
			// Because c contains a as a substring, the later checks must remove c before looking
			// for a.
			string a = "A" + Guid.NewGuid().ToString("N").Substring(0, 6), c = "C" + a, bId = "B" + a;
			var b = new Browser();
			b.Get("ConfigTechnologicalID.aspx");
			Assert.Contains("请输入定制ID。", b.Click("btnAdd", Set("txtCustomizeID", "")));
			Assert.Contains("添加科技信息定制ID成功！", b.Click("btnAdd", Set("txtCustomizeID", a)));
			b.Click("btnAdd", Set("txtCustomizeID", bId));
			Assert.Contains(">" + bId + "<", b.Html);

			// PostBack to the target that RowLink finds for a's row and its 选择 link should load
			// that row into the form, which the next line checks.
			b.PostBack(b.RowLink(">" + a + "<", "选择"), "");
			Assert.Equal(a, b.Fields["txtCustomizeID"]);
			Assert.Contains("修改配置信息成功！", b.Click("btnSave", Set("txtCustomizeID", c)));
			b.PostBack(b.RowLink(">" + bId + "<", "删除"), "");

			Assert.Contains(">" + c + "<", b.Html);
			Assert.DoesNotContain(">" + a + "<", b.Html);
			Assert.DoesNotContain(">" + bId + "<", b.Html);
			string ids = Settings.Value("//Technological/customize");
			Assert.Contains(c, ids);
			// c is cut out of the stored text first, since c contains a and would otherwise make
			// this check fail.
			Assert.DoesNotContain(a + "", ids.Replace(c, ""));
			Assert.DoesNotContain(bId, ids);
		}

		[Theory]
		[InlineData("ConfigTechnological.aspx", "Technological", "添加科技信息属性成功！")]
		[InlineData("ConifgPrice.aspx", "Price", "添加价格属性成功！")]
		[InlineData("ConfigSupplyAndDemand.aspx", "SupplyAndDemand", "添加科技信息属性成功！")]
		public void FieldRulesAndTargetColumnAreKeptInTheirElement(string page, string element, string added)
		{
			string k = "k" + Guid.NewGuid().ToString("N").Substring(0, 6);
			var b = new Browser();
			b.Get(page);
			Assert.Contains(added, b.Click("btnAdd", Set("txtSource", k + "1", "txtTarget", "v1")));
			b.Click("btnAdd", Set("txtSource", k + "2", "txtTarget", "v2"));

			b.PostBack(b.RowLink(">" + k + "1<", "选择"), "");
			Assert.Equal("v1", b.Fields["txtTarget"]);
			Assert.Contains("修改配置信息成功！", b.Click("btnSave", Set("txtSource", k + "3", "txtTarget", "v3")));
			b.PostBack(b.RowLink(">" + k + "2<", "删除"), "");

			var rules = Settings.Read().SelectSingleNode("//" + element);
			Assert.Equal("v3", rules.SelectSingleNode("item[@value='" + k + "3']").InnerText);
			// After k1 is saved as k3, neither k1 nor the deleted k2 may remain. Saving must
			// therefore replace the item, not add a new one.
			Assert.Null(rules.SelectSingleNode("item[@value='" + k + "1']"));
			Assert.Null(rules.SelectSingleNode("item[@value='" + k + "2']"));

			Assert.Contains("对应栏目StructID请输入有效的数字。", b.Click("btnSetStructID", Set("txtStructID", "x")));
			Assert.Contains("更新对应栏目structid成功！", b.Click("btnSetStructID", Set("txtStructID", "7", "txtTitle", "标题" + k, "txtKeyword", "关键字")));
			// The settings are read again, because setting StructID writes attributes on the
			// element.
			rules = Settings.Read().SelectSingleNode("//" + element);
			Assert.Equal("7", rules.Attributes["StructID"].Value);
			Assert.Equal("标题" + k, rules.Attributes["Title"].Value);
			Assert.Equal("关键字", rules.Attributes["Keyword"].Value);
			// Setting StructID, Title and Keyword must leave the element's existing items alone.
			Assert.Equal("v3", rules.SelectSingleNode("item[@value='" + k + "3']").InnerText);
		}
	}
}
