/*
 * Login dialog for a SQL Server instance. On load it fills the server, user and password boxes
 * from the root/server, root/uid and root/pwd nodes of the XmlDocument passed in. On OK it lists
 * the user databases from master. If any come back, the three values are written back into that
 * same document, it is saved as config.xml, and the list stays readable through Data.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml;

namespace SumSqlToEntity
{
    public partial class FrmConnect : Form
    {
        private DataTable data;

        /// <summary>
        /// Null until the login button has been clicked; after a failed attempt it holds an empty
        /// table.
        /// </summary>
        public DataTable Data
        {
            get { return data; }
        }

        XmlDocument xml = null;

        public FrmConnect(XmlDocument xml)
        {
            InitializeComponent();
            this.xml = xml;
        }

        /// <summary>
        /// Only SqlException is turned into an empty table; any other exception from GetData
        /// escapes the handler.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                data = GetData();
            }
            catch (SqlException)
            {
                data = new DataTable();
            }
            // Zero rows counts as a failed login, and so does a login or server that SqlClient
            // refuses. A server that holds only the four excluded system databases also ends up
            // here.
            if (data.Rows.Count == 0)
            {
                MessageBox.Show("连接失败！");
            }
            else
            {
                xml.SelectSingleNode("root/server").InnerText = txtServer.Text;
                xml.SelectSingleNode("root/uid").InnerText = txtUid.Text;
                xml.SelectSingleNode("root/pwd").InnerText = txtPwd.Text;
                
                // The path is relative, so the file lands in the process's current directory.
                xml.Save("config.xml");
            }
        }

        private DataTable GetData()
        {
            DataTable dt = new DataTable();
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = txtServer.Text;
            builder.InitialCatalog = "master";
            builder.UserID = txtUid.Text;
            builder.Password = txtPwd.Text;
            string connString = builder.ConnectionString;
            string sqlString = @"SELECT name FROM sysdatabases WHERE name not in ('master', 'model', 'msdb', 'tempdb')";

            // Fill opens the closed connection itself and closes it again; the using block then
            // disposes it.
            using (SqlConnection conn = new SqlConnection(connString))
            {
                SqlDataAdapter sda = new SqlDataAdapter(sqlString, conn);
                sda.Fill(dt);
            }
            return dt;
        }

        private void FrmConnect_Load(object sender, EventArgs e)
        {
            txtServer.Text = xml.SelectSingleNode("root/server").InnerText;
            txtUid.Text = xml.SelectSingleNode("root/uid").InnerText;
            txtPwd.Text = xml.SelectSingleNode("root/pwd").InnerText;
        }
    }
}
