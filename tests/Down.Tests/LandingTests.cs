/*
 * Checks that the landing page frames Menu and Welcome, that the menu links to the download
 * settings page, and that Message.aspx shows its query text HTML-encoded next to the alert image.
 */
using Xunit;

namespace Down.Tests
{
	public class LandingTests
	{
		[Fact]
		public void LandingPageShowsMenuAndWelcomeAndMessageShowsItsText()
		{
			var b = new Browser();
			var home = b.Get("");
			Assert.Contains("src=\"Menu.aspx\"", home);
			Assert.Contains("src=\"Welcome.aspx\"", home);
			Assert.Contains("href=\"ConfigDownloadRules.aspx\"", b.Get("Menu.aspx"));
			Assert.Contains("欢迎", b.Get("Welcome.aspx"));
			// EscapeDataString turns "&" into %26, so it reaches the page as text instead of
			// splitting the query.
			var message = b.Get("Message.aspx?Message=" + System.Uri.EscapeDataString("保存 & 退出"));
			Assert.Contains("<span id=\"lblMessage\">保存 &amp; 退出</span>", message);
			Assert.Contains("src=\"/images/alert.jpg\"", message);
		}
	}
}
