/*
 * Web service whose Work method runs a scheduled download pass and then an upload pass. When
 * DownloadRules says the download is due, one SRWebClient logs in, old price and supply-demand
 * rows may be purged, a zip for each customize id is fetched, unpacked and parsed into
 * Technological, and then supply-demand and price files are fetched day by day from the last
 * download date. The date that loop reaches is stored in DownloadRules and saved.
 * BatchUpTechnologicalInfo has its own interval in UpTechnologicalRules and posts up to two
 * pending KejiXX rows, marking each one that posts without error.
 */
namespace Down
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.Services;
	using System.IO;
	using Down.Entity;
	using System.Data.SqlClient;
    
    /// <summary>
    /// WorkService 的摘要说明。
    /// </summary>
    public class WorkService : System.Web.Services.WebService
    {

        public WorkService()
        {
            //CODEGEN: 该调用是 ASP.NET Web 服务设计器所必需的。
            InitializeComponent();

        }

        #region 组件设计器生成的代码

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
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        [WebMethod(EnableSession = true)]
        public void Work()
        {
          
            #region 自动下载信息
            //自动下载信息
            DownloadRules dr = DownloadRules.Instance;
            // The due moment is the date of LastDownloadTime plus DownloadSpan days, at
            // DownloadTime's time of day; e.g. last download on day D, span 1, time 06:00 makes
            // the block run on the first call after 06:00 on day D+1.
            if (dr.LastDownloadTime.AddDays(dr.DownloadSpan).Date+dr.DownloadTime.TimeOfDay < DateTime.Now)
            {
                #region 登录
                // The stored user name and password go to the login page through the same client
                // object that later downloads every file, so any state that client keeps after
                // login is reused.
                RequestData req = new RequestData();
                req.AddField("username", dr.UserName);
                req.AddField("password", dr.Password);
                SRWebClient wc = new SRWebClient();
                wc.Request("http://sdhy.agri.gov.cn/sdhy/member/inc/login.jsp", req);
                Technological tech = Technological.Instance;
                string url = "http://sdhy.agri.gov.cn/sdhy/member/dingzhi/download.jsp?action=down&id={0}&from=warm";
                string path = "xml/{0}.zip";
                try
                {
                    req.AddField("DownloadMode", dr.DownloadMode);
                }
                catch
                {
                    req.AddField("DownloadMode", "InsertThreeInOne");
                }
                Price price = Price.Instance;
                Down.Entity.SupplyAndDemand supplyAndDemand = Down.Entity.SupplyAndDemand.Instance;
                #endregion
                // In InsertGCMS mode the purges and the per-id zip downloads are skipped; the
                // daily market loop below still runs.
                if (dr.DownloadMode != "InsertGCMS")
                {
                    try
                    {
                        // PriceInfoHoldMonth is passed to the price purge; an exception here is
                        // dropped so the downloads still go ahead.
                        price.deleteOldPriceInfo(dr.PriceInfoHoldMonth);
                    }
                    catch
                    {
                    }
                    try
                    {

                        supplyAndDemand.deleteOldGongQiuInfo(dr.GongQiuInfoHoldMonth);
                    }
                    catch
                    {
                    }
                    // Each id in tech.Customize names one zip; any failure while fetching,
                    // extracting or parsing it ends work on that id, and the loop moves on to the
                    // next id.
                    foreach (string id in tech.Customize)
                    {
                        try
                        {
                            #region 下载信息
                            // The archive is saved as xml/<id>.zip under the application root,
                            // e.g. id 15 gives the mapped path of xml/15.zip.
                            string filename = Server.MapPath(string.Format(path, id));

                            wc.DownloadFile(string.Format(url, id), filename);
                            #endregion

                            #region 解压缩信息
                            // UnZip returns the extracted files' full paths joined by semicolons;
                            // an empty archive returns an empty string, which splits into one
                            // empty name that File.Exists rejects.
                            string xmlfile = ZipHelper.UnZip(filename);
                            string[] xmlnames = xmlfile.Split(";".ToCharArray());
                            foreach (string xmlname in xmlnames)
                            {
                                if (File.Exists(xmlname))
                                {
                                    #region 分析信息
                                    // The finally deletes the extracted file even when parsing
                                    // throws; the exception then reaches the per-id catch, so the
                                    // remaining files of that archive are not parsed.
                                    try
                                    {
                                        XmlManager.AnalyseXML(xmlname, tech);
                                    }
                                    finally
                                    {
                                        File.Delete(xmlname);
                                    }
                                    #endregion
                                }
                            }
                            if (File.Exists(filename))
                                File.Delete(filename);
                            #endregion
                        }
                        catch
                        {
                        }
                    }
                }
                #region 下载市场信息

                // Starts at the stored last download date and steps one day at a time until it
                // equals today's date, so today is never fetched; e.g. a stored date of D-3
                // fetches D-3, D-2 and D-1.
                DateTime newDTLast = dr.LastDownloadTime;
                for (; newDTLast.Date != DateTime.Now.Date; newDTLast = newDTLast.AddDays(1))
                {   
                    // The yyyyMMdd stamp names both the local copies and the remote files for that
                    // day.
                    string newTime= newDTLast.ToString("yyyyMMdd");
                    string filename_gongqiu = Server.MapPath(string.Format(@"xml/gongqiu_xml_{0}.xml", newTime));

                    string filename_price = Server.MapPath(string.Format(@"xml/price_xml_{0}.xml", newTime));

                    string url_gongqiu = @"http://sdhy.agri.gov.cn/sdhy/member/download/download.jsp?submit=download&filename=D:\sdhy\cmsdata\send\market\gongqiu_xml_{0}.xml";

                    string url_price = @"http://sdhy.agri.gov.cn/sdhy/member/download/download.jsp?submit=download&filename=D:\sdhy\cmsdata\send\price\price_xml_{0}.xml";
                    // A failure while downloading or parsing the supply-demand file breaks out of
                    // the loop, leaving newDTLast on that day so the next run starts again from
                    // it.
                    try
                    {
                        //供求信息
                        wc.DownloadFile(string.Format(url_gongqiu, newTime), filename_gongqiu);
                        if (File.Exists(filename_gongqiu))
                        {
                            try
                            {
                                XmlManager.AnalyseXML(filename_gongqiu, supplyAndDemand);
                            }
                            finally
                            {
                                File.Delete(filename_gongqiu);
                            }
                        }
                    }
                    catch { break; }

                    // A price failure also breaks out; because newDTLast still holds this day, the
                    // next run fetches this day's supply-demand file again as well.
                    try
                    {
                        //价格信息
                        wc.DownloadFile(string.Format(url_price, newTime), filename_price);
                        if (File.Exists(filename_price))
                        {
                            try
                            {
                                XmlManager.AnalyseXML(filename_price, price);
                            }
                            finally
                            {
                                File.Delete(filename_price);
                            }
                        }
                    }
                    catch 
                    { break; }
                }

                // Stores the day the loop stopped on: today's date when every day succeeded,
                // otherwise the first day that failed. This is written even in InsertGCMS mode.
                dr.LastDownloadTime = newDTLast.Date;
                
                
                dr.SaveToFile();
                #endregion
            }

            #endregion

            
            #region 自动上传信息
            // The upload pass runs on every call, whether or not the download block was due, and
            // it has its own interval check.
            BatchUpTechnologicalInfo();
            #endregion
        }
        /// <summary>
        /// 自动上传信息到3合1
        /// </summary>
        private void BatchUpTechnologicalInfo()
        {
            

            UpTechnologicalRules up = UpTechnologicalRules.Instance;
            // UploadSpan counts minutes; e.g. a span of 30 after an upload at 10:00 allows the
            // next pass at 10:30 or later.
            if (up.LastUpLoadTime.AddMinutes(up.UploadSpan) <= DateTime.Now)
            {
                ClassUpTechnological cft = new ClassUpTechnological();
                // LoginToThreeInOne supplies the client that posts every row in this pass.
                SRWebClient wc = cft.LoginToThreeInOne();

                // Takes at most two rows not yet marked uploaded whose ID is LocalMessage or
                // numeric, oldest Load_Date first, so each pass posts no more than two rows.
                string strSqlSelect = "SELECT TOP 2 * FROM [KejiXX] WHERE IsUpLoad != '1' AND ( ID = 'LocalMessage' OR isnumeric(ID) = 1 ) ORDER BY Load_Date";
                DataSet ds = SQLHelper.ExecuteDataSet(StringHelper.Datastring, CommandType.Text, strSqlSelect, 10, 0, null);
                DataTable dt = ds.Tables[0];
                foreach (DataRow tmprow in dt.Rows)
                {
                    try
                    {
                        RequestData req = new RequestData();
                        // Columns are read by position, so the table's column order must stay
                        // fixed: 0 is ID, 1 is Info_ID, 3 to 8 are the six kind names, and 2, 10,
                        // 12 and 13 fill the form fields.
                        string kind1 = tmprow[3].ToString();
                        string kind2 = tmprow[4].ToString();
                        string kind3 = tmprow[5].ToString();
                        string kind4 = tmprow[6].ToString();
                        string kind5 = tmprow[7].ToString();
                        string kind6 = tmprow[8].ToString();
                        // An empty third or fourth kind name falls back to 综合 before the lookup.
                        if (kind3 == string.Empty)
                            kind3 = "综合";
                        if (kind4 == string.Empty)
                            kind4 = "综合";
                        // Each GetKind call takes the previous level's result as its parent,
                        // starting from 0, so the six codes form one chain.
                        string kinda1 = cft.GetKind("0", kind1);
                        string kinda2 = cft.GetKind(kinda1, kind2);
                        string kinda3 = cft.GetKind(kinda2, kind3);
                        string kinda4 = cft.GetKind(kinda3, kind4);
                        string kinda5 = cft.GetKind(kinda4, kind5);
                        string kinda6 = cft.GetKind(kinda5, kind6);
                        req.AddField("kind1", kinda1);
                        req.AddField("kind2", kinda2);
                        req.AddField("kind3", kinda3);
                        req.AddField("kind4", kinda4);
                        req.AddField("kind5", kinda5);
                        req.AddField("kind6", kinda6);
                        req.AddField("wenti", tmprow[12].ToString());
                        req.AddField("daan", tmprow[13].ToString());
                        req.AddField("fanwei", tmprow[10].ToString());
                        req.AddField("su", "提交");
                        req.AddField("yuyin", tmprow[2].ToString());
                        wc.Request("http://sdhy.agri.gov.cn/sdhy/member/shangchuan/article_input.jsp", req);
                        // The row is marked uploaded only after the post returns without throwing,
                        // and it is matched by both Info_ID and ID.
                        string Sqlupdate = "UPDATE [KeJiXX] SET IsUpLoad = '1' WHERE Info_ID = @InfoID AND ID = @ID";
                        SQLHelper.ExecuteNonQuery(StringHelper.Datastring, CommandType.Text, Sqlupdate, new SqlParameter[] { new SqlParameter("@InfoID", tmprow[1]), new SqlParameter("@ID", tmprow[0]) });
                    }
                    catch
                    {
                        try
                        {
                            // On failure the row's Load_Date becomes now, which moves it behind
                            // the other pending rows in the Load_Date order so the next pass tries
                            // them first; an error in this update is ignored.
                            string Sqlupdate = "UPDATE [KeJiXX] SET Load_Date = @LoadDate WHERE Info_ID = @InfoID AND ID = @ID";
                            SQLHelper.ExecuteNonQuery(StringHelper.Datastring, CommandType.Text, Sqlupdate, new SqlParameter[] { new SqlParameter("@LoadDate", DateTime.Now), new SqlParameter("@InfoID", tmprow[1]), new SqlParameter("@ID", tmprow[0]) });
                        }
                        catch
                        { }
                    }
                }

                // The time is stamped even if some rows failed, so the next pass waits a full
                // UploadSpan.
                up.LastUpLoadTime = DateTime.Now;
                up.SaveToFile();
            }
        }
    }
}
