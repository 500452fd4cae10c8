/*
 * Writes one C# file per database for NBearLite queries. It holds a class named after the database
 * with one static field per table, followed by a second namespace, the configured one prefixed
 * with @__, holding a _Columns class per table. Two builders grow side by side: t for the database
 * class and kk for the column classes, and kk is appended after t closes. The file goes to
 * Path\database\Database.cs with only the first letter upper-cased, so database shop gives
 * shop\Shop.cs.
 */
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;

namespace SumSqlToEntity
{
    class NBear:NBase
    {
        public void GetText(IList list, string database)
        {
            StringBuilder t = new StringBuilder();
            StringBuilder kk = new StringBuilder();
            t.Append("namespace " + Namespace + "\r\n{\r\n");
            t.Append("\tpublic class " + GetUpper(database) + "\r\n\t{\r\n");
            kk.Append("namespace @__" + Namespace + "\r\n{\r\n");
            // Each list item is cast to string; an item of any other type throws
            // InvalidCastException.
            foreach (string n in list)
            {
                DataTable dt = this.GetData(database, n);
                // 输出表别名
                t.Append("\t\tpublic static @__" + Namespace + "." + GetUpper(n) + "_Columns " + n + " = new @__" + Namespace + "." + GetUpper(n) + "_Columns " + "();\r\n\r\n");

                // 输出表对象
                kk.Append("\tpublic class " + GetUpper(n) + "_Columns : NBearLite.IQueryTable\r\n\t{\r\n");
                // 输出表名
                kk.Append("\t\tprivate const string ___TABLE_NAME = \"" + n + "\";\r\n");
                kk.Append("\t\tprivate string ___aliasName;\r\n");
                foreach (DataColumn dc in dt.Columns)
                {
                    // For column id of table orders this yields a static _id bound to "orders.id";
                    // an Int32 column gets System.Data.DbType.Int32.
                    kk.Append("\t\tprivate static NBearLite.QueryColumn _" + dc.ColumnName + " = new NBearLite.QueryColumn((___TABLE_NAME + \"." + dc.ColumnName + "\"), " + GetDbType(dc.DataType.Name) + ");\r\n");
                }
                #region 构造函数
                // 基本构造函数
                kk.Append("\r\n\t\tpublic " + GetUpper(n) + "_Columns(string aliasName) {\r\n");
                kk.Append("\t\t\tthis.___aliasName = aliasName;\r\n\t\t}\r\n\r\n");

                // The parameterless constructor makes the alias equal the table name, which the
                // column getters below test.
                kk.Append("\t\tpublic " + GetUpper(n) + "_Columns() {\r\n");
                kk.Append("\t\t\tthis.___aliasName = ___TABLE_NAME;\r\n\t\t}\r\n\r\n");
                #endregion

                // 输出表列定义
                foreach (DataColumn dc in dt.Columns)
                {
                    kk.Append("\t\tpublic NBearLite.QueryColumn " + dc.ColumnName + " {\r\n");
                    kk.Append("\t\t\tget {\r\n");
                    // With the default alias the shared static column is returned; an alias such
                    // as o, set through @__Alias, builds a fresh QueryColumn named o.id on every
                    // read.
                    kk.Append("\t\t\t\tif ((this.___aliasName == ___TABLE_NAME)) {\r\n");
                    kk.Append("\t\t\t\t\treturn _" + dc.ColumnName + ";\r\n");
                    kk.Append("\t\t\t\t} else {\r\n\t\t\t\t\treturn new NBearLite.QueryColumn((this.___aliasName + \"." + dc.ColumnName + "\"), " + GetDbType(dc.DataType.Name) + ");\r\n\t\t\t\t}\r\n");
                    kk.Append("\t\t\t}\r\n\t\t}\r\n\r\n");
                }
                #region 所有转换函数
                // 输出表名转换函数
                kk.Append("\t\tpublic string ___GetTableName() {\r\n");
                kk.Append("\t\t\treturn ___TABLE_NAME;\r\n");
                kk.Append("\t\t}\r\n\r\n");
                // 输出别名设置函数
                kk.Append("\t\tpublic @__" + Namespace + "." + GetUpper(n) + "_Columns @__Alias(string aliasName) {\r\n");
                kk.Append("\t\t\treturn new @__" + Namespace + "." + GetUpper(n) + "_Columns(aliasName);\r\n");              
                kk.Append("\t\t}\r\n\r\n");
                #endregion
                kk.Append("\t}\r\n\r\n");
            }
            kk.Append("}");
            t.Append("\t}\r\n}\r\n\r\n");
            t.Append(kk);
            this.Save(Path + "\\" + database + "\\" + GetUpper(database) + ".cs", t.ToString());
        }
    }
}
