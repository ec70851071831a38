// Part of the SQL Server stand-in: one client connection, TDS 7.4 as Mono's SqlClient speaks it.
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

class TdsSession
{
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
	readonly TcpClient client;
	readonly NetworkStream stream;
	NpgsqlConnection pg;

	public TdsSession(TcpClient client)
	{
		this.client = client;
		stream = client.GetStream();
	}

	public void Run()
	{
		try
		{
			byte type;
			byte[] message;
			while ((message = Read(out type)) != null)
			{
				switch (type)
				{
					case 0x12: Send(PreLogin()); break;
					case 0x10:
						// Any login is accepted. The user, password and database in the login
						// message are never read, and each session opens the configured PostgreSQL
						// connection. SQL Server, unlike this, checks the credentials.
						pg = new NpgsqlConnection(Program.PgConnection);
						pg.Open();
						Send(LoginAck());
						break;
					case 0x01: Send(Execute(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)), new List<NpgsqlParameter>())); break;
					case 0x03: Send(Rpc(message)); break;
					// Every other message type gets an empty DONE, and an attention (0x06) gets
					// the attention-acknowledged bit. SQL Server would act on these requests, for
					// example transaction manager requests.
					default: Send(Done(type == 0x06 ? 0x0020 : 0, 0)); break;
				}
			}
		}
		catch (IOException) { }
		finally
		{
			pg?.Dispose();
			client.Close();
		}
	}

	// A whole message: packets until the one whose status has the end-of-message bit.
	byte[] Read(out byte type)
	{
		var body = new MemoryStream();
		byte[] header = new byte[8];
		type = 0;
		while (true)
		{
			if (!ReadExactly(header)) return null;
			type = header[0];
			byte[] part = new byte[((header[2] << 8) | header[3]) - 8];
			if (!ReadExactly(part)) return null;
			body.Write(part);
			if ((header[1] & 0x01) != 0) return body.ToArray();
		}
	}

	bool ReadExactly(byte[] buffer)
	{
		for (int got = 0, n; got < buffer.Length; got += n)
			if ((n = stream.Read(buffer, got, buffer.Length - got)) == 0) return false;
		return true;
	}

	void Send(byte[] data)
	{
		int offset = 0;
		byte id = 1;
		do
		{
			int length = Math.Min(4096 - 8, data.Length - offset);
			bool last = offset + length == data.Length;
			stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, id++, 0 });
			stream.Write(data, offset, length);
			offset += length;
		} while (offset < data.Length);
	}

	static int HeadersLength(byte[] message)
	{
		return BitConverter.ToInt32(message, 0);
	}

	static byte[] PreLogin()
	{
		return new byte[] {
			0x00, 0, 26, 0, 6, 0x01, 0, 32, 0, 1, 0x02, 0, 33, 0, 1, 0x03, 0, 34, 0, 0, 0x04, 0, 34, 0, 1, 0xFF,
			10, 0, 0, 0, 0, 0, 0x02, 0, 0 };
	}

	static byte[] LoginAck()
	{
		var w = new Writer();
		var ack = new Writer();
		ack.U8(1); ack.Bytes(new byte[] { 0x74, 0, 0, 0x04 }); ack.BVarChar("Down SQL Server stand-in"); ack.Bytes(new byte[] { 10, 0, 0, 0 });
		w.U8(0xAD); w.U16(ack.Length); w.Bytes(ack.ToArray());
		EnvChange(w, 1, "ThreeInOne", "master");
		EnvChange(w, 4, "4096", "4096");
		w.U8(0xE3); w.U16(8); w.U8(7); w.U8(5); w.Bytes(Collation); w.U8(0);
		w.Bytes(Done(0, 0));
		return w.ToArray();
	}

	static void EnvChange(Writer w, byte type, string now, string old)
	{
		w.U8(0xE3); w.U16(3 + 2 * (now.Length + old.Length)); w.U8(type); w.BVarChar(now); w.BVarChar(old);
	}

	// curCmd 0xC1 (SELECT) for a result set; the client counts affected rows only from other commands.
	static byte[] Done(int status, long count, int curCmd = 0)
	{
		var w = new Writer();
		w.U8(0xFD); w.U16(status); w.U16(curCmd); w.U64((ulong)count);
		return w.ToArray();
	}

	// sp_executesql: the statement, the declarations, then the parameters by name.
	byte[] Rpc(byte[] m)
	{
		var r = new Reader(m, HeadersLength(m));
		int nameLength = r.U16();
		// The procedure name or number is read and dropped. Every RPC is therefore run as
		// sp_executesql, whatever procedure the client named.
		if (nameLength == 0xFFFF) r.U16(); else r.Skip(2 * nameLength);
		r.U16();
		string sql = null;
		var parameters = new List<NpgsqlParameter>();
		for (int index = 0; !r.End; index++)
		{
			string name = r.Text(r.U8());
			r.U8();
			object value = r.Value(out NpgsqlDbType type);
			if (index == 0) sql = (string)value;
			else if (index > 1) parameters.Add(new NpgsqlParameter(name.TrimStart('@'), type) { Value = value ?? DBNull.Value });
		}
		return Execute(sql, parameters);
	}

	byte[] Execute(string sql, List<NpgsqlParameter> parameters)
	{
		var w = new Writer();
		try
		{
			using var cmd = new NpgsqlCommand(Translator.Translate(sql), pg);
			cmd.Parameters.AddRange(parameters.ToArray());
			using var reader = cmd.ExecuteReader();
			var sets = new List<(byte[] rows, long count)>();
			do
			{
				if (reader.FieldCount > 0)
					sets.Add(ResultSet(reader, sql));
			} while (reader.NextResult());
			if (sets.Count == 0)
				return Done(reader.RecordsAffected >= 0 ? 0x0010 : 0, Math.Max(0, reader.RecordsAffected));
			for (int i = 0; i < sets.Count; i++)
			{
				w.Bytes(sets[i].rows);
				w.Bytes(Done(0x0010 | (i < sets.Count - 1 ? 1 : 0), sets[i].count, 0xC1));
			}
		}
		catch (NpgsqlException e)
		{
			w = new Writer();
			var error = new Writer();
			// Every PostgreSQL error is sent as message 50000 with state 1 and severity 16,
			// carrying the PostgreSQL text. SQL Server would send its own number for that failure.
			error.I32(50000); error.U8(1); error.U8(16); error.U16(e.Message.Length); error.Bytes(Encoding.Unicode.GetBytes(e.Message));
			error.BVarChar("Down"); error.BVarChar(""); error.I32(1);
			w.U8(0xAA); w.U16(error.Length); w.Bytes(error.ToArray());
			w.Bytes(Done(0x0002, 0));
		}
		return w.ToArray();
	}

	enum Kind { Text, Int, Float, Time, Bit }

	static (byte[], long) ResultSet(NpgsqlDataReader reader, string sql)
	{
		var w = new Writer();
		int n = reader.FieldCount;
		var kinds = new Kind[n];
		w.U8(0x81); w.U16(n);
		for (int i = 0; i < n; i++)
		{
			Type t = reader.GetFieldType(i);
			kinds[i] = t == typeof(int) || t == typeof(long) || t == typeof(short) ? Kind.Int
				: t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? Kind.Float
				: t == typeof(DateTime) ? Kind.Time : t == typeof(bool) ? Kind.Bit : Kind.Text;
			w.U32(0); w.U16(0x0009);
			switch (kinds[i])
			{
				case Kind.Int: w.U8(0x26); w.U8(4); break;
				case Kind.Float: w.U8(0x6D); w.U8(8); break;
				case Kind.Time: w.U8(0x6F); w.U8(8); break;
				case Kind.Bit: w.U8(0x68); w.U8(1); break;
				default: w.U8(0xE7); w.U16(0xFFFF); w.Bytes(Collation); break;
			}
			w.BVarChar(ColumnName(reader.GetName(i), sql));
		}
		long count = 0;
		while (reader.Read())
		{
			count++;
			w.U8(0xD1);
			for (int i = 0; i < n; i++)
			{
				bool isNull = reader.IsDBNull(i);
				switch (kinds[i])
				{
					case Kind.Int: if (isNull) w.U8(0); else { w.U8(4); w.I32(Convert.ToInt32(reader.GetValue(i))); } break;
					case Kind.Float: if (isNull) w.U8(0); else { w.U8(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(reader.GetValue(i)))); } break;
					case Kind.Bit: if (isNull) w.U8(0); else { w.U8(1); w.U8(reader.GetBoolean(i) ? 1 : 0); } break;
					case Kind.Time:
						if (isNull) { w.U8(0); break; }
						DateTime d = reader.GetDateTime(i);
						w.U8(8); w.I32((d.Date - new DateTime(1900, 1, 1)).Days);
						w.U32((uint)Math.Min(25919999, Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond)));
						break;
					default:
						if (isNull) { w.U64(ulong.MaxValue); break; }
						byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture));
						w.U64((ulong)text.Length);
						if (text.Length > 0) { w.U32((uint)text.Length); w.Bytes(text); }
						w.U32(0);
						break;
				}
			}
		}
		return (w.ToArray(), count);
	}

	// PostgreSQL answers names in lower case: give back Database.sql's spelling, or the query's alias.
	static string ColumnName(string name, string sql)
	{
		if (Program.Spelling.TryGetValue(name, out string spelled)) return spelled;
		Match alias = Regex.Match(sql, @"\bAS\s+\[?(" + Regex.Escape(name) + @")\b", RegexOptions.IgnoreCase);
		return alias.Success ? alias.Groups[1].Value : name == "?column?" || name == "count" ? "" : name;
	}

	class Writer
	{
		readonly MemoryStream s = new MemoryStream();
		public int Length => (int)s.Length;
		public byte[] ToArray() => s.ToArray();
		public void Bytes(byte[] b) => s.Write(b);
		public void U8(int v) => s.WriteByte((byte)v);
		public void U16(int v) => Bytes(BitConverter.GetBytes((ushort)v));
		public void U32(uint v) => Bytes(BitConverter.GetBytes(v));
		public void I32(int v) => Bytes(BitConverter.GetBytes(v));
		public void U64(ulong v) => Bytes(BitConverter.GetBytes(v));
		public void BVarChar(string v) { U8(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
	}

	class Reader
	{
		readonly byte[] m;
		int p;
		public Reader(byte[] message, int at) { m = message; p = at; }
		public bool End => p >= m.Length;
		public void Skip(int n) => p += n;
		public int U8() => m[p++];
		public int U16() { p += 2; return BitConverter.ToUInt16(m, p - 2); }
		public string Text(int chars) { p += 2 * chars; return Encoding.Unicode.GetString(m, p - 2 * chars, 2 * chars); }

		byte[] Take(int n) { p += n; return m.AsSpan(p - n, n).ToArray(); }

		// One parameter value after its TYPE_INFO; null for NULL.
		public object Value(out NpgsqlDbType type)
		{
			int t = U8();
			type = NpgsqlDbType.Unknown;
			switch (t)
			{
				case 0xE7: case 0xEF: case 0xA7: case 0xAF:
				{
					int max = U16(); Skip(5);
					byte[] data;
					if (max == 0xFFFF)
					{
						ulong total = BitConverter.ToUInt64(Take(8));
						if (total == ulong.MaxValue) return null;
						var all = new MemoryStream();
						for (int chunk; (chunk = BitConverter.ToInt32(Take(4))) != 0;) all.Write(Take(chunk));
						data = all.ToArray();
					}
					else
					{
						int length = U16();
						if (length == 0xFFFF) return null;
						data = Take(length);
					}
					return t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.UTF8.GetString(data);
				}
				case 0x26:
				{
					U8(); int length = U8();
					type = length == 8 ? NpgsqlDbType.Bigint : NpgsqlDbType.Integer;
					byte[] d = Take(length);
					return length switch { 0 => null, 1 => d[0], 2 => BitConverter.ToInt16(d), 4 => BitConverter.ToInt32(d), _ => (object)BitConverter.ToInt64(d) };
				}
				case 0x6D:
				{
					U8(); int length = U8();
					type = NpgsqlDbType.Double;
					byte[] d = Take(length);
					return length == 0 ? null : length == 4 ? (double)BitConverter.ToSingle(d) : BitConverter.ToDouble(d);
				}
				case 0x68:
				{
					U8(); int length = U8();
					type = NpgsqlDbType.Boolean;
					return length == 0 ? null : Take(1)[0] != 0;
				}
				case 0x6F:
				{
					U8(); int length = U8();
					type = NpgsqlDbType.Timestamp;
					byte[] d = Take(length);
					if (length == 0) return null;
					if (length == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d)).AddMinutes(BitConverter.ToUInt16(d, 2));
					return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(d)).AddTicks((long)Math.Round(BitConverter.ToUInt32(d, 4) * (TimeSpan.TicksPerSecond / 300.0)));
				}
				case 0x6A: case 0x6C:
				{
					U8(); U8(); int scale = U8(); int length = U8();
					type = NpgsqlDbType.Numeric;
					if (length == 0) return null;
					byte[] d = Take(length);
					var magnitude = new System.Numerics.BigInteger(d.AsSpan(1), isUnsigned: true);
					decimal v = (decimal)magnitude / (decimal)Math.Pow(10, scale);
					return d[0] == 1 ? v : -v;
				}
				default:
					throw new NotSupportedException("TDS type 0x" + t.ToString("X2"));
			}
		}
	}
}
