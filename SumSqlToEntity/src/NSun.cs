/*
 * Writes one file of entity classes per database, Path\database\DatabaseInfo.cs, for the NSun
 * library, with one serializable class per table, named after the table plus Info and deriving
 * from EntityAbstract. Each column first gets a private field named with a leading underscore. A
 * second pass over the same columns then adds a public property with the column's own name, plus
 * attributes for identity and key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;

namespace SumSqlToEntity
{
    class NSun:NBase
    {
        public void GetText(IList list, string database)
        {
            StringBuilder t = new StringBuilder();
            t.Append("using System;\r\n");
            t.Append("using System.Collections.Generic;\r\n");
            t.Append("using System.Text;\r\n\r\n");
            t.Append("using NSun;\r\n\r\n");
            t.Append("namespace " + Namespace + "\r\n{\r\n");
            foreach (string n in list)
            {
                DataTable dt = this.GetData(database, n);
                t.Append("\t/// <summary>\r\n");
                t.Append("\t/// " + n + "实体类\r\n");
                t.Append("\t/// </summary>\r\n");
                t.Append("\t[Serializable]\r\n");
                t.Append("\tpublic class " + GetUpper(n) + "Info : EntityAbstract\r\n");
                t.Append("\t{\r\n");
                string field = "", property = "";
                string type = "";
                foreach (DataColumn dc in dt.Columns)
                {
                    field = "_" + dc.ColumnName;
                    property = dc.ColumnName;
                    // GetType keeps unmapped CLR names such as DateTime as they are, so those rely
                    // on the System using written above.
                    type = GetType(dc.DataType.Name);
                    t.Append("\t\tprivate " + type + " " + field + ";\r\n");
                }
                t.Append("\r\n");
                foreach (DataColumn dc in dt.Columns)
                {
                    field = "_" + dc.ColumnName;
                    property = dc.ColumnName;
                    type = GetType(dc.DataType.Name);
                    if (dc.AutoIncrement)
                    {
                        t.Append("\t\t[UtilsAttribute(ColumnIdType.IDENTITY)]\r\n");
                    }
                    // Only the first key column is marked; with a composite key the others get no
                    // IdEntityAttribute. An identity primary key id of type Int32 gets both
                    // attributes above public int id.
                    if (dt.PrimaryKey.Length > 0 && dc.Equals(dt.PrimaryKey[0]))
                    {
                        t.Append("\t\t[IdEntityAttribute(IdEntityType.Primary)]\r\n");
                    }
                    t.Append("\t\tpublic " + type + " " + property + "\r\n\t\t{\r\n");
                    t.Append("\t\t\tset { " + field + " = value; }\r\n");
                    t.Append("\t\t\tget { return " + field + "; }\r\n");
                    t.Append("\t\t}\r\n\r\n");
                }
                t.Append("\t}\r\n\r\n");
            }
            t.Append("}");
            this.Save(Path + "\\" + database + "\\" + GetUpper(database) + "Info.cs", t.ToString());
        }
    }
}
