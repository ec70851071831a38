// Stand-in for the host CMS (GCMS / GYQM.Common) that Down publishes into: a plain in-memory
// content model with the members PostManager calls. It keeps what it is given so that a caller can
// read it back; it is not the CMS.
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;

namespace GCMS.Classes
{
	public enum CategoryType { Category, Content }
	public enum SubType { FileNo, FileYes }
	public enum StepState { Disable, Enable }
	public enum ContentState { Created, Published }
	public enum StaticPageType { Normal }
	public enum StaticPagePriority { Normal }

	public class AppConfig
	{
		// The host's permission check for its signed-in user: here every action is allowed.
		public static void CheckSystemActionPremission(string action, string module)
		{
		}
	}

	public class CreateTool
	{
		// Drops the characters that XML 1.0 does not allow.
		public static string ClearXML(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
				if (c == '\t' || c == '\n' || c == '\r' || (c >= ' ' && c != '\uFFFE' && c != '\uFFFF'))
					sb.Append(c);
			return sb.ToString();
		}
	}

	public class Tools
	{
		public static int EnumToInt(Enum value)
		{
			return Convert.ToInt32(value);
		}
	}

	public class ContentManager
	{
		private GCMS.Classes.DataEntity.CMS_Struct structure;

		public ContentManager(string structID)
		{
			structure = new GCMS.Classes.DataEntity.CMS_Struct(int.Parse(structID));
		}

		public bool IsFlowExist
		{
			get { return structure.fdFlowID != 0; }
		}

		public void SetFirstStep()
		{
		}

		public void Pass()
		{
		}

		public void SaveMetaData(int contentID, int structID)
		{
		}

		public static void CreateHtml(int structID, int pageType, bool force, StaticPagePriority priority)
		{
		}
	}
}

namespace GCMS.Classes.DataEntity
{
	// A record kept by id in memory: Append starts a new one, Update stores it, LocateDB loads one.
	public abstract class CmsRecord<T> where T : CmsRecord<T>
	{
		private static readonly Dictionary<int, T> records = new Dictionary<int, T>();
		private static int lastID;
		public int fdID;

		public void Append()
		{
			fdID = 0;
		}

		public int Update(bool save)
		{
			lock (records)
			{
				if (fdID == 0)
					fdID = ++lastID;
				records[fdID] = (T)MemberwiseClone();
			}
			return fdID;
		}

		public void LocateDB(string field, int id)
		{
			T found;
			lock (records)
				records.TryGetValue(id, out found);
			if (found != null)
				foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
					f.SetValue(this, f.GetValue(found));
		}
	}

	public class CMS_Struct : CmsRecord<CMS_Struct>
	{
		public int fdContentID, fdParentID, fdStepState, fdFlowID, fdFromSite, fdSourceSiteID, fdState;
		public string fdPath = string.Empty;
		public bool fdIsReference, fdCanSearch, fdNoFlow, fdIsTurns;

		public CMS_Struct()
		{
		}

		public CMS_Struct(int id)
		{
			LocateDB("id", id);
		}
	}

	public class CMS_Content : CmsRecord<CMS_Content>
	{
		public string fdName, fdKeyword, fdContent;
		public int fdNodeTypeID, fdCategoryType, fdCreater, fdModifier, fdShareType, fdPoint, fdSubType;
		public DateTime fdCreateDate, fdModifyDate, fdPublicshDate;
		public bool fdIsAdSearch;

		public CMS_Content()
		{
		}

		public CMS_Content(int id)
		{
			LocateDB("id", id);
		}
	}

	// The host's field table (NodeTypeID, ReferenceName); Fill keeps the rows that match FillFilter.
	public class CMS_Field
	{
		public static readonly DataTable Table = new DataTable("gcms_field");
		public string FillFilter = string.Empty;
		private DataTable filled;

		static CMS_Field()
		{
			Table.Columns.Add("NodeTypeID", typeof(int));
			Table.Columns.Add("ReferenceName", typeof(string));
		}

		public void Fill()
		{
			filled = Table.Clone();
			foreach (DataRow row in Table.Select(FillFilter))
				filled.ImportRow(row);
		}

		public DataRowCollection Rows
		{
			get { return filled.Rows; }
		}
	}
}

namespace GYQM.Common
{
	public class SessionMgr
	{
		public bool IsStaticHtml
		{
			get { return false; }
		}
	}
}
