namespace SumSqlToEntity
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.btnOk = new System.Windows.Forms.Button();
            this.pnlTop = new System.Windows.Forms.TableLayoutPanel();
            this.txtNamespace = new System.Windows.Forms.TextBox();
            this.labNamespace = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.labPath = new System.Windows.Forms.Label();
            this.btnConnect = new System.Windows.Forms.Button();
            this.pnlMain = new System.Windows.Forms.SplitContainer();
            this.treeLeft = new System.Windows.Forms.TreeView();
            this.pnlLeftTop = new System.Windows.Forms.Panel();
            this.labTree = new System.Windows.Forms.Label();
            this.listTable = new System.Windows.Forms.ListBox();
            this.labList = new System.Windows.Forms.Label();
            this.dgvMain = new System.Windows.Forms.DataGridView();
            this.txtShow = new System.Windows.Forms.TextBox();
            this.menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openTable = new System.Windows.Forms.ToolStripMenuItem();
            this.toolMain = new System.Windows.Forms.ToolStrip();
            this.textBox = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlTop.SuspendLayout();
            this.pnlMain.Panel1.SuspendLayout();
            this.pnlMain.Panel2.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.pnlLeftTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).BeginInit();
            this.menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.btnOk.Location = new System.Drawing.Point(500, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 20);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "生成实体";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // pnlTop
            // 
            this.pnlTop.ColumnCount = 7;
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5.92F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 18.08F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 9.92F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 18.08F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 6.24F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 21.28F));
            this.pnlTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.pnlTop.Controls.Add(this.txtNamespace, 3, 0);
            this.pnlTop.Controls.Add(this.labNamespace, 2, 0);
            this.pnlTop.Controls.Add(this.txtPath, 1, 0);
            this.pnlTop.Controls.Add(this.labPath, 0, 0);
            this.pnlTop.Controls.Add(this.btnOk, 6, 0);
            this.pnlTop.Controls.Add(this.btnConnect, 5, 0);
            this.pnlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlTop.Location = new System.Drawing.Point(0, 0);
            this.pnlTop.Name = "pnlTop";
            this.pnlTop.RowCount = 1;
            this.pnlTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlTop.Size = new System.Drawing.Size(625, 28);
            this.pnlTop.TabIndex = 10;
            // 
            // txtNamespace
            // 
            this.txtNamespace.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtNamespace.Location = new System.Drawing.Point(215, 3);
            this.txtNamespace.Name = "txtNamespace";
            this.txtNamespace.Size = new System.Drawing.Size(99, 21);
            this.txtNamespace.TabIndex = 13;
            // 
            // labNamespace
            // 
            this.labNamespace.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labNamespace.AutoSize = true;
            this.labNamespace.Location = new System.Drawing.Point(156, 8);
            this.labNamespace.Name = "labNamespace";
            this.labNamespace.Size = new System.Drawing.Size(53, 12);
            this.labNamespace.TabIndex = 14;
            this.labNamespace.Text = "命名空间";
            // 
            // txtPath
            // 
            this.txtPath.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtPath.Location = new System.Drawing.Point(40, 3);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(100, 21);
            this.txtPath.TabIndex = 11;
            // 
            // labPath
            // 
            this.labPath.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.labPath.AutoSize = true;
            this.labPath.Location = new System.Drawing.Point(5, 8);
            this.labPath.Name = "labPath";
            this.labPath.Size = new System.Drawing.Size(29, 12);
            this.labPath.TabIndex = 15;
            this.labPath.Text = "路径";
            // 
            // btnConnect
            // 
            this.btnConnect.Location = new System.Drawing.Point(367, 3);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(75, 22);
            this.btnConnect.TabIndex = 16;
            this.btnConnect.Text = "连接服务";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 25);
            this.pnlMain.Name = "pnlMain";
            // 
            // pnlMain.Panel1
            // 
            this.pnlMain.Panel1.Controls.Add(this.treeLeft);
            this.pnlMain.Panel1.Controls.Add(this.pnlLeftTop);
            // 
            // pnlMain.Panel2
            // 
            this.pnlMain.Panel2.Controls.Add(this.dgvMain);
            this.pnlMain.Panel2.Controls.Add(this.txtShow);
            this.pnlMain.Panel2.Controls.Add(this.pnlTop);
            this.pnlMain.Size = new System.Drawing.Size(804, 409);
            this.pnlMain.SplitterDistance = 175;
            this.pnlMain.TabIndex = 11;
            // 
            // treeLeft
            // 
            this.treeLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeLeft.Location = new System.Drawing.Point(0, 133);
            this.treeLeft.Name = "treeLeft";
            this.treeLeft.Size = new System.Drawing.Size(175, 276);
            this.treeLeft.TabIndex = 0;
            this.treeLeft.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeLeft_BeforeExpand);
            this.treeLeft.DoubleClick += new System.EventHandler(this.treeLeft_DoubleClick);
            this.treeLeft.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeLeft_NodeMouseClick);
            // 
            // pnlLeftTop
            // 
            this.pnlLeftTop.Controls.Add(this.labTree);
            this.pnlLeftTop.Controls.Add(this.listTable);
            this.pnlLeftTop.Controls.Add(this.labList);
            this.pnlLeftTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLeftTop.Location = new System.Drawing.Point(0, 0);
            this.pnlLeftTop.Name = "pnlLeftTop";
            this.pnlLeftTop.Size = new System.Drawing.Size(175, 133);
            this.pnlLeftTop.TabIndex = 15;
            // 
            // labTree
            // 
            this.labTree.AutoSize = true;
            this.labTree.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labTree.Location = new System.Drawing.Point(0, 121);
            this.labTree.Name = "labTree";
            this.labTree.Size = new System.Drawing.Size(53, 12);
            this.labTree.TabIndex = 16;
            this.labTree.Text = "双击添加";
            // 
            // listTable
            // 
            this.listTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listTable.FormattingEnabled = true;
            this.listTable.ItemHeight = 12;
            this.listTable.Location = new System.Drawing.Point(0, 12);
            this.listTable.Name = "listTable";
            this.listTable.Size = new System.Drawing.Size(175, 112);
            this.listTable.TabIndex = 14;
            this.listTable.DoubleClick += new System.EventHandler(this.listTable_DoubleClick);
            // 
            // labList
            // 
            this.labList.AutoSize = true;
            this.labList.Dock = System.Windows.Forms.DockStyle.Top;
            this.labList.Location = new System.Drawing.Point(0, 0);
            this.labList.Name = "labList";
            this.labList.Size = new System.Drawing.Size(53, 12);
            this.labList.TabIndex = 15;
            this.labList.Text = "双击移除";
            // 
            // dgvMain
            // 
            this.dgvMain.AllowUserToAddRows = false;
            this.dgvMain.AllowUserToDeleteRows = false;
            this.dgvMain.AllowUserToResizeRows = false;
            this.dgvMain.BackgroundColor = System.Drawing.Color.White;
            this.dgvMain.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvMain.Location = new System.Drawing.Point(0, 124);
            this.dgvMain.MultiSelect = false;
            this.dgvMain.Name = "dgvMain";
            this.dgvMain.ReadOnly = true;
            this.dgvMain.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvMain.RowTemplate.Height = 23;
            this.dgvMain.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvMain.Size = new System.Drawing.Size(625, 285);
            this.dgvMain.TabIndex = 8;
            // 
            // txtShow
            // 
            this.txtShow.Dock = System.Windows.Forms.DockStyle.Top;
            this.txtShow.Location = new System.Drawing.Point(0, 28);
            this.txtShow.Multiline = true;
            this.txtShow.Name = "txtShow";
            this.txtShow.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtShow.Size = new System.Drawing.Size(625, 96);
            this.txtShow.TabIndex = 11;
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openTable,
            this.textBox});
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(153, 70);
            // 
            // openTable
            // 
            this.openTable.Name = "openTable";
            this.openTable.Size = new System.Drawing.Size(152, 22);
            this.openTable.Text = "打开表";
            this.openTable.Click += new System.EventHandler(this.openTable_Click);
            // 
            // toolMain
            // 
            this.toolMain.Location = new System.Drawing.Point(0, 0);
            this.toolMain.Name = "toolMain";
            this.toolMain.Size = new System.Drawing.Size(804, 25);
            this.toolMain.TabIndex = 12;
            this.toolMain.Text = "toolStrip1";
            // 
            // textBox
            // 
            this.textBox.Name = "textBox";
            this.textBox.Size = new System.Drawing.Size(152, 22);
            this.textBox.Text = "TextBox";
            this.textBox.Click += new System.EventHandler(this.textBox_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 434);
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.toolMain);
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SumSqlToEntity";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.pnlTop.ResumeLayout(false);
            this.pnlTop.PerformLayout();
            this.pnlMain.Panel1.ResumeLayout(false);
            this.pnlMain.Panel2.ResumeLayout(false);
            this.pnlMain.Panel2.PerformLayout();
            this.pnlMain.ResumeLayout(false);
            this.pnlLeftTop.ResumeLayout(false);
            this.pnlLeftTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMain)).EndInit();
            this.menu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.TableLayoutPanel pnlTop;
        private System.Windows.Forms.SplitContainer pnlMain;
        private System.Windows.Forms.TreeView treeLeft;
        private System.Windows.Forms.DataGridView dgvMain;
        private System.Windows.Forms.ContextMenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem openTable;
        private System.Windows.Forms.ListBox listTable;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.TextBox txtNamespace;
        private System.Windows.Forms.Label labNamespace;
        private System.Windows.Forms.Label labPath;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Panel pnlLeftTop;
        private System.Windows.Forms.Label labTree;
        private System.Windows.Forms.Label labList;
        private System.Windows.Forms.TextBox txtShow;
        private System.Windows.Forms.ToolStrip toolMain;
        private System.Windows.Forms.ToolStripMenuItem textBox;
    }
}
