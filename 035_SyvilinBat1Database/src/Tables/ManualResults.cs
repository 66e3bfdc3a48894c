/*
 * Stores statistics for a weighing in the ManualResults table, keyed by WeighingId with a foreign
 * key to Weighings, and can hold several rows per weighing. Add writes one row from separate
 * values, Delete clears all rows of a weighing, and Load turns the rows back into StatisticResult
 * objects. The column types chosen in Create drive the casts in Load. Flag and Uniformity are read
 * as byte, Count as short, and the three float columns as double before being narrowed to float.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Database.Tables
{
    public class ManualResults : DatabaseTable
    {
        public ManualResults(DatabaseFactory factory) : base("ManualResults", factory)
        {
        }

        public void Create() =>
            Create($"CREATE TABLE {TableName} (" +
                   $"WeighingId {Factory.TypeInteger} NOT NULL," +
                   $"StartedDateTime {Factory.TypeTimestamp}," +
                   $"Flag {Factory.TypeByte}," +
                   $"Count {Factory.TypeSmallInt}," +
                   $"Average {Factory.TypeFloat}," +
                   $"Sigma {Factory.TypeFloat}," +
                   $"Cv {Factory.TypeFloat}," +
                   $"Uniformity {Factory.TypeByte}," +
                   $"CONSTRAINT FK_P_Weighings FOREIGN KEY (WeighingId) REFERENCES Weighings(WeighingId))");

        /// <summary>
        /// weighingId is narrowed to int for the insert, while Delete and Load bind it as long. The
        /// flag is stored by its Index, and the int uniformity goes into a byte column.
        /// </summary>
        public void Add(long weighingId, DateTime startedDateTime, FlagItem flag, int count, double average,
            double sigma, double cv, int uniformity)
        {
            using (var command = Factory.CreateCommand($"INSERT INTO {TableName} VALUES (@WeighingId, @StartedDateTime, @Flag, @Count, @Average, @Sigma, @Cv, @Uniformity)"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", (int)weighingId));
                command.Parameters.Add(Factory.CreateParameter("@StartedDateTime", startedDateTime));
                command.Parameters.Add(Factory.CreateParameter("@Flag", flag.Index));
                command.Parameters.Add(Factory.CreateParameter("@Count", count));
                command.Parameters.Add(Factory.CreateParameter("@Average", average));
                command.Parameters.Add(Factory.CreateParameter("@Sigma", sigma));
                command.Parameters.Add(Factory.CreateParameter("@Cv", cv));
                command.Parameters.Add(Factory.CreateParameter("@Uniformity", uniformity));
                command.ExecuteNonQuery();
            }
        }

        public int Delete(long weighingId)
        {
            using (var command = Factory.CreateCommand($"DELETE FROM {TableName} WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A weighing with no rows throws here instead of returning an empty list. Columns are read
        /// by name, so the order of the SELECT * columns does not matter. StatisticResult takes the
        /// started time as its last argument even though it is the second column. Example: a stored
        /// Uniformity of 85 becomes 85f, and an Average read back as the double 1.2345 is narrowed
        /// to float.
        /// </summary>
        public List<StatisticResult> Load(long weighingId)
        {
            using (var command = Factory.CreateCommand($"SELECT * FROM {TableName} WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.HasRows)
                        throw new System.Exception($"Manual results with weighing Id {weighingId} don't exist");

                    var resultsList = new List<StatisticResult>();
                    while (reader.Read())
                    {
                        var statisticResult = new StatisticResult(
                            new FlagItem((FilterFlag)(int)(byte)reader["Flag"]),
                            (short)reader["Count"],
                            (float)(double)reader["Average"],
                            (float)(double)reader["Sigma"],
                            (float)(double)reader["Cv"],
                            (float)(byte)reader["Uniformity"],
                            (DateTime)reader["StartedDateTime"]);

                        resultsList.Add(statisticResult);
                    }

                    return resultsList;
                }
            }
        }
    }
}
