/*
 * Marks entity properties for DBQuery: UtilsAttribute flags an auto-numbered column that inserts
 * and updates skip, and IdEntityAttribute flags the key column that updates, deletes and keyed
 * selects filter on. DBQuery checks only the attribute type, never the stored enum value.
 * SunDBType picks the SqlClient dialect when DBQuery is built from a connection string.
 */
using System;

namespace NSun
{
    /// <summary>
    /// 功能：自动编号功能标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UtilsAttribute : Attribute
    {
        //自动化类别
        private ColumnIdType idType;
        public ColumnIdType IdType
        {
            get { return idType; }
            set { idType = value; }
        }

        public UtilsAttribute(ColumnIdType idType)
        {
            IdType = idType;
        }
    }

    /// <summary>
    /// 功能：主键类型功能标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IdEntityAttribute : Attribute
    {
        private IdEntityType key;
        public IdEntityType Key
        {
            get { return key; }
            set { key = value; }
        }

        public IdEntityAttribute(IdEntityType key)
        {
            Key= key;
        }
    }

    /// <summary>
    /// 自动编号类型
    /// </summary>
    public enum ColumnIdType
    {
        IDENTITY
    }
    /// <summary>
    /// 主键类型
    /// </summary>
    public enum IdEntityType
    {
        Primary
    }
    /// <summary>
    /// 数据库类型
    /// </summary>
    public enum SunDBType
    {
        Sqlserver,
        /// <summary>
        /// DBQuery maps this value, and any other value except Sqlserver, to SqlClient9.
        /// </summary>
        Sqlserver9
    }
}
