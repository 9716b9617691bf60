// Stand-in for the Microsoft Jet 4.0 OLE DB provider (System.Data.OleDb), which Mono does not
// implement: just what CRMdata calls. The database is an SQLite file (through Mono.Data.Sqlite),
// the one the connection string's data source names. A StoredProcedure command runs the saved
// query of that name, whose SQL is read from the MSysQueries table (columns Name and SQL); its
// parameters are bound by position. Compiled into CTI only when the build is not on Windows.
using System.Collections.Generic;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            Connection = new SqliteConnection("Data Source=" + builder["data source"]);
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class OleDbParameter
    {
        internal readonly object Value;

        public OleDbParameter(string name, object value)
        {
            Value = value;
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Items = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter value)
        {
            Items.Add(value);
            return value;
        }
    }

    public class OleDbCommand
    {
        private readonly OleDbParameterCollection m_parameters = new OleDbParameterCollection();

        internal string CommandText;
        internal OleDbConnection Connection;

        public CommandType CommandType { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return m_parameters; }
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OleDbCommand m_selectCommand = new OleDbCommand();

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            m_selectCommand.CommandText = selectCommandText;
            m_selectCommand.Connection = selectConnection;
        }

        public OleDbCommand SelectCommand
        {
            get { return m_selectCommand; }
        }

        public int Fill(DataSet dataSet)
        {
            SqliteConnection conn = m_selectCommand.Connection.Connection;
            if (conn.State != ConnectionState.Open)
                conn.Open();
            string sql = m_selectCommand.CommandText;
            if (m_selectCommand.CommandType == CommandType.StoredProcedure)
            {
                using (SqliteCommand query = new SqliteCommand("SELECT SQL FROM MSysQueries WHERE Name = @name", conn))
                {
                    query.Parameters.AddWithValue("@name", sql);
                    sql = query.ExecuteScalar() as string;
                    if (sql == null)
                        throw new InvalidOperationException("No saved query " + m_selectCommand.CommandText);
                }
            }
            using (SqliteCommand command = new SqliteCommand(sql, conn))
            {
                foreach (OleDbParameter parameter in m_selectCommand.Parameters.Items)
                    command.Parameters.Add(new SqliteParameter { Value = parameter.Value });
                return new SqliteDataAdapter(command).Fill(dataSet);
            }
        }
    }
}
