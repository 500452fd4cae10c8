using System;
using System.Collections;
using System.Collections.Generic;
using NBearLite;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Data.Common;

namespace NSun
{
	/// <summary>
	/// 功能：实体数据库操作
	/// </summary>
	/// <typeparam name="T">实体对象</typeparam>
	public sealed class DBQuery<T>
	{
		/// <summary>
		/// This shared instance is built from Database.Default when DBQuery&lt;T&gt; is first used,
		/// once for each T.
		/// </summary>
		public static DBQuery<T> Default = new DBQuery<T>(Database.Default);
		private DBQuery(Database defaultdb)
		{
			db = defaultdb;
		}
		public DBQuery(string connStringname)
		{
			db = new Database(connStringname);
		}
		/// <summary>
		/// Any type not listed falls through to SqlClient9.
		/// </summary>
		public DBQuery(SunDBType type, string connString)
		{
			switch (type)
			{
				case SunDBType.Sqlserver:
					db = new Database(DatabaseType.SqlClient, connString);				
					break;
				case SunDBType.Sqlserver9:
					db = new Database(DatabaseType.SqlClient9, connString);
					break;
				default:
					db = new Database(DatabaseType.SqlClient9, connString);
					break;
			}
		}
		/// <summary>
		/// Every query built by this instance runs against this one database.
		/// </summary>
		private Database db;
		/// <summary>
		/// 保存实体
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="tag">保存对象</param>
		/// <returns>影响行数</returns>
		public int Save(IQueryTable table, T tag)
		{
			// T must expose a public parameterless GetisPersistence returning bool, such as the
			// one on EntityAbstract. It is looked up by name, so a missing method fails at run
			// time.
			bool ispersistence = (bool)tag.GetType().GetMethod("GetisPersistence").Invoke(tag, null);

			// A new entity is inserted; one loaded through a *ToEntity method, which calls
			// Persistence, is updated instead.
			if (!ispersistence)
			{//INSERT SQL
				InsertSqlSection insertsql = db.Insert(table);
				return InsertQueryColumn(insertsql, table, tag);

			}
			else
			{//UPDATE SQL
				UpdateSqlSection updatesql = db.Update(table);
				return UpdateQueryColumn(updatesql, table, tag);
			}
		}

		/// <summary>
		/// 保存实体(事务)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="tag">保存对象</param>
		/// <param name="tran">事务</param>
		/// <returns>影响行数</returns>
		public int Save(IQueryTable table, T tag, DbTransaction tran)
		{
			bool ispersistence = (bool)tag.GetType().GetMethod("GetisPersistence").Invoke(tag, null);

			if (!ispersistence)
			{//INSERT SQL
				InsertSqlSection insertsql = db.Insert(table);
				// The transaction goes on before Execute so the statement joins it; committing or
				// rolling back is left to the caller.
				insertsql.SetTransaction(tran);
				return InsertQueryColumn(insertsql, table, tag);

			}
			else
			{//UPDATE SQL
				UpdateSqlSection updatesql = db.Update(table);
				updatesql.SetTransaction(tran);
				return UpdateQueryColumn(updatesql, table, tag);
			}
		}

		/// <summary>
		/// 功能：保存实体返回IDENTITY主键
		/// </summary>
		/// <param name="table"></param>
		/// <param name="tag"></param>
		/// <param name="tran">事务</param>
		/// <returns></returns>
		public int SaveReturnIDEntity(IQueryTable table, T tag, DbTransaction tran)
		{
			// Only new entities are inserted here; a persisted entity returns -1 and nothing is
			// run.
			bool ispersistence = (bool)tag.GetType().GetMethod("GetisPersistence").Invoke(tag, null);

			if (!ispersistence)
			{//INSERT SQL
				InsertSqlSection insertsql = db.Insert(table);
				insertsql.SetTransaction(tran);
				return InsertReturnIDEntityQueryColumn(insertsql, table, tag);

			}
			else
			{
				// -1 means no insert happened, not a key value.
				return -1;
			}
		}
		public int SaveReturnIDEntity(IQueryTable table, T tag)
		{
			bool ispersistence = (bool)tag.GetType().GetMethod("GetisPersistence").Invoke(tag, null);

			if (!ispersistence)
			{//INSERT SQL
				InsertSqlSection insertsql = db.Insert(table);
				return InsertReturnIDEntityQueryColumn(insertsql, table, tag);

			}
			else
			{
				// -1 means no insert happened, not a key value.
				return -1;
			}
		}

		/// <summary>
		/// 生成INSERT语句SQL列参数
		/// </summary>
		/// <param name="insertsql"></param>
		/// <param name="table"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		private int InsertQueryColumn(InsertSqlSection insertsql, IQueryTable table, T tag)
		{
			// Columns are paired by matching the table object's property names with the entity's
			// property names, ignoring case. A table property with no entity counterpart is not
			// written.
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = tag.GetType().GetProperties();
			Dictionary<string, QueryColumn> identity = GetIDEntityColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				// The auto-increment column is skipped so the database assigns its value.
				if (!identity.ContainsKey(ptab[i].Name.ToLower()))
				{
					for (int j = 0; j < pt.Length; j++)
					{
						if (ptab[i].Name.ToLower().Equals(pt[j].Name.ToLower()))
						{
							// The table property must hold a QueryColumn, or the cast throws.
							insertsql.AddColumn((QueryColumn)ptab[i].GetValue(table, null), pt[j].GetValue(tag, null));
						}
					}
				}
			}
			return insertsql.Execute();
		}

		/// <summary>
		/// 生成INSERT语句SQL列参数
		/// </summary>
		/// <param name="insertsql"></param>
		/// <param name="table"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		private int InsertReturnIDEntityQueryColumn(InsertSqlSection insertsql, IQueryTable table, T tag)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = tag.GetType().GetProperties();
			// GetIDEntityColumn returns at most one entry, so the last assignment to ResultColumn
			// below is the only one.
			Dictionary<string, QueryColumn> identity = GetIDEntityColumn(table);
			QueryColumn ResultColumn = null;
			for (int i = 0; i < ptab.Length; i++)
			{
				if (!identity.ContainsKey(ptab[i].Name.ToLower()))
				{
					for (int j = 0; j < pt.Length; j++)
					{
						if (ptab[i].Name.ToLower().Equals(pt[j].Name.ToLower()))
						{
							insertsql.AddColumn((QueryColumn)ptab[i].GetValue(table, null), pt[j].GetValue(tag, null));
						}
					}
				}
				else
				{
					// If no property carries UtilsAttribute, ResultColumn stays null when passed
					// to ExecuteReturnAutoIncrementID.
					ResultColumn = identity[ptab[i].Name.ToLower()];
				}
			}
			return insertsql.ExecuteReturnAutoIncrementID(ResultColumn);
		}

		/// <summary>
		/// 生成UPDATE语句SQL列参数
		/// </summary>
		/// <param name="updatesql"></param>
		/// <param name="table"></param>
		/// <param name="tag"></param>
		/// <returns></returns>
		private int UpdateQueryColumn(UpdateSqlSection updatesql, IQueryTable table, T tag)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = tag.GetType().GetProperties();
			// GetKeyColumn is empty when no entity property has IdEntityAttribute, and then no
			// WHERE condition is added.
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			Dictionary<string, QueryColumn> identity = GetIDEntityColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				for (int j = 0; j < pt.Length; j++)
				{
					if (ptab[i].Name.ToLower().Equals(pt[j].Name.ToLower()))
					{
						if (key.ContainsKey(ptab[i].Name.ToLower()))
						{
							// The key column, matched on the entity's current key value, becomes
							// the WHERE condition, so the row to update is picked by key.
							updatesql.Where((QueryColumn)ptab[i].GetValue(table, null) == pt[j].GetValue(tag, null));
						}
						// The key column is written back too unless it is also the auto-increment
						// column; every other matched column is written, nulls included.
						if (!identity.ContainsKey(ptab[i].Name.ToLower()))
						{
							updatesql.AddColumn((QueryColumn)ptab[i].GetValue(table, null), pt[j].GetValue(tag, null));
						}
					}
				}
			}
			return updatesql.Execute();
		}
		
		/// <summary>
		/// 保存UPDATE操作
		/// </summary>
		/// <param name="updatesql">UpdateSqlSection实体</param>
		/// <returns>影响行数</returns>
		public int Update(UpdateSqlSection updatesql)
		{
			return updatesql.Execute();
		}

		/// <summary>
		/// 保存UPDATE操作(事务)
		/// </summary>
		/// <param name="updatesql">UpdateSqlSection实体</param>
		/// <param name="tran">事务</param>
		/// <returns>影响行数</returns>
		public int Update(UpdateSqlSection updatesql, DbTransaction tran)
		{
			// SetTransaction has to come before Execute for the statement to run inside the
			// transaction.
			updatesql.SetTransaction(tran);
			return updatesql.Execute();
		}
		
		/// <summary>
		/// 功能：实体删除
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="tag">保存对象</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, T tag)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = tag.GetType().GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				// The first key column found decides the WHERE condition, and the method returns
				// straight after that delete.
				if (key.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{ 
							// The condition takes the key value from the entity, so that property
							// must already be set.
							deletesql.Where((QueryColumn)ptab[i].GetValue(table, null) == pt[j].GetValue(tag, null));
							return deletesql.Execute();
						}
					}
				}
			}
			// -1 means no key column was found and no delete was run.
			return -1;
		}

		/// <summary>
		/// 功能：实体删除(事务)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="tag">保存对象</param>
		/// <param name="tran">事务</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, T tag,DbTransaction tran)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = tag.GetType().GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			// The transaction goes on before Execute; the caller keeps ownership of it.
			deletesql.SetTransaction(tran);
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				if (key.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{
							deletesql.Where((QueryColumn)ptab[i].GetValue(table, null) == pt[j].GetValue(tag, null));
							return deletesql.Execute();
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 功能：实体删除(键)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="key">主键值</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, object key)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			Dictionary<string, QueryColumn> keys = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				if (keys.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{
							// The key value is compared as given, so its type must fit the key
							// column.
							deletesql.Where((QueryColumn)ptab[i].GetValue(table, null) == key);
							return deletesql.Execute();
						}
					}
				}
			}
			// -1 means no key column was found on both the table and T.
			return -1;
		}

		/// <summary>
		/// 功能：实体删除(键,事务)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="key">主键值</param>
		/// <param name="tran">事务</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, object key, DbTransaction tran)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			deletesql.SetTransaction(tran);
			Dictionary<string, QueryColumn> keys = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				if (keys.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{
							deletesql.Where((QueryColumn)ptab[i].GetValue(table, null) == key);
							return deletesql.Execute();
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 功能：实体多删除(主键数组)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="keys">主键数组</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, params object[] keys)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				if (key.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{
							// Every row whose key is in the array is deleted in one statement, so
							// the result can cover several rows.
							deletesql.Where(((QueryColumn)ptab[i].GetValue(table, null)).In(keys));
							return deletesql.Execute();
						}
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 功能：实体多删除(主键数组,事务)
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="tran">事务</param>
		/// <param name="keys">主键数组</param>
		/// <returns>影响行数</returns>
		public int Delete(IQueryTable table, DbTransaction tran, params object[] keys)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			DeleteSqlSection deletesql = db.Delete(table);
			deletesql.SetTransaction(tran);
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				if (key.ContainsKey(ptab[i].Name.ToLower()))
				{//主键
					for (int j = 0; j < pt.Length; j++)
					{
						if (pt[j].Name.ToLower() == ptab[i].Name.ToLower())
						{
							deletesql.Where(((QueryColumn)ptab[i].GetValue(table, null)).In(keys));
							return deletesql.Execute();
						}
					}
				}
			}
			// -1 means no key column was found; nothing was deleted.
			return -1;
		}

		/// <summary>
		/// 功能：DeleteSqlSection实体
		/// </summary>
		/// <param name="deletesql"></param>
		/// <returns></returns>
		public int Delete(DeleteSqlSection deletesql)
		{
			return deletesql.Execute();
		}

		/// <summary>
		/// DeleteSqlSection实体
		/// </summary>
		/// <param name="deletesql"></param>
		/// <param name="tran">事务</param>
		/// <returns></returns>
		public int Delete(DeleteSqlSection deletesql, DbTransaction tran)
		{
			deletesql.SetTransaction(tran);
			return deletesql.Execute();
		}
		/// <summary>
		/// 功能：单条自定义SQL语句控制
		/// </summary>
		/// <param name="sql">SQL语法支持@</param>
		/// <returns></returns>
		public CustomSqlSection GetCustomSqlSection(string sql)
		{
			return db.CustomSql(sql);
		}
		public DeleteSqlSection GetDeleteSqlSection(IQueryTable table)
		{
			return db.Delete(table);
		}
		/// <summary>
		/// 功能：返回数据库StoredProcedure存储过程实体
		/// </summary>
		/// <param name="spname"></param>
		/// <returns></returns>
		public StoredProcedureSection GetStoredProcedureSection(string spname)
		{
			return db.StoredProcedure(spname);
		}

        public SelectSqlSection GetSelectSqlSection(IQueryTable table)
        {
            // An empty ExpressionClip array selects every column of the table.
            return db.Select(table, new ExpressionClip[] { });
        }
		/// <summary>
		/// 功能：返回SQL操作实体
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public UpdateSqlSection GetUpdateSqlSection(IQueryTable table)
		{
			return db.Update(table);
		}

		/// <summary>
		/// 获取事务实体
		/// </summary>
		/// <returns></returns>
		public DbTransaction GetDbTransaction()
		{
			// The caller owns the returned transaction and must commit or roll back and dispose
			// it.
			return db.BeginTransaction(); 
		}
		#region CUSTOMSQLSECTION

		/// <summary>
		/// 功能：执行CustomSql类CustomSqlToDataSet方法
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>DataTable实体</returns>
		public DataTable CustomSqlToDataTable(CustomSqlSection customsql)
		{
			// Only the first result set is kept; any other result sets of the statement are
			// dropped.
			return customsql.ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：执行CustomSql类CustomSqlToDataSet方法
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>DataTable实体</returns>
		public DataTable CustomSqlToDataTable(string sqlstring)
		{
			return db.CustomSql(sqlstring).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：执行CustomSqlToList方法
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>IList列表实体</returns>
		public IList<T> CustomSqlToList(CustomSqlSection customsql)
		{
			// Rows become T by matching column names to property names, ignoring case, as
			// DataTableToList does.
			return DataTableExtensions.DataTableToList<T>(customsql.ToDataSet().Tables[0]);
			
		}

		/// <summary>
		/// 功能：执行CustomSqlToList方法
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>IList列表实体</returns>
		public IList<T> CustomSqlToList(string sqlstring)
		{
			return DataTableExtensions.DataTableToList<T>(db.CustomSql(sqlstring).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：执行CustomSqlToEntity方法
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>泛型T实体</returns>
		public T CustomSqlToEntity(CustomSqlSection customsql)
		{
			// An empty result throws ArgumentOutOfRangeException on [0]; with several rows only
			// the first is used.
			T t = DataTableExtensions.DataTableToList<T>(customsql.ToDataSet().Tables[0])[0];
			// Marked persisted so a later Save of this object runs an UPDATE and not an INSERT.
			t.GetType().GetMethod("Persistence").Invoke(t, null);
			return t;
		}

		/// <summary>
		/// 功能：执行CustomSqlToEntity方法
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>泛型T实体</returns>
		public T CustomSqlToEntity(string sqlstring)
		{
			T t = DataTableExtensions.DataTableToList<T>(db.CustomSql(sqlstring).ToDataSet().Tables[0])[0];
			t.GetType().GetMethod("Persistence").Invoke(t, null);
			return t;
		}

		/// <summary>
		/// 功能：执行CustomSqlToScalar方法返回第一行第一列
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>object实体</returns>
		public object CustomSqlToScalar(CustomSqlSection customsql)
		{
			// Gives the first column of the first row; what comes back for an empty result is
			// decided by ToScalar.
			return customsql.ToScalar();
		}

		/// <summary>
		/// 功能：执行CustomSqlToScalar方法返回第一行第一列
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>object实体</returns>
		public object CustomSqlToScalar(string sqlstring)
		{
			return db.CustomSql(sqlstring).ToScalar();
		}
		/// <summary>
		/// 功能：执行CustomSqlToDataReader方法
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>IDataReader实体</returns>
		public IDataReader CustomSqlToDataReader(CustomSqlSection customsql)
		{
			// The caller must close the reader, since the connection behind it stays in use until
			// then.
			return customsql.ToDataReader();
		}

		/// <summary>
		/// 功能：执行CustomSqlToDataReader方法
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>IDataReader实体</returns>
		public IDataReader CustomSqlToDataReader(string sqlstring)
		{
			return db.CustomSql(sqlstring).ToDataReader();
		}
		/// <summary>
		/// 功能：执行CustomSqlToExecute方法
		/// </summary>
		/// <param name="customsql">CustomSql实体</param>
		/// <returns>int(影响行数)</returns>
		public int CustomSqlToExecute(CustomSqlSection customsql)
		{
			return customsql.ExecuteNonQuery();
		}

		/// <summary>
		/// 功能：执行CustomSqlToExecute方法
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <returns>int(影响行数)</returns>
		public int CustomSqlToExecute(string sqlstring)
		{
			return db.CustomSql(sqlstring).ExecuteNonQuery();
		}

		/// <summary>
		/// 功能：执行CustomSqlToExecute方法 (支持事务)
		/// </summary>
		/// <param name="sqlstring">SQL语句</param>
		/// <param name="tran">事务</param>
		/// <returns>int(影响行数)</returns>
		public int CustomSqlToExecute(string sqlstring, DbTransaction tran)
		{
			// SetTransaction returns the section, so the statement runs inside the caller's
			// transaction.
			return db.CustomSql(sqlstring).SetTransaction(tran).ExecuteNonQuery();
		}

		#endregion

		#region STOREDPROCEDURESECTION

		/// <summary>
		/// 功能：执行StoredProcedureToExecute方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>int(影响行数)</returns>
		public int StoredProcedureToExecute(StoredProcedureSection stored)
		{
			return stored.ExecuteNonQuery();
		}

		/// <summary>
		/// 功能：执行StoredProcedureToExecute方法（支持事务） 
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <param name="tran">事务</param>
		/// <returns>int(影响行数)</returns>
		public int StoredProcedureToExecute(string spname, DbTransaction tran)
		{
			// The procedure runs inside tran; committing is left to the caller.
			return db.StoredProcedure(spname).SetTransaction(tran).ExecuteNonQuery();
		}


		/// <summary>
		/// 功能：执行StoredProcedureToDataSet方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>DataTable表实体</returns>
		public DataTable StoredProcedureToDataTable(StoredProcedureSection stored)
		{
			return stored.ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：执行StoredProcedureToDataSet方法
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <returns>DataTable表实体</returns>
		public DataTable StoredProcedureToDataTable(string spname)
		{
			return db.StoredProcedure(spname).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：执行StoredProcedureToList方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>IList列表实体</returns>
		public IList<T> StoredProcedureToList(StoredProcedureSection stored)
		{
			return DataTableExtensions.DataTableToList<T>(stored.ToDataSet().Tables[0]);

		}

		/// <summary>
		/// 功能：执行StoredProcedureToList方法
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <returns>IList列表实体</returns>
		public IList<T> StoredProcedureToList(string spname)
		{
			return DataTableExtensions.DataTableToList<T>(db.StoredProcedure(spname).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：执行StoredProcedureToEntity方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>泛型T实体</returns>
		public T StoredProcedureToEntity(StoredProcedureSection stored)
		{
			// Throws when the procedure gives no rows; extra rows are ignored.
			T t = DataTableExtensions.DataTableToList<T>(stored.ToDataSet().Tables[0])[0];
			// Marked persisted so a later Save updates rather than inserts.
			t.GetType().GetMethod("Persistence").Invoke(t, null);
			return t;
		}

		/// <summary>
		/// 功能：执行StoredProcedureToEntity方法
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <returns>泛型T实体</returns>
		public T StoredProcedureToEntity(string spname)
		{
			T t = DataTableExtensions.DataTableToList<T>(db.StoredProcedure(spname).ToDataSet().Tables[0])[0];
			t.GetType().GetMethod("Persistence").Invoke(t, null);
			return t;
		}

		/// <summary>
		/// 功能：执行StoredProcedureToScalar方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>object实体</returns>
		public object StoredProcedureToScalar(StoredProcedureSection stored)
		{
			return stored.ToScalar();
		}

		/// <summary>
		/// 功能：执行StoredProcedureToScalar方法
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <returns>object实体</returns>
		public object StoredProcedureToScalar(string spname)
		{
			return db.StoredProcedure(spname).ToScalar();
		}
		/// <summary>
		/// 功能：执行StoredProcedureToDataReader方法
		/// </summary>
		/// <param name="stored">StoredProcedureSection实体</param>
		/// <returns>IDataReader实体</returns>
		public IDataReader StoredProcedureToDataReader(StoredProcedureSection stored)
		{
			// The caller must close the returned reader.
			return stored.ToDataReader();
		}

		/// <summary>
		/// 功能：执行StoredProcedureToDataReader方法
		/// </summary>
		/// <param name="spname">StoreName存储过程名称</param>
		/// <returns>IDataReader实体</returns>
		public IDataReader StoredProcedureToDataReader(string spname)
		{
			return db.StoredProcedure(spname).ToDataReader();
		}

		#endregion

		#region SELECTSQLSECTION

		/// <summary>
		/// 功能：Select全部信息显示SelectSqlSection为泛型实体
		/// </summary>
		/// <param name="table">表实体</param>
		/// <returns>泛型实体</returns>
		public IList<T> SelectToIList(IQueryTable table)
		{
			DataTable dt = db.Select(table, new ExpressionClip[] { }).ToDataSet().Tables[0];
			return DataTableExtensions.DataTableToList<T>(dt);
		}

		/// <summary>
		/// 功能：SelectSqlSection实体转换为泛型实体
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <returns>泛型实体</returns>
		public IList<T> SelectToIList(SelectSqlSection selectsql)
		{
			DataTable dt = selectsql.ToDataSet().Tables[0];
			return DataTableExtensions.DataTableToList<T>(dt);
		}

		/// <summary>
		/// 功能：Select转换为泛型实体
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="key">表主键条件</param>
		/// <returns>泛型实体</returns>
		public T SelectToEntity(IQueryTable table, object key)
		{
			SelectSqlSection selectsql = db.Select(table, new ExpressionClip[] { });
			PropertyInfo[] ptab = table.GetType().GetProperties();
			Dictionary<string, QueryColumn> dickey = GetKeyColumn(table);
			for (int i = 0; i < ptab.Length; i++)
			{
				// Filters on the first key column found; a table with none gets no filter.
				if (dickey.ContainsKey(ptab[i].Name.ToLower()))
				{
					selectsql.Where((QueryColumn)ptab[i].GetValue(table, null) == key);
					break;
				}
			}

			IList<T> list = DataTableExtensions.DataTableToList<T>(selectsql.ToDataSet().Tables[0]);
			// A key with no matching row throws ArgumentOutOfRangeException.
			T entity = list[0];
			// Marked persisted so Save on the result updates that row.
			entity.GetType().GetMethod("Persistence").Invoke(entity, null);
			return entity;
		}

		/// <summary>
		/// 功能：SelectSqlSection实体转换为泛型实体
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <returns>泛型实体</returns>
		public T SelectToEntity(SelectSqlSection selectsql)
		{
			IList<T> list = DataTableExtensions.DataTableToList<T>(selectsql.ToDataSet().Tables[0]);
			// Only the first row is used; an empty result throws.
			T entity = list[0];
			entity.GetType().GetMethod("Persistence").Invoke(entity, null);
			return entity;
		}

		/// <summary>
		/// 功能：Select全部信息显示为DataTable实体
		/// </summary>
		/// <param name="table">表实体</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectToDataTable(IQueryTable table)
		{
			return db.Select(table, new ExpressionClip[] { }).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：SelectSqlSection显示设置为DataTable实体
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectToDataTable(SelectSqlSection selectsql)
		{
			return selectsql.ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：Select返回数据数
		/// </summary>
		/// <param name="table">表实体</param>
		/// <returns>int实体</returns>
		public int SelectCount(IQueryTable table)
		{
			// Loads every row into memory and counts them, so the cost grows with the size of the
			// table.
			return db.Select(table, new ExpressionClip[] { }).ToDataSet().Tables[0].Rows.Count;
		}

		/// <summary>
		/// 功能：SelectSqlSection返回数据数
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <returns>int实体</returns>
		public int SelectCount(SelectSqlSection selectsql)
		{
			return selectsql.ToDataSet().Tables[0].Rows.Count;
		}
		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectPageToDataTable(IQueryTable table, int pagesize, int pages)
		{
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			// Only the first key column drives paging; with none found, identity stays null.
			IEnumerator idkey = key.Values.GetEnumerator();
			QueryColumn identity = null;
			if (idkey.MoveNext())
			{
				identity = (QueryColumn)idkey.Current;
			}
			// pagesize and pages are passed straight to SetSelectRange; how they map to rows
			// depends on NBearLite.
			return db.Select(table, new ExpressionClip[] { }).SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="countpage">返回总记录数</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectPageToDataTable(IQueryTable table, int pagesize, int pages, out int countpage)
		{
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			IEnumerator idkey = key.Values.GetEnumerator();
			QueryColumn identity = null;
			if (idkey.MoveNext())
			{
				identity = (QueryColumn)idkey.Current;
			}
			// The total runs as its own full query before the paged one, so rows added in between
			// can make the two disagree.
			countpage = db.Select(table, new ExpressionClip[] { }).ToDataSet().Tables[0].Rows.Count;
			return db.Select(table, new ExpressionClip[] { }).SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="identity">分页标识列</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectPageToDataTable(SelectSqlSection selectsql, int pagesize, int pages, QueryColumn identity)
		{
			return selectsql.SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="identity">分页标识列</param>
		/// <param name="countpage">返回总记录数</param>
		/// <returns>DataTable表实体</returns>
		public DataTable SelectPageToDataTable(SelectSqlSection selectsql, int pagesize, int pages, QueryColumn identity, out int countpage)
		{
			// Counted on the same section before SetSelectRange changes it, so the count covers
			// every matching row.
			countpage = selectsql.ToDataSet().Tables[0].Rows.Count;
			// SetSelectRange changes selectsql itself, so reusing the section afterwards keeps the
			// range.
			return selectsql.SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0];
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <returns>IList列表实体</returns>
		public IList<T> SelectPageToList(IQueryTable table, int pagesize, int pages)
		{
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			IEnumerator idkey = key.Values.GetEnumerator();
			QueryColumn identity = null;
			if (idkey.MoveNext())
			{
				identity = (QueryColumn)idkey.Current;
			}

			return DataTableExtensions.DataTableToList<T>(db.Select(table, new ExpressionClip[] { }).SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="table">表实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="countpage">返回总记录数</param>
		/// <returns>IList列表实体</returns>
		public IList<T> SelectPageToList(IQueryTable table, int pagesize, int pages, out int countpage)
		{
			Dictionary<string, QueryColumn> key = GetKeyColumn(table);
			IEnumerator idkey = key.Values.GetEnumerator();
			QueryColumn identity = null;
			if (idkey.MoveNext())
			{
				identity = (QueryColumn)idkey.Current;
			}
			// Every row is loaded just to count it; a separate query then fetches the page.
			countpage = db.Select(table, new ExpressionClip[] { }).ToDataSet().Tables[0].Rows.Count;
			return DataTableExtensions.DataTableToList<T>(db.Select(table, new ExpressionClip[] { }).SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="identity">分页标识列</param>
		/// <returns>IList列表实体</returns>
		public IList<T> SelectPageToList(SelectSqlSection selectsql, int pagesize, int pages, QueryColumn identity)
		{
			return DataTableExtensions.DataTableToList<T>(selectsql.SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：SelectPage分页显示
		/// </summary>
		/// <param name="selectsql">SelectSqlSection实体</param>
		/// <param name="pagesize">每页显示数量</param>
		/// <param name="pages">分页数</param>
		/// <param name="identity">分页标识列</param>
		/// <param name="countpage">返回总记录数</param>
		/// <returns>IList列表实体</returns>
		public IList<T> SelectPageToList(SelectSqlSection selectsql, int pagesize, int pages, QueryColumn identity, out int countpage)
		{
			// Must run before SetSelectRange, which narrows the section to one page.
			countpage = selectsql.ToDataSet().Tables[0].Rows.Count;
			return DataTableExtensions.DataTableToList<T>(selectsql.SetSelectRange(pagesize, pages, identity).ToDataSet().Tables[0]);
		}

		/// <summary>
		/// 功能：根据表实体获取主键列
		/// </summary>
		/// <param name="table">表实体</param>
		/// <returns>
		/// Dictionary
		/// KEY为主键名称
		/// VALUE为QueryColumn列
		/// </returns>
		private Dictionary<string, QueryColumn> GetKeyColumn(IQueryTable table)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			for (int i = 0; i < ptab.Length; i++)
			{
				for (int j = 0; j < pt.Length; j++)
				{
					if (ptab[i].Name.ToLower() == pt[j].Name.ToLower())
					{
						// CustomAttributeData reads attribute metadata without creating the
						// attribute objects.
						IList<CustomAttributeData> arrpp = CustomAttributeData.GetCustomAttributes(pt[j]);

						foreach (CustomAttributeData dr in arrpp)
						{
							// Matches only IdEntityAttribute itself, not subclasses, because
							// DeclaringType is compared exactly.
							if (dr.Constructor.DeclaringType.Equals(typeof(IdEntityAttribute)))
							{
								Dictionary<string, QueryColumn> temp = new Dictionary<string, QueryColumn>();
								// Holds only the first key property found, in GetProperties order,
								// so composite keys are reduced to one column.
								temp.Add(ptab[i].Name.ToLower(), (QueryColumn)ptab[i].GetValue(table, null));
								return temp;
							}
						}
					}
				}
			}
			// Returns an empty dictionary when no key is marked, so the deletes find no key and
			// give -1.
			return new Dictionary<string, QueryColumn>();
		}

		/// <summary>
		/// 功能：根据表实体获取自动编号列
		/// </summary>
		/// <param name="table">表实体</param>
		/// <returns>
		/// Dictionary
		/// KEY为编号名称
		/// VALUE为QueryColumn列
		/// </returns>
		private Dictionary<string, QueryColumn> GetIDEntityColumn(IQueryTable table)
		{
			PropertyInfo[] ptab = table.GetType().GetProperties();
			PropertyInfo[] pt = typeof(T).GetProperties();
			for (int i = 0; i < ptab.Length; i++)
			{
				for (int j = 0; j < pt.Length; j++)
				{
					if (ptab[i].Name.ToLower() == pt[j].Name.ToLower())
					{
						IList<CustomAttributeData> arrpp = CustomAttributeData.GetCustomAttributes(pt[j]);

						foreach (CustomAttributeData dr in arrpp)
						{
							// Matches only UtilsAttribute exactly, whatever its ColumnIdType.
							if (dr.Constructor.DeclaringType.Equals(typeof(UtilsAttribute)))
							{
								Dictionary<string, QueryColumn> temp = new Dictionary<string, QueryColumn>();
								// Only the first auto-increment property is returned.
								temp.Add(ptab[i].Name.ToLower(), (QueryColumn)ptab[i].GetValue(table, null));
								return temp;
							}
						}
					}
				}
			}
			// Returns an empty dictionary here, as GetKeyColumn does, so ContainsKey is always safe
			// to call on the result.
			return new Dictionary<string, QueryColumn>();
		}

		#endregion

	}//DBQuery
}//Namespace
