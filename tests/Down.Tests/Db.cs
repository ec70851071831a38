/*
 * Gives the tests database access through the site's own connection string and SQLHelper. The
 * connection string is read once from the appSettings in the site's Web.config, which is found
 * under the folder that Paths.Site resolves. The helpers turn table names, column and value pairs
 * and where text into plain SQL commands.
 */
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
			// If the key is missing, SelectSingleNode returns null and reading Value throws.
			// Because this runs in a static initializer, the first use of Db fails with a
			// TypeInitializationException.
			return doc.SelectSingleNode("//appSettings/add[@key='ThreeInOneDatabase']/@value").Value;
		}

		public static int Run(string sql, params SqlParameter[] parameters)
		{
			return SQLHelper.ExecuteNonQuery(Connection, CommandType.Text, sql, parameters);
		}

		// INSERT INTO table from column, value pairs.
		public static void Insert(string table, params object[] pairs)
		{
			var names = new System.Collections.Generic.List<string>();
			var parameters = new System.Collections.Generic.List<SqlParameter>();
			// Pairs alternate between column name and value, and an odd count makes pairs[i + 1]
			// throw. For example, Insert("T", "A", 1, "B", 2) runs INSERT INTO [T] ([A],[B])
			// VALUES (@p0,@p2).
			for (int i = 0; i < pairs.Length; i += 2)
			{
				names.Add("[" + pairs[i] + "]");
				parameters.Add(new SqlParameter("@p" + i, pairs[i + 1]));
			}
			Run("INSERT INTO [" + table + "] (" + string.Join(",", names) + ") VALUES (" + string.Join(",", parameters.ConvertAll(p => p.ParameterName)) + ")", parameters.ToArray());
		}

		public static int Count(string table, string where)
		{
			// The where text is pasted into the SQL as it stands.
			return System.Convert.ToInt32(Scalar("SELECT count(*) FROM [" + table + "] WHERE " + where));
		}

		public static object Scalar(string sql, params SqlParameter[] parameters)
		{
			return SQLHelper.ExecuteScalar(Connection, CommandType.Text, sql, parameters);
		}
	}

	public static class Paths
	{
		/// <summary>
		/// Goes three folders up from the test output folder, then into src.
		/// </summary>
		public static readonly string Site = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "../../../src"));
	}
}
