// Stand-in for System.Data.SqlClient (the SQL Server client), compiled into the program
// only where the build is not on Windows. It holds just the members the program calls and
// hands every call on to PostgreSQL through Npgsql: a StoredProcedure command becomes a call
// of the PostgreSQL function of that name, each @NAME parameter passed as the named argument
// p_name; a Text command runs as written. "Data Source=host,port" gives the host and port,
// "(Local)" this machine. A PostgreSQL error becomes a SqlException (a deadlock as 1205).
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace System.Data.SqlClient
{
    public sealed class SqlException : Exception
    {
        internal SqlException(string message, int number, Exception inner) : base(message, inner)
        {
            Number = number;
        }

        /// <summary>SQL Server's error number: 1205 for a deadlock, 50000 for any other server error, 53 when the server cannot be reached.</summary>
        public int Number { get; private set; }

        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (PostgresException ex)
            {
                // Any server error other than a deadlock gets the number 50000 here, unlike SQL
                // Server's SqlException, which carries the server's own error number.
                throw new SqlException(ex.Message, ex.SqlState == "40P01" ? 1205 : 50000, ex);
            }
            catch (NpgsqlException ex)
            {
                throw new SqlException(ex.Message, 53, ex);
            }
        }
    }

    public sealed class SqlConnection : IDisposable
    {
        internal NpgsqlConnection Inner;

        public SqlConnection()
        {
        }

        public SqlConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public void Open()
        {
            var sql = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            var pg = new NpgsqlConnectionStringBuilder();
            string[] source = Convert.ToString(sql["Data Source"]).Split(',');
            pg.Host = string.Equals(source[0].Trim(), "(Local)", StringComparison.OrdinalIgnoreCase) ? "localhost" : source[0].Trim();
            if (source.Length > 1)
            {
                pg.Port = int.Parse(source[1].Trim());
            }
            pg.Database = Convert.ToString(sql["Initial Catalog"]);
            pg.Username = Convert.ToString(sql["User ID"]);
            pg.Password = Convert.ToString(sql["Password"]);
            Inner = new NpgsqlConnection(pg.ConnectionString);
            SqlException.Run(() => { Inner.Open(); return 0; });
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand { Connection = this };
        }

        public SqlTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new SqlTransaction(SqlException.Run(() => Inner.BeginTransaction(isolationLevel)));
        }

        public void Dispose()
        {
            if (Inner != null)
            {
                Inner.Dispose();
            }
        }
    }

    public sealed class SqlTransaction : IDisposable
    {
        internal readonly NpgsqlTransaction Inner;

        internal SqlTransaction(NpgsqlTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            SqlException.Run(() => { Inner.Commit(); return 0; });
        }

        public void Rollback()
        {
            SqlException.Run(() => { Inner.Rollback(); return 0; });
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string parameterName, object value)
        {
            // In this stub, a null value is stored as DBNull, so the argument goes to the server
            // as SQL NULL. In SqlClient, a parameter whose Value is null counts as not supplied.
            Items.Add(new KeyValuePair<string, object>(parameterName.TrimStart('@'), value ?? DBNull.Value));
        }
    }

    public sealed class SqlCommand : IDisposable
    {
        private readonly SqlParameterCollection parameters = new SqlParameterCollection();

        public string CommandText { get; set; }

        public CommandType CommandType { get; set; } = CommandType.Text;

        public SqlConnection Connection { get; set; }

        public SqlTransaction Transaction { get; set; }

        public SqlParameterCollection Parameters
        {
            get { return parameters; }
        }

        /// <summary>The Npgsql command that stands for this one.</summary>
        internal NpgsqlCommand Build()
        {
            var command = new NpgsqlCommand { Connection = Connection.Inner };
            if (Transaction != null)
            {
                command.Transaction = Transaction.Inner;
            }
            if (CommandType == CommandType.StoredProcedure)
            {
                command.CommandText = "SELECT * FROM " + CommandText + "("
                    + string.Join(", ", parameters.Items.Select(p => "p_" + p.Key + " => @" + p.Key)) + ")";
            }
            else
            {
                command.CommandText = CommandText;
            }
            foreach (var p in parameters.Items)
            {
                command.Parameters.AddWithValue(p.Key, p.Value);
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (var command = Build())
            {
                return SqlException.Run(() => command.ExecuteNonQuery());
            }
        }

        public SqlDataReader ExecuteReader()
        {
            var command = Build();
            return new SqlDataReader(command, SqlException.Run(() => command.ExecuteReader()));
        }

        public void Dispose()
        {
        }
    }

    public sealed class SqlDataReader : IDisposable
    {
        private readonly NpgsqlCommand command;
        private readonly NpgsqlDataReader inner;

        internal SqlDataReader(NpgsqlCommand command, NpgsqlDataReader inner)
        {
            this.command = command;
            this.inner = inner;
        }

        public bool HasRows
        {
            get { return inner.HasRows; }
        }

        /// <summary>The column's value (DBNull for NULL); the name is matched without regard to case.</summary>
        public object this[string name]
        {
            get { return inner[name]; }
        }

        public bool Read()
        {
            return SqlException.Run(() => inner.Read());
        }

        public void Dispose()
        {
            inner.Dispose();
            command.Dispose();
        }
    }

    public sealed class SqlDataAdapter
    {
        private readonly SqlCommand selectCommand;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        /// <summary>Loads the rows of the first result set into the (new, empty) table, adding its columns; returns the row count.</summary>
        public int Fill(DataTable dataTable)
        {
            // Build uses the Npgsql connection that Open created, so the connection must already
            // be open here. SqlClient's Fill instead opens a closed connection itself and closes
            // it again afterwards.
            using (var command = selectCommand.Build())
            {
                return SqlException.Run(() =>
                {
                    using (var reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            dataTable.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                        }
                        int count = 0;
                        while (reader.Read())
                        {
                            var values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            dataTable.Rows.Add(values);
                            count++;
                        }
                        return count;
                    }
                });
            }
        }
    }
}
