/*
 * Stores curve headers (name, note and weight units) under a database-assigned id, while the
 * points live in CurvePoints under the same id. Add inserts a new curve and returns its id, and
 * Update and Delete work on an existing id. Load and LoadList rebuild Curve objects without
 * reading their points. The id marks a curve's state: 0 or less means unsaved, a positive value
 * means stored.
 */
using System;
using System.Data.Common;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models.Curve;

namespace Syvilin.Bat1.Database.Tables
{
    public class Curves : DatabaseTable
    {
        /// <summary>
        /// Maximum Name length in characters, used in the table definition.
        /// </summary>
        public static int NAME_MAX_LENGTH = 30;

        public Curves(DatabaseFactory factory) : base("Curves", factory)
        {
        }

        public void Create()
        {
            var commandText =
                "CREATE TABLE " + TableName + " (" +
                "CurveId " + Factory.TypeLong + " PRIMARY KEY AUTOINCREMENT," +
                "Name " + Factory.TypeNVarChar + "(" + NAME_MAX_LENGTH + ") NOT NULL," +
                "Note " + Factory.TypeNVarChar + "(100)," +
                "Units " + Factory.TypeByte + ")";

            Create(commandText);
        }

        /// <summary>
        /// Rejects an empty name and any curve that already has a positive id. The NULL first value
        /// lets the AUTOINCREMENT key be assigned, and the batched SQLite last_insert_rowid query
        /// returns that key. Add does not set curve.Id itself, so the caller must copy the id into
        /// the curve before passing it to CurvePoints.Add.
        /// </summary>
        public long Add(Curve curve)
        {
            if (curve.Name == "")
            {
                throw new Exception("Curve name cannot be empty");
            }

            if (curve.Id > 0)
            {
                throw new Exception("Curve ID > 0");
            }

            long result;

            using (var command = Factory.CreateCommand("INSERT INTO " + TableName + " VALUES (NULL, @Name, @Note, @Units); SELECT last_insert_rowid()"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@Name", curve.Name));
                command.Parameters.Add(Factory.CreateParameter("@Note", curve.Note));
                command.Parameters.Add(Factory.CreateParameter("@Units", (byte)curve.Units));
                result = (long)command.ExecuteScalar();
            }

            return result;
        }

        /// <summary>
        /// Needs a non-empty name and a positive id. Returns the number of rows changed, which is 0
        /// if no curve has that id.
        /// </summary>
        public int Update(Curve curve)
        {
            if (curve.Name == "")
            {
                throw new Exception("Curve name cannot be empty");
            }

            if (curve.Id <= 0)
            {
                throw new Exception("Curve ID <= 0");
            }

            var commandText = "UPDATE " + TableName + " SET Name = @Name, Note = @Note, Units = @Units WHERE CurveId = @CurveId";

            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@CurveId", curve.Id));
                command.Parameters.Add(Factory.CreateParameter("@Name", curve.Name));
                command.Parameters.Add(Factory.CreateParameter("@Note", curve.Note));
                command.Parameters.Add(Factory.CreateParameter("@Units", (byte)curve.Units));

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This statement removes only the header row; CurvePoints.Delete removes the points by the
        /// same id.
        /// </summary>
        public int Delete(long curveId)
        {
            var commandText = "DELETE FROM " + TableName + " WHERE CurveId = @CurveId";

            using (var command = Factory.CreateCommand(commandText))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@CurveId", curveId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Note is cast straight to string, so a NULL note arrives as DBNull and makes the cast
        /// throw. The stored byte is cast back to the WeightUnits enum.
        /// </summary>
        private Curve ReaderToCurve(DbDataReader reader)
        {
            var result = new Curve
            {
                Id = (long)reader["CurveId"],
                Name = (string)reader["Name"],
                Note = (string)reader["Note"],
                Units = (WeightUnits)(byte)reader["Units"]
            };

            return result;
        }

        /// <summary>
        /// Throws when no row has this id. The curve's points are not read here; CurvePoints.Load
        /// fills them.
        /// </summary>
        public Curve Load(long curveId)
        {
            using (var command = Factory.CreateCommand("SELECT * FROM " + TableName + " WHERE CurveId = @CurveId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@CurveId", curveId));

                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception($"Curve Id {curveId} don't exist");
                    }

                    return ReaderToCurve(reader);
                }
            }
        }

        /// <summary>
        /// Returns an empty CurveList when the table has no rows.
        /// </summary>
        public CurveList LoadList()
        {
            using (var command = Factory.CreateCommand("SELECT * FROM " + TableName))
            {
                using (var reader = command.ExecuteReader())
                {
                    var result = new CurveList();

                    while (reader.Read())
                    {
                        result.Add(ReaderToCurve(reader));
                    }

                    return result;
                }
            }
        }
    }
}
