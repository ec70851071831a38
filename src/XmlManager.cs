/*
 * Two jobs share this class. For settings, a static XmlDocument holding ~/Download.config is
 * loaded on first use; the Get methods copy named sections into entity objects, and the Set
 * methods write entity values back into that document and save the whole file. For feeds,
 * AnalyseXML and AnalyseKejiXML read a gb2312 file, normalize the text, parse it, and turn each
 * record under the root into a Hashtable that goes to SaveNewsToDatabase or InsertKeji. InsertKeji
 * then inserts or updates a KejiXX row depending on the isnew flag and whether the Info_ID already
 * exists.
 */
namespace Down
{
	using System;
	using System.Xml;
	using System.Web;
	using Down.Entity;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Configuration;
	using System.Data;
	using System.Data.SqlClient;

	/// <summary>
	/// XmlManager 的摘要说明。
	/// </summary>
	public class XmlManager
	{
		/// <summary>
		/// Cached settings document shared by all requests in the application domain; Save writes
		/// this field, so it must be loaded through Doc first.
		/// </summary>
		static XmlDocument doc=null;
		private static XmlDocument Doc
		{
			get
			{
				if(doc==null)
				{
					doc=new XmlDocument();
					// Loaded once from the mapped configfile path. HttpContext.Current must exist
					// on the first access, and later edits to the file on disk are not seen until
					// the domain restarts.
					doc.Load(HttpContext.Current.Server.MapPath(configfile));
				}
				return doc;
			}
		}

		public static void GetValue(InfoTableBase itb)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			string typename=itb.GetType().ToString();
			foreach(XmlNode node in root.ChildNodes)
			{

				// A config element is matched to the entity by type name suffix:
				// Down.Entity.SupplyAndDemand ends with .SupplyAndDemand, so an element of that
				// name applies; every matching element is applied in turn.
				if(typename.EndsWith("."+node.Name))
				{
					// The StructID, Title and Keyword attributes must exist: a missing one makes
					// .Value throw, and a non-integer StructID makes int.Parse throw.
					itb.StructID=int.Parse(node.Attributes["StructID"].Value);
					itb.Title=node.Attributes["Title"].Value;
					itb.Keyword=node.Attributes["Keyword"].Value;
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						// Only item children count: the value attribute is the rule key and the
						// element text is its value.
						if(tmpnode.Name=="item")
							itb.SetRuleValue(tmpnode.Attributes["value"].Value,tmpnode.InnerText);
					}
				}
			}
		}

        public static void SetValue(InfoTableBase itb)
        {
            XmlDocument doc = Doc;
            XmlNode root = doc.DocumentElement;
            string typename = itb.GetType().ToString();
            foreach (XmlNode node in root.ChildNodes)
            {
                if (typename.EndsWith("." + node.Name))
                {
                    // RemoveAll clears both attributes and children, so the element is rebuilt
                    // entirely from itb: the three attributes plus one item per Rules entry.
                    node.RemoveAll();
                    XmlAttribute structid = doc.CreateAttribute("StructID");
                    structid.Value = itb.StructID.ToString();
                    node.Attributes.Append(structid);
                    XmlAttribute title = doc.CreateAttribute("Title");
                    title.Value = itb.Title;
                    node.Attributes.Append(title);
                    XmlAttribute keyword = doc.CreateAttribute("Keyword");
                    keyword.Value = itb.Keyword;
                    node.Attributes.Append(keyword);
                    foreach (DictionaryEntry de in itb.Rules)
                    {
                        XmlNode item = doc.CreateElement("item");
                        XmlAttribute value = doc.CreateAttribute("value");
                        value.Value = de.Key.ToString();
                        item.Attributes.Append(value);
                        item.InnerText = de.Value.ToString();
                        node.AppendChild(item);
                    }
                }
            }
            // Saves the whole document, including any other pending in-memory changes.
            Save();
        }

		public static void GetDownloadRules(Entity.DownloadRules dr)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="DownloadRules")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						// Child names are matched case-sensitively, including the spellings
						// DownLoadSpan and LastDownTime. Unknown children are ignored, and numbers
						// or dates that cannot be parsed throw.
						switch(tmpnode.Name)
						{
							case "DownLoadSpan":
								dr.DownloadSpan=int.Parse(tmpnode.InnerText.Trim());
								break;
							case "LastDownTime":
								dr.LastDownloadTime=DateTime.Parse(tmpnode.InnerText.Trim());
								break;
							case "UserName":
								dr.UserName=tmpnode.InnerText.Trim();
								break;
							case "Password":
								dr.Password=tmpnode.InnerText.Trim();
								break;
							case "DownloadTime":
								// Parsed as a full DateTime, but Work uses only its time of day.
								dr.DownloadTime=DateTime.Parse(tmpnode.InnerText.Trim());
								break;
							case "DownloadMode":
								dr.DownloadMode=tmpnode.InnerText.Trim();
								break;
							case "ConsultExcelFileName":
								dr.ConsultExcelFileName=tmpnode.InnerText.Trim();
								break;
							case "PriceInfoHoldMonth":
								dr.PriceInfoHoldMonth = int.Parse(tmpnode.InnerText.Trim());
								break;
							case "GongQiuInfoHoldMonth":
								dr.GongQiuInfoHoldMonth = int.Parse(tmpnode.InnerText.Trim());
								break;
						}
					}
				}
			}
		}

		public static void SetDownloadRules(DownloadRules dr)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="DownloadRules")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						// Only child elements that already exist are updated; DownloadMode and
						// ConsultExcelFileName are never written, so they keep their values from
						// the file.
						switch(tmpnode.Name)
						{
							case "DownLoadSpan":
								tmpnode.InnerText=dr.DownloadSpan.ToString();
								break;
							case "LastDownTime":
								// Only the date part is written.
								tmpnode.InnerText = dr.LastDownloadTime.Date.ToString();
								break;
							case "UserName":
								tmpnode.InnerText=dr.UserName;
								break;
							case "Password":
								tmpnode.InnerText=dr.Password;
								break;
							case "DownloadTime":
								// Stored as a time of day such as 06:00:00, which GetDownloadRules
								// parses back as today at that time.
								tmpnode.InnerText = dr.DownloadTime.TimeOfDay.ToString();
								break;
							case "PriceInfoHoldMonth":
								tmpnode.InnerText = dr.PriceInfoHoldMonth.ToString();
								break;
							case "GongQiuInfoHoldMonth":
								tmpnode.InnerText = dr.GongQiuInfoHoldMonth.ToString();
								break;
						}
					}
				}
			}
			Save();
		}
		public static void GetFtpRules(Entity.FtpRules dr)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="FtpRules")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						switch(tmpnode.Name)
						{
							case "DownLoadSpan":
								dr.DownloadSpan=int.Parse(tmpnode.InnerText.Trim());
								break;
							case "LastDownTime":
								dr.LastDownloadTime=DateTime.Parse(tmpnode.InnerText.Trim());
								break;
						}
					}
				}
			}
		}
		
		public static void SetFtpRules(Entity.FtpRules dr)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="FtpRules")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						switch(tmpnode.Name)
						{
							case "DownLoadSpan":
								tmpnode.InnerText=dr.DownloadSpan.ToString();
								break;
							case "LastDownTime":
								// Written in the default DateTime format and read back with
								// DateTime.Parse, so both depend on the same culture settings.
								tmpnode.InnerText=dr.LastDownloadTime.ToString();
								break;
						}
					}
				}
			}
			Save();
		}

        public static void GetUpTechnologicalRules(Entity.UpTechnologicalRules dr)
        {
            XmlDocument doc = Doc;
            XmlNode root = doc.DocumentElement;

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == "UpTechnologicalRules")
                {
                    for (XmlNode tmpnode = node.FirstChild; tmpnode != null; tmpnode = tmpnode.NextSibling)
                    {
                        switch (tmpnode.Name)
                        {
                            case "UpLoadSpan":
                                // The value is in minutes, because BatchUpTechnologicalInfo adds
                                // it with AddMinutes.
                                dr.UploadSpan = int.Parse(tmpnode.InnerText.Trim());
                                break;
                            case "LastUpLoadTime":
                                dr.LastUpLoadTime = DateTime.Parse(tmpnode.InnerText.Trim());
                                break;
                        }
                    }
                }
            }
        }

        public static void SetUpTechnologicalRules(Entity.UpTechnologicalRules dr)
        {
            XmlDocument doc = Doc;
            XmlNode root = doc.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == "UpTechnologicalRules")
                {
                    for (XmlNode tmpnode = node.FirstChild; tmpnode != null; tmpnode = tmpnode.NextSibling)
                    {
                        switch (tmpnode.Name)
                        {
                            case "UpLoadSpan":
                                tmpnode.InnerText = dr.UploadSpan.ToString();
                                break;
                            case "LastUpLoadTime":
                                tmpnode.InnerText = dr.LastUpLoadTime.ToString();
                                break;
                        }
                    }
                }
            }
            Save();
        }

		public static void GetCustomize(Technological tech)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="Technological")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						if(tmpnode.Name=="customize")
						{
							// Reads Technological > customize > item; the trimmed text of each
							// item is passed to AddCustomize in document order.
							for(XmlNode subnode=tmpnode.FirstChild;subnode!=null;subnode=subnode.NextSibling)
							{
								if(subnode.Name=="item")
									tech.AddCustomize(subnode.InnerText.Trim());
							}
						}
					}
				}
			}
		}

		public static void SetCustomize(Technological tech)
		{
			XmlDocument doc=Doc;
			XmlNode root=doc.DocumentElement;
			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.Name=="Technological")
				{
					for(XmlNode tmpnode=node.FirstChild;tmpnode!=null;tmpnode=tmpnode.NextSibling)
					{
						if(tmpnode.Name=="customize")
							node.RemoveChild(tmpnode);
					}
					// A new customize element is appended last and filled with one trimmed item
					// per entry of tech.Customize.
					XmlNode customize = doc.CreateElement("customize");
					node.AppendChild(customize);
					foreach(object item in tech.Customize)
					{
						XmlNode tmp = doc.CreateElement("item");
						tmp.InnerText = item.ToString().Trim();
						customize.AppendChild(tmp);
					}
					
				}
			}
			Save();
		}
		private static void Save()
		{
			// Writes the cached field directly; every caller reads Doc first, which makes sure it
			// is loaded.
			doc.Save(HttpContext.Current.Server.MapPath(configfile));
		}


		/// <summary>
		/// The path is relative to the application root and is resolved with Server.MapPath on both
		/// load and save.
		/// </summary>
		private static string configfile="~/Download.config";

		/// <summary>
		/// Handles files where each record under the root holds child elements; each child's name
		/// attribute is the field name and its trimmed inner XML is the value.
		/// </summary>
		public  static void AnalyseXML(string fileName,InfoTableBase itb,bool flag)
		{
			
				#region 分析
				// The file is decoded as gb2312 whatever its declaration says.
				StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("gb2312"));
				string xmlstring = sr.ReadToEnd();
				int strindex = xmlstring.IndexOf("<?");
				// Drops anything before the first <? so that the declaration comes first; with no
				// declaration, IndexOf gives -1, Math.Max turns it into 0 and nothing is removed.
				xmlstring = xmlstring.Remove(0, Math.Max(strindex, 0));
				// Everything is lower-cased, field names and values alike, so the keys that reach
				// the entities are lower case.
				xmlstring = xmlstring.ToLower();
				// Every gbk in the text, including a declared encoding, becomes gb2312; single
				// quotes then become double quotes and NUL characters become spaces.
				xmlstring = xmlstring.Replace("gbk", "gb2312");
				xmlstring = xmlstring.Replace("'", "\"");
				xmlstring = xmlstring.Replace("\0"," ");
				xmlstring = GCMS.Classes.CreateTool.ClearXML(xmlstring);
				XmlDocument doc = new XmlDocument();
				// A null XmlResolver keeps LoadXml from fetching external DTDs or entities.
				doc.XmlResolver = null;
				doc.LoadXml(xmlstring);
				XmlNode root = doc.DocumentElement;
				Hashtable hs = new Hashtable();
				foreach (XmlNode node in root.ChildNodes)
				{

					foreach (XmlNode subnode in node.ChildNodes)
					{
						// Hashtable.Add throws when a record repeats a field name, and that stops
						// the whole file.
						hs.Add(subnode.Attributes["name"].Value, subnode.InnerXml.Trim());
					}
					itb.SaveNewsToDatabase(hs);
					// One Hashtable is cleared and refilled for each record.
					hs.Clear();
				}
				#endregion
			
			sr.Close();
		}

		//分析
		public static void AnalyseXML(string fileName,InfoTableBase itb)
		{

			#region 分析
			StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("gb2312"));
			string xmlstring = sr.ReadToEnd();
			int strindex = xmlstring.IndexOf("<?");
			xmlstring = xmlstring.Remove(0, Math.Max(strindex, 0));
			xmlstring = xmlstring.ToLower();
			xmlstring = xmlstring.Replace("gbk", "gb2312");
			xmlstring = xmlstring.Replace("'", "\"");
			xmlstring = xmlstring.Replace("\0"," ");
			xmlstring = GCMS.Classes.CreateTool.ClearXML(xmlstring);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlstring);
			XmlNode root = doc.DocumentElement;
			Hashtable hs = new Hashtable();
			foreach (XmlNode node in root.ChildNodes)
			{
				// In the attribute form, each attribute of a record element becomes one entry,
				// e.g. <row title="a" price="2"/> yields title=a and price=2.
				foreach (XmlAttribute  attrib in node.Attributes)
				{
					hs.Add(attrib.Name, attrib.Value);
				}
				itb.SaveNewsToDatabase(hs);
				hs.Clear();
			}
			#endregion

			sr.Close();
		}

		/// <summary>
		/// Reads the child-element form like the three-argument AnalyseXML, but also picks info_id
		/// and isnew out of each record and writes the record through InsertKeji.
		/// </summary>
		public static void AnalyseKejiXML(string fileName)
		{

			StreamReader sr = new StreamReader(fileName, Encoding.GetEncoding("gb2312"));
			string xmlstring = sr.ReadToEnd();
            string infoID,isNew;
			int strindex = xmlstring.IndexOf("<?");
			xmlstring = xmlstring.Remove(0, Math.Max(strindex, 0));
			xmlstring = xmlstring.ToLower();
			xmlstring = xmlstring.Replace("gbk", "gb2312");
			xmlstring = xmlstring.Replace("'", "\"");
			xmlstring = GCMS.Classes.CreateTool.ClearXML(xmlstring);
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(xmlstring);
			XmlNode root = doc.DocumentElement;
			Hashtable hs = new Hashtable();
			foreach (XmlNode node in root.ChildNodes)
			{
                infoID = string.Empty;isNew=string.Empty;
                foreach (XmlNode subnode in node.ChildNodes)
                {
                    hs.Add(subnode.Attributes["name"].Value, subnode.InnerXml.Trim());
                    if (subnode.Attributes["name"].Value.ToLower() == "info_id")
                        infoID = subnode.InnerXml.Trim();
                    if (subnode.Attributes["name"].Value.ToLower() == "isnew")
                        isNew = subnode.InnerXml.Trim();
					
                }
				// bool.Parse accepts only true or false, ignoring case, so a record whose isnew is
				// missing or holds any other text throws here and is skipped; a record whose
				// insert or update fails is skipped the same way.
				try
				{
					InsertKeji(hs,infoID,bool.Parse(isNew));
				}
				catch{}
				hs.Clear();
			}
			sr.Close();

		}
        /// <summary>
        /// Inserts a new KejiXX row only when IsNew is true and no row has this Info_ID; otherwise
        /// it updates every row with that Info_ID, which changes nothing when no such row exists.
        /// </summary>
        private static void InsertKeji(Hashtable info, string infoID, bool IsNew) 
        {
            string strSqlExecute = SQLHelper.ExecuteScalar(datastring, CommandType.Text, "Select count(*) From KejiXX Where Info_ID=@InfoID", new SqlParameter[] { new SqlParameter("@InfoID", infoID) }).ToString();
            string field = string.Empty;
            string value = string.Empty;
            string cmd = string.Empty;
            ArrayList parameters = new ArrayList();
			if (IsNew && int.Parse(strSqlExecute) == 0)
			{
				foreach (DictionaryEntry de in info)
				{
                    if (de.Key.ToString().ToLower() != "isnew")
                    {
                        // Values go in as numbered parameters @p0, @p1 and so on, in Hashtable
                        // order; field names are bracketed, with any ] doubled.
                        string paramName = "@p" + parameters.Count.ToString();
                        field = field + string.Format("[{0}]", de.Key.ToString().Replace("]", "]]")) + ",";
                        value = value + paramName + ",";
                        parameters.Add(new SqlParameter(paramName, de.Value));
                    }
				}
                // The new ID is two timestamps followed by an eight-digit random suffix:
                // rd.Next(100000000) gives 0 to 99999999 and d8 pads it, e.g. 42 becomes 00000042,
                // for 14+12+8 = 34 digits.
                cmd = "INSERT INTO KejiXX ([ID]," + field.TrimEnd(",".ToCharArray()) + ") VALUES('" + DateTime.Now.ToString("yyyyMMddHHmmss") + DateTime.Now.ToString("yyyyMMddmmss") + rd.Next(100000000).ToString("d8") + "'," + value.TrimEnd(",".ToCharArray()) + ")";
                
			}
			else
			{
				foreach (DictionaryEntry de in info)
				{
					if (de.Key.ToString().ToLower() != "isnew")
					{
						string paramName = "@p" + parameters.Count.ToString();
						value = value + string.Format("[{0}]={1}", de.Key.ToString().Replace("]", "]]"), paramName) + ",";
						parameters.Add(new SqlParameter(paramName, de.Value));
					}
				}
                // Every field except isnew is set, info_id included, and the row is found by the
                // passed infoID.
                cmd = "UPDATE KejiXX SET " + value.TrimEnd(",".ToCharArray()) + " WHERE Info_ID=@InfoID";
                parameters.Add(new SqlParameter("@InfoID", infoID));
			}
            
            SQLHelper.ExecuteNonQuery(StringHelper.Datastring, CommandType.Text, cmd, (SqlParameter[])parameters.ToArray(typeof(SqlParameter)));
        }
        /// <summary>
        /// Read once when the type is initialized; a missing ThreeInOneDatabase key makes ToString
        /// throw, and the type then fails to initialize.
        /// </summary>
        protected static string datastring = System.Configuration.ConfigurationSettings.AppSettings["ThreeInOneDatabase"].ToString();
        static Random rd = new Random();
	}
}
