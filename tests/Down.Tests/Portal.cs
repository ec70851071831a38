using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml;

namespace Down.Tests
{
	// The portal stand-in's data folder, and the site's settings and SOAP services as an operator uses them.
	public static class Portal
	{
		/// <summary>
		/// DOWN_RUN, or /tmp/down-run when it is unset, plus portal; read once per process, and
		/// every other member works beneath it.
		/// </summary>
		public static readonly string Data = Path.Combine(Environment.GetEnvironmentVariable("DOWN_RUN") ?? "/tmp/down-run", "portal");

		// A file in the portal's format: GB2312, one element a record, the fields as attributes.
		public static void File(string name, params Dictionary<string, string>[] records)
		{
			// The declared encoding must match the gb2312 bytes written below, or the Chinese text
			// would be decoded wrongly.
			var text = new StringBuilder("<?xml version=\"1.0\" encoding=\"gb2312\"?>\n<root>\n");
			foreach (var record in records)
			{
				text.Append("<row");
				// Only values are escaped; keys go into the markup as they are, so they must
				// already be valid attribute names.
				foreach (var field in record)
					text.Append(" " + field.Key + "=\"" + System.Security.SecurityElement.Escape(field.Value) + "\"");
				text.Append(" />\n");
			}
			string path = Path.Combine(Data, name);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			System.IO.File.WriteAllText(path, text.Append("</root>\n").ToString(), Encoding.GetEncoding("gb2312"));
		}

		/// <summary>
		/// Empties the folder but keeps it, removing subfolders with their contents; does nothing
		/// when the folder does not exist yet.
		/// </summary>
		public static void Clear()
		{
			if (Directory.Exists(Data))
				foreach (var entry in new DirectoryInfo(Data).GetFileSystemInfos())
					if (entry is DirectoryInfo) ((DirectoryInfo)entry).Delete(true); else entry.Delete();
		}

		public static List<Dictionary<string, string>> Uploads()
		{
			var list = new List<Dictionary<string, string>>();
			string path = Path.Combine(Data, "uploads");
			// A missing uploads file yields an empty list rather than an error.
			if (System.IO.File.Exists(path))
				foreach (string line in System.IO.File.ReadAllLines(path))
					list.Add(new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(line));
			return list;
		}

		// Writes Download.config as an operator does and restarts the site so that it reads it again.
		public static void Configure(DateTime lastDownload, string password, string mode, params string[] ids)
		{
			var doc = Settings.Read();
			doc.SelectSingleNode("//DownloadRules/LastDownTime").InnerText = lastDownload.ToString("yyyy-MM-dd HH:mm:ss");
			doc.SelectSingleNode("//DownloadRules/Password").InnerText = password;
			doc.SelectSingleNode("//DownloadRules/DownloadMode").InnerText = mode;
			doc.SelectSingleNode("//DownloadRules/DownLoadSpan").InnerText = "1";
			doc.SelectSingleNode("//DownloadRules/DownloadTime").InnerText = "00:00:00";
			doc.SelectSingleNode("//DownloadRules/PriceInfoHoldMonth").InnerText = "12";
			doc.SelectSingleNode("//DownloadRules/GongQiuInfoHoldMonth").InnerText = "2";
			doc.SelectSingleNode("//UpTechnologicalRules/LastUpLoadTime").InnerText = "2026-01-01 00:00:00";
			var customize = doc.SelectSingleNode("//Technological/customize");
			// RemoveAll clears both the items and the attributes, so customize ends up holding
			// exactly the given ids, in order.
			customize.RemoveAll();
			foreach (string id in ids)
				customize.AppendChild(doc.CreateElement("item")).InnerText = id;
			// A fresh marker on each call lets the poll below tell reloaded settings apart from
			// the ones the site already had.
			string token = Guid.NewGuid().ToString("N");
			((XmlElement)doc.SelectSingleNode("//Technological")).SetAttribute("Title", token);
			doc.Save(Path.Combine(Paths.Site, "Download.config"));
			// Touching Web.config makes ASP.NET recycle the application, which then reads
			// Download.config again.
			System.IO.File.SetLastWriteTime(Path.Combine(Paths.Site, "Web.config"), DateTime.Now);
			// Under Mono a request that comes while the old application unloads can hang: let it unload first.
			Thread.Sleep(3000);
			var b = new Browser();
			// The Sleep sits in the increment, so it follows each failed try: up to 60 tries,
			// about 30 seconds after the first wait.
			for (int i = 0; i < 60; i++, Thread.Sleep(500))
				try
				{
					// Errors thrown while the site restarts count as a failed try.
					if (b.Get("ConfigTechnological.aspx") != null && b.Fields["txtTitle"] == token)
						return;
				}
				catch (Exception) { }
			throw new Exception("the site did not read Download.config again");
		}

		// One SOAP call of a method without parameters.
		public static string Soap(string service, string method)
		{
			var client = new WebClient { Proxy = null, Encoding = Encoding.UTF8 };
			client.Headers["Content-Type"] = "text/xml; charset=utf-8";
			// The action and the body element share the tempuri namespace; the reply is returned
			// as raw envelope text, not parsed.
			client.Headers["SOAPAction"] = "\"http://tempuri.org/" + method + "\"";
			return client.UploadString(Browser.Site + service, "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
				+ method + " xmlns=\"http://tempuri.org/\" /></soap:Body></soap:Envelope>");
		}
	}
}
