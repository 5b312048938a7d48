// Stand-in for SQL Server Compact (System.Data.SqlServerCe): the calls that Belsavia makes, done on
// SQLite through Microsoft.Data.Sqlite.
// |DataDirectory| in the Data Source is the AppDomain's "DataDirectory" data, else the
// application's base directory. A database file that does not exist yet is created from the
// script of the same name with the ending .sql (Belsavia.sdf: Belsavia.sql) in the application's
// base directory.
// Values come back typed as SQL Server Compact gives them: int columns and integer results as
// Int32, float as Double, datetime as DateTime, NULL as DBNull. Dates are stored as sortable text.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection
    {
        private readonly string dataSource;
        internal SqliteConnection Sqlite;

        public SqlCeConnection(string connectionString)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int index = part.IndexOf('=');
                if (index > 0 && part.Substring(0, index).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    dataSource = part.Substring(index + 1).Trim();
                }
            }
        }

        public void Open()
        {
            if (Sqlite != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }
            string directory = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            string path = dataSource.Replace("|DataDirectory|", directory.TrimEnd('\\', '/')).Replace('\\', Path.DirectorySeparatorChar);
            bool create = !File.Exists(path);
            SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
            connection.Open();
            if (create)
            {
                string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.ChangeExtension(Path.GetFileName(path), ".sql"));
                using (SqliteCommand command = new SqliteCommand(File.ReadAllText(script), connection))
                {
                    command.ExecuteNonQuery();
                }
            }
            Sqlite = connection;
        }

        public void Close()
        {
            if (Sqlite != null)
            {
                Sqlite.Dispose();
                Sqlite = null;
            }
        }
    }

    public class SqlCeParameter
    {
        public string ParameterName { get; set; }
        public SqlDbType SqlDbType { get; set; }
        public int Size { get; set; }
        public object Value { get; set; }
    }

    public class SqlCeParameterCollection : List<SqlCeParameter>
    {
        public SqlCeParameter Add(string parameterName, SqlDbType type)
        {
            return Add(parameterName, type, 0);
        }

        public SqlCeParameter Add(string parameterName, SqlDbType type, int size)
        {
            SqlCeParameter parameter = new SqlCeParameter { ParameterName = parameterName, SqlDbType = type, Size = size };
            Add(parameter);
            return parameter;
        }
    }

    public class SqlCeCommand
    {
        internal const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        private readonly string commandText;
        private readonly SqlCeConnection connection;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = toSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        internal SqliteCommand toSqlite()
        {
            if (connection.Sqlite == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            SqliteCommand command = new SqliteCommand(commandText, connection.Sqlite);
            foreach (SqlCeParameter parameter in Parameters)
            {
                object value = parameter.Value ?? DBNull.Value;
                if (parameter.SqlDbType == SqlDbType.DateTime && value is string)
                {
                    value = DateTime.Parse((string)value, CultureInfo.CurrentCulture);
                }
                if (value is DateTime)
                {
                    value = ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
                }
                command.Parameters.AddWithValue(parameter.ParameterName, value);
            }
            return command;
        }
    }

    public class SqlCeDataAdapter
    {
        private readonly SqlCeCommand command;

        public SqlCeDataAdapter(SqlCeCommand command)
        {
            this.command = command;
        }

        public int Fill(DataTable table)
        {
            using (SqliteCommand sqlite = command.toSqlite())
            using (SqliteDataReader reader = sqlite.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (!table.Columns.Contains(reader.GetName(i)))
                    {
                        // Columns are added as object, so they carry no type, unlike a DataAdapter
                        // on SQL Server Compact, which types each new column from the result's
                        // schema; the values themselves still arrive typed as listed above.
                        table.Columns.Add(reader.GetName(i), typeof(object));
                    }
                }
                int count = 0;
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        values[i] = toSqlCe(reader.GetValue(i), reader.GetDataTypeName(i));
                    }
                    table.Rows.Add(values);
                    count++;
                }
                return count;
            }
        }

        private static object toSqlCe(object value, string declaredType)
        {
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            if (declaredType.StartsWith("datetime", StringComparison.OrdinalIgnoreCase))
            {
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
            }
            // Every integer becomes Int32 here, so a value beyond the Int32 range throws
            // OverflowException, while SQL Server Compact gives a bigint column as Int64.
            if (value is long)
            {
                return Convert.ToInt32(value);
            }
            return value;
        }
    }
}
