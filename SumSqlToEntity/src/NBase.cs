using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;

namespace SumSqlToEntity
{
    /// <summary>
    /// Base for the generators. The server login, output folder and namespace are read from app
    /// settings once, when the object is constructed.
    /// </summary>
    class NBase
    {
        private string server;
        private string uid;
        private string pwd;
        private string path;
        private string nameSpace;

        public string Namespace
        {
            get { return nameSpace; }
        }
        public string Server
        {
            get { return server; }
        }
        public string Path
        {
            get { return path; }
        }

        /// <summary>
        /// The app settings that FrmMain.SetConfig sets. ConfigurationManager.AppSettings itself is
        /// read-only under Mono, and each read of it there gives a new collection.
        /// </summary>
        internal static NameValueCollection AppSettings = new NameValueCollection(ConfigurationManager.AppSettings);

        public NBase()
        {
            server = AppSettings["server"];
            uid = AppSettings["uid"];
            pwd = AppSettings["pwd"];
            path = AppSettings["path"];
            nameSpace = AppSettings["namespace"];
        }

        protected DataTable GetData(string database, string table)
        {
            DataSet ds = new DataSet();
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // Missing settings are passed as empty strings rather than null.
            builder.DataSource = server ?? "";
            builder.InitialCatalog = database ?? "";
            builder.UserID = uid ?? "";
            builder.Password = pwd ?? "";
            string connString = builder.ConnectionString;
            // TOP 0 returns no rows. FillSchema reads only column names, types, the primary key
            // and identity flags. The name is bracketed, as in FrmMain.GetTable, so a name with a
            // space or a reserved word still parses.
            string sqlString = "SELECT TOP 0 * FROM [" + table.Replace("]", "]]") + "]";

            using (SqlConnection conn = new SqlConnection(connString))
            {
                SqlDataAdapter sda = new SqlDataAdapter(sqlString, conn);
                sda.FillSchema(ds, SchemaType.Source, table);
            }
            // FillSchema adds one table named after the queried table, so index 0 is that table.
            return ds.Tables[0];
        }

        protected string GetUpper(string val)
        {
            // Only the first character changes: "orders" becomes "Orders". An empty string comes
            // back unchanged.
            if (val.Length > 0)
            {
                return val.Substring(0, 1).ToUpper() + val.Substring(1);
            }
            return val;
        }

        protected string GetLower(string val)
        {
            if (val.Length > 0)
            {
                return val.Substring(0, 1).ToLower() + val.Substring(1);
            }
            return val;
        }

        /// <summary>
        /// Maps CLR type names to C# keywords. Int16 also becomes int. Unlisted names such as
        /// DateTime or Guid are returned unchanged.
        /// </summary>
        protected string GetType(string type)
        {
            switch (type)
            {
                case "Int16":
                case "Int32":
                    type = "int";
                    break;
                case "Int64":
                    type = "long";
                    break;
                case "String":
                    type = "string";
                    break;
                case "Boolean":
                    type = "bool";
                    break;
                case "Decimal":
                    type = "decimal";
                    break;
                case "Double":
                    type = "double";
                    break;
                case "Byte[]":
                    type = "byte[]";
                    break;
            }
            return type;
        }

        /// <summary>
        /// Int32 gives System.Data.DbType.Int32. Byte[] and TimeSpan have no DbType member of that
        /// name, so they map to Binary and Time.
        /// </summary>
        protected string GetDbType(string type)
        {
            switch (type)
            {
                case "Byte[]":
                    type = "System.Data.DbType.Binary";
                    break;
                case "TimeSpan":
                    type = "System.Data.DbType.Time";
                    break;
                default:
                    type = "System.Data.DbType." + type;
                    break;
            }
            return type;
        }

        protected void Save(string path, string content)
        {
            // The backslashes that the generators join the path with become this system's
            // separator; then the folder part before the last one is kept. A path without one
            // makes LastIndexOf return -1, and Substring throws.
            path = path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            string p = path.Substring(0, path.LastIndexOf(System.IO.Path.DirectorySeparatorChar));
            if (!Directory.Exists(p))
            {
                Directory.CreateDirectory(p);
            }
            // Overwrites any existing file.
            File.WriteAllText(path, content);
        }
    }
}
