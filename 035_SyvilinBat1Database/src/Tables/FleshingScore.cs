/*
 * Stores fleshing score names, each row tied to one parent record: a scale configuration, a file
 * or a weighing. The ParentType passed to every method picks, through ResolveName, which of the
 * three nullable id columns holds the parent id. That name serves as both the column name and the
 * parameter name, so Add, Load and Delete must be given the same type for the same parent.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Syvilin.Bat1.Database.Helpers;

namespace Syvilin.Bat1.Database.Tables
{
    public class FleshingScore : DatabaseTable
    {
        /// <summary>
        /// Column name that Load reads each score from.
        /// </summary>
        private const string Name = "Name";

        public FleshingScore(DatabaseFactory factory)
            : base("FleshingScore", factory)
        {
        }

        public void Create()
        {
            Create("CREATE TABLE "
                + TableName
                + " ("
                + "ScaleConfigId "
                + Factory.TypeLong
                + " NULL"
                + ",FileId "
                + Factory.TypeLong
                + " NULL"
                + ",WeighingId "
                + Factory.TypeLong
                + " NULL"
                + ",Name "
                + Factory.TypeNVarChar
                + " ("
                + "15"
                + ") NOT NULL"
                + ",CONSTRAINT FK_P_ScaleConfigs FOREIGN KEY (ScaleConfigId)"
                + " REFERENCES ScaleConfigs(ScaleConfigId)"
                + "CONSTRAINT FK_P_Files FOREIGN KEY (FileId)"
                + " REFERENCES Files(FileId)"
                + "CONSTRAINT FK_P_Weighings FOREIGN KEY (WeighingId)"
                + " REFERENCES Weighings(WeighingId)"
                + ")");
        }

        /// <summary>
        /// Inserts one row per name with only the chosen parent column set, so the other two id
        /// columns stay NULL. A null or empty collection inserts nothing. One command is reused,
        /// with its parameters cleared and re-added for each name, and duplicate names give
        /// duplicate rows.
        /// </summary>
        public void Add(
            ICollection<string> fleshingScores,
            long id,
            ParentType type)
        {
            if (fleshingScores == null || !fleshingScores.Any())
            {
                return;
            }
            
            var foreignId = type.ResolveName();
            using (var command = Factory.CreateCommand(
                "INSERT INTO "
                    + TableName
                    + "( "
                    + foreignId
                    + ",Name) "
                    + " VALUES (@"
                    + foreignId
                    + ", @Name)")
            )
            {
                foreach (var item in fleshingScores)
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(
                        Factory.CreateParameter("@" + foreignId, id));
                    command.Parameters.Add(
                        Factory.CreateParameter("@Name", item));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the parent's names in reader order, or an empty list when it has none.
        /// </summary>
        public ICollection<string> Load(long id, ParentType type)
        {
            var fleshingScoreNameList = new List<string>();
            var foreignId = type.ResolveName();

            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                    + " WHERE "
                    + foreignId
                    + " = @"
                    + foreignId)
            )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@" + foreignId, id));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        fleshingScoreNameList.Add((string)reader[Name]);
                    }
                }
            }

            return fleshingScoreNameList;
        }

        /// <summary>
        /// Removes all names belonging to the parent and returns the number of rows deleted.
        /// </summary>
        public int Delete(long id, ParentType type)
        {
            var foreignId = type.ResolveName();
            using (var command = Factory.CreateCommand(
                "DELETE FROM "
                    + TableName
                    + " WHERE "
                    + foreignId + " = @"
                    + foreignId
            ))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@" + foreignId, id));
                return command.ExecuteNonQuery();
            }
        }
    }
}
