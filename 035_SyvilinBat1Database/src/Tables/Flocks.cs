/*
 * Stores flock definitions: a name, a note, a starting day and up to two growth curves, default
 * and females, held as CurveId references into Curves. Add inserts a new flock and returns its
 * assigned FlockId, and Update rewrites an existing one. Load and LoadList rebuild FlockDefinition
 * objects through ReaderToFlock, which fills each curve with its Id only. DeleteCurve and
 * FlocksWithCurve clear or count the flocks that refer to a given curve.
 */
using System;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Library.Device.Models.Flock;

namespace Syvilin.Bat1.Database.Tables
{
    public class Flocks : DatabaseTable
    {
        /// <summary>
        /// Used as the Name column length in Create; being public, other code can read the same
        /// 30-character limit.
        /// </summary>
        public const int FlockNameMaximum = 30;
        public Flocks(DatabaseFactory factory)
            : base("Flocks", factory)
        {
        }

        public void Create()
        {
            Create("CREATE TABLE "
               + TableName
               + " ("
               + "FlockId "
               + Factory.TypeLong
               + " PRIMARY KEY AUTOINCREMENT"
               + ",Name "
               + Factory.TypeNVarChar
               + "("
               + FlockNameMaximum.ToString()
               + ") NOT NULL"
               + ",Note "
               + Factory.TypeNVarChar
               + "(100)"
               + ",StartedDay "
               + Factory.TypeSmallInt
               + ",CurveDefaultId "
               + Factory.TypeLong
               + ",CurveFemalesId "
               + Factory.TypeLong
               + ",CONSTRAINT FK_P_CurvesDefault"
               + " FOREIGN KEY (CurveDefaultId) REFERENCES Curves(CurveId)"
               + "CONSTRAINT FK_P_CurvesFemales"
               + " FOREIGN KEY (CurveFemalesId) REFERENCES Curves(CurveId)"
               + ")");
        }

        /// <summary>
        /// Adds the curve parameter with the curve's Id, or with null as the value when the flock
        /// has no curve.
        /// </summary>
        private void AddCurve(
            DbCommand command,
            Curve curve,
            string parameterName
            )
        {
            if (curve == null)
            {
                command.Parameters.Add(
                    Factory.CreateParameter(parameterName, null));
            }
            else
            {
                command.Parameters.Add(
                    Factory.CreateParameter(parameterName, curve.Id));
            }
        }

        /// <summary>
        /// Inserts a new flock and returns the FlockId the database assigned. An Id above 0 throws,
        /// so a flock that is already saved has to go through Update.
        /// </summary>
        public long Add(FlockDefinition flockDefinition)
        {
            if (flockDefinition.Name == "")
            {
                throw new Exception("Flock name cannot be empty");
            }

            if (flockDefinition.Id > 0)
            {
                throw new Exception("Flock ID > 0");
            }

            // There is no column list, so the values follow Create's column order. The NULL in the
            // FlockId position lets AUTOINCREMENT assign the key, and last_insert_rowid() returns
            // it as the scalar.
            using (var command = Factory.CreateCommand(
                "INSERT INTO "
                    + TableName
                    + " VALUES (NULL, @Name, @Note, @StartedDay"
                    + ", @CurveDefaultId, @CurveFemalesId);"
                    + "SELECT last_insert_rowid()"
                    )
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", flockDefinition.Name));
                command.Parameters.Add(
                    Factory.CreateParameter("@Note", flockDefinition.Note));
                // StartedDay is narrowed to short for the SmallInt column and read back as short
                // in ReaderToFlock, so only values within short's range round-trip unchanged.
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@StartedDay",
                        (short) flockDefinition.StartedDay)
                );
                AddCurve(
                    command, flockDefinition.CurveDefault, "@CurveDefaultId");
                AddCurve(
                    command, flockDefinition.CurveFemales, "@CurveFemalesId");
                return (long) command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Rewrites every column of an existing flock and returns the number of rows changed, which
        /// is 0 if the FlockId is absent. The Id must be above 0, the opposite rule to Add.
        /// </summary>
        public int Update(FlockDefinition flockDefinition)
        {
            if (flockDefinition.Name == "")
            {
                throw new Exception("Flock name cannot be empty");
            }

            if (flockDefinition.Id <= 0)
            {
                throw new Exception("Flock ID <= 0");
            }

            using (var command = Factory.CreateCommand(
                "UPDATE "
                    + TableName
                    + " SET Name = @Name, Note = @Note"
                    + ", StartedDay = @StartedDay"
                    + ", CurveDefaultId = @CurveDefaultId"
                    + ", CurveFemalesId = @CurveFemalesId"
                    + " WHERE FlockId = @FlockId"
                    )
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FlockId", flockDefinition.Id));
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", flockDefinition.Name));
                command.Parameters.Add(
                    Factory.CreateParameter("@Note", flockDefinition.Note));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@StartedDay",
                        (short) flockDefinition.StartedDay)
                    );
                AddCurve(
                    command, flockDefinition.CurveDefault, "@CurveDefaultId");
                AddCurve(
                    command, flockDefinition.CurveFemales, "@CurveFemalesId");
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes only the Flocks row itself and returns the number of rows removed.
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

        /// <summary>
        /// Returns null for a NULL curve column; otherwise returns a Curve that holds only its Id.
        /// </summary>
        private Curve ReaderToCurveId(DbDataReader reader, string columnName)
        {
            if (reader[columnName] == DBNull.Value)
            {
                return null;
            }

            return new Curve
            {
                Id = (long) reader[columnName]
            };
        }

        /// <summary>
        /// FlockId and Name are unboxed directly, while Note is read with as string, so a NULL note
        /// comes back as null instead of throwing.
        /// </summary>
        private FlockDefinition ReaderToFlock(DbDataReader reader)
        {
            return new FlockDefinition
            {
                Id = (long)reader["FlockId"],
                Name = (string)reader["Name"],
                Note = reader["Note"] as string,
                StartedDay = (int)(short)reader["StartedDay"],
                CurveDefault = ReaderToCurveId(reader, "CurveDefaultId"),
                CurveFemales = ReaderToCurveId(reader, "CurveFemalesId")
            };
        }

        /// <summary>
        /// Throws when no flock has this id.
        /// </summary>
        public FlockDefinition Load(long flockId)
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                    + " WHERE FlockId = @FlockId"
                ))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FlockId", flockId));
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception(
                            $"Flock Id {flockId} doesn't exist");
                    }

                    return ReaderToFlock(reader);
                }
            }
        }

        /// <summary>
        /// Returns all flocks in reader order; an empty table gives an empty list.
        /// </summary>
        public FlockDefinitionList LoadList()
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                ))
            {
                using (var reader = command.ExecuteReader())
                {
                    var flockList = new FlockDefinitionList();
                    while (reader.Read())
                    {
                        flockList.Add(ReaderToFlock(reader));
                    }

                    return flockList;
                }
            }
        }

        /// <summary>
        /// columnName is placed into the SQL text, so it must be one of the two curve columns; the
        /// public DeleteCurve passes only those fixed names.
        /// </summary>
        private int DeleteCurve(string columnName, long curveId)
        {
            using (var command = Factory.CreateCommand(
                "UPDATE "
                    + TableName
                    + " SET " + columnName + " = NULL"
                    + " WHERE " + columnName + " = @CurveId"
                    ))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@CurveId", curveId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Clears the curve from both curve columns and returns the total number of rows changed. A
        /// flock that uses the same curve as both default and females is counted twice, giving 1 +
        /// 1 = 2 for that one flock.
        /// </summary>
        public int DeleteCurve(long curveId)
        {
            return DeleteCurve("CurveDefaultId", curveId)
                 + DeleteCurve("CurveFemalesId", curveId);
        }

        /// <summary>
        /// Counts flocks that use the curve in either column, each flock once because the OR is
        /// tested per row. Any failure while running the query or converting the result returns 0.
        /// </summary>
        public int FlocksWithCurve(long curveId)
        {
            using (var command = Factory.CreateCommand(
                "SELECT COUNT(FlockId) FROM "
                    + TableName
                    + " WHERE (CurveDefaultId = @CurveId)"
                    + "OR (CurveFemalesId = @CurveId)"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@CurveId", curveId));
                try
                {
                    // COUNT comes back as a boxed long, so it is unboxed as long before being
                    // narrowed to int.
                    return (int) (long) command.ExecuteScalar();
                }
                catch
                {
                    return 0;
                }
            }
        }
    }
}
