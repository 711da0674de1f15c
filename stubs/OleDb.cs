// Stand-in for the Windows OLE DB provider (SQLOLEDB): hands every call on to MySqlConnector.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal MySqlConnection cnnMySql;

        /// <summary>
        /// Drops the OLE DB keys (Provider, DRIVER) and passes SERVER, DATABASE, UID, PWD and
        /// Persist Security Info on.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder();
            csb.ConnectionString = connectionString;
            csb.Remove("Provider");
            csb.Remove("DRIVER");
            cnnMySql = new MySqlConnection(csb.ConnectionString);
        }

        public void Open()
        {
            cnnMySql.Open();
        }

        public void Close()
        {
            cnnMySql.Close();
        }

        public void Dispose()
        {
            cnnMySql.Dispose();
        }
    }

    public class OleDbCommand : IDisposable
    {
        private MySqlCommand cmdMySql = new MySqlCommand();
        private OleDbConnection dbConn;

        public OleDbCommand()
        {
            Parameters = new OleDbParameterCollection(cmdMySql.Parameters);
        }

        public OleDbConnection Connection
        {
            get { return dbConn; }
            set
            {
                dbConn = value;
                // A null value throws here because value is dereferenced, unlike OleDbCommand,
                // which accepts a null connection.
                cmdMySql.Connection = value.cnnMySql;
            }
        }

        public string CommandText
        {
            get { return cmdMySql.CommandText; }
            set { cmdMySql.CommandText = value; }
        }

        public OleDbParameterCollection Parameters { get; private set; }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(cmdMySql.ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return cmdMySql.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return cmdMySql.ExecuteScalar();
        }

        public void Dispose()
        {
            cmdMySql.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        private MySqlParameterCollection paramsMySql;

        internal OleDbParameterCollection(MySqlParameterCollection parameters)
        {
            paramsMySql = parameters;
        }

        /// <summary>
        /// The "?" markers are bound in the order the values are added, whatever their names.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            // Returns nothing in this stub, unlike OleDbParameterCollection.AddWithValue, which
            // returns the added OleDbParameter.
            paramsMySql.AddWithValue(parameterName, value);
        }

        public void Clear()
        {
            paramsMySql.Clear();
        }
    }

    public class OleDbDataReader : IDisposable
    {
        private MySqlDataReader drMySql;

        internal OleDbDataReader(MySqlDataReader reader)
        {
            drMySql = reader;
        }

        public bool HasRows
        {
            get { return drMySql.HasRows; }
        }

        public object this[string name]
        {
            get { return drMySql[name]; }
        }

        public bool Read()
        {
            return drMySql.Read();
        }

        public object GetValue(int ordinal)
        {
            return drMySql.GetValue(ordinal);
        }

        public void Close()
        {
            drMySql.Close();
        }

        public void Dispose()
        {
            drMySql.Dispose();
        }
    }
}
