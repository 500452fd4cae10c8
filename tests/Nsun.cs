/*
 * Declares entity classes for the nsun database and NBearLite column classes for its tables.
 * OrdersInfo and NotesInfo hold row values for DBQuery. Orders_Columns and Notes_Columns give each
 * column as a QueryColumn for building conditions. The static fields of Nsun are the table
 * arguments the tests pass to every DBQuery call.
 */
using System;
using NSun;

namespace Tests
{
	// A caller's classes for the test database nsun, written as 生成实体 writes them.
	[Serializable]
	public class OrdersInfo : EntityAbstract
	{
		private int _id;
		private string _name;
		private int _qty;

		/// <summary>
		/// Marked as both the identity and the primary key. Saves and deletes by key use it.
		/// </summary>
		[UtilsAttribute(ColumnIdType.IDENTITY)]
		[IdEntityAttribute(IdEntityType.Primary)]
		public int id
		{
			set { _id = value; }
			get { return _id; }
		}

		public string name
		{
			set { _name = value; }
			get { return _name; }
		}

		public int qty
		{
			set { _qty = value; }
			get { return _qty; }
		}
	}

	/// <summary>
	/// Has no key attribute, so B3 expects -1 from both of its deletes.
	/// </summary>
	[Serializable]
	public class NotesInfo : EntityAbstract
	{
		private string _body;

		public string body
		{
			set { _body = value; }
			get { return _body; }
		}
	}

	public class Nsun
	{
		/// <summary>
		/// One static instance per table, shared by every test.
		/// </summary>
		public static @__Tests.Orders_Columns orders = new @__Tests.Orders_Columns();

		public static @__Tests.Notes_Columns notes = new @__Tests.Notes_Columns();
	}
}

namespace @__Tests
{
	public class Orders_Columns : NBearLite.IQueryTable
	{
		private const string ___TABLE_NAME = "orders";
		/// <summary>
		/// Each column name is qualified with its table, as in orders.id, with the DbType used for
		/// parameters.
		/// </summary>
		private static NBearLite.QueryColumn _id = new NBearLite.QueryColumn((___TABLE_NAME + ".id"), System.Data.DbType.Int32);
		private static NBearLite.QueryColumn _name = new NBearLite.QueryColumn((___TABLE_NAME + ".name"), System.Data.DbType.String);
		private static NBearLite.QueryColumn _qty = new NBearLite.QueryColumn((___TABLE_NAME + ".qty"), System.Data.DbType.Int32);

		public NBearLite.QueryColumn id
		{
			get { return _id; }
		}

		public NBearLite.QueryColumn name
		{
			get { return _name; }
		}

		public NBearLite.QueryColumn qty
		{
			get { return _qty; }
		}

		public string ___GetTableName()
		{
			return ___TABLE_NAME;
		}
	}

	public class Notes_Columns : NBearLite.IQueryTable
	{
		private static NBearLite.QueryColumn _body = new NBearLite.QueryColumn("notes.body", System.Data.DbType.String);

		public NBearLite.QueryColumn body
		{
			get { return _body; }
		}

		public string ___GetTableName()
		{
			return "notes";
		}
	}
}
