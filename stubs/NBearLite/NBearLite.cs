// Stand-in for NBearLite, the outside ORM library that NSun's DBQuery is written against; no
// registry serves it. It holds only the members that DBQuery and the generated <Db>.cs table
// classes call. Each builds T-SQL for SQL Server and runs it with System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;

namespace NBearLite
{
	/// <summary>
	/// A generated table class: its QueryColumn properties are the table's columns.
	/// </summary>
	public interface IQueryTable
	{
		string ___GetTableName();
	}

	public enum DatabaseType
	{
		SqlClient,
		SqlClient9
	}

	/// <summary>
	/// A piece of SQL and the parameters it names.
	/// </summary>
	public class ExpressionClip
	{
		private static int count;
		internal string Sql;
		internal List<SqlParameter> Parameters = new List<SqlParameter>();

		internal ExpressionClip(string sql)
		{
			Sql = sql;
		}

		/// <summary>
		/// Adds a parameter of the given type holding the value (null as DBNull) and returns its
		/// name, which is unique, so that clips can be joined.
		/// </summary>
		internal string AddParameter(DbType type, object value)
		{
			SqlParameter p = new SqlParameter("@p" + Interlocked.Increment(ref count), value ?? DBNull.Value);
			p.DbType = type;
			Parameters.Add(p);
			return p.ParameterName;
		}
	}

	/// <summary>
	/// A column named "table.column" or "alias.column"; compared with a value it gives a condition.
	/// </summary>
	public class QueryColumn : ExpressionClip
	{
		private DbType type;
		internal string ColumnName;

		public QueryColumn(string name, DbType type) : base("[" + name.Replace(".", "].[") + "]")
		{
			this.type = type;
			ColumnName = "[" + name.Substring(name.LastIndexOf('.') + 1) + "]";
		}

		internal string AddParameter(ExpressionClip clip, object value)
		{
			return clip.AddParameter(type, value);
		}

		public static ExpressionClip operator ==(QueryColumn column, object value)
		{
			ExpressionClip clip = new ExpressionClip(column.Sql + " IS NULL");
			if (value != null)
			{
				clip.Sql = column.Sql + " = " + column.AddParameter(clip, value);
			}
			return clip;
		}

		public static ExpressionClip operator !=(QueryColumn column, object value)
		{
			ExpressionClip clip = new ExpressionClip(column.Sql + " IS NOT NULL");
			if (value != null)
			{
				clip.Sql = column.Sql + " <> " + column.AddParameter(clip, value);
			}
			return clip;
		}

		public ExpressionClip In(params object[] values)
		{
			ExpressionClip clip = new ExpressionClip(null);
			string[] names = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				names[i] = AddParameter(clip, values[i]);
			}
			clip.Sql = Sql + " IN (" + string.Join(", ", names) + ")";
			return clip;
		}
	}

	public class Database
	{
		private string connectionString;

		public Database(DatabaseType type, string connectionString)
		{
			this.connectionString = connectionString;
		}

		/// <summary>
		/// Takes the connection string of that name from the application's config.
		/// </summary>
		public Database(string connectionStringName)
			: this(DatabaseType.SqlClient, ConfigurationManager.ConnectionStrings[connectionStringName].ConnectionString)
		{
		}

		/// <summary>
		/// The config's last connection string, or null where there is none.
		/// </summary>
		public static Database Default
		{
			get
			{
				ConnectionStringSettingsCollection all = ConfigurationManager.ConnectionStrings;
				return all.Count == 0 ? null : new Database(DatabaseType.SqlClient, all[all.Count - 1].ConnectionString);
			}
		}

		public InsertSqlSection Insert(IQueryTable table)
		{
			return new InsertSqlSection(this, table);
		}

		public UpdateSqlSection Update(IQueryTable table)
		{
			return new UpdateSqlSection(this, table);
		}

		public DeleteSqlSection Delete(IQueryTable table)
		{
			return new DeleteSqlSection(this, table);
		}

		/// <summary>
		/// No columns selects every column.
		/// </summary>
		public SelectSqlSection Select(IQueryTable table, params ExpressionClip[] columns)
		{
			return new SelectSqlSection(this, table, columns);
		}

		public CustomSqlSection CustomSql(string sql)
		{
			return new CustomSqlSection(this, sql, CommandType.Text);
		}

		public StoredProcedureSection StoredProcedure(string name)
		{
			return new StoredProcedureSection(this, name);
		}

		/// <summary>
		/// Opens a connection of its own; the caller commits or rolls back.
		/// </summary>
		public DbTransaction BeginTransaction()
		{
			return Open().BeginTransaction();
		}

		internal SqlConnection Open()
		{
			SqlConnection conn = new SqlConnection(connectionString);
			conn.Open();
			return conn;
		}
	}

	/// <summary>
	/// What every section shares: its parameters, its transaction, and how it runs.
	/// </summary>
	public abstract class SqlSection
	{
		internal Database db;
		internal string table;
		internal DbTransaction tran;
		internal ExpressionClip where;
		internal List<SqlParameter> parameters = new List<SqlParameter>();
		internal CommandType commandType = CommandType.Text;

		internal SqlSection(Database db, IQueryTable table)
		{
			this.db = db;
			this.table = table == null ? null : "[" + table.___GetTableName() + "]";
		}

		internal abstract string ToSql();

		internal string WhereSql
		{
			get { return where == null ? "" : " WHERE " + where.Sql; }
		}

		internal void AddWhere(ExpressionClip condition)
		{
			where = where == null ? condition : new ExpressionClip(where.Sql + " AND " + condition.Sql);
			parameters.AddRange(condition.Parameters);
		}

		/// <summary>
		/// A command on the transaction's connection, or on a newly opened one.
		/// </summary>
		internal SqlCommand Command()
		{
			SqlCommand cmd = new SqlCommand(ToSql());
			cmd.CommandType = commandType;
			foreach (SqlParameter p in parameters)
			{
				cmd.Parameters.Add((SqlParameter)((ICloneable)p).Clone());
			}
			if (tran != null)
			{
				cmd.Connection = (SqlConnection)tran.Connection;
				cmd.Transaction = (SqlTransaction)tran;
			}
			else
			{
				cmd.Connection = db.Open();
			}
			return cmd;
		}

		/// <summary>
		/// Runs the command, then closes a connection that the section opened itself.
		/// </summary>
		internal R Run<R>(Func<SqlCommand, R> run)
		{
			SqlCommand cmd = Command();
			try
			{
				return run(cmd);
			}
			finally
			{
				if (tran == null)
				{
					cmd.Connection.Close();
				}
			}
		}

		internal int RunNonQuery()
		{
			return Run(delegate(SqlCommand cmd) { return cmd.ExecuteNonQuery(); });
		}

		internal object RunScalar()
		{
			return Run(delegate(SqlCommand cmd) { return cmd.ExecuteScalar(); });
		}

		internal DataSet RunDataSet()
		{
			return Run(delegate(SqlCommand cmd)
			{
				DataSet ds = new DataSet();
				new SqlDataAdapter(cmd).Fill(ds);
				return ds;
			});
		}
	}

	public class InsertSqlSection : SqlSection
	{
		private List<string> columns = new List<string>();
		private List<string> values = new List<string>();

		internal InsertSqlSection(Database db, IQueryTable table) : base(db, table)
		{
		}

		public InsertSqlSection AddColumn(QueryColumn column, object value)
		{
			ExpressionClip clip = new ExpressionClip(null);
			columns.Add(column.ColumnName);
			values.Add(column.AddParameter(clip, value));
			parameters.AddRange(clip.Parameters);
			return this;
		}

		public InsertSqlSection SetTransaction(DbTransaction tran)
		{
			this.tran = tran;
			return this;
		}

		internal override string ToSql()
		{
			return "INSERT INTO " + table + " (" + string.Join(", ", columns.ToArray()) + ") VALUES (" + string.Join(", ", values.ToArray()) + ")";
		}

		public int Execute()
		{
			return RunNonQuery();
		}

		/// <summary>
		/// Inserts and returns the identity that the insert made.
		/// </summary>
		public int ExecuteReturnAutoIncrementID(QueryColumn identity)
		{
			return Run(delegate(SqlCommand cmd)
			{
				cmd.CommandText += "; SELECT SCOPE_IDENTITY()";
				return Convert.ToInt32(cmd.ExecuteScalar());
			});
		}
	}

	public class UpdateSqlSection : SqlSection
	{
		private List<string> sets = new List<string>();

		internal UpdateSqlSection(Database db, IQueryTable table) : base(db, table)
		{
		}

		public UpdateSqlSection AddColumn(QueryColumn column, object value)
		{
			ExpressionClip clip = new ExpressionClip(null);
			sets.Add(column.ColumnName + " = " + column.AddParameter(clip, value));
			parameters.AddRange(clip.Parameters);
			return this;
		}

		public UpdateSqlSection Where(ExpressionClip condition)
		{
			AddWhere(condition);
			return this;
		}

		public UpdateSqlSection SetTransaction(DbTransaction tran)
		{
			this.tran = tran;
			return this;
		}

		internal override string ToSql()
		{
			return "UPDATE " + table + " SET " + string.Join(", ", sets.ToArray()) + WhereSql;
		}

		public int Execute()
		{
			return RunNonQuery();
		}
	}

	public class DeleteSqlSection : SqlSection
	{
		internal DeleteSqlSection(Database db, IQueryTable table) : base(db, table)
		{
		}

		public DeleteSqlSection Where(ExpressionClip condition)
		{
			AddWhere(condition);
			return this;
		}

		public DeleteSqlSection SetTransaction(DbTransaction tran)
		{
			this.tran = tran;
			return this;
		}

		internal override string ToSql()
		{
			return "DELETE FROM " + table + WhereSql;
		}

		public int Execute()
		{
			return RunNonQuery();
		}
	}

	public class SelectSqlSection : SqlSection
	{
		private string columns = "*";
		private int pageSize;
		private int pageNumber;
		private QueryColumn orderBy;

		internal SelectSqlSection(Database db, IQueryTable table, ExpressionClip[] columns) : base(db, table)
		{
			if (columns.Length > 0)
			{
				this.columns = string.Join(", ", Array.ConvertAll(columns, delegate(ExpressionClip c) { return c.Sql; }));
			}
		}

		public SelectSqlSection Where(ExpressionClip condition)
		{
			AddWhere(condition);
			return this;
		}

		/// <summary>
		/// Narrows this section to one page, page 1 first, ordered by the given column.
		/// </summary>
		public SelectSqlSection SetSelectRange(int pageSize, int pageNumber, QueryColumn orderBy)
		{
			this.pageSize = pageSize;
			this.pageNumber = pageNumber;
			this.orderBy = orderBy;
			return this;
		}

		internal override string ToSql()
		{
			if (pageSize <= 0)
			{
				return "SELECT " + columns + " FROM " + table + WhereSql;
			}
			string order = " ORDER BY " + orderBy.Sql;
			if (pageNumber <= 1)
			{
				return "SELECT TOP " + pageSize + " " + columns + " FROM " + table + WhereSql + order;
			}
			string skipped = orderBy.Sql + " NOT IN (SELECT TOP " + (pageSize * (pageNumber - 1)) + " " + orderBy.Sql + " FROM " + table + WhereSql + order + ")";
			return "SELECT TOP " + pageSize + " " + columns + " FROM " + table + (where == null ? " WHERE " : WhereSql + " AND ") + skipped + order;
		}

		public DataSet ToDataSet()
		{
			return RunDataSet();
		}
	}

	/// <summary>
	/// SQL text run as it is.
	/// </summary>
	public class CustomSqlSection : SqlSection
	{
		private string sql;

		internal CustomSqlSection(Database db, string sql, CommandType commandType) : base(db, null)
		{
			this.sql = sql;
			this.commandType = commandType;
		}

		public CustomSqlSection SetTransaction(DbTransaction tran)
		{
			this.tran = tran;
			return this;
		}

		internal override string ToSql()
		{
			return sql;
		}

		public DataSet ToDataSet()
		{
			return RunDataSet();
		}

		public object ToScalar()
		{
			return RunScalar();
		}

		/// <summary>
		/// Without a transaction the reader's connection closes with the reader.
		/// </summary>
		public IDataReader ToDataReader()
		{
			return Command().ExecuteReader(tran == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
		}

		public int ExecuteNonQuery()
		{
			return RunNonQuery();
		}
	}

	/// <summary>
	/// A stored procedure called by its name.
	/// </summary>
	public class StoredProcedureSection : CustomSqlSection
	{
		internal StoredProcedureSection(Database db, string name) : base(db, name, CommandType.StoredProcedure)
		{
		}

		public new StoredProcedureSection SetTransaction(DbTransaction tran)
		{
			base.SetTransaction(tran);
			return this;
		}
	}
}
