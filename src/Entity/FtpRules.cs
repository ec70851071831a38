/*
 * Singleton holding the FTP download timing settings. The constructor fills the fields from
 * XmlManager.GetFtpRules and SaveToFile writes them back through SetFtpRules, so changes made
 * through the properties persist only after SaveToFile.
 */
using System;
namespace Down.Entity
{
	/// <summary>
	/// FtpRules 的摘要说明。
	/// </summary>
	[Serializable]
	public class FtpRules
	{
		private static FtpRules instance;
		private DateTime lastDownloadTime = DateTime.MinValue;
		private int downloadSpan = 0;
		private DateTime downloadTime = DateTime.MinValue;

		public FtpRules()
		{
			XmlManager.GetFtpRules(this);
		}

		public static FtpRules Instance
		{
			get 
			{
				if(instance == null)
					instance = new FtpRules();
				return instance;
			}
		}
		public DateTime LastDownloadTime
		{
			get
			{
				return lastDownloadTime;
			}
			set
			{
				lastDownloadTime = value;
			}
		}
		public int DownloadSpan
		{
			get
			{
				return downloadSpan;
			}
			set
			{
				downloadSpan = value;
			}
		}
		
		public void SaveToFile()
		{
			XmlManager.SetFtpRules(this);
		}
	}
}
