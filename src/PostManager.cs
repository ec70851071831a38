/*
 * Publishes a new content item into the CMS below an existing structure node. Post loads that
 * parent node and its content, copies template values from the parent's content, builds the XML
 * body with GetContent, inserts the content row, and then inserts a structure row pointing at it.
 * The new row's path and state can only be finished after that insert, and metadata and a static
 * page follow only when settings ask for them.
 */
using System;
using System.Collections;
using GCMS.Classes;
using GCMS.Classes.DataEntity;
using GYQM.Common;

namespace Down
{
	public class PostManager
	{
		public PostManager()
		{
		}

		public static void Post(Hashtable ha,int structID,string title,string keyword)
		{
			CMS_Struct struc=new CMS_Struct(structID);
			CMS_Content mlm = new CMS_Content(struc.fdContentID);
			CMS_Content cc = new CMS_Content();
			CMS_Struct cs= new CMS_Struct();
			SessionMgr sm=new SessionMgr();
			//1.内容插入
			cc.Append();
			cc.fdName = title;
			cc.fdKeyword = keyword;
			cc.fdNodeTypeID = mlm.fdNodeTypeID;
			cc.fdCategoryType = Tools.EnumToInt( CategoryType.Content );
			cc.fdCreater = 0;
			cc.fdCreateDate = DateTime.Now;
			cc.fdModifier = 0;
			cc.fdModifyDate = DateTime.Now;
			cc.fdPublicshDate = DateTime.Now;
			cc.fdShareType = mlm.fdShareType;
			cc.fdContent = GetContent(ha,mlm.fdNodeTypeID,title,keyword);//给插入内容
			cc.fdPoint = mlm.fdPoint;
			cc.fdSubType = Tools.EnumToInt( SubType.FileNo );

			// Update(true) returns the new content id, which the structure row below links to.
			int contentID = cc.Update(true);	//创建新的内容
			
			//2.结构树插入
			cs.Append();
			cs.fdContentID = contentID;
			cs.fdParentID = struc.fdID;
			cs.fdPath = struc.fdPath;
			cs.fdStepState = Tools.EnumToInt( StepState.Enable );
			cs.fdFlowID = struc.fdFlowID;
			cs.fdIsReference = false;
			int structNO = cs.Update(true);	//创建新的结构
			cs.LocateDB("id",structNO);
			// The path needs the id, which is known only after the insert: a parent path P and a
			// new id 42 give P + "42_".
			string s = cs.fdPath.ToString() + cs.fdID.ToString() + "_";	//修正路径
			cs.fdPath = s;
			cs.fdCanSearch = struc.fdCanSearch;
			cs.fdFromSite = 0;
			cs.fdNoFlow = struc.fdNoFlow;
			cs.fdIsTurns = false;
			cs.fdSourceSiteID = struc.fdSourceSiteID;
			cs.Update(true);
			ContentManager contentMgr=new ContentManager(structNO.ToString());

			// With a flow, the node is marked published and passed through its steps, starting
			// from the first step when the flow exists; without a flow it stays created.
			if(cs.fdFlowID!=0)
			{
				cs.LocateDB("id",structNO);
				cs.fdState = Tools.EnumToInt( ContentState.Published );
				cs.Update(true);
			
				if(contentMgr.IsFlowExist)
					contentMgr.SetFirstStep();
				contentMgr.Pass();
				
			}
			else
			{
				cs.LocateDB("id",structNO);
				cs.fdState = Tools.EnumToInt( ContentState.Created ); 
				cs.Update(true);
			}
			//3、元数据入库
			if( mlm.fdIsAdSearch )
				contentMgr.SaveMetaData(contentID,structNO);

			//4、生成静态页
			if( sm.IsStaticHtml )
				ContentManager.CreateHtml(cs.fdID,(int)StaticPageType.Normal,true,StaticPagePriority.Normal );
		}
		
		/// <summary>
		/// Each CMS_Field row for the node type becomes one custom element named by its
		/// ReferenceName: key x with value abc in ha gives &lt;x&gt;abc&lt;/x&gt;, and a missing
		/// key gives &lt;x&gt;&lt;/x&gt;.
		/// </summary>
		private static string GetContent(Hashtable ha,int nodeTypeID,string title,string keyword)
		{
			string strContent = string.Empty;
			CMS_Field field=new CMS_Field();
			field.FillFilter=string.Format("NodeTypeID = {0}",nodeTypeID);
			field.Fill();
			strContent += "<node><systemFields>";

			strContent += "<name>" + title + "</name>";
			strContent += "<creator>0</creator>";
			strContent += "<createDate>" + DateTime.Now + "</createDate>";
			strContent += "<modifier>0</modifier>";
			strContent += "<modifyDate>" + DateTime.Now + "</modifyDate>";
			strContent += "<keyword>" + keyword + "</keyword>";
			strContent += "<publisher>0</publisher>";
			strContent += "<publishDate>" + DateTime.Now + "</publishDate>";
			strContent += "<unpublisher></unpublisher>";

			strContent += "</systemFields>";

			strContent += "<customFields>";

			//将系统返回字段（表gcms_filed）的相关字段写入

			for(int i=0;i<field.Rows.Count;i++)
			{
				string fileInfo = field.Rows[i]["ReferenceName"].ToString();
				strContent +="<"+fileInfo+">";
				if(ha[fileInfo]!=null)
					strContent += ha[fileInfo].ToString();
				strContent +="</"+fileInfo+">";
			}
			strContent += "</customFields></node>";
			return CreateTool.ClearXML(strContent);
		}
	}
}
