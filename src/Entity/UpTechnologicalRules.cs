/*
 * Singleton holding the upload timing settings. The constructor fills its fields through
 * XmlManager.GetUpTechnologicalRules and SaveToFile writes them back with SetUpTechnologicalRules,
 * so property changes persist only after SaveToFile.
 */
using System;
namespace Down.Entity
{
	/// <summary>
	/// UpTechnologicalRules 的摘要说明。
	/// </summary>
	[Serializable]
	public class UpTechnologicalRules
	{
		private static UpTechnologicalRules instance;
		private DateTime lastUploadTime = DateTime.MinValue;
		private int uploadSpan = 0;
		private DateTime uploadTime = DateTime.MinValue;

		public UpTechnologicalRules()
		{
			XmlManager.GetUpTechnologicalRules(this);
		}

		public static UpTechnologicalRules Instance
		{
			get 
			{
				if(instance == null)
					instance = new UpTechnologicalRules();
				return instance;
			}
		}
		public DateTime LastUpLoadTime
		{
			get
			{
				return lastUploadTime;
			}
			set
			{
				lastUploadTime = value;
			}
		}
		public int UploadSpan
		{
			get
			{
				return uploadSpan;
			}
			set
			{
				uploadSpan = value;
			}
		}
		
		public void SaveToFile()
		{
			XmlManager.SetUpTechnologicalRules(this);
		}
	}
}
