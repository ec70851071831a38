/*
 * Exposes a session-enabled web method that, once the configured interval has passed, logs in to a
 * remote service and imports downloaded data into the shared Technological, SupplyAndDemand and
 * Price settings. The same SRWebClient instance that made the login request is reused for every
 * download. Custom-ID archives are fetched first unless the mode is InsertGCMS. Daily
 * supply-demand and price XML files follow, from the last download date up to yesterday. Each
 * downloaded file is passed to XmlManager.AnalyseXML and then deleted, and finally
 * LastDownloadTime is updated and saved.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization ; 
using System.Web.Services;

namespace Down.DownloadService
{
	/// <summary>
	/// DownloadWebService 的摘要说明。
	/// </summary>
	public class DownloadWebService : System.Web.Services.WebService
	{
		public DownloadWebService()
		{
			//CODEGEN: 该调用是 ASP.NET Web 服务设计器所必需的
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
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

		[WebMethod(EnableSession = true )]
		public void Download()
		{
			Down.Entity.DownloadRules downRules=Down.Entity.DownloadRules.Instance ; 
			// The next run is due at midnight of LastDownloadTime plus DownloadSpan days, plus the
			// time of day in DownloadTime. For example, a last download on day D with span 1 and
			// DownloadTime 02:30 gives day D+1 at 02:30; calls before then do nothing.
			if(downRules.LastDownloadTime.AddDays(downRules.DownloadSpan).Date+downRules.DownloadTime.TimeOfDay<DateTime.Now )
			{
				RequestData data=new RequestData() ; 
				data.AddField("username", downRules.UserName) ; 
				data.AddField("password", downRules.Password) ; 
				SRWebClient webClient=new SRWebClient() ; 
				// The stored user name and password are sent in a single request before any
				// download.
				webClient.Request("http://sdhy.agri.gov.cn/sdhy/member/inc/login.jsp" , data 	 ) ; 
			
				Down.Entity.Technological technologicalID=Down.Entity.Technological.Instance ; 
				string strDownFile="http://sdhy.agri.gov.cn/sdhy/member/dingzhi/download.jsp?action=down&id={0}&from=warm" ; 
				string strDir="xml/{0}.zip" ; 
				try
				{
					data.AddField("DownloadMode" , downRules.DownloadMode ) ; 
				}
				catch
				{
					data.AddField("DownloadMode" , "InsertThreeInOne" ) ; 
				}	
				Down.Entity.Price priceConfig=Down.Entity.Price.Instance ; 
				Down.Entity.SupplyAndDemand supplyDemand=Down.Entity.SupplyAndDemand.Instance ;
				// In InsertGCMS mode the cleanup of old data and the custom-ID archives are
				// skipped; the daily loop below runs in every mode.
				if(downRules.DownloadMode!="InsertGCMS" )
				{
					try
					{
						// Old price and supply-demand entries are pruned by their holding periods
						// in months. An exception in either is swallowed, so the download still
						// proceeds.
						priceConfig.deleteOldPriceInfo(downRules.PriceInfoHoldMonth);
					}
					catch{}
					try
					{
						supplyDemand.deleteOldGongQiuInfo(downRules.GongQiuInfoHoldMonth);
					}
					catch{}
					// Each custom ID is handled on its own: an exception anywhere in its body
					// skips to the next ID.
					foreach(string id in technologicalID.Customize )
					{
						try
						{
							//下载定制文章
							string downloadDir=Server.MapPath(string.Format(strDir, id ));
							webClient.DownloadFile(string.Format(strDownFile , id) , downloadDir ) ; 
							//解压定制文件
							string xmlFiles=ZipHelper.UnZip(downloadDir) ; 
							//调用分析文章
							string[] xmlArr=xmlFiles.Split(";".ToCharArray() ) ; 
							foreach( string xmlFile in xmlArr )
							{
								if(System.IO.File.Exists(xmlFile)  )
								{
									try
									{
										XmlManager.AnalyseXML(xmlFile , technologicalID );
									}
									catch{}
									//删除文章
									System.IO.File.Delete(xmlFile) ; 
								}
							}
							//删除下载文件
							if(System.IO.File.Exists(downloadDir) )
								System.IO.File.Delete(downloadDir) ; 
						}
						catch
						{
						}
					}//end foreach
				}
				//下载供求数据
				
				DateTime lastDate=downRules.LastDownloadTime ; 
				// Walks one day at a time from the last download date up to, but not including,
				// today. For example, a last download on day D-3 fetches D-3, D-2 and D-1.
				for(;lastDate.Date!=DateTime.Now.Date ; lastDate=lastDate.AddDays(1) )
				{
					string curDate=lastDate.ToString("yyyyMMdd" ); 
					string gongQiuDownPath=Server.MapPath(string.Format("xml/gongqiu_xml_{0}.xml" , curDate ) ) ; 
					string priceDownPath=Server.MapPath(string.Format("xml/price_xml_{0}.xml" , curDate ) ) ; 
					string strGongQiuDir="http://sdhy.agri.gov.cn/sdhy/member/download/download.jsp?submit=download&filename=D:\\sdhy\\cmsdata\\send\\market\\gongqiu_xml_{0}.xml" ; 
					string strPriceDir="http://sdhy.agri.gov.cn/sdhy/member/download/download.jsp?submit=download&filename=D:\\sdhy\\cmsdata\\send\\price\\price_xml_{0}.xml" ; 
					//供求数据
					if(downRules.DownloadMode !="GetLocalPrice" )
					{
						
						// Supply-demand files are skipped in GetLocalPrice mode; price files are
						// fetched in every mode.
						try
						{
							webClient.DownloadFile( string.Format(strGongQiuDir , curDate ) , gongQiuDownPath) ; 
							if(System.IO.File.Exists(gongQiuDownPath )  )
							{
								Down.Entity.SupplyAndDemand supplyAndDemand=Down.Entity.SupplyAndDemand.Instance ;
								try
								{
									XmlManager.AnalyseXML(gongQiuDownPath , supplyAndDemand ) ; 
								}
								catch{}
								//删除供求信息
								System.IO.File.Delete(gongQiuDownPath ) ; 
							}
						}
						catch
						{
							// break leaves the whole day loop, so no later day is tried in this
							// run.
							break;
						}
					}
					//下载价格信息
					try
					{
			
						webClient.DownloadFile( string.Format(strPriceDir , curDate ) , priceDownPath) ; 
						if(System.IO.File.Exists(priceDownPath )  )
						{
							try
							{
								XmlManager.AnalyseXML(priceDownPath , priceConfig );
							}
							catch{}
							//删除价格信息
							System.IO.File.Delete(priceDownPath ) ; 
						}
					}
					catch
					{ 
						break;
					}
				}
				// The timestamp is moved to the first day whose download failed, or to today when
				// none failed, so a failed day is fetched again on the next run.
				downRules.LastDownloadTime=lastDate.Date; 
				downRules.SaveToFile();
			}
		}
	}
}
