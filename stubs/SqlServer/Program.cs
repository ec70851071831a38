// Stand-in for SQL Server on 127.0.0.1:14330: speaks TDS to System.Data.SqlClient and runs each
// statement on PostgreSQL through Npgsql, one PostgreSQL connection per client connection. At start
// it makes the tables of src/Database.sql that are missing.
// Usage: SqlServer <Database.sql> [port] ; PostgreSQL from DOWN_PG (an Npgsql connection string).
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

static class Program
{
	public static string PgConnection = Environment.GetEnvironmentVariable("DOWN_PG") ?? "Host=127.0.0.1;Port=54329;Username=postgres;Database=postgres";
	// Column names as Database.sql spells them, by their lower-case form.
	public static readonly Dictionary<string, string> Spelling = new Dictionary<string, string>();

	static void Main(string[] args)
	{
		string schema = File.ReadAllText(args[0]);
		int port = args.Length > 1 ? int.Parse(args[1]) : 14330;
		foreach (Match m in Regex.Matches(schema, @"\[(\w+)\]"))
			Spelling.TryAdd(m.Groups[1].Value.ToLowerInvariant(), m.Groups[1].Value);
		MakeTables(schema);
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + port);
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			new Thread(() => new TdsSession(client).Run()) { IsBackground = true }.Start();
		}
	}

	// Runs each GO batch of Database.sql whose table is missing, and the INSERTs into tables made now.
	static void MakeTables(string schema)
	{
		using var pg = new NpgsqlConnection(PgConnection);
		pg.Open();
		new NpgsqlCommand(Translator.Functions, pg).ExecuteNonQuery();
		var made = new HashSet<string>();
		foreach (string batch in Regex.Split(schema, @"^\s*GO\s*$", RegexOptions.Multiline))
		{
			Match create = Regex.Match(batch, @"CREATE\s+TABLE\s+\[?(\w+)", RegexOptions.IgnoreCase);
			Match insert = Regex.Match(batch, @"INSERT\s+INTO\s+\[?(\w+)", RegexOptions.IgnoreCase);
			if (create.Success)
			{
				string table = create.Groups[1].Value.ToLowerInvariant();
				if (new NpgsqlCommand("SELECT to_regclass('\"" + table + "\"') IS NULL", pg).ExecuteScalar() is true)
				{
					new NpgsqlCommand(Translator.TranslateSchema(batch), pg).ExecuteNonQuery();
					made.Add(table);
				}
			}
			else if (insert.Success && made.Contains(insert.Groups[1].Value.ToLowerInvariant()))
				new NpgsqlCommand(Translator.TranslateSchema(batch), pg).ExecuteNonQuery();
		}
	}
}
