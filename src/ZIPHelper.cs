/*
 * Extracts every file entry of a zip archive into the application's xml folder with SharpZipLib
 * and returns the extracted paths joined by semicolons.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;

namespace Down
{
	/// <summary>
	/// 帮助单文件提取
	/// </summary>
	public class ZipHelper
	{
		/// <summary>
		/// 解压缩
		/// </summary>
		public static string UnZip(string zipfile)
		{
			string filename = string.Empty;
			ZipInputStream s = new ZipInputStream(File.OpenRead(zipfile));
			string baseDir = Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath("xml/"));
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseDir += Path.DirectorySeparatorChar;
			ZipEntry theEntry;
			while ((theEntry = s.GetNextEntry()) != null)
			{

				string name = Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath("xml/" + theEntry.Name));
				// Entries whose full path falls outside the xml folder, such as ../a.xml, and
				// directory entries are skipped: they are neither written nor listed.
				if (!name.StartsWith(baseDir, System.StringComparison.OrdinalIgnoreCase) || theEntry.IsDirectory)
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(name));
				filename += name + ";";

				FileStream streamWriter = File.Create(name);

				int size = 2048;
				byte[] data = new byte[2048];
				while(true)
				{
					// Read returns 0 at the end of the current entry, which ends this file.
					size = s.Read(data, 0, data.Length);
					if(size > 0)
						streamWriter.Write(data,0,size);
					else
					{
						
						break;
					}
				}
				streamWriter.Close();

			}
			s.Close();
			// Two entries a.xml and b.xml give their two full paths joined by one semicolon; an
			// archive with no written files gives an empty string.
			filename = filename.TrimEnd(";".ToCharArray());
			return filename;
		}
	}

}
