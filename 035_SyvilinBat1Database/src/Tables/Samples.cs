/*
 * Stores individual weighed samples for a weighing in the Samples table and reads them back as a
 * time-ordered SampleList. Add writes one sample with its raw flag value, and Delete removes every
 * sample of a weighing. Load rebuilds each Sample and names its flag through SetFlagName, using
 * the caller's categories and fleshing scores. Those collections are looked up by position, so
 * their order must match the flag numbering used when the samples were saved.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Database.Tables
{
    public class Samples : DatabaseTable
    {
        public Samples(DatabaseFactory factory) : base("Samples", factory)
        {
        }

        public void Create() =>
            Create($"CREATE TABLE {TableName} (" +
                   $"WeighingId {Factory.TypeInteger}," +
                   $"Weight {Factory.TypeFloat}," +
                   $"Flag {Factory.TypeByte}," +
                   $"SavedDateTime {Factory.TypeTimestamp}," +
                   $"CONSTRAINT FK_P_Weighings FOREIGN KEY (WeighingId) REFERENCES Weighings(WeighingId))");

        /// <summary>
        /// weighingId is narrowed to int for the insert. The flag arrives as a short and is written
        /// into a byte column, which Load reads back as byte.
        /// </summary>
        public void Add(long weighingId, double weight, short flag, DateTime savedDateTime)
        {
            using (var command = Factory.CreateCommand($"INSERT INTO {TableName} VALUES (@WeighingId, @Weight, @Flag, @SavedDateTime)"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", (int)weighingId));
                command.Parameters.Add(Factory.CreateParameter("@Weight", weight));
                command.Parameters.Add(Factory.CreateParameter("@Flag", flag));
                command.Parameters.Add(Factory.CreateParameter("@SavedDateTime", savedDateTime));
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

        public SampleList Load(long weighingId, ICollection<WeighingCategory> categories,
            ICollection<string> fleshingScores)
        {
            using (var command = Factory.CreateCommand($"SELECT * FROM {TableName} WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                using (var reader = command.ExecuteReader())
                {
                    // An unknown weighing throws InvalidOperationException rather than returning
                    // an empty list.
                    if (!reader.HasRows)
                        throw new InvalidOperationException($"Samples with weighing Id {weighingId} don't exist");

                    var sampleList = new SampleList();
                    while (reader.Read())
                    {
                        // Weight is stored as a float column, read as double and narrowed to
                        // float.
                        var sample = new Sample { Weight = (float)(double)reader["Weight"] };

                        var flagItem = new FlagItem((FilterFlag)(int)(byte)reader["Flag"]);
                        // The name is filled in before the item is attached to the sample. With
                        // null collections or an out-of-range position, the flag keeps the name
                        // FlagItem gave it.
                        SetFlagName(ref flagItem, categories, fleshingScores);
                        sample.FlagItem = flagItem;

                        sample.DateTime = (DateTime)reader["SavedDateTime"];
                        sampleList.Add(sample);
                    }

                    // The query has no ORDER BY, so this sort is what makes the returned list
                    // time-ordered.
                    sampleList.SortByTime();
                    return sampleList;
                }
            }
        }

        /// <summary>
        /// Set the name of the category or fleshing score flag using the
        /// categories list.
        /// </summary>
        private void SetFlagName(ref FlagItem flag, ICollection<WeighingCategory> categories,
            ICollection<string> fleshingScores)
        {
            // Category flags
            if (flag.IsCategoryFlag && categories != null)
            {
                // Categories are matched by their position in the collection's enumeration order.
                // An index at or past Count leaves the name unchanged.
                var index = flag.GetCategoryIndex();
                if (index < categories.Count)
                    flag.Name = categories.ElementAt(index).Name;
            }

            // Fleshing score flags
            else if (flag.IsFleshingScoreFlag && fleshingScores != null)
            {
                // The first branch puts categories != null in its condition, so a category flag
                // with null categories also reaches the fleshing-score test. Example: a flag Index
                // of 66 gives position 2, the third fleshing score, and an Index of 64 gives the
                // first.
                int index = (int)flag.Index - 64;

                if (index < fleshingScores.Count)
                    flag.Name = fleshingScores.ElementAt(index);
            }
        }
    }
}
