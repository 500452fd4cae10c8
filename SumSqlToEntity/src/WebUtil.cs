/*
 * Builds ASP.NET markup for a table, with one label and TextBox line for each column returned by
 * the inherited GetData.
 */
using System.Linq;
using System.Text;
using System.Data;

namespace SumSqlToEntity
{
    class WebUtil:NBase
    {
        //返回表单域
        public string GetTextBoxs(string database, string table)
        {
            StringBuilder sb = new StringBuilder();
            DataTable dt = GetData(database, table);
            foreach (DataColumn dc in dt.Columns)
            {
                sb.Append(dc.ColumnName);
                // A column Id yields Id:<asp:TextBox ID="Id" runat="server"></asp:TextBox>.
                sb.Append(":<asp:TextBox ID=\"");
                sb.Append(dc.ColumnName);
                sb.Append("\" runat=\"server\"></asp:TextBox>\r\n");
            }
            return sb.ToString();
        }
    }
}
