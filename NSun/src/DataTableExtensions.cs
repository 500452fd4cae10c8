using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace NSun
{
	/// <summary>
	/// 功能：DataTable数据转换
	/// </summary>
	public static class DataTableExtensions
	{
		/// <summary>
		/// 将DataTable转换为LIST
		/// </summary>
		/// <typeparam name="T">实体</typeparam>
		/// <param name="dt">Datatable</param>
		/// <returns></returns>
		public static IList<T> DataTableToList<T>(DataTable dt)
		{
			// A null table gives null rather than an empty list, so callers must check for both.
			if (dt == null)
			{
				return null;
			}
			IList<T> list = new List<T>();
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				// T needs a public parameterless constructor, or this throws at run time.
				T t = (T)Activator.CreateInstance(typeof(T));
				// 针对当前实体的公共属性的数组
				PropertyInfo[] propertyInfos = t.GetType().GetProperties();
				foreach (PropertyInfo pi in propertyInfos)
				{
					// Columns match properties by name ignoring case; a property with no matching
					// column keeps its default value.
					for (int j = 0; j < dt.Columns.Count; j++)
					{
						//如果实体属性和DATATABLE的COLUMN相等赋予值
						if (pi.Name.ToLower().Equals(dt.Columns[j].ColumnName.ToLower()))
						{
							if (dt.Rows[i][j] != DBNull.Value)
							{
								// A cell that does not already fit the property type is converted
								// to it, such as a decimal column into a double property.
								object value = dt.Rows[i][j];
								if (!pi.PropertyType.IsInstanceOfType(value))
								{
									value = Convert.ChangeType(value, pi.PropertyType);
								}
								pi.SetValue(t, value, null);
							}
							else
							{
								// Setting null on a non-nullable value-type property throws, so
								// DBNull only fits reference or Nullable properties.
								pi.SetValue(t, null, null);
							}
							// Only the first column whose name matches is used, so for duplicate
							// names the later columns are ignored.
							break;
						}
					}
				}
				//实体添加到IList中
				list.Add(t);
			}
			return list;
		}

		/// <summary>
		/// 将实体泛型集合LIST转换为DataTable
		/// </summary>
		/// <typeparam name="T">实体</typeparam>
		/// <param name="list"></param>
		/// <returns></returns>
		public static DataTable ConvertToDataSet<T>(IList<T> list)
		{
			// An empty list gives null, the same as a null list, not an empty table.
			if (list == null || list.Count <= 0)
			{
				return null;
			}
			DataTable dt = new DataTable(typeof(T).Name);
			DataColumn column;
			DataRow row;

			PropertyInfo[] myPropertyInfo = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

			foreach (T t in list)
			{
				if (t == null)
				{
					// Null items produce no row, so the row count can be lower than list.Count.
					continue;
				}
				row = dt.NewRow();

				for (int i = 0, j = myPropertyInfo.Length; i < j; i++)
				{
					PropertyInfo pi = myPropertyInfo[i];

					string name = pi.Name;

					// Columns are added while the first non-null item is read, one for each public
					// instance property, named after it.
					if (dt.Columns[name] == null)
					{
						// DataColumn does not accept a Nullable<> type, so such a property gets a
						// column of its underlying type.
						column = new DataColumn(name, Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType);
						dt.Columns.Add(column);
					}

					// A null property value is stored as DBNull.
					row[name] = pi.GetValue(t, null) ?? DBNull.Value;
				}

				dt.Rows.Add(row);
			}
			return dt;
		}
	}//DataTableExtensions
}//Namespace
