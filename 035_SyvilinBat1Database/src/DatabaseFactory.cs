using System;
using System.Data.Common;

namespace Syvilin.Bat1.Database
{
    /// <summary>
    /// Owns the one connection that every table of a database shares and makes its commands and
    /// parameters through the given provider.
    /// OpenConnection and CloseConnection nest: the first open call opens the connection and the
    /// matching last close call closes it, so a method that holds the connection open may call
    /// another that opens and closes it too. A transaction keeps the connection open from
    /// BeginTransaction until CommitTransaction or RollbackTransaction, and every command created
    /// in between runs inside it.
    /// </summary>
    public class DatabaseFactory
    {
        private readonly DbProviderFactory providerFactory;
        private DbTransaction transaction;
        private int openCount;

        public DatabaseFactory(DbProviderFactory providerFactory, string connectionString)
        {
            this.providerFactory = providerFactory ?? throw new ArgumentNullException(nameof(providerFactory));

            Connection = providerFactory.CreateConnection();
            Connection.ConnectionString = connectionString;
        }

        public DbConnection Connection { get; }

        public string TypeByte { get; private set; }
        public string TypeSmallInt { get; private set; }
        public string TypeInteger { get; private set; }
        public string TypeLong { get; private set; }
        public string TypeFloat { get; private set; }
        public string TypeDouble { get; private set; }
        public string TypeTimestamp { get; private set; }
        public string TypeNChar { get; private set; }
        public string TypeNVarChar { get; private set; }

        /// <summary>
        /// SQLite hands a value back as the .NET type its column was declared with, so these names
        /// fix what the table readers unbox: TINYINT byte, SMALLINT short, INT int, INTEGER long,
        /// FLOAT and DOUBLE double, TIMESTAMP DateTime, NCHAR and NVARCHAR string. Only a column
        /// declared exactly INTEGER can be PRIMARY KEY AUTOINCREMENT, which the id columns use.
        /// </summary>
        public void SetTypesSqlite()
        {
            TypeByte = "TINYINT";
            TypeSmallInt = "SMALLINT";
            TypeInteger = "INT";
            TypeLong = "INTEGER";
            TypeFloat = "FLOAT";
            TypeDouble = "DOUBLE";
            TypeTimestamp = "TIMESTAMP";
            TypeNChar = "NCHAR";
            TypeNVarChar = "NVARCHAR";
        }

        public void OpenConnection()
        {
            // Counted only once Open has succeeded, so a failed open leaves nothing to close.
            if (openCount == 0)
            {
                Connection.Open();
            }

            openCount++;
        }

        public void CloseConnection()
        {
            if (openCount == 0)
            {
                return;
            }

            openCount--;
            if (openCount == 0)
            {
                Connection.Close();
            }
        }

        /// <summary>
        /// Opens the connection and starts a transaction on it; transactions do not nest.
        /// </summary>
        public void BeginTransaction()
        {
            if (transaction != null)
            {
                throw new InvalidOperationException("A transaction is already open");
            }

            OpenConnection();
            try
            {
                transaction = Connection.BeginTransaction();
            }
            catch
            {
                CloseConnection();
                throw;
            }
        }

        /// <summary>
        /// Commits and closes. The transaction ends even when the commit fails, so a rollback
        /// called afterwards finds nothing left to do.
        /// </summary>
        public void CommitTransaction()
        {
            if (transaction == null)
            {
                throw new InvalidOperationException("No transaction is open");
            }

            try
            {
                transaction.Commit();
            }
            finally
            {
                EndTransaction();
            }
        }

        /// <summary>
        /// Rolls back and closes; does nothing when no transaction is open.
        /// </summary>
        public void RollbackTransaction()
        {
            if (transaction == null)
            {
                return;
            }

            try
            {
                transaction.Rollback();
            }
            finally
            {
                EndTransaction();
            }
        }

        private void EndTransaction()
        {
            transaction.Dispose();
            transaction = null;
            CloseConnection();
        }

        public DbCommand CreateCommand()
        {
            var command = Connection.CreateCommand();
            command.Transaction = transaction;
            return command;
        }

        public DbCommand CreateCommand(string commandText)
        {
            var command = CreateCommand();
            command.CommandText = commandText;
            return command;
        }

        /// <summary>
        /// A null value is stored as SQL NULL.
        /// </summary>
        public DbParameter CreateParameter(string name, object value)
        {
            var parameter = providerFactory.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }
    }
}
