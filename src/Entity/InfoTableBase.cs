/*
 * Base for the info-table singletons. Each subclass gets a shared connection string, a rule
 * hashtable and title and keyword settings loaded by XmlManager.GetValue when it is constructed,
 * and must implement SaveNewsToDatabase to store one downloaded record.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace Down.Entity
{
	/// <summary>
	/// InfoTableBase 的摘要说明。
	/// </summary>
	[Serializable]
	public abstract class InfoTableBase
	{
		//此版本在程序运行时只读取一次
		protected static string datastring = System.Configuration.ConfigurationSettings.AppSettings["ThreeInOneDatabase"].ToString();
		private int structID = 0;
		/// <summary>
		/// Maps keys to rule strings; GetRuleValue turns a missing key or a null value into an
		/// empty string.
		/// </summary>
		private Hashtable rules = new Hashtable();

		private string title = string.Empty;
		private string keyword = string.Empty;
		
		protected InfoTableBase()
		{
			XmlManager.GetValue(this);
		}

		public int StructID
		{
			get{return structID;}
			set{structID = value;}
		}
		public Hashtable Rules
		{
			get{return rules;}
		}

		public string Title
		{
			get {return title;}
			set {title = value;}
		}

		public string Keyword
		{
			get{return keyword;}
			set{keyword = value;}
		}
		public string GetRuleValue(string key)
		{
			if(rules[key] == null)
				return string.Empty;
			else
				return rules[key].ToString();
		}
		public void SetRuleValue(string key,string rule)
		{
			rules[key] = rule;
		}

		public void RemoveAllRules()
		{
			rules.Clear();
		}
		public void DeleteRuleValue(string key)
		{
			rules.Remove(key);
		}
		public virtual void SaveToFile()
		{
			XmlManager.SetValue(this);
		}
		public abstract void SaveNewsToDatabase(Hashtable info);

		/// <summary>
		/// Null values become empty strings, so subclasses can pass hashtable values straight
		/// through without checking for null.
		/// </summary>
		protected static SqlParameter CreateParameter(string name, object value)
		{
			if(value == null)
				value = string.Empty;
			return new SqlParameter(name, value);
		}
	}
}
