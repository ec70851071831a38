/*
 * Provides two ASMX web services. GetSpeechService.Get reads a DataTable from
 * Tongji.Instance.GetInfo and turns every row into a tongji element of an XML string.
 * GetWebService.Work runs at most once per FtpRules.DownloadSpan minutes: it reads the FileFolder
 * setting into the Folder field, then processes the Tongji, Fabu, Duanxin and Keji subfolders in
 * that order. Each pass extracts every archive through UnRAR, hands the extracted XML to
 * XmlManager, removes the extracted files and directories, and then deletes the archive. Errors
 * are swallowed per file and per archive, so one bad input does not stop the rest.
 */
using System;
using System.IO;
using System.Web.Services;
using System.Data;
using System.Configuration;
using Down.Entity;
using GCMS.Classes.DataEntity;

namespace Down
{
	public class GetSpeechService : System.Web.Services.WebService
	{
		public GetSpeechService()
		{
			//CODEGEN: 该调用是 ASP.NET Web 服务设计器所必需的
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Web 服务设计器所必需的
		private System.ComponentModel.IContainer components = null;
				
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		/// <summary>
		/// Returns the declaration plus a dataset root holding one tongji element per row, and with
		/// no rows the root stays empty. Every row must have all ten columns read below, or the
		/// indexer throws.
		/// </summary>
		[WebMethod(EnableSession=true)]
		public string Get(DateTime LastUpdate)
		{
			Tongji tj=Tongji.Instance;
			System.Xml.XmlDataDocument doc=new System.Xml.XmlDataDocument();
			doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\" ?><dataset></dataset>");
			System.Xml.XmlElement xml_root=doc.DocumentElement;
			System.Data.DataTable dt=tj.GetInfo(LastUpdate);
			foreach(DataRow dr in dt.Rows)
			{
				System.Xml.XmlElement xml_tongji=doc.CreateElement("tongji");
				System.Xml.XmlAttribute xml_att_id=doc.CreateAttribute("id");
				// DBNull values become empty attributes, since ToString on DBNull gives an empty
				// string.
				xml_att_id.Value=dr["id"].ToString();
				xml_tongji.Attributes.Append(xml_att_id);
				System.Xml.XmlAttribute xml_att_num=doc.CreateAttribute("channelnumber");
				xml_att_num.Value=dr["channelnumber"].ToString();
				xml_tongji.Attributes.Append(xml_att_num);
				System.Xml.XmlAttribute xml_att_phonenumber=doc.CreateAttribute("phonenumber");
				xml_att_phonenumber.Value=dr["phonenumber"].ToString();
				xml_tongji.Attributes.Append(xml_att_phonenumber);
				System.Xml.XmlAttribute xml_att_querycontent=doc.CreateAttribute("querycontents");
				xml_att_querycontent.Value=dr["querycontents"].ToString();
				xml_tongji.Attributes.Append(xml_att_querycontent);
				System.Xml.XmlAttribute xml_att_turnontime=doc.CreateAttribute("turnontime");
				xml_att_turnontime.Value=dr["turnontime"].ToString();
				xml_tongji.Attributes.Append(xml_att_turnontime);
				System.Xml.XmlAttribute xml_att_phonedate=doc.CreateAttribute("phonedate");
				xml_att_phonedate.Value=dr["phonedate"].ToString();
				xml_tongji.Attributes.Append(xml_att_phonedate);
				System.Xml.XmlAttribute xml_att_istruephone=doc.CreateAttribute("istruephone");
				xml_att_istruephone.Value=dr["istruephone"].ToString();
				xml_tongji.Attributes.Append(xml_att_istruephone);
				System.Xml.XmlAttribute xml_att_phonestyle=doc.CreateAttribute("phonestyle");
				xml_att_phonestyle.Value=dr["phonestyle"].ToString();
				xml_tongji.Attributes.Append(xml_att_phonestyle);
				System.Xml.XmlAttribute xml_att_main=doc.CreateAttribute("main");
				xml_att_main.Value=dr["main"].ToString();
				xml_tongji.Attributes.Append(xml_att_main);
				System.Xml.XmlAttribute xml_att_question=doc.CreateAttribute("question");
				xml_att_question.Value=dr["question"].ToString();
				xml_tongji.Attributes.Append(xml_att_question);
				xml_root.AppendChild(xml_tongji);
			}
			return doc.InnerXml;
		}
	}

	public class GetWebService : System.Web.Services.WebService
	{
		#region Component Designer generated code

		//Web 服务设计器所必需的
		private System.ComponentModel.IContainer components = null;
				
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion
		public GetWebService()
		{
			//CODEGEN: 该调用是 ASP.NET Web 服务设计器所必需的
			InitializeComponent();
		}
		/// <summary>
		/// Set only by Work from the FileFolder setting; every Insert method and UnRAR build their
		/// paths from it, so they must run after that assignment.
		/// </summary>
		private string Folder;
		[WebMethod(EnableSession=true)]
		public void Work()
		{
			FtpRules fr=FtpRules.Instance;
			// Example: a last download at 10:00 with DownloadSpan 30 lets work start only after
			// 10:30, and earlier calls return without touching any files.
			if (fr.LastDownloadTime.AddMinutes(fr.DownloadSpan)<System.DateTime.Now)
			{
				Folder=System.Configuration.ConfigurationSettings.AppSettings["FileFolder"].ToString();

				// Each Insert method lists its subfolder outside any try, so a missing subfolder
				// throws out of Work before the timestamp below is saved.
				InsertTongJi();
				InsertFabu();
				InsertDuanxin();
				InsertKeji();

				// Recorded only after all four passes return, so an exception above leaves the old
				// time and the next call tries again.
				fr.LastDownloadTime=System.DateTime.Now;
				fr.SaveToFile();
			}
		}
		private void InsertTongJi()
		{
			Tongji tj=Tongji.Instance;
			// The pattern takes any file whose extension ends in ar, such as a.rar or a.jar.
			string[] fs=System.IO.Directory.GetFiles(Folder+"\\Tongji\\","*.*ar");
			foreach(string f in fs)
			{
				try
				{
					UnRAR("Tongji",f);
					if(System.IO.Directory.Exists(Folder+"\\Tongji\\teldata\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Tongji\\teldata\\","*.xml");
						foreach(string f2 in fs2)
						{
							try{
								// A file is deleted only after it parses without error, so a
								// failed file stays behind.
								XmlManager.AnalyseXML(f2,tj,true);
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						try
						{
							// Non-recursive delete fails while files remain, such as an XML file
							// that failed to parse; the error is ignored and the directory is
							// kept.
							System.IO.Directory.Delete(Folder+"\\Tongji\\teldata\\");
						}
						catch{}
					}
					if(System.IO.Directory.Exists(Folder+"\\Tongji\\META-INF\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Tongji\\META-INF\\","*.MF");
						foreach(string f2 in fs2)
						{
							try{
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						try
						{
							System.IO.Directory.Delete(Folder+"\\Tongji\\META-INF\\");
						}
						catch{}
					}
					// The archive is removed even when some of its XML failed, because those
					// failures were caught above; only an exception outside the inner tries, such
					// as from UnRAR, keeps it for the next run.
					System.IO.File.Delete(f);
				}
				catch{}
			}
		}
		private void InsertFabu()
		{
			Fabu fabu=Fabu.Instance;
			string[] fs=System.IO.Directory.GetFiles(Folder+"\\Fabu\\","*.*ar");
			string[] fs2;
			foreach(string f in fs)
			{
				try
				{
					UnRAR("Fabu",f);
					string wavFolder=System.Configuration.ConfigurationSettings.AppSettings["WavFolder"].ToString();
					if(System.IO.Directory.Exists(Folder+"\\Fabu\\wav_temp\\"))
					{
						fs2=System.IO.Directory.GetFiles(Folder+"\\Fabu\\wav_temp\\","*.wav");
						// One try covers all copies, so the first failure leaves the remaining wav
						// files and the wav_temp directory for a later run.
						try
						{
							foreach(string f2 in fs2)
							{
								// LastIndexOf keeps the leading backslash, so WavFolder must not
								// end with one: D:\f\Fabu\wav_temp\a.wav with WavFolder E:\wav
								// gives E:\wav\a.wav. Existing files are overwritten.
								System.IO.File.Copy(f2,wavFolder+f2.Substring(f2.LastIndexOf("\\")),true);
								System.IO.File.Delete(f2);
							}
							System.IO.Directory.Delete(Folder+"\\Fabu\\wav_temp\\");
						}
						catch{}
					}
					if(System.IO.Directory.Exists(Folder+"\\Fabu\\aviinfo\\"))
					{
						fs2=System.IO.Directory.GetFiles(Folder+"\\Fabu\\aviinfo\\","*.xml");
						foreach(string f2 in fs2)
						{
							try
							{
								XmlManager.AnalyseXML(f2,fabu,true);
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						
						try
						{
							System.IO.Directory.Delete(Folder+"\\Fabu\\aviinfo\\");
						}
						catch{}
					}
					if(System.IO.Directory.Exists(Folder+"\\Fabu\\META-INF\\"))
					{
						fs2=System.IO.Directory.GetFiles(Folder+"\\Fabu\\META-INF\\","*.MF");
						foreach(string f2 in fs2)
						{
							try
							{
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						
						try
						{
							System.IO.Directory.Delete(Folder+"\\Fabu\\META-INF\\");
						}
						catch{}
					}
					System.IO.File.Delete(f);
				}
				catch{}
			}
		}
		private void InsertDuanxin()
		{
			Duanxin tj=Duanxin.Instance;
			string[] fs=System.IO.Directory.GetFiles(Folder+"\\Duanxin\\","*.*ar");
			foreach(string f in fs)
			{
				try
				{
					UnRAR("Duanxin",f);
					// This check always passes once GetFiles above has succeeded, and the XML lies
					// directly beside the archives rather than in a subfolder.
					if(System.IO.Directory.Exists(Folder+"\\Duanxin\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Duanxin\\","*.xml");
						foreach(string f2 in fs2)
						{
							try{
								XmlManager.AnalyseXML(f2,tj,true);
								System.IO.File.Delete(f2);
							}
							catch{}
						}
					}
					if(System.IO.Directory.Exists(Folder+"\\Duanxin\\META-INF\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Duanxin\\META-INF\\","*.MF");
						foreach(string f2 in fs2)
						{
							try
							{
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						
						try
						{
							System.IO.Directory.Delete(Folder+"\\Duanxin\\META-INF\\");
						}
						catch{}
					}
					System.IO.File.Delete(f);
				}
				catch{}
			}
		}
		private void InsertKeji()
		{
			string[] fs=System.IO.Directory.GetFiles(Folder+"\\Keji\\","*.*ar");
			foreach(string f in fs)
			{
				try
				{
					UnRAR("Keji",f);
					if(System.IO.Directory.Exists(Folder+"\\Keji\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Keji\\","*.xml");
						foreach(string f2 in fs2)
						{
							try{
								// Unlike the other passes, the Keji parser takes only the file
								// path and no singleton.
								XmlManager.AnalyseKejiXML(f2);
								System.IO.File.Delete(f2);
							}
							catch{}
						}
					}
					if(System.IO.Directory.Exists(Folder+"\\Keji\\META-INF\\"))
					{
						string[] fs2=System.IO.Directory.GetFiles(Folder+"\\Keji\\META-INF\\","*.MF");
						foreach(string f2 in fs2)
						{
							try
							{
								System.IO.File.Delete(f2);
							}
							catch{}
						}
						
						try
						{
							System.IO.Directory.Delete(Folder+"\\Keji\\META-INF\\");
						}
						catch{}
					}
					System.IO.File.Delete(f);
				}
				catch{}
			}
		}
		/// <summary>
		/// Runs WinRaR.exe from the directory that MapPath(".") resolves to, so it needs a current
		/// HttpContext. The x switch extracts with paths into Folder\cfolder, -inul suppresses
		/// messages, -y answers yes and -o+ overwrites. The call blocks until the process exits and
		/// ignores its exit code, so a failed extraction only shows as missing folders afterwards.
		/// </summary>
		private void UnRAR(string cfolder,string File)
		{
			//解压
			string path=System.Web.HttpContext.Current.Server.MapPath(".")+"\\";
			System.Diagnostics.Process prc=new System.Diagnostics.Process();
			prc.StartInfo.FileName = path+"WinRaR.exe";
			prc.StartInfo.Arguments ="x -inul -y -o+ \""+File+"\" "+Folder+"\\"+cfolder+"\\";
			prc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			prc.Start();
			prc.WaitForExit();
			prc.Close();
		}
	}
}
