using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in on port 14330 (the port App.config names) over a fresh data
	/// folder holding the database nsun, for every test class of the "server" collection, and
	/// stops it after them.
	/// </summary>
	public class Server : IDisposable
	{
		public static readonly string Data = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly string Repo = FindRepo(AppDomain.CurrentDomain.BaseDirectory);
		private Process process;

		public Server()
		{
			process = Start(14330, Data);
			Database("nsun", "CREATE TABLE orders(id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(50), qty int);"
				+ " CREATE TABLE notes(body nvarchar(50))",
				"CREATE PROCEDURE all_orders AS SELECT * FROM orders ORDER BY id",
				"CREATE PROCEDURE bump AS UPDATE orders SET qty = qty + 1");
		}

		/// <summary>
		/// Starts a stand-in on the port over the folder, and returns once it listens.
		/// </summary>
		public static Process Start(int port, string data)
		{
			Directory.CreateDirectory(data);
			string dll = Directory.GetFiles(Path.Combine(Repo, "stubs/SqlServer/bin"), "SqlServer.dll", SearchOption.AllDirectories)[0];
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + port + " --data \"" + data + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			Process process = Process.Start(start);
			// The stand-in prints its first line once it listens.
			process.StandardOutput.ReadLine();
			return process;
		}

		private static string FindRepo(string folder)
		{
			return File.Exists(Path.Combine(folder, "Backend.slnx")) ? folder : FindRepo(Path.GetDirectoryName(folder.TrimEnd('/')));
		}

		public static string ConnectionString(string database)
		{
			return "Data Source=localhost,14330;Initial Catalog=" + database + ";User ID=sa;Password=sa";
		}

		/// <summary>
		/// Puts an empty database into the data folder, then runs each batch on it.
		/// </summary>
		public static void Database(string name, params string[] batches)
		{
			File.WriteAllBytes(Path.Combine(Data, name + ".db"), new byte[0]);
			foreach (string sql in batches)
			{
				Execute(name, sql);
			}
		}

		public static void Execute(string database, string sql)
		{
			using (SqlConnection conn = new SqlConnection(ConnectionString(database)))
			{
				conn.Open();
				new SqlCommand(sql, conn).ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			process.Kill();
			Directory.Delete(Data, true);
		}
	}

	[CollectionDefinition("server")]
	public class ServerCollection : ICollectionFixture<Server>
	{
	}
}
