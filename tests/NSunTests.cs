/*
 * Runs the DBQuery<OrdersInfo> API against the nsun database: saving, deleting, updating,
 * selecting, paging, custom SQL, stored procedures, transactions, connection choices and DataTable
 * conversion. xUnit builds a new instance for each test, so the constructor empties both tables
 * and every count asserted starts from zero. Add inserts a row and returns its identity, which
 * later steps use as the key for loads and deletes. Transactions come from GetDbTransaction and go
 * to the overloads that take a DbTransaction. Each test commits or rolls back before it asserts.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using NSun;
using Xunit;

namespace Tests
{
	/// <summary>
	/// NSun's jobs B1–B11 through DBQuery, against the SQL Server stand-in.
	/// </summary>
	[Collection("server")]
	public class NSunTests
	{
		/// <summary>
		/// Uses an explicit database type and connection string. B10 covers the default and named
		/// connections.
		/// </summary>
		private DBQuery<OrdersInfo> query = new DBQuery<OrdersInfo>(SunDBType.Sqlserver, Server.ConnectionString("nsun"));

		public NSunTests()
		{
			// Notes is emptied too, because B3 counts rows in it.
			query.CustomSqlToExecute("DELETE FROM orders; DELETE FROM notes");
		}

		/// <summary>
		/// A new OrdersInfo is not loaded, so SaveReturnIDEntity inserts it and returns the
		/// identity. B2 shows a loaded entity gives -1 instead.
		/// </summary>
		private int Add(string name, int qty)
		{
			OrdersInfo order = new OrdersInfo();
			order.name = name;
			order.qty = qty;
			return query.SaveReturnIDEntity(Nsun.orders, order);
		}

		[Fact]
		public void B1_SaveInsertsANewEntityThenUpdatesALoadedOneByItsKey()
		{
			OrdersInfo order = new OrdersInfo();
			order.name = "tea";
			order.qty = 1;
			Assert.Equal(1, query.Save(Nsun.orders, order));
			// An entity read from the database is marked persistent, so the next Save on it
			// updates by id instead of inserting.
			OrdersInfo loaded = query.CustomSqlToEntity("SELECT * FROM orders");
			// This row is added after the load, so the update that follows must leave a row it
			// never saw untouched.
			Add("other", 5);
			loaded.qty = 7;
			Assert.Equal(1, query.Save(Nsun.orders, loaded));
			Assert.Equal(7, query.SelectToEntity(Nsun.orders, loaded.id).qty);
			// Other still has qty 5, which shows the update's WHERE matched only the loaded row's
			// key.
			Assert.Equal(5, query.CustomSqlToScalar("SELECT qty FROM orders WHERE name = 'other'"));
			DbTransaction tran = query.GetDbTransaction();
			query.Save(Nsun.orders, new OrdersInfo(), tran);
			tran.Commit();
			// Three rows: tea (updated), other, and the blank entity inserted inside the committed
			// transaction.
			Assert.Equal(3, query.SelectCount(Nsun.orders));
		}

		[Fact]
		public void B2_SaveReturnIDEntityGivesTheNewIdentityAndMinusOneForALoadedEntity()
		{
			int first = Add("a", 1);
			DbTransaction tran = query.GetDbTransaction();
			int second = query.SaveReturnIDEntity(Nsun.orders, new OrdersInfo(), tran);
			tran.Commit();
			// Nothing else is inserted between the two saves, so identities are consecutive: a
			// first id of 7 gives 8.
			Assert.Equal(first + 1, second);
			OrdersInfo loaded = query.SelectToEntity(Nsun.orders, first);
			Assert.Equal("a", loaded.name);
			// The count that follows stays at 2, so the -1 also means nothing was inserted.
			Assert.Equal(-1, query.SaveReturnIDEntity(Nsun.orders, loaded));
			Assert.Equal(2, query.SelectCount(Nsun.orders));
		}

		[Fact]
		public void B3_DeleteByEntityKeyKeysAndSectionAndMinusOneWithoutAKeyColumn()
		{
			// Five rows, each removed below by a different form of Delete, so the count ends at
			// zero.
			int a = Add("a", 1), b = Add("b", 2), c = Add("c", 3), d = Add("d", 4), e = Add("e", 5);
			Assert.Equal(1, query.Delete(Nsun.orders, query.SelectToEntity(Nsun.orders, a)));
			// The cast passes the id as a single key object instead of an entity.
			Assert.Equal(1, query.Delete(Nsun.orders, (object)b));
			DbTransaction tran = query.GetDbTransaction();
			// Both keys go in one call, and the result is the number of rows removed.
			Assert.Equal(2, query.Delete(Nsun.orders, tran, c, d));
			tran.Commit();
			Assert.Equal(1, query.Delete(query.GetDeleteSqlSection(Nsun.orders).Where(Nsun.orders.name == "e")));
			Assert.Equal(0, query.SelectCount(Nsun.orders));
			// Notes has no key column, so neither an entity delete nor a key delete can build a
			// WHERE clause.
			DBQuery<NotesInfo> notes = new DBQuery<NotesInfo>(SunDBType.Sqlserver9, Server.ConnectionString("nsun"));
			NotesInfo note = new NotesInfo();
			notes.Save(Nsun.notes, note);
			Assert.Equal(-1, notes.Delete(Nsun.notes, note));
			Assert.Equal(-1, notes.Delete(Nsun.notes, (object)"x"));
			// The note is still there, so both -1 results removed nothing.
			Assert.Equal(1, notes.SelectCount(Nsun.notes));
		}

		[Fact]
		public void B4_UpdateThroughAnUpdateSqlSection()
		{
			Add("a", 1);
			Add("b", 2);
			Assert.Equal(1, query.Update(query.GetUpdateSqlSection(Nsun.orders).AddColumn(Nsun.orders.qty, 9).Where(Nsun.orders.name == "b")));
			Assert.Equal(9, query.CustomSqlToScalar("SELECT qty FROM orders WHERE name = 'b'"));
			// Row a keeps qty 1, which shows the update's WHERE held.
			Assert.Equal(1, query.CustomSqlToScalar("SELECT qty FROM orders WHERE name = 'a'"));
		}

		[Fact]
		public void B5_SelectAllOneByKeyThroughASectionAndTheCount()
		{
			Add("a", 1);
			int b = Add("b", 2);
			// Rows come back in insertion order.
			Assert.Equal(new[] { "a", "b" }, new List<OrdersInfo>(query.SelectToIList(Nsun.orders)).ConvertAll(o => o.name));
			Assert.Equal(2, query.SelectToDataTable(Nsun.orders).Rows.Count);
			OrdersInfo loaded = query.SelectToEntity(Nsun.orders, b);
			Assert.Equal(2, loaded.qty);
			Assert.True(loaded.GetisPersistence());
			Assert.Equal("a", query.SelectToEntity(query.GetSelectSqlSection(Nsun.orders).Where(Nsun.orders.qty == 1)).name);
			// Both rows have a name, so a test for a null name matches none.
			Assert.Empty(query.SelectToIList(query.GetSelectSqlSection(Nsun.orders).Where(Nsun.orders.name == null)));
			Assert.Equal(2, query.SelectCount(Nsun.orders));
		}

		[Fact]
		public void B6_PagingByTheKeyOrAGivenColumnWithTheTotal()
		{
			for (int i = 1; i <= 5; i++)
			{
				// Qty falls as the index rises (n1 has 9, n5 has 5), so ordering by qty reverses
				// insertion order.
				Add("n" + i, 10 - i);
			}
			int count;
			// Page size 2, page 2 gives rows 3 and 4. Count is the total, 5, whatever the page.
			DataTable page = query.SelectPageToDataTable(Nsun.orders, 2, 2, out count);
			Assert.Equal(5, count);
			Assert.Equal(new object[] { "n3", "n4" }, new[] { page.Rows[0]["name"], page.Rows[1]["name"] });
			// Page size 2, page 3 holds only the fifth row, n5.
			Assert.Equal("n5", query.SelectPageToList(Nsun.orders, 2, 3)[0].name);
			// Ordered by qty ascending, page 1 of size 2 gives qty 5 (n5) and then qty 6 (n4).
			IList<OrdersInfo> byQty = query.SelectPageToList(query.GetSelectSqlSection(Nsun.orders), 2, 1, Nsun.orders.qty, out count);
			Assert.Equal(new[] { "n5", "n4" }, new List<OrdersInfo>(byQty).ConvertAll(o => o.name));
			Assert.Equal(5, count);
		}

		[Fact]
		public void B7_CustomSqlAsTableListEntityScalarReaderAndExecute()
		{
			Add("a", 1);
			Assert.Equal(1, query.CustomSqlToDataTable(query.GetCustomSqlSection("SELECT * FROM orders")).Rows.Count);
			// Only the name column is selected, so only name is filled.
			Assert.Equal("a", query.CustomSqlToList("SELECT name FROM orders")[0].name);
			Assert.True(query.CustomSqlToEntity("SELECT * FROM orders").GetisPersistence());
			using (IDataReader reader = query.CustomSqlToDataReader("SELECT name FROM orders"))
			{
				Assert.True(reader.Read());
				Assert.Equal("a", reader.GetString(0));
			}
			// The result is the number of rows affected.
			Assert.Equal(1, query.CustomSqlToExecute("UPDATE orders SET qty = 3"));
			DbTransaction tran = query.GetDbTransaction();
			Assert.Equal(1, query.CustomSqlToExecute("UPDATE orders SET qty = 4", tran));
			tran.Commit();
			Assert.Equal(4, query.CustomSqlToScalar("SELECT qty FROM orders"));
		}

		[Fact]
		public void B8_StoredProceduresByNameAndBySection()
		{
			Add("a", 1);
			// Bump adds 1 to qty in every row. With one row it returns 1 and qty goes from 1 to 2.
			Assert.Equal(1, query.StoredProcedureToExecute(query.GetStoredProcedureSection("bump")));
			DbTransaction tran = query.GetDbTransaction();
			query.StoredProcedureToExecute("bump", tran);
			tran.Commit();
			// The second bump ran inside the committed transaction, so qty is now 3.
			Assert.Equal(3, query.StoredProcedureToEntity("all_orders").qty);
			Assert.Equal(1, query.StoredProcedureToDataTable("all_orders").Rows.Count);
			Assert.Equal("a", query.StoredProcedureToList(query.GetStoredProcedureSection("all_orders"))[0].name);
			Assert.NotNull(query.StoredProcedureToScalar("all_orders"));
			using (IDataReader reader = query.StoredProcedureToDataReader("all_orders"))
			{
				Assert.True(reader.Read());
			}
			// An unknown procedure name raises a SqlException from the provider.
			Assert.Throws<SqlException>(() => query.StoredProcedureToScalar("missing"));
		}

		[Fact]
		public void B9_WorkInsideATransactionShowsOnCommitAndVanishesOnRollback()
		{
			DbTransaction tran = query.GetDbTransaction();
			OrdersInfo order = new OrdersInfo();
			query.Save(Nsun.orders, order, tran);
			// This update has no WHERE and sets name on every row, but only inside the
			// transaction.
			query.Update(query.GetUpdateSqlSection(Nsun.orders).AddColumn(Nsun.orders.name, "x"), tran);
			tran.Rollback();
			// The rollback undid both the insert and the update.
			Assert.Equal(0, query.SelectCount(Nsun.orders));
			int id = Add("kept", 1);
			tran = query.GetDbTransaction();
			query.Delete(Nsun.orders, order, tran);
			// The kept row is removed by key in the second transaction. The count of 0 after the
			// commit shows the delete took effect.
			query.Delete(Nsun.orders, (object)id, tran);
			tran.Commit();
			Assert.Equal(0, query.SelectCount(Nsun.orders));
		}

		[Fact]
		public void B10_DefaultNamedAndTypedConnections()
		{
			Add("a", 1);
			// All three connections see the single row, so each reaches the nsun database.
			Assert.Equal(1, DBQuery<OrdersInfo>.Default.SelectCount(Nsun.orders));
			Assert.Equal(1, new DBQuery<OrdersInfo>("nsun").SelectCount(Nsun.orders));
			Assert.Equal(1, new DBQuery<OrdersInfo>(SunDBType.Sqlserver9, Server.ConnectionString("nsun")).SelectCount(Nsun.orders));
		}

		[Fact]
		public void B11_DataTableToListAndConvertToDataSet()
		{
			DataTable table = new DataTable();
			// The column names differ in case from the properties, and the asserts show they still
			// map to name and qty.
			table.Columns.Add("NAME", typeof(string));
			table.Columns.Add("Qty", typeof(int));
			// DBNull in the name column becomes a null string.
			table.Rows.Add(System.DBNull.Value, 3);
			OrdersInfo order = DataTableExtensions.DataTableToList<OrdersInfo>(table)[0];
			Assert.Null(order.name);
			Assert.Equal(3, order.qty);
			DataTable back = DataTableExtensions.ConvertToDataSet<OrdersInfo>(new List<OrdersInfo> { order });
			Assert.Equal(3, back.Rows[0]["qty"]);
			// The nullable int column keeps null as DBNull.Value in the table.
			DataTable nullable = DataTableExtensions.ConvertToDataSet(new List<KeyValuePair<string, int?>> { new KeyValuePair<string, int?>("a", null), new KeyValuePair<string, int?>("b", 2) });
			Assert.Equal(new object[] { System.DBNull.Value, 2 }, new[] { nullable.Rows[0]["Value"], nullable.Rows[1]["Value"] });
			// An empty list and a null list both give null, not an empty table.
			Assert.Null(DataTableExtensions.ConvertToDataSet<OrdersInfo>(new List<OrdersInfo>()));
			Assert.Null(DataTableExtensions.ConvertToDataSet<OrdersInfo>(null));
		}

		[Fact]
		public void BadSqlGivesASqlException()
		{
			// The table does not exist, so the provider's SqlException reaches the caller.
			Assert.Throws<SqlException>(() => query.CustomSqlToExecute("UPDATE nothing SET x = 1"));
		}
	}
}
