/*
 * Records which file names, over which date ranges, make up a flock, as rows keyed by FlockId. Add
 * writes a FlockDefinition's FlockFileList, and Load and LoadList fill it back in. Delete drops
 * all rows of a flock, and LoadCurrentFlockIds finds flocks whose file rows start by today and run
 * open-ended. Files are linked by FileName, not by FileId.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models.Flock;

namespace Syvilin.Bat1.Database.Tables
{
    public class FlockFiles : DatabaseTable
    {
        public FlockFiles(DatabaseFactory factory)
            : base("FlockFiles", factory)
        {
        }

        public void Create()
        {
            Create("CREATE TABLE "
                + TableName
                + " ("
                + "FlockId "
                + Factory.TypeLong
                + " NOT NULL"
                + ",FileName "
                + Factory.TypeNVarChar
                + "(15) NOT NULL"
                + ",FromDateTime "
                + Factory.TypeTimestamp
                + " NOT NULL"
                + ",ToDateTime "
                + Factory.TypeTimestamp
                + " NOT NULL"
                + ",CONSTRAINT FK_P_Flocks FOREIGN KEY (FlockId)"
                + " REFERENCES Flocks(FlockId)"
                + ")");
        }

        /// <summary>
        /// Writes one row per entry of FlockFileList under flockDefinition.Id, so the flock needs
        /// its database id before this runs. An empty list returns before any command is built.
        /// </summary>
        public void Add(FlockDefinition flockDefinition)
        {
            if (flockDefinition.FlockFileList.Count == 0)
            {
                return;
            }

            // There is no column list, so the values follow Create's column order FlockId,
            // FileName, FromDateTime, ToDateTime; reordering the columns there would misplace
            // them.
            using (var command = Factory.CreateCommand(
                "INSERT INTO "
                    + TableName
                    + " VALUES"
                    + " (@FlockId, @FileName, @FromDateTime, @ToDateTime)"
            ))
            {
                foreach (var flockFile in flockDefinition.FlockFileList)
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(
                        Factory.CreateParameter(
                            "@FlockId", flockDefinition.Id));
                    command.Parameters.Add(
                        Factory.CreateParameter(
                            "@FileName", flockFile.FileName));
                    command.Parameters.Add(
                        Factory.CreateParameter(
                            "@FromDateTime", flockFile.From));
                    command.Parameters.Add(
                        Factory.CreateParameter("@ToDateTime", flockFile.To));
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns how many rows were removed.
        /// </summary>
        public int Delete(long flockId)
        {
            using (var command = Factory.CreateCommand(
                "DELETE FROM "
                    + TableName
                    + " WHERE FlockId = @FlockId"
                ))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FlockId", flockId));
                return command.ExecuteNonQuery();
            }
        }

        private FlockFile ReaderToFlockFile(DbDataReader reader)
        {
            return new FlockFile
            {
                FileName = (string)reader["FileName"],
                From = (DateTime)reader["FromDateTime"],
                To = (DateTime)reader["ToDateTime"]
            };
        }

        /// <summary>
        /// Replaces the definition's FlockFileList with the stored rows. The list is cleared first,
        /// so a second Load does not duplicate entries, and a flock with no rows ends up with an
        /// empty list.
        /// </summary>
        public void Load(ref FlockDefinition flockDefinition)
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                    + " WHERE FlockId = @FlockId"
                ))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FlockId", flockDefinition.Id));
                using (var reader = command.ExecuteReader())
                {
                    flockDefinition.FlockFileList.Clear();
                    while (reader.Read())
                    {
                        flockDefinition.FlockFileList.Add(
                            ReaderToFlockFile(reader));
                    }
                }
            }
        }

        /// <summary>
        /// Calls Load for each definition by index, passing a local variable that holds that list
        /// item.
        /// </summary>
        public void LoadList(ref FlockDefinitionList flockDefinitionList)
        {
            for (var i = 0; i < flockDefinitionList.List.Count; ++i)
            {
                var flockDefinition = flockDefinitionList.List[i];
                Load(ref flockDefinition);
            }
        }

        /// <summary>
        /// Returns the id of each flock that has a file row starting by the end of today and ending
        /// no earlier than DateTime.MaxValue.Date. GROUP BY makes each id appear once even when
        /// several rows qualify.
        /// </summary>
        public List<long> LoadCurrentFlockIds()
        {
            var flockIdList = new List<long>();

            using (var command = Factory.CreateCommand(
                "SELECT FlockId FROM "
                    + TableName
                    + " WHERE FromDateTime <= @FromDateTime"
                    + " AND ToDateTime >= @ToDateTime"
                    + " GROUP BY FlockId"
            ))
            {
                command.Parameters.Clear();
                var now = DateTime.Now;

                // For example, at 08:15 the bound is 23:59:59 of the same day, so a row whose
                // FromDateTime is 17:00 today still qualifies.
                var fromDateTime = new DateTime(
                    now.Year, now.Month, now.Day, 23, 59, 59);
                
                command.Parameters.Add(
                    Factory.CreateParameter("@FromDateTime", fromDateTime));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@ToDateTime", DateTime.MaxValue.Date));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        flockIdList.Add((long)reader["FlockId"]);
                    }
                }
            }

            return flockIdList;
        }
    }
}
