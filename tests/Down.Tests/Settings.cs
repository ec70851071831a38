/*
 * Loads the site's Download.config fresh on every call, so the values always reflect the latest
 * write.
 */
using System.IO;
using System.Xml;

namespace Down.Tests
{
	// Download.config as the site wrote it.
	public static class Settings
	{
		public static XmlDocument Read()
		{
			var doc = new XmlDocument();
			doc.Load(Path.Combine(Paths.Site, "Download.config"));
			return doc;
		}

		public static string Value(string xpath)
		{
			var node = Read().SelectSingleNode(xpath);
			// null when nothing matches.
			return node == null ? null : node.InnerText;
		}
	}
}
