/*
 * Keeps the download settings in one shared object that is created when first needed. The private
 * constructor has XmlManager fill in the fields. Callers read and change the settings through the
 * properties, and SaveToFile hands the whole object back to XmlManager to be stored. Field
 * initializers run before the constructor body, so any field XmlManager leaves unset keeps the
 * default set here.
 */
using System;
using System.Web;
namespace Down.Entity
{
	/// <summary>
	/// DownloadRules 的摘要说明。
	/// </summary>
	[Serializable]
	public class DownloadRules
	{
		/// <summary>
		/// Stays null until Instance is first read. After that, every caller gets this same object,
		/// so a setter's change is seen everywhere at once, even before SaveToFile runs.
		/// </summary>
		private static DownloadRules instance;
		private DateTime lastDownloadTime = DateTime.MinValue;
		private int downloadSpan = 0;
		private string userName;
		private string password;
		private DateTime downloadTime = DateTime.MinValue;
		/// <summary>
		/// The defaults are a 12-month price hold and a 2-month supply and demand hold. Both apply
		/// only when XmlManager supplies no value.
		/// </summary>
		private int priceInfoHoldMonth = 12;
		private int gongQiuInfoHoldMonth = 2;
        private string downloadMode;
        private string consultExcelFileName;

        public string DownloadMode
        {
            get { return downloadMode; }
            set { downloadMode = value; }
        }

		private DownloadRules()
		{
			XmlManager.GetDownloadRules(this);
		}

		public static DownloadRules Instance
		{
			get 
			{
				if(instance == null)
					instance = new DownloadRules();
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
		public string UserName
		{
			get { return userName;}
			set { userName = value;}
		}
		public string Password
		{
			get {return password;}
			set {password = value;}
		}
		public DateTime DownloadTime
		{
			get {return downloadTime;}
			set {downloadTime = value;}
		}

		public int PriceInfoHoldMonth
		{
			get{return priceInfoHoldMonth;}
			set{priceInfoHoldMonth = value;}
		}

		public int GongQiuInfoHoldMonth
		{
			get{return gongQiuInfoHoldMonth;}
			set{gongQiuInfoHoldMonth = value;}
		}

		/// <summary>
		/// The setters change only the shared object in memory. Nothing reaches storage until this
		/// is called.
		/// </summary>
		public void SaveToFile()
		{
			XmlManager.SetDownloadRules(this);
		 }
         public string ConsultExcelFileName
         {
             get 
             {
                 return consultExcelFileName;
             }
             set 
             {
                 consultExcelFileName = value;
             }
         }
     }
}
