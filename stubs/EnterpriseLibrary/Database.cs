// Stand-in for Enterprise Library's Data Access block (Database): only the members GarriFen calls,
// written from those callers. The work is handed on to the ADO.NET provider that the program's
// config names for the connection (MySqlConnector against the MariaDB stand-in).
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private readonly string connectionString;
        private readonly DbProviderFactory factory;

        public Database(string connectionString, DbProviderFactory factory)
        {
            this.connectionString = connectionString;
            this.factory = factory;
        }

        public DbConnection CreateConnection()
        {
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        /// <summary>
        /// SQL Server's convert(bigint ,X) is the one spelling in the library's SQL that MariaDB
        /// can't read; it becomes cast(X as signed). Nothing else is rewritten.
        /// </summary>
        public DbCommand GetSqlStringCommand(string query)
        {
            string text = Regex.Replace(query, @"convert\(\s*bigint\s*,([^)]*)\)", "cast($1 as signed)", RegexOptions.IgnoreCase);
            return CreateCommand(CommandType.Text, text);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        private DbCommand CreateCommand(CommandType type, string text)
        {
            DbCommand command = factory.CreateCommand();
            command.CommandType = type;
            command.CommandText = text;
            return command;
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, value ?? DBNull.Value);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, DBNull.Value);
        }

        private static void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.Value = value;
            command.Parameters.Add(parameter);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }

        /// <summary>Runs the command on a connection of its own, closed afterwards.</summary>
        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>Runs the command on the transaction's connection, inside the transaction.</summary>
        public int ExecuteNonQuery(DbCommand command, IDbTransaction transaction)
        {
            command.Connection = (DbConnection)transaction.Connection;
            command.Transaction = (DbTransaction)transaction;
            return command.ExecuteNonQuery();
        }

        /// <summary>Opens a connection of its own that closes with the reader.</summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }
    }
}
