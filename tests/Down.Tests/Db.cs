using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace Down.Tests
{
	// The site's own connection string (Web.config's ThreeInOneDatabase), for storing test rows through SQLHelper.
	public static class Db
	{
		public static readonly string Connection = Read();

		static string Read()
		{
			var doc = new XmlDocument();
			doc.Load(System.IO.Path.Combine(Paths.Site, "Web.config"));
			return doc.SelectSingleNode("//appSettings/add[@key='ThreeInOneDatabase']/@value").Value;
		}

		public static int Run(string sql, params SqlParameter[] parameters)
		{
			return SQLHelper.ExecuteNonQuery(Connection, CommandType.Text, sql, parameters);
		}

		public static object Scalar(string sql, params SqlParameter[] parameters)
		{
			return SQLHelper.ExecuteScalar(Connection, CommandType.Text, sql, parameters);
		}
	}

	public static class Paths
	{
		public static readonly string Site = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../src"));
	}
}
