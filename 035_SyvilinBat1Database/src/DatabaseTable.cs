/*
 * Wraps one named table and runs schema and data statements against it through commands from the
 * factory, disposing each command after use. Table and column names are joined straight into the
 * SQL text, while values go in as parameters made by the factory. The scalar queries catch every
 * exception and report zero, so callers cannot tell a failed query from an empty table. Checks for
 * whether a table or column exists use the connection's GetSchema filtered by table name rather
 * than SQL. Derived table classes supply their own CREATE statements and reuse these helpers.
 */
using System.Collections.Generic;
using System.Data;

namespace Syvilin.Bat1.Database
{
    public class DatabaseTable
    {
        public string TableName { get; }
        protected DatabaseFactory Factory { get; }

        public DatabaseTable(string tableName, DatabaseFactory factory)
        {
            TableName = tableName;
            Factory = factory;
        }

        public void Create(string commandText)
        {
            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Emulates an auto-increment column in three steps. It creates a generator named
        /// "Generator" plus the column name and resets it to 0. It then creates a before-insert
        /// trigger that fills the column from GEN_ID only when the insert left it NULL, so explicit
        /// values are kept. For column Id the objects are GeneratorId and TriggerId. columnPosition
        /// becomes the trigger's POSITION, which orders it among other triggers on the table.
        /// </summary>
        public void CreateFirebirdAutoincrement(string columnName, int columnPosition)
        {
            var generator = "Generator" + columnName;

            using (var command = Factory.CreateCommand("CREATE GENERATOR " + generator))
            {
                command.ExecuteNonQuery();
            }

            using (var command = Factory.CreateCommand("SET GENERATOR " + generator + " TO 0"))
            {
                command.ExecuteNonQuery();
            }

            var trigerName = "Trigger" + columnName;

            var commandText =
                "CREATE TRIGGER " + trigerName + " FOR " + TableName + " ACTIVE BEFORE INSERT POSITION " + columnPosition + " AS " +
                "BEGIN IF (NEW." + columnName + " IS NULL) THEN NEW." + columnName + " = GEN_ID(" + generator + ",1); " + "END";

            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Any exception gives 0. This includes an empty table, where MAX returns DBNull and the
        /// unboxing cast to int throws.
        /// </summary>
        public int GetMaxValue(string fieldName)
        {
            var commandText = "SELECT MAX(" + fieldName + ") FROM " + TableName;
            using (var command = Factory.CreateCommand(commandText))
            {
                int result;
                try
                {
                    result = (int)command.ExecuteScalar();
                }
                catch
                {
                    result = 0;
                }

                return result;
            }
        }

        /// <summary>
        /// The match ignores case because both sides are upper-cased: the column through UPPER and
        /// the argument through ToUpper. COUNT comes back as a boxed long, hence the double cast,
        /// and any failure counts as not found. A null value throws at ToUpper, before the try
        /// block.
        /// </summary>
        public bool ValueExists(string fieldName, string value)
        {
            var commandText = "SELECT COUNT(" + fieldName + ") FROM " + TableName + " WHERE UPPER(" + fieldName + ") = @Value";
            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@Value", value.ToUpper()));

                int count;

                try
                {
                    count = (int)(long)command.ExecuteScalar();
                }
                catch
                {
                    count = 0;
                }

                return count > 0;
            }
        }

        /// <summary>
        /// Counts exact matches in a numeric column; any query error gives 0.
        /// </summary>
        public int ValueCount(string fieldName, long value)
        {
            var commandText = "SELECT COUNT(" + fieldName + ") FROM " + TableName + " WHERE " + fieldName + " = @Value";
            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@Value", value));

                try
                {
                    return (int)(long)command.ExecuteScalar();
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// True when at least one row matches. A failed query reads as no match.
        /// </summary>
        public bool ValueExists(string fieldName, long value)
        {
            return ValueCount(fieldName, value) > 0;
        }

        public int RowCount()
        {
            var commandText = "SELECT COUNT(*) FROM " + TableName;
            using (var command = Factory.CreateCommand(commandText))
            {
                try
                {
                    return (int)(long)command.ExecuteScalar();
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Deletes every row but keeps the table and its columns.
        /// </summary>
        public void Clear()
        {
            var commandText = "DELETE FROM " + TableName;
            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The restriction array filters on the third slot, the table name. Any returned row means
        /// the table exists.
        /// </summary>
        public bool Exists()
        {
            var schema = Factory.Connection.GetSchema("TABLES", new[] { null, null, TableName, null });

            return schema.Rows.Count > 0;
        }

        public void DropIfExists()
        {
            var commandText = "DROP TABLE IF EXISTS " + TableName;
            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Collects the COLUMN_NAME field of each schema row, in the order the provider returns
        /// them.
        /// </summary>
        public List<string> GetColumnNameList()
        {
            var schema = Factory.Connection.GetSchema("COLUMNS", new[] { null, null, TableName, null });
            var columns = new List<string>();

            foreach (DataRow row in schema.Rows)
            {
                columns.Add((string)row["COLUMN_NAME"]);
            }

            return columns;
        }

        /// <summary>
        /// List.Contains compares names case-sensitively, and the schema is read again on every
        /// call.
        /// </summary>
        public bool ColumnExists(string columnName)
        {
            var columns = GetColumnNameList();
            return columns.Contains(columnName);
        }

        public void AddColumn(string name, string type)
        {
            var commandText = "ALTER TABLE " + TableName + " ADD COLUMN " + name + " " + type;
            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds a text column of the factory's nvarchar type. For example, name Note with length
        /// 100 adds "Note &lt;nvarchar type&gt;(100)".
        /// </summary>
        public void AddColumn(string name, int length)
        {
            var commandText = "ALTER TABLE " + TableName + " ADD COLUMN " + name + " " + Factory.TypeNVarChar + "(" + length + ")";
            using (var command = Factory.CreateCommand(commandText))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
