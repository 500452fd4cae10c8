/*
 * Browses databases on a SQL Server and collects tables to feed the NSun and NBear generators. At
 * load, config.xml is read into the shared xml document and the connection dialog runs first. Only
 * after it returns OK do server, uid and pwd hold values, and GetData needs them for every query.
 * Database nodes load their tables the first time they are expanded. Double-clicking a table adds
 * it to listTable, and btnOk groups the listed tables by database for the generators. A table's
 * context menu shows its rows in the grid or TextBox markup for its columns in txtShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;
using System.Configuration;
namespace SumSqlToEntity
{
    public partial class FrmMain : Form
    {
        //配置文件

        XmlDocument xml = new XmlDocument();
        //服务端名称
        string server = "";
        //用户名
        string uid = "";
        //密码
        string pwd = "";
        public FrmMain()
        {
            InitializeComponent();
        }
        //加载配置并连接服务
        private void FrmMain_Load(object sender, System.EventArgs e)
        {
            // The path is relative to the working directory, and it must load before the dialog is
            // built, because FrmConnect receives this same document.
            xml.Load("config.xml");
            // Passing nulls works because the handler reads neither argument.
            btnConnect_Click(null, null);
            // A missing root/namespace element makes SelectSingleNode return null, so InnerText
            // throws here.
            this.txtNamespace.Text = xml.SelectSingleNode("root/namespace").InnerText;
            this.txtPath.Text = xml.SelectSingleNode("root/path").InnerText;
        }
        //设置treeView的数据
        private void SetTreeData(DataTable dt)
        {
            treeLeft.Nodes.Clear();
            // Each row's first column is a database name, and each database gets a "temp"
            // placeholder child so the expand arrow appears before any tables are loaded.
            TreeNode node = new TreeNode("服务器");
            foreach (DataRow dr in dt.Rows)
            {
                TreeNode tn = new TreeNode(dr[0].ToString());
                // The "database_" prefix keeps these nodes from passing the "datatable" check in
                // the double-click handler.
                tn.Name = "database_" + dr[0].ToString();
                TreeNode temp = new TreeNode("temp");
                tn.Nodes.Add(temp);
                node.Nodes.Add(tn);
            }
            treeLeft.Nodes.Add(node);
        }
        //生成实体类
        private void btnOk_Click(object sender, EventArgs e)
        {
            //先保存默认配置
            SetConfig();
            //先统一处理所有数据。
            Hashtable hash = new Hashtable();
            ArrayList al = null;
            string database = "";
            bool isHave = false;
            // The items are table nodes still attached to the tree, so Parent is their database
            // node.
            foreach (TreeNode node in this.listTable.Items)
            {
                isHave = false;
                database = node.Parent.Text;
                // This scan works like ContainsKey. For example, tables a and b in X and table c
                // in Y give {X:[a,b], Y:[c]}.
                foreach (string key in hash.Keys)
                {
                    if (key.Equals(database))
                    {
                        isHave = true;
                        break;
                    }
                }
                if (!isHave)
                {
                    al = new ArrayList();
                    hash.Add(database, al);
                }
                else
                {
                    al = (ArrayList)hash[database];
                }
                al.Add(node.Text);
            }
            NSun sun = new NSun();
            NBear bear = new NBear();
            // Hashtable enumeration order is unspecified, so databases are processed in no fixed
            // order.
            foreach (string key in hash.Keys)
            {
                al = (ArrayList)hash[key];
                sun.GetText(al, key);
                bear.GetText(al, key);
            }
            MessageBox.Show("生成完毕！");
        }
        //对客户端数据进行设置
        private void SetConfig()
        {
            // The current path and namespace are written back to config.xml and copied into
            // NBase.AppSettings together with the connection values.
            xml.SelectSingleNode("root/path").InnerText = this.txtPath.Text;
            xml.SelectSingleNode("root/namespace").InnerText = this.txtNamespace.Text;
            xml.Save("config.xml");
            // The connection values come from the xml document at call time, not from the fields.
            NBase.AppSettings.Set("server", xml.SelectSingleNode("root/server").InnerText);
            NBase.AppSettings.Set("uid", xml.SelectSingleNode("root/uid").InnerText);
            NBase.AppSettings.Set("pwd", xml.SelectSingleNode("root/pwd").InnerText);
            NBase.AppSettings.Set("path", this.txtPath.Text);
            NBase.AppSettings.Set("namespace", this.txtNamespace.Text);
        }
        //加载数据
        private void treeLeft_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only an unexpanded database still has the placeholder, so tables are queried once
            // and later expansions keep the loaded nodes.
            if (e.Node.Nodes[0].Text.Equals("temp"))
            {
                e.Node.Nodes.RemoveAt(0);
                MyNode node;
                // In SQL Server, sysobjects rows with xtype 'U' are user tables.
                foreach (DataRow dr in GetTables(e.Node.Text).Rows)
                {
                    node = new MyNode(dr[0].ToString());
                    node.Name = "datatable_" + dr[0].ToString();
                    node.ContextMenuStrip = this.menu;
                    e.Node.Nodes.Add(node);
                }

            }
        }

        #region 所有数据库的方法集合
        //返回特定数据表中的记录
        private DataTable GetTable(string database, string table)
        {
            // Doubling "]" keeps a name such as a]b as one identifier, written as [a]]b].
            string sql = "SELECT * FROM [" + table.Replace("]", "]]") + "]";
            return GetData(sql, database);
        }
        //返回特定数据库中所有的数据表
        private DataTable GetTables(string database)
        {
            string sql = "SELECT name FROM sysobjects WHERE xtype = 'U'";
            return GetData(sql, database);
        }
        //返回特定数据库中特定语句的数据集
        private DataTable GetData(string sql, string database)
        {
            DataTable dt = new DataTable();
            // The connection string is rebuilt from the current fields on each call. Fill opens
            // the closed connection, and the using block disposes it.
            SqlConnectionStringBuilder connStr = new SqlConnectionStringBuilder();
            connStr.DataSource = server;
            connStr.InitialCatalog = database;
            connStr.UserID = uid;
            connStr.Password = pwd;
            using (SqlConnection conn = new SqlConnection(connStr.ConnectionString))
            {
                SqlDataAdapter sda = new SqlDataAdapter(sql, conn);
                sda.Fill(dt);
            }
            return dt;
        }
        #endregion
        private void openTable_Click(object sender, EventArgs e)
        {
            // This relies on a right-click selecting the node, so SelectedNode is the table whose
            // menu was opened.
            string database = this.treeLeft.SelectedNode.Parent.Text;
            string table = this.treeLeft.SelectedNode.Text;
            this.dgvMain.DataSource = GetTable(database, table);
        }

        private void treeLeft_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A right-click selects its node too, so the table's context menu acts on that table.
            if (e.Button == MouseButtons.Right)
            {
                this.treeLeft.SelectedNode = e.Node;
            }
        }

        private void treeLeft_DoubleClick(object sender, EventArgs e)
        {
            bool isHave = false;
            TreeNode node = this.treeLeft.SelectedNode;
            if (node == null)
            {
                return;
            }
            // TreeNode equality compares references, so the same table node is listed at most
            // once.
            foreach (MyNode n in this.listTable.Items)
            {
                if (n.Equals(node))
                {
                    isHave = true;
                    break;
                }
            }
            // "database_" does not contain "datatable", so double-clicking the root or a database
            // node adds nothing.
            if (!isHave && this.treeLeft.SelectedNode.Name.IndexOf("datatable") != -1)
            {
                // The list shows MyNode.ToString, for example "Shop_Orders".
                this.listTable.Items.Add(node);
            }
        }

        private void listTable_DoubleClick(object sender, EventArgs e)
        {
            this.listTable.Items.Remove(this.listTable.SelectedItem);
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            FrmConnect frm = new FrmConnect(this.xml);
            // On Cancel, the tree, the connection fields and the list all stay unchanged.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                //将数据库的表显示在treeView上
                SetTreeData(frm.Data);
                //保存用户名等到字段中
                server = xml.SelectSingleNode("root/server").InnerText;
                uid = xml.SelectSingleNode("root/uid").InnerText;
                pwd = xml.SelectSingleNode("root/pwd").InnerText;
                //清空原有listbox的数据
                this.listTable.Items.Clear();
            }
        }

        private void textBox_Click(object sender, EventArgs e)
        {
            // Saving first puts the current connection and path values in NBase.AppSettings before
            // WebUtil runs.
            SetConfig();
            TreeNode node = this.treeLeft.SelectedNode;
            this.txtShow.Text = new WebUtil().GetTextBoxs(node.Parent.Text, node.Text);
        }
    }
    /// <summary>
    /// ToString joins the database and table names, for example Shop and Orders give "Shop_Orders".
    /// </summary>
    internal class MyNode : TreeNode
    {
        public MyNode(string text) : base(text)
        {

        }
        public override string ToString()
        {
            return this.Parent.Text + "_" + this.Text;
        }
    }
}
