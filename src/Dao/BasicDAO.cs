namespace IxdaLin.Dao
{
    using IxdaLin.Data.Database;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using Microsoft.Win32;
    using NLog;

    public abstract class BasicDAO
    {
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        // table names of database
        public abstract String TableName { get; }
        
        protected SQLiteConnection connection;

        public BasicDAO()
        {
        }

        public BasicDAO(SQLiteConnection conn)
        {
            connection = conn;
        }

        ~BasicDAO()
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Scans the column rows from GetTableSchema and compares each name ordinally and
        /// case-sensitively; an empty schema, as for a table that does not exist, gives false.
        /// </summary>
        public Boolean ColumnExists(String columnName)
        {
            var exists = false;
            var schema = GetTableSchema();
            foreach (var column in schema)
            {
                if (string.Equals(column.name, columnName))
                {
                    exists = true;
                    break;
                }
            }

            return exists;
        }

        public List<dynamic> GetTableSchema()
        {
            return SQLiteManager.Instance.Query("\r\n" + "pragma table_info(" + TableName + ")" + "\r\n");

        }





    }
}
