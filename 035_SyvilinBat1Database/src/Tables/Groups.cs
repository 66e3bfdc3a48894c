/*
 * Maps the groups of a scale configuration onto the Groups table, using the DatabaseTable base for
 * TableName, Factory and the Create helper. Each group row points to its configuration through a
 * foreign key on ScaleConfigId. Add inserts one group and returns its new key. Load rebuilds a
 * FileGroupList for one configuration along with the matching keys, LoadIds fetches only the keys,
 * and Delete removes every group of a configuration.
 */
using System.Collections.Generic;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models.Files;

namespace Syvilin.Bat1.Database.Tables
{
    public class Groups : DatabaseTable
    {
        public Groups(DatabaseFactory factory) : base("Groups", factory)
        {
        }

        public void Create() =>
            Create($"CREATE TABLE {TableName} (" +
                   $"GroupId {Factory.TypeLong} PRIMARY KEY AUTOINCREMENT," +
                   $"ScaleConfigId {Factory.TypeLong} NOT NULL," +
                   $"Name {Factory.TypeNVarChar}(15) NOT NULL," +
                   $"Note {Factory.TypeNVarChar}(15)," +
                   $"CONSTRAINT FK_P_ScaleConfigs FOREIGN KEY (ScaleConfigId) REFERENCES ScaleConfigs(ScaleConfigId))");

        /// <summary>
        /// Only the empty string is rejected here. The NULL in the VALUES list fills GroupId, so
        /// the database assigns the next autoincrement key. The trailing SELECT last_insert_rowid()
        /// makes ExecuteScalar return that key as a long.
        /// </summary>
        public long Add(string name, string note, long scaleConfigId)
        {
            if (name == "")
                throw new System.Exception("Group name cannot be empty");

            using (var command = Factory.CreateCommand($"INSERT INTO {TableName} VALUES (NULL, @ScaleConfigId, @Name, @Note); SELECT last_insert_rowid()"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                command.Parameters.Add(Factory.CreateParameter("@Name", name));
                command.Parameters.Add(Factory.CreateParameter("@Note", note));
                return (long)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Removes all groups of the configuration and returns the affected row count, which is 0
        /// when it had none.
        /// </summary>
        public int Delete(long scaleConfigId)
        {
            using (var command = Factory.CreateCommand($"DELETE FROM {TableName} WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fills two lists in step: the i-th key in idList belongs to the i-th group added to the
        /// returned list, so callers can map groups back to rows. With no ORDER BY, rows come in
        /// whatever order the query yields. With no matching rows, both lists come back empty.
        /// </summary>
        public FileGroupList Load(long scaleConfigId, out List<long> idList)
        {
            using (var command = Factory.CreateCommand($"SELECT GroupId, Name, Note FROM {TableName} WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                using (var reader = command.ExecuteReader())
                {
                    var groupList = new FileGroupList();
                    idList = new List<long>();

                    while (reader.Read())
                    {
                        groupList.Add((string)reader["Name"], (string)reader["Note"]);
                        idList.Add((long)reader["GroupId"]);
                    }

                    return groupList;
                }
            }
        }

        /// <summary>
        /// Uses the same filter as Load but reads only GroupId. An unknown configuration yields an
        /// empty list rather than an error.
        /// </summary>
        public List<long> LoadIds(long scaleConfigId)
        {
            using (var command = Factory.CreateCommand($"SELECT GroupId FROM {TableName} WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                using (var reader = command.ExecuteReader())
                {
                    var idList = new List<long>();
                    while (reader.Read())
                    {
                        idList.Add((long)reader["GroupId"]);
                    }

                    return idList;
                }
            }
        }
    }
}
