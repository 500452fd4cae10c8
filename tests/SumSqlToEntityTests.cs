/*
 * Drives the SumSqlToEntity WinForms program without a user. It creates FrmMain, reads and sets
 * private controls through reflection, invokes private event handlers by name, and answers each
 * modal dialog from a queue polled by a timer. Each test works in its own folder under
 * Server.Data, which becomes the current directory. The folder holds a copy of the program's
 * config.xml rewritten to port 14330 and to a password that must be XML-decoded. The shop database
 * is created once for the class. C1 compiles the generated files and round-trips a row through
 * DBQuery with them.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.CSharp;
using SumSqlToEntity;
using Xunit;

namespace Tests
{
	/// <summary>
	/// SumSqlToEntity's jobs A1–A8 and C1: the forms made as the program makes them, their
	/// handlers run, against the SQL Server stand-in.
	/// </summary>
	[Collection("server")]
	public class SumSqlToEntityTests : IDisposable
	{
		/// <summary>
		/// Static, so it outlives the per-test instances. Running Database again would empty
		/// shop.db and rerun the batches.
		/// </summary>
		private static bool created;
		private string folder = Path.Combine(Server.Data, "program-" + Guid.NewGuid().ToString("N"));
		private FrmMain main = new FrmMain();

		public SumSqlToEntityTests()
		{
			if (!created)
			{
				// Covers an identity key, a string key, a two-column key, a table with no key, and
				// the reserved name group. A5 reads the one inserted row.
				Server.Database("shop", "CREATE TABLE orders(id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(50), qty int, price decimal(18,2), stock bigint);"
					+ " CREATE TABLE goods(code nvarchar(10) PRIMARY KEY, title nvarchar(50));"
					+ " CREATE TABLE lines(order_id int, line int, PRIMARY KEY(order_id, line)); CREATE TABLE notes(body ntext); CREATE TABLE [group](id int);"
					+ " INSERT INTO orders(name, qty) VALUES ('tea', 2)");
				created = true;
			}
			Directory.CreateDirectory(folder);
			// config.xml and the generated folder are used by relative path, so each test reads
			// and writes only its own copies.
			Environment.CurrentDirectory = folder;
			// The &amp; means the login must decode the password to s&a, which A1 checks.
			File.WriteAllText("config.xml", File.ReadAllText(Path.Combine(Server.Repo, "SumSqlToEntity/config.xml")).Replace(">localhost<", ">localhost,14330<").Replace("<pwd>sa<", "<pwd>s&amp;a<"));
		}

		public void Dispose()
		{
			main.Dispose();
		}

		private static T Get<T>(object form, string field)
		{
			// GetField returns null for a name that does not exist, so a wrong name fails here
			// with a NullReferenceException.
			return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void Call(object form, string handler)
		{
			// Handlers get a null sender, so the ones invoked this way must not use it.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}

		private static string Text(Form box)
		{
			return Get<string>(box, "msgbox_text");
		}

		/// <summary>
		/// Runs the action; each modal dialog it opens goes to the next handler, which closes it.
		/// </summary>
		private static void Dialogs(Action action, params Action<Form>[] handlers)
		{
			// Handlers are used in the order the dialogs appear.
			Queue<Action<Form>> queue = new Queue<Action<Form>>(handlers);
			List<Form> seen = new List<Form>();
			using (Timer timer = new Timer())
			{
				// A Windows Forms timer ticks on the UI thread, and a modal dialog's own message
				// loop keeps it ticking while action is blocked.
				timer.Interval = 50;
				timer.Tick += delegate
				{
					foreach (Form form in Application.OpenForms)
					{
						// One new visible modal form is handled per tick. Forms already handled
						// are skipped.
						if (form.Modal && form.Visible && !seen.Contains(form) && queue.Count > 0)
						{
							seen.Add(form);
							// Posted, so that a dialog that the handler opens gets the next tick.
							form.BeginInvoke(queue.Dequeue(), form);
							return;
						}
					}
				};
				timer.Start();
				action();
			}
			// A dialog that never appeared leaves its handler queued and fails the test.
			Assert.Empty(queue);
		}

		private static void LogIn(Form login)
		{
			Get<Button>(login, "btnOk").PerformClick();
		}

		private TreeNode Start()
		{
			Dialogs(main.Show, LogIn);
			return Get<TreeView>(main, "treeLeft").Nodes[0];
		}

		private TreeNode Table(string database, string table)
		{
			// Tree nodes are keyed as database_ plus the name and datatable_ plus the table.
			TreeNode node = Start().Nodes["database_" + database];
			// The tables are listed only when the node expands.
			node.Expand();
			TreeNode found = node.Nodes["datatable_" + table];
			Get<TreeView>(main, "treeLeft").SelectedNode = found;
			return found;
		}

		[Fact]
		public void A1_StartShowsTheLoginFilledFromConfig()
		{
			string[] login = null;
			Dialogs(main.Show, delegate(Form form)
			{
				login = new[] { form.Text, Get<TextBox>(form, "txtServer").Text, Get<TextBox>(form, "txtUid").Text, Get<TextBox>(form, "txtPwd").Text };
				form.Close();
			});
			// The server, user and password come from config.xml, with the port and the decoded
			// ampersand.
			Assert.Equal(new[] { "登录服务器", "localhost,14330", "sa", "s&a" }, login);
			Assert.Equal("out", Get<TextBox>(main, "txtPath").Text);
			Assert.Equal("Model", Get<TextBox>(main, "txtNamespace").Text);
		}

		[Fact]
		public void A2_LogInListsTheUserDatabasesAndSavesTheLogin()
		{
			Dialogs(main.Show, delegate(Form form)
			{
				// A user name with & and < checks that config.xml is saved with escaping and reads
				// back unchanged.
				Get<TextBox>(form, "txtUid").Text = "t&<r";
				LogIn(form);
			});
			TreeNode server = Get<TreeView>(main, "treeLeft").Nodes[0];
			Assert.Equal("服务器", server.Text);
			List<string> names = new List<string>();
			foreach (TreeNode node in server.Nodes)
			{
				names.Add(node.Text);
			}
			// The order of the databases is not asserted, only that nsun and shop are the only
			// ones listed.
			names.Sort();
			Assert.Equal(new[] { "nsun", "shop" }, names);
			XmlDocument config = new XmlDocument();
			config.Load("config.xml");
			Assert.Equal("t&<r", config.SelectSingleNode("root/uid").InnerText);
		}

		[Theory]
		[InlineData("localhost,14331")]
		[InlineData("localhost,14339")]
		public void A2_AServerWithNoUserDatabaseOrNoServerGivesConnectionFailed(string address)
		{
			// Port 14331 serves an empty data folder and nothing listens on 14339. Both must give
			// the same failure message.
			Process empty = Server.Start(14331, Path.Combine(folder, "empty"));
			string message = null;
			try
			{
				Dialogs(main.Show, delegate(Form form)
				{
					Get<TextBox>(form, "txtServer").Text = address;
					LogIn(form);
				}, delegate(Form box)
				{
					message = Text(box);
					box.Close();
				});
			}
			finally
			{
				empty.Kill();
			}
			Assert.Equal("连接失败！", message);
			Assert.Equal(0, Get<TreeView>(main, "treeLeft").Nodes[0].Nodes.Count);
			// A failed login leaves the saved address unchanged.
			Assert.Contains(">localhost,14330<", File.ReadAllText("config.xml"));
		}

		[Fact]
		public void A3_ExpandingADatabaseListsItsTablesOnce()
		{
			TreeNode shop = Start().Nodes["database_shop"];
			shop.Expand();
			Server.Execute("shop", "CREATE TABLE added(x int)");
			shop.Collapse();
			shop.Expand();
			Server.Execute("shop", "DROP TABLE added");
			List<string> names = new List<string>();
			foreach (TreeNode node in shop.Nodes)
			{
				names.Add(node.Text);
			}
			// The table added between the two expansions is missing, so the tables were listed
			// only the first time. The order matches creation.
			Assert.Equal(new[] { "orders", "goods", "lines", "notes", "group" }, names);
		}

		[Fact]
		public void A4_DoubleClickAddsATableOnceAndNeverADatabaseOrTheServer()
		{
			TreeView tree = Get<TreeView>(main, "treeLeft");
			ListBox list = Get<ListBox>(main, "listTable");
			TreeNode orders = Table("shop", "orders");
			Call(main, "treeLeft_DoubleClick");
			Call(main, "treeLeft_DoubleClick");
			tree.SelectedNode = orders.Parent;
			Call(main, "treeLeft_DoubleClick");
			tree.SelectedNode = tree.Nodes[0];
			Call(main, "treeLeft_DoubleClick");
			// Repeated double-clicks add a table once, and database or server nodes add nothing.
			// The item reads database_table.
			Assert.Equal("shop_orders", Assert.Single(list.Items).ToString());
			list.SelectedIndex = 0;
			// Double-clicking an item in the list removes it.
			Call(main, "listTable_DoubleClick");
			Assert.Empty(list.Items);
		}

		[Fact]
		public void A5_OpenTableFillsTheGridWithItsRows()
		{
			// A right-click on orders while goods is selected.
			TreeNode orders = Table("shop", "goods").Parent.Nodes["datatable_orders"];
			// Invoking the protected OnNodeMouseClick stands in for a real right-click. The grid
			// then shows orders, not the selected goods.
			typeof(TreeView).GetMethod("OnNodeMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<TreeView>(main, "treeLeft"), new object[] { new TreeNodeMouseClickEventArgs(orders, MouseButtons.Right, 1, 0, 0) });
			Call(main, "openTable_Click");
			DataTable rows = (DataTable)Get<DataGridView>(main, "dgvMain").DataSource;
			Assert.Equal("tea", rows.Rows[0]["name"]);
			Assert.Single(rows.Rows);
		}

		[Fact]
		public void A6_TextBoxWritesATextBoxLinePerColumn()
		{
			Table("shop", "goods");
			Call(main, "textBox_Click");
			// One line per column in table order, each ending in CRLF.
			Assert.Equal("code:<asp:TextBox ID=\"code\" runat=\"server\"></asp:TextBox>\r\ntitle:<asp:TextBox ID=\"title\" runat=\"server\"></asp:TextBox>\r\n", Get<TextBox>(main, "txtShow").Text);
		}

		/// <summary>
		/// Picks every table of shop and runs 生成实体 into the folder "generated".
		/// </summary>
		private string Generate()
		{
			TreeNode shop = Start().Nodes["database_shop"];
			shop.Expand();
			foreach (TreeNode table in shop.Nodes)
			{
				Get<TreeView>(main, "treeLeft").SelectedNode = table;
				Call(main, "treeLeft_DoubleClick");
			}
			Get<TextBox>(main, "txtPath").Text = "generated";
			string message = null;
			Dialogs(delegate { Call(main, "btnOk_Click"); }, delegate(Form box)
			{
				message = Text(box);
				box.Close();
			});
			return message;
		}

		[Fact]
		public void A7_GenerateWritesTheEntityAndTableClassesOfEachDatabase()
		{
			Assert.Equal("生成完毕！", Generate());
			Assert.Contains("<path>generated</path>", File.ReadAllText("config.xml"));
			string entities = File.ReadAllText("generated/shop/ShopInfo.cs");
			// The identity column gets both attributes. Code and order_id get only the primary-key
			// attribute.
			Assert.Contains("[UtilsAttribute(ColumnIdType.IDENTITY)]\r\n\t\t[IdEntityAttribute(IdEntityType.Primary)]\r\n\t\tpublic int id", entities);
			Assert.Contains("[IdEntityAttribute(IdEntityType.Primary)]\r\n\t\tpublic string code", entities);
			Assert.Contains("[IdEntityAttribute(IdEntityType.Primary)]\r\n\t\tpublic int order_id", entities);
			// The split count of 3 is id, code and order_id. The second key column of lines and
			// the keyless tables get none.
			Assert.Equal(3, entities.Split(new[] { "IdEntityAttribute" }, StringSplitOptions.None).Length - 1);
			// A length of 2 means exactly one UtilsAttribute, on orders.id.
			Assert.Equal(2, entities.Split(new[] { "UtilsAttribute" }, StringSplitOptions.None).Length);
			Assert.Contains("public class Notes_Columns : NBearLite.IQueryTable", File.ReadAllText("generated/shop/Shop.cs"));
		}

		[Fact]
		public void A8_ConnectAgainReloadsTheTreeAndClearsTheList()
		{
			Table("shop", "orders");
			Call(main, "treeLeft_DoubleClick");
			Dialogs(delegate { Call(main, "btnConnect_Click"); }, LogIn);
			Assert.Empty(Get<ListBox>(main, "listTable").Items);
			// After reconnecting, shop is not expanded again: its first child is the node temp,
			// not a table.
			Assert.Equal("temp", Get<TreeView>(main, "treeLeft").Nodes[0].Nodes["database_shop"].Nodes[0].Text);
		}

		[Fact]
		public void C1_GeneratedClassesCompileAndWorkWithDBQuery()
		{
			Generate();
			// Model is the namespace and Shop the table holder of the generated code. A stock of
			// 3000000000 exceeds int, so bigint must map to long. The expected string joins name
			// c1 and qty 4 as c14.
			string use = "public static class Use { public static string Run(string cs) {"
				+ " NSun.DBQuery<Model.OrdersInfo> query = new NSun.DBQuery<Model.OrdersInfo>(NSun.SunDBType.Sqlserver, cs);"
				+ " Model.OrdersInfo order = new Model.OrdersInfo(); order.name = \"c1\"; order.qty = 4; order.price = 2.25m; order.stock = 3000000000;"
				+ " int id = query.SaveReturnIDEntity(Model.Shop.orders, order);"
				+ " Model.OrdersInfo read = query.SelectToEntity(Model.Shop.orders, id); return read.name + read.qty + \" \" + read.price.ToString(System.Globalization.CultureInfo.InvariantCulture) + \" \" + read.stock; } }";
			CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Data.dll", typeof(NSun.EntityAbstract).Assembly.Location, typeof(NBearLite.IQueryTable).Assembly.Location });
			options.OutputAssembly = Path.Combine(folder, "Generated.dll");
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, File.ReadAllText("generated/shop/ShopInfo.cs"), File.ReadAllText("generated/shop/Shop.cs"), use);
			// The compiler's error collection also holds warnings, so any warning fails this
			// assert too.
			Assert.Empty(results.Errors);
			object read = results.CompiledAssembly.GetType("Use").GetMethod("Run").Invoke(null, new object[] { Server.ConnectionString("shop") });
			Assert.Equal("c14 2.25 3000000000", read);
		}
	}
}
