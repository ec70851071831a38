using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

namespace Down.Tests
{
	// Drives the running site as a browser does: GET a page, then post its form back with the
	// fields the page holds (hidden state, text boxes, chosen options, ticked boxes).
	public class Browser
	{
		public const string Site = "http://127.0.0.1:8080/";
		private readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false, CookieContainer = new CookieContainer() });
		private string url;
		public string Url { get { return url; } }
		public string Html;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();

		// Form changes as name, value pairs.
		public static Dictionary<string, string> Set(params string[] pairs)
		{
			var d = new Dictionary<string, string>();
			for (int i = 0; i < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
			return d;
		}

		public string Get(string page)
		{
			url = Site + page;
			return Load(client.GetAsync(url).Result);
		}

		// Posts the form back as a click on the named button, or as __doPostBack(target, argument).
		public string Click(string button, Dictionary<string, string> changes = null)
		{
			return Post(changes, button, null, null);
		}

		public string PostBack(string target, string argument, Dictionary<string, string> changes = null)
		{
			return Post(changes, null, target, argument);
		}

		// The __doPostBack target of the link with linkText in the grid row that shows rowText.
		public string RowLink(string rowText, string linkText)
		{
			foreach (Match row in Regex.Matches(Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
			{
				if (!row.Value.Contains(rowText)) continue;
				var link = Regex.Match(row.Value, "__doPostBack\\((?:'|&#39;)([^'&]*)(?:'|&#39;)[^>]*>" + Regex.Escape(linkText) + "</a>");
				if (link.Success) return link.Groups[1].Value;
			}
			throw new Exception("no " + linkText + " link in a row with " + rowText + "\n" + Html);
		}

		// The name of the check box in the grid row that shows rowText.
		public string RowCheckBox(string rowText)
		{
			foreach (Match row in Regex.Matches(Html, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline))
				if (row.Value.Contains(rowText))
					return Attr(Regex.Match(row.Value, "<input[^>]*type=\"checkbox\"[^>]*>").Value, "name");
			throw new Exception("no row with " + rowText);
		}

		// Values joined by '\n' go as several (a list box that takes many).
		private string Post(Dictionary<string, string> changes, string button, string target, string argument)
		{
			var form = new Dictionary<string, string>(Fields);
			if (changes != null)
				foreach (var c in changes)
				{
					if (c.Value == null) form.Remove(c.Key); else form[c.Key] = c.Value;
				}
			if (button != null) form[button] = "x";
			form["__EVENTTARGET"] = target ?? "";
			form["__EVENTARGUMENT"] = argument ?? "";
			var action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
			url = new Uri(new Uri(url), HttpUtility.HtmlDecode(action)).ToString();
			var pairs = new List<KeyValuePair<string, string>>();
			foreach (var f in form)
				foreach (var v in f.Value.Split('\n'))
					pairs.Add(new KeyValuePair<string, string>(f.Key, v));
			return Load(client.PostAsync(url, new FormUrlEncodedContent(pairs)).Result);
		}

		private string Load(HttpResponseMessage response)
		{
			Html = response.Content.ReadAsStringAsync().Result;
			url = response.RequestMessage.RequestUri.ToString();
			if (response.StatusCode != HttpStatusCode.OK)
				throw new Exception(url + " answered " + response.StatusCode + "\n" + Html);
			Fields.Clear();
			foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
			{
				string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
				if (name == null || type == "submit" || type == "button" || type == "image") continue;
				if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
				Fields[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
			}
			foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				var chosen = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"");
				if (!chosen.Success) chosen = Regex.Match(m.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
				if (chosen.Success && !m.Value.Contains("multiple")) Fields[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(chosen.Groups[1].Value);
			}
			foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
				Fields[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
			return Html;
		}

		private static string Attr(string tag, string name)
		{
			var m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
			return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
		}
	}
}
