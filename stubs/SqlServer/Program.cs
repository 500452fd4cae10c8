// Stand-in for Microsoft SQL Server, which can't be had here. It serves each <name>.db SQLite file
// in its data folder as the database <name>, speaking TDS 7.4 without encryption to
// System.Data.SqlClient, and hands the SQL to SQLite after rewriting the few T-SQL forms that the
// project sends. Any login is accepted: sign-in is not rebuilt.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
	static class Program
	{
		internal static string Data = "data";

		static void Main(string[] args)
		{
			int port = 1433;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
				else if (args[i] == "--data")
				{
					Data = args[i + 1];
				}
			}
			Directory.CreateDirectory(Data);
			foreach (IPAddress address in new[] { IPAddress.Loopback, IPAddress.IPv6Loopback })
			{
				TcpListener listener = new TcpListener(address, port);
				listener.Start();
				new Thread(() =>
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						new Thread(() => new Session(client.GetStream()).Run()) { IsBackground = true }.Start();
					}
				}).Start();
			}
			Console.WriteLine("Listening on localhost:" + port + ", serving " + Path.GetFullPath(Data));
		}
	}

	/// <summary>
	/// A result column as TDS describes it.
	/// </summary>
	class Column
	{
		public string Name;
		public byte Type;
		public byte Length;
		public byte Scale;
		public bool Identity;
		public bool Key;
		public bool Nullable;
		public string Table;
	}

	/// <summary>
	/// One client connection: its SQLite database and its open transaction.
	/// </summary>
	class Session
	{
		const byte INTN = 0x26, BITN = 0x68, FLTN = 0x6D, DECIMALN = 0x6A, NUMERICN = 0x6C, MONEYN = 0x6E,
			DATETIMN = 0x6F, DATEN = 0x28, GUIDN = 0x24, NVARCHAR = 0xE7, BIGVARBINARY = 0xA5;
		const ushort MORE = 0x1, ERROR = 0x2, COUNT = 0x10, ATTN = 0x20;
		static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
		static readonly string[] SystemDatabases = { "master", "model", "msdb", "tempdb" };
		static long transactions;

		Stream stream;
		int packetSize = 4096;
		SqliteConnection db;
		SqliteTransaction tran;
		byte[] descriptor = new byte[8];
		MemoryStream output = new MemoryStream();
		BinaryWriter w;

		public Session(Stream stream)
		{
			this.stream = stream;
			w = new BinaryWriter(output, Encoding.Unicode);
		}

		public void Run()
		{
			try
			{
				while (true)
				{
					byte type, status;
					byte[] message = ReadMessage(out type, out status);
					if (message == null)
					{
						break;
					}
					if ((status & 0x08) != 0 && tran != null)
					{
						tran.Rollback();
						tran = null;
					}
					BinaryReader r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
					switch (type)
					{
						case 0x12:
							PreLogin();
							break;
						case 0x10:
							if (!Login(message))
							{
								Send();
								return;
							}
							break;
						case 0x01:
							SkipHeaders(r);
							Execute(Encoding.Unicode.GetString(message, (int)r.BaseStream.Position, message.Length - (int)r.BaseStream.Position), new List<SqliteParameter>());
							break;
						case 0x03:
							SkipHeaders(r);
							Rpc(r);
							break;
						case 0x0E:
							SkipHeaders(r);
							TransactionRequest(r.ReadUInt16());
							break;
						case 0x06:
							Done(ATTN, 0, 0);
							break;
					}
					Send();
				}
			}
			catch (IOException)
			{
			}
			finally
			{
				db?.Dispose();
				stream.Dispose();
			}
		}

		byte[] ReadMessage(out byte type, out byte status)
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = status = 0;
			do
			{
				if (stream.ReadAtLeast(header, 8, false) < 8)
				{
					return null;
				}
				if (message.Length == 0)
				{
					type = header[0];
					status = header[1];
				}
				byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
				stream.ReadExactly(body);
				message.Write(body);
			}
			while ((header[1] & 0x01) == 0);
			return message.ToArray();
		}

		/// <summary>
		/// Sends what was written as tabular result packets of the agreed size.
		/// </summary>
		void Send()
		{
			w.Flush();
			byte[] all = output.ToArray();
			int offset = 0, id = 1;
			do
			{
				int length = Math.Min(packetSize - 8, all.Length - offset);
				byte last = (byte)(offset + length == all.Length ? 1 : 0);
				byte[] header = { 0x04, last, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)id++, 0 };
				stream.Write(header);
				stream.Write(all, offset, length);
				offset += length;
			}
			while (offset < all.Length);
			stream.Flush();
			output.SetLength(0);
		}

		static void SkipHeaders(BinaryReader r)
		{
			r.BaseStream.Position = r.ReadUInt32();
		}

		/// <summary>
		/// Answers with the server's version and that encryption is not supported.
		/// </summary>
		void PreLogin()
		{
			byte[] options = { 0x00, 0, 16, 0, 6, 0x01, 0, 22, 0, 1, 0x02, 0, 23, 0, 1, 0xFF };
			w.Write(options);
			w.Write(new byte[] { 11, 0, 0, 0, 0, 0, 0x02, 0x00 });
		}

		bool Login(byte[] login)
		{
			packetSize = Math.Clamp(BitConverter.ToInt32(login, 8), 512, 32767);
			string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), 2 * BitConverter.ToUInt16(login, 70));
			if (database == "")
			{
				database = "master";
			}
			string file = Directory.GetFiles(Program.Data, "*.db").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), database, StringComparison.OrdinalIgnoreCase));
			bool system = SystemDatabases.Contains(database, StringComparer.OrdinalIgnoreCase);
			if (file == null && !system)
			{
				Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
				Done(ERROR, 0, 0);
				return false;
			}
			// The system databases open as empty in-memory SQLite databases that vanish when the
			// session ends, unlike SQL Server, where master, model, msdb and tempdb persist and
			// hold the system catalog.
			db = new SqliteConnection("Data Source=" + (system ? ":memory:" : file));
			db.Open();
			// Here sysobjects lists only user tables as 'U' and stored procedures as 'P', and
			// sysdatabases lists only the system names and the .db files found at login, whereas
			// SQL Server's catalog lists every object and database.
			Sqlite("PRAGMA journal_mode=WAL; CREATE TABLE IF NOT EXISTS __procedures(name nvarchar(128) PRIMARY KEY COLLATE NOCASE, body ntext);"
				+ " CREATE TEMP TABLE sysdatabases(name nvarchar(128));"
				+ " CREATE TEMP VIEW sysobjects AS SELECT name, 'U' AS xtype FROM main.sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name <> '__procedures'"
				+ " UNION ALL SELECT name, 'P' FROM main.__procedures").ExecuteNonQuery();
			foreach (string name in SystemDatabases.Concat(Directory.GetFiles(Program.Data, "*.db").Select(Path.GetFileNameWithoutExtension)))
			{
				SqliteCommand insert = Sqlite("INSERT INTO sysdatabases VALUES (@name)");
				insert.Parameters.AddWithValue("@name", name);
				insert.ExecuteNonQuery();
			}
			EnvChange(1, database, "master");
			w.Write((byte)0xE3);
			w.Write((ushort)8);
			w.Write((byte)7);
			w.Write((byte)5);
			w.Write(Collation);
			w.Write((byte)0);
			EnvChange(4, packetSize.ToString(), packetSize.ToString());
			string program = "SqlServer stand-in";
			w.Write((byte)0xAD);
			w.Write((ushort)(10 + 2 * program.Length));
			w.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 });
			BVarChar(program);
			w.Write(new byte[] { 11, 0, 0, 0 });
			Done(0, 0, 0);
			return true;
		}

		SqliteCommand Sqlite(string sql)
		{
			SqliteCommand cmd = db.CreateCommand();
			cmd.CommandText = sql;
			cmd.Transaction = tran;
			return cmd;
		}

		/// <summary>
		/// Begin (5), commit (7) and rollback (8), each answered with its ENVCHANGE.
		/// </summary>
		void TransactionRequest(ushort request)
		{
			if (request == 5)
			{
				tran = db.BeginTransaction();
				descriptor = BitConverter.GetBytes(Interlocked.Increment(ref transactions));
				w.Write((byte)0xE3);
				w.Write((ushort)11);
				w.Write((byte)8);
				w.Write((byte)8);
				w.Write(descriptor);
				w.Write((byte)0);
			}
			else if (request == 7 || request == 8)
			{
				if (request == 7)
				{
					tran?.Commit();
				}
				else
				{
					tran?.Rollback();
				}
				tran = null;
				w.Write((byte)0xE3);
				w.Write((ushort)11);
				w.Write((byte)(request == 7 ? 9 : 10));
				w.Write((byte)0);
				w.Write((byte)8);
				w.Write(descriptor);
			}
			Done(0, 0, 0);
		}

		/// <summary>
		/// sp_executesql with its statement and typed parameters, or a stored procedure by name.
		/// </summary>
		void Rpc(BinaryReader r)
		{
			ushort length = r.ReadUInt16();
			// Of the procedure IDs that a client can send in place of a name, only 10
			// (sp_executesql) is known here; any other ID becomes an empty name and fails the
			// lookup with error 2812, whereas SQL Server runs that system procedure.
			string name = length == 0xFFFF ? (r.ReadUInt16() == 10 ? "sp_executesql" : "") : new string(r.ReadChars(length));
			r.ReadUInt16();
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			while (r.BaseStream.Position < r.BaseStream.Length)
			{
				string parameter = new string(r.ReadChars(r.ReadByte()));
				r.ReadByte();
				parameters.Add(new SqliteParameter(parameter, ReadValue(r) ?? DBNull.Value));
			}
			name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
			if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
			{
				Execute((string)parameters[0].Value, parameters.Skip(2).ToList());
				return;
			}
			SqliteCommand find = Sqlite("SELECT body FROM __procedures WHERE name = @name");
			find.Parameters.AddWithValue("@name", name);
			object body = find.ExecuteScalar();
			if (body == null)
			{
				Error(2812, 16, "Could not find stored procedure '" + name + "'.");
				Done(ERROR, 0, 0);
				return;
			}
			Execute((string)body, parameters);
		}

		/// <summary>
		/// Reads a parameter's TYPE_INFO and value, as SqlClient sends them.
		/// </summary>
		static object ReadValue(BinaryReader r)
		{
			byte type = r.ReadByte();
			switch (type)
			{
				case INTN:
				case BITN:
				case FLTN:
				case MONEYN:
				case DATETIMN:
				case GUIDN:
				{
					r.ReadByte();
					byte length = r.ReadByte();
					if (length == 0)
					{
						return null;
					}
					byte[] v = r.ReadBytes(length);
					switch (type)
					{
						case INTN:
							return length == 1 ? v[0] : length == 2 ? BitConverter.ToInt16(v) : length == 4 ? BitConverter.ToInt32(v) : BitConverter.ToInt64(v);
						case BITN:
							return v[0] != 0;
						case FLTN:
							return length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
						case MONEYN:
							return length == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
						case DATETIMN:
							return length == 4
								? Epoch1900.AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
								: Epoch1900.AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3));
						default:
							return new Guid(v);
					}
				}
				case DECIMALN:
				case NUMERICN:
				{
					r.ReadBytes(2);
					byte scale = r.ReadByte();
					byte length = r.ReadByte();
					if (length == 0)
					{
						return null;
					}
					byte sign = r.ReadByte();
					byte[] v = new byte[16];
					r.ReadBytes(length - 1).CopyTo(v, 0);
					return new decimal(BitConverter.ToInt32(v), BitConverter.ToInt32(v, 4), BitConverter.ToInt32(v, 8), sign == 0, scale);
				}
				case DATEN:
				{
					byte length = r.ReadByte();
					return length == 0 ? null : DateTime.MinValue.AddDays(r.ReadUInt16() | r.ReadByte() << 16);
				}
				case 0x63:
				case 0x23:
				case 0x22:
				{
					r.ReadInt32();
					if (type != 0x22)
					{
						r.ReadBytes(5);
					}
					int length = r.ReadInt32();
					return length < 0 ? null : Decode(type, r.ReadBytes(length));
				}
				default:
				{
					ushort max = r.ReadUInt16();
					if (type != BIGVARBINARY && type != 0xAD)
					{
						r.ReadBytes(5);
					}
					if (max != 0xFFFF)
					{
						ushort length = r.ReadUInt16();
						return length == 0xFFFF ? null : Decode(type, r.ReadBytes(length));
					}
					if (r.ReadUInt64() == ulong.MaxValue)
					{
						return null;
					}
					MemoryStream plp = new MemoryStream();
					for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
					{
						plp.Write(r.ReadBytes(chunk));
					}
					return Decode(type, plp.ToArray());
				}
			}
		}

		static object Decode(byte type, byte[] bytes)
		{
			switch (type)
			{
				case NVARCHAR:
				case 0xEF:
				case 0x63:
					return Encoding.Unicode.GetString(bytes);
				case 0xA7:
				case 0xAF:
				case 0x23:
					return Encoding.Latin1.GetString(bytes);
				default:
					return bytes;
			}
		}

		/// <summary>
		/// Rewrites the T-SQL forms that the project sends into SQLite's.
		/// </summary>
		static string Translate(string sql, out bool formatOnly, out bool browse)
		{
			formatOnly = Regex.IsMatch(sql, @"SET\s+FMTONLY\s+ON", RegexOptions.IgnoreCase);
			browse = Regex.IsMatch(sql, @"SET\s+NO_BROWSETABLE\s+ON", RegexOptions.IgnoreCase);
			sql = Regex.Replace(sql, @"SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?", "", RegexOptions.IgnoreCase);
			// Both forms become last_insert_rowid(), so @@IDENTITY returns the same value as
			// SCOPE_IDENTITY() here, whereas in SQL Server @@IDENTITY can also return an identity
			// that a trigger created.
			sql = Regex.Replace(sql, @"SCOPE_IDENTITY\(\)|@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
			// TOP n becomes LIMIT n at the end of its own SELECT: the closing parenthesis of a
			// subquery, the end of the statement, or the end of the text.
			MatchCollection tops = Regex.Matches(sql, @"\bTOP\s+\(?(\d+)\)?\s*", RegexOptions.IgnoreCase);
			for (int k = tops.Count - 1; k >= 0; k--)
			{
				Match top = tops[k];
				int end = top.Index + top.Length, depth = 0;
				for (; end < sql.Length; end++)
				{
					if (sql[end] == '(')
					{
						depth++;
					}
					else if ((sql[end] == ')' && depth-- == 0) || (sql[end] == ';' && depth == 0))
					{
						break;
					}
				}
				sql = sql.Insert(end, " LIMIT " + top.Groups[1].Value + " ").Remove(top.Index, top.Length);
			}
			return sql;
		}

		/// <summary>
		/// Runs a batch and answers each result set, then the rows the batch changed.
		/// </summary>
		void Execute(string sql, List<SqliteParameter> parameters)
		{
			bool formatOnly, browse;
			sql = Translate(sql, out formatOnly, out browse);
			Match create = Regex.Match(sql, @"^\s*CREATE\s+PROC(EDURE)?\s+\[?([^\s\]]+)\]?.*?\bAS\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (create.Success)
			{
				sql = "INSERT OR REPLACE INTO __procedures(name, body) VALUES (@name, @body)";
				parameters = new List<SqliteParameter> { new SqliteParameter("@name", create.Groups[2].Value), new SqliteParameter("@body", create.Groups[3].Value) };
			}
			long position = output.Position;
			try
			{
				SqliteCommand cmd = Sqlite(sql);
				cmd.Parameters.AddRange(parameters);
				using (SqliteDataReader reader = cmd.ExecuteReader())
				{
					do
					{
						if (reader.FieldCount > 0)
						{
							Result(reader, formatOnly, browse);
						}
					}
					while (reader.NextResult());
					int affected = reader.RecordsAffected;
					// A single DONE carrying the reader's RecordsAffected closes the whole batch,
					// where SQL Server sends a DONE for each statement.
					Done(affected >= 0 ? COUNT : (ushort)0, 0, Math.Max(affected, 0));
				}
			}
			catch (SqliteException e)
			{
				output.SetLength(position);
				// Every SQLite failure is reported as error 50000, severity 16, with SQLite's own
				// message, not with the number and text that SQL Server would give for that error.
				Error(50000, 16, e.Message);
				Done(ERROR, 0, 0);
			}
		}

		void Result(SqliteDataReader reader, bool formatOnly, bool browse)
		{
			DataTable schema = reader.GetSchemaTable();
			List<object[]> rows = new List<object[]>();
			while (reader.Read())
			{
				object[] row = new object[reader.FieldCount];
				reader.GetValues(row);
				rows.Add(row);
			}
			Column[] columns = new Column[reader.FieldCount];
			for (int i = 0; i < columns.Length; i++)
			{
				DataRow s = schema.Rows[i];
				object first = rows.Select(row => row[i]).FirstOrDefault(v => v != DBNull.Value);
				string declared = s["BaseColumnName"] is string ? ((string)s["DataTypeName"]).ToUpperInvariant() : first is long ? "BIGINT" : first is double ? "FLOAT" : first is byte[] ? "VARBINARY" : "NVARCHAR";
				columns[i] = Describe(declared, rows.Select(row => row[i]));
				columns[i].Name = reader.GetName(i);
				columns[i].Identity = s["IsAutoIncrement"] is true;
				columns[i].Key = s["IsKey"] is true;
				columns[i].Table = s["BaseTableName"] as string;
				// Nullability is inferred from the key and identity flags, not from the column's
				// declaration, so a NOT NULL column that is neither a key nor an identity is still
				// described as nullable, unlike in SQL Server.
				columns[i].Nullable = !columns[i].Key && !columns[i].Identity;
			}
			w.Write((byte)0x81);
			w.Write((ushort)columns.Length);
			foreach (Column c in columns)
			{
				w.Write(0u);
				w.Write((ushort)((c.Identity ? 0x10 : 0) | (c.Nullable ? 0x01 : 0)));
				w.Write(c.Type);
				if (c.Type == NVARCHAR || c.Type == BIGVARBINARY)
				{
					// Character and binary columns are always described as max types, whatever
					// length they were declared with, where SQL Server sends the declared length.
					w.Write((ushort)0xFFFF);
					if (c.Type == NVARCHAR)
					{
						w.Write(Collation);
					}
				}
				else if (c.Type != DATEN)
				{
					w.Write(c.Length);
					if (c.Type == DECIMALN)
					{
						// Precision is always sent as 38, where SQL Server sends the column's
						// declared precision.
						w.Write((byte)38);
						w.Write(c.Scale);
					}
				}
				BVarChar(c.Name);
			}
			if (browse)
			{
				Browse(columns);
			}
			if (formatOnly)
			{
				rows.Clear();
			}
			foreach (object[] row in rows)
			{
				w.Write((byte)0xD1);
				for (int i = 0; i < columns.Length; i++)
				{
					WriteValue(columns[i], row[i]);
				}
			}
			Done(MORE | COUNT, 0xC1, rows.Count);
		}

		/// <summary>
		/// The TDS type for a declared SQL type; a decimal takes the largest scale of its values.
		/// </summary>
		static Column Describe(string declared, IEnumerable<object> values)
		{
			Func<byte, byte, Column> type = (t, length) => new Column { Type = t, Length = length };
			if (declared.Contains("INT"))
			{
				return type(INTN, (byte)(declared.StartsWith("BIG") ? 8 : declared.StartsWith("SMALL") ? 2 : declared.StartsWith("TINY") ? 1 : 4));
			}
			if (declared.Contains("DEC") || declared.Contains("NUMERIC"))
			{
				Column c = type(DECIMALN, 17);
				c.Scale = values.Where(v => v != DBNull.Value).Select(v => (byte)(decimal.GetBits(ToDecimal(v))[3] >> 16)).DefaultIfEmpty().Max();
				return c;
			}
			if (declared.Contains("CHAR") || declared.Contains("TEXT"))
			{
				return type(NVARCHAR, 0);
			}
			switch (declared)
			{
				case "BIT":
					return type(BITN, 1);
				case "FLOAT":
				case "DOUBLE":
					return type(FLTN, 8);
				case "REAL":
					return type(FLTN, 4);
				case "MONEY":
				case "SMALLMONEY":
					return type(MONEYN, 8);
				case "DATETIME":
				case "SMALLDATETIME":
				case "DATETIME2":
					return type(DATETIMN, 8);
				case "DATE":
					return type(DATEN, 3);
				case "UNIQUEIDENTIFIER":
					return type(GUIDN, 16);
				case "BINARY":
				case "VARBINARY":
				case "IMAGE":
				case "BLOB":
					return type(BIGVARBINARY, 0);
			}
			return type(NVARCHAR, 0);
		}

		static decimal ToDecimal(object v)
		{
			return v is string ? decimal.Parse((string)v, NumberStyles.Float, CultureInfo.InvariantCulture) : Convert.ToDecimal(v, CultureInfo.InvariantCulture);
		}

		static DateTime ToDateTime(object v)
		{
			return v is string ? DateTime.Parse((string)v, CultureInfo.InvariantCulture) : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// TABNAME and COLINFO: the table each column comes from, and which are its key columns.
		/// </summary>
		void Browse(Column[] columns)
		{
			List<string> tables = columns.Select(c => c.Table).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToList();
			w.Write((byte)0xA4);
			w.Write((ushort)tables.Sum(t => 3 + 2 * t.Length));
			foreach (string t in tables)
			{
				w.Write((byte)1);
				w.Write((ushort)t.Length);
				w.Write(Encoding.Unicode.GetBytes(t));
			}
			w.Write((byte)0xA5);
			w.Write((ushort)(3 * columns.Length));
			for (int i = 0; i < columns.Length; i++)
			{
				int table = tables.IndexOf(columns[i].Table) + 1;
				w.Write((byte)(i + 1));
				w.Write((byte)table);
				w.Write((byte)((columns[i].Key ? 0x08 : 0) | (table == 0 ? 0x04 : 0)));
			}
		}

		void WriteValue(Column c, object v)
		{
			if (c.Type == NVARCHAR || c.Type == BIGVARBINARY)
			{
				if (v == DBNull.Value)
				{
					w.Write(ulong.MaxValue);
					return;
				}
				byte[] bytes = c.Type == NVARCHAR ? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture)) : v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
				w.Write((ulong)bytes.Length);
				if (bytes.Length > 0)
				{
					w.Write(bytes.Length);
					w.Write(bytes);
				}
				w.Write(0);
				return;
			}
			if (v == DBNull.Value)
			{
				w.Write((byte)0);
				return;
			}
			// A column that is not nullable takes the fixed-length type, with no length byte.
			if (c.Nullable || c.Type == DECIMALN || c.Type == DATEN || c.Type == GUIDN)
			{
				w.Write(c.Length);
			}
			switch (c.Type)
			{
				case INTN:
					long n = Convert.ToInt64(v, CultureInfo.InvariantCulture);
					w.Write(BitConverter.GetBytes(n), 0, c.Length);
					break;
				case BITN:
					w.Write((byte)(Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0 ? 1 : 0));
					break;
				case FLTN:
					if (c.Length == 4)
					{
						w.Write(Convert.ToSingle(v, CultureInfo.InvariantCulture));
					}
					else
					{
						w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture));
					}
					break;
				case DECIMALN:
					decimal d = ToDecimal(v);
					int[] bits = decimal.GetBits(decimal.Truncate(Math.Abs(d) * (decimal)Math.Pow(10, c.Scale)));
					w.Write((byte)(d < 0 ? 0 : 1));
					w.Write(bits[0]);
					w.Write(bits[1]);
					w.Write(bits[2]);
					w.Write(0);
					break;
				case MONEYN:
					long money = (long)(ToDecimal(v) * 10000);
					w.Write((int)(money >> 32));
					w.Write((int)money);
					break;
				case DATETIMN:
					DateTime t = ToDateTime(v);
					w.Write((t.Date - Epoch1900).Days);
					w.Write((int)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
					break;
				case DATEN:
					w.Write(BitConverter.GetBytes((ToDateTime(v).Date - DateTime.MinValue).Days), 0, 3);
					break;
				case GUIDN:
					w.Write((v is byte[] ? new Guid((byte[])v) : Guid.Parse(Convert.ToString(v))).ToByteArray());
					break;
			}
		}

		void EnvChange(byte type, string newValue, string oldValue)
		{
			w.Write((byte)0xE3);
			w.Write((ushort)(3 + 2 * (newValue.Length + oldValue.Length)));
			w.Write(type);
			BVarChar(newValue);
			BVarChar(oldValue);
		}

		void Error(int number, byte severity, string message)
		{
			string server = "localhost";
			w.Write((byte)0xAA);
			w.Write((ushort)(4 + 1 + 1 + 2 + 2 * message.Length + 1 + 2 * server.Length + 1 + 4));
			w.Write(number);
			w.Write((byte)1);
			w.Write(severity);
			w.Write((ushort)message.Length);
			w.Write(Encoding.Unicode.GetBytes(message));
			BVarChar(server);
			BVarChar("");
			w.Write(1);
		}

		void Done(ushort status, ushort command, long count)
		{
			w.Write((byte)0xFD);
			w.Write(status);
			w.Write(command);
			w.Write(count);
		}

		void BVarChar(string value)
		{
			w.Write((byte)value.Length);
			w.Write(Encoding.Unicode.GetBytes(value));
		}
	}
}
