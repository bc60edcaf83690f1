// Stand-in for Dapper.Contrib, which is not available to this build.
// It holds only the members this program calls: [Table], [ExplicitKey] and Insert<T>, built on Dapper.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Dapper.Contrib.Extensions
{
    /// <summary>Names the table that rows of the class are stored in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            Name = tableName;
        }

        public string Name { get; set; }
    }

    /// <summary>Marks a key that the caller, not the database, gives.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExplicitKeyAttribute : Attribute
    {
    }

    public static class SqlMapperExtensions
    {
        private static readonly ConcurrentDictionary<Type, string> InsertSql = new ConcurrentDictionary<Type, string>();

        /// <summary>
        /// Inserts one row with every readable public property as a column, and returns the new row's id.
        /// </summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null) where T : class
        {
            string sql = InsertSql.GetOrAdd(typeof(T), BuildInsertSql);
            return connection.ExecuteScalar<long>(sql, entityToInsert, transaction);
        }

        private static string BuildInsertSql(Type type)
        {
            TableAttribute table = type.GetCustomAttribute<TableAttribute>(true);
            string tableName = table != null ? table.Name : type.Name + "s";
            string[] columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Select(p => p.Name).ToArray();
            return $"insert into {tableName} ({string.Join(", ", columns)}) values ({string.Join(", ", columns.Select(c => "@" + c))}); "
                + "select last_insert_rowid()";
        }
    }
}
