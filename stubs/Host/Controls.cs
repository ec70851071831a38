// Stand-ins for the outside page helpers and controls that Down's pages name: GYQM.BS (AppInfo,
// PageController), WebDialog.Dialog (message box), ViewStat.Stat (chart renderer, drawn here as a
// plain table) and Microsoft.Web.UI.WebControls.TreeView (check-box tree, built on ASP.NET's TreeView).
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GYQM.BS
{
	public class AppInfo
	{
		// The application's virtual path without a trailing slash ("" at the site root).
		public static string GetAppPath()
		{
			return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/');
		}
	}

	public class PageController
	{
		public static void ButtonConfirm(Button button, string message)
		{
			button.OnClientClick = Confirm(message);
		}

		// On item rows the first control in cell buttonCell asks before it posts.
		public static void DataGridConfirm(DataGridItemEventArgs e, int buttonCell, int textCell, string format)
		{
			ListItemType type = e.Item.ItemType;
			if (type != ListItemType.Item && type != ListItemType.AlternatingItem && type != ListItemType.SelectedItem && type != ListItemType.EditItem)
				return;
			WebControl button = e.Item.Cells[buttonCell].Controls[0] as WebControl;
			if (button != null)
				button.Attributes["onclick"] = Confirm(string.Format(format, e.Item.Cells[textCell].Text));
		}

		private static string Confirm(string message)
		{
			return "return confirm(" + HttpUtility.JavaScriptStringEncode(message, true) + ");";
		}
	}
}

namespace WebDialog
{
	public class Dialog : Control
	{
		// Shows the message to the user as an alert when the page loads.
		public void ShowMessage(string message)
		{
			Page.ClientScript.RegisterStartupScript(typeof(Dialog), ClientID + message, "alert(" + HttpUtility.JavaScriptStringEncode(message, true) + ");", true);
		}
	}
}

namespace ViewStat
{
	public class Stat : Control
	{
		public bool OutPut, ShowName;
		public string KeyName, TitleName, Type;
		public DataTable DtSource;

		// One row per DtSource row: the TitleName column as the label, the KeyName column as the value.
		protected override void Render(HtmlTextWriter writer)
		{
			if (!OutPut || DtSource == null)
				return;
			writer.Write("<table class=\"stat " + HttpUtility.HtmlAttributeEncode(Type) + "\">");
			foreach (DataRow row in DtSource.Rows)
				writer.Write("<tr><td>" + HttpUtility.HtmlEncode(row[TitleName].ToString()) + "</td><td>" + HttpUtility.HtmlEncode(row[KeyName].ToString()) + "</td></tr>");
			writer.Write("</table>");
		}
	}
}

namespace Microsoft.Web.UI.WebControls
{
	public class TreeView : System.Web.UI.WebControls.TreeView
	{
		protected override System.Web.UI.WebControls.TreeNode CreateNode()
		{
			return new TreeNode();
		}
	}

	public class TreeNode : System.Web.UI.WebControls.TreeNode
	{
		public bool CheckBox
		{
			get { return ShowCheckBox == true; }
			set { ShowCheckBox = value; }
		}

		public TreeNodeCollection Nodes
		{
			get { return ChildNodes; }
		}
	}
}
