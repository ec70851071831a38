using System;
namespace Down.Entity
{
	/// <summary>
	/// FtpRlues 的摘要说明。
	/// </summary>
	[Serializable]
	public class FtpRlues
	{
		private static FtpRlues instance;
		private DateTime lastDwonloadTime = DateTime.MinValue;
		private int downloadSpan = 0;
		private DateTime downloadTime = DateTime.MinValue;

		public FtpRlues()
		{
			XmlManager.GetFtpRules(this);
		}

		public static FtpRlues Instance
		{
			get 
			{
				if(instance == null)
					instance = new FtpRlues();
				return instance;
			}
		}
		public DateTime LastDwonloadTime
		{
			get
			{
				return lastDwonloadTime;
			}
			set
			{
				lastDwonloadTime = value;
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
