/*
 * Stores one row per weighing. Each row is linked to a file and a scale config and holds its
 * result type, record source, note, download time, the writing software version and the time span
 * of its samples. Add inserts a row and returns the id the database assigns. ReadInfo is the
 * single-row read, and ReadIds and ReadFileId wrap it and drop outputs they don't need. Both
 * ReadIdList overloads order ids by SamplesMinDateTime, backed by the index built in Create. The
 * parameterless Update migrates the schema, while Update with an id edits the note and sample span
 * of one weighing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models;
using Weighing = Syvilin.Bat1.Library.Device.Models.Weighing;

namespace Syvilin.Bat1.Database.Tables
{
    public class Weighings : DatabaseTable
    {
        public Weighings(DatabaseFactory factory) :
            base("Weighings", factory)
        {
        }

        public void Create()
        {
            // WeighingId is AUTOINCREMENT, and Add passes NULL for it so the database picks the
            // id. FileId and ScaleConfigId are NOT NULL and are declared as references to the
            // Files and ScaleConfigs tables, so those tables need to exist before this one is
            // created.
            Create("CREATE TABLE " + TableName + " ("
                   + "WeighingId " + Factory.TypeLong + " PRIMARY KEY AUTOINCREMENT,"
                   + "FileId " + Factory.TypeLong + " NOT NULL,"
                   + "ScaleConfigId " + Factory.TypeLong + " NOT NULL,"
                   + "ResultType " + Factory.TypeByte + ","
                   + "RecordSource " + Factory.TypeByte + ","
                   + "DownloadedDateTime " + Factory.TypeTimestamp + ","
                   + "Note " + Factory.TypeNVarChar + "(100),"
                   + "SwMajorVersion " + Factory.TypeSmallInt + ","
                   + "SwMinorVersion " + Factory.TypeSmallInt + ","
                   + "SwBuildVersion " + Factory.TypeSmallInt + ","
                   + "SamplesMinDateTime " + Factory.TypeTimestamp + ","
                   + "SamplesMaxDateTime " + Factory.TypeTimestamp + ","
                   + "CONSTRAINT FK_P_Files FOREIGN KEY (FileId) REFERENCES Files(FileId),"
                   + "CONSTRAINT FK_P_ScaleConfigs FOREIGN KEY (ScaleConfigId) REFERENCES ScaleConfigs(ScaleConfigId))");
            // The index supports the ORDER BY SamplesMinDateTime used by both ReadIdList
            // overloads. It names the table literally rather than through TableName.
            using (var command = Factory.CreateCommand("CREATE INDEX IDX_WeighingsSamplesMinDateTime "
                                                       + "ON Weighings (SamplesMinDateTime)"))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds RecordSource and marks every existing row as Device, so ReadInfo's byte cast finds
        /// a value instead of NULL. The early return when the column exists makes a repeated call a
        /// no-op, so rows later saved with another source are not overwritten.
        /// </summary>
        private void UpdateToVersion_7_0_1_0()
        {
            if (ColumnExists("RecordSource"))
            {
                return;
            }
            AddColumn("RecordSource", Factory.TypeByte);
            using (var command = Factory.CreateCommand("UPDATE " + TableName + " SET RecordSource = @RecordSource"))
            {
                command.Parameters.Clear();
                // The enum value itself is passed as the parameter, the same way Add passes
                // recordSource.
                command.Parameters.Add(Factory.CreateParameter("@RecordSource", Weighing.RecordSource.Device));
                command.ExecuteNonQuery();
            }
        }        
        
        public void Update()
        {
            UpdateToVersion_7_0_1_0();
        }

        /// <summary>
        /// Adds a new weighing to the database.
        /// </summary>
        /// <param name="fileId">File.FileId.from the parent file.</param>
        /// <param name="scaleConfigId">ScaleConfig.ScaleConfigId from the parent ScaleConfig.</param>
        /// <param name="resultType">Manual or curve result?</param>
        /// <param name="recordSource">Weighing originates from device or the user manual input?</param>
        /// <param name="note">Note.</param>
        /// <param name="minDateTime">MinDateTime of the weighing samples from file.</param>
        /// <param name="maxDateTime">MaxDateTime of the weighing samples from file.</param>
        /// <returns>Primary Key: Weighings.WeighingId </returns>
        public long Add(
            long fileId,
            long scaleConfigId,
            Weighing.ResultType resultType,
            Weighing.RecordSource recordSource,
            string note,
            DateTime minDateTime,
            DateTime maxDateTime)
        {
            // Two statements run in one command: the INSERT, then SELECT last_insert_rowid().
            // ExecuteScalar returns the first column of that SELECT, which is the id just assigned
            // to the new row.
            using (var command = Factory.CreateCommand("INSERT INTO " + TableName + " ("
                                           + "WeighingId, FileId, ScaleConfigId, ResultType, RecordSource, DownloadedDateTime, Note,"
                                           + "SwMajorVersion, SwMinorVersion, SwBuildVersion,"
                                           + "SamplesMinDateTime, SamplesMaxDateTime) "
                                           + "VALUES (NULL, @FileId, @ScaleConfigId, @ResultType, @RecordSource, @DownloadedDateTime, @Note,"
                                           + "@SwMajorVersion, @SwMinorVersion, @SwBuildVersion,"
                                           + "@SamplesMinDateTime, @SamplesMaxDateTime); "
                                           + "SELECT last_insert_rowid()"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@FileId", fileId));
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                command.Parameters.Add(Factory.CreateParameter("@ResultType", resultType));
                command.Parameters.Add(Factory.CreateParameter("@RecordSource", recordSource));
                // The download time is the local clock at the moment of insert, not a
                // caller-supplied value.
                command.Parameters.Add(Factory.CreateParameter("@DownloadedDateTime", DateTime.Now));
                command.Parameters.Add(Factory.CreateParameter("@Note", note));
                // Records the major, minor and build of the software doing the insert; the
                // SubMinor part is not stored here.
                command.Parameters.Add(Factory.CreateParameter("@SwMajorVersion", Library.Device.Models.Version.SwVersion.Major));
                command.Parameters.Add(Factory.CreateParameter("@SwMinorVersion", Library.Device.Models.Version.SwVersion.Minor));
                command.Parameters.Add(Factory.CreateParameter("@SwBuildVersion", Library.Device.Models.Version.SwVersion.Build));
                command.Parameters.Add(Factory.CreateParameter("@SamplesMinDateTime", minDateTime));
                command.Parameters.Add(Factory.CreateParameter("@SamplesMaxDateTime", maxDateTime));
                var result = command.ExecuteScalar();
                // The cast expects the provider to return last_insert_rowid() as Int64. Any other
                // type throws InvalidCastException.
                return (Int64)result;
            }
        }

        /// <summary>
        /// Returns the number of rows removed: 1 for an existing id and 0 for an unknown one.
        /// </summary>
        public int Delete(long weighingId)
        {
            using (var command = Factory.CreateCommand("DELETE FROM " + TableName + " WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads Weighing info into variables: fileId, scaleConfigId, note.
        /// </summary>
        /// <param name="weighingId">Weighing.WeighingId.</param>
        /// <param name="fileId">File.FileId.</param>
        /// <param name="scaleConfigId">ScaleConfig.ScaleConfigId.</param>
        /// <param name="resultType">Manual or curve result?</param>
        /// <param name="recordSource">Weighing originates from device or the user manual input?</param>
        /// <param name="note">Note.</param>
        /// <returns>false: weighingId doesn't exist</returns>
        public bool ReadInfo(
            long weighingId,
            out long fileId,
            out long scaleConfigId,
            out Weighing.ResultType resultType,
            out Weighing.RecordSource recordSource,
            out string note)
        {
            // Reads the fields of one weighing by primary key, so at most one row matches.
            using (var command = Factory.CreateCommand("SELECT FileId, ScaleConfigId, ResultType, RecordSource, Note "
                                                       + "FROM " + TableName + " WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                using (var reader = command.ExecuteReader())
                {
                    // When no row matches, every out parameter is still assigned, as C# requires:
                    // zeros, enum value 0 and an empty note, and the method returns false.
                    if (!reader.Read())
                    {
                        fileId = scaleConfigId = 0;
                        resultType = 0;
                        recordSource = 0;
                        note = "";
                        return false;
                    }
                    fileId = (Int64)reader["FileId"];
                    // ResultType and RecordSource are read through byte, matching their column
                    // type. A NULL in these columns or in Note would throw, because DBNull cannot
                    // be cast to byte or string.
                    resultType = (Weighing.ResultType)(byte)reader["ResultType"];
                    recordSource = (Weighing.RecordSource)(byte)reader["RecordSource"];
                    scaleConfigId = (Int64)reader["ScaleConfigId"];
                    note = (string)reader["Note"];
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads a weighing from database.
        /// </summary>
        /// <param name="weighingId">Weighing.WeighingId.</param>
        /// <param name="fileId">File.FileId.</param>
        /// <param name="scaleConfigId">ScaleConfig.ScaleConfigId.</param>
        /// <returns>false: weighingId doesn't exist</returns>
        public bool ReadIds(long weighingId, out long fileId, out long scaleConfigId)
        {
            // Discards the result type, record source and note, keeping only the two parent ids.
            Weighing.ResultType _;
            Weighing.RecordSource _RecordSource;
            string _Note;
            return ReadInfo(weighingId, out fileId, out scaleConfigId, out _, out _RecordSource, out _Note);
        }

        /// <summary>
        /// Reads Weighing fileId.
        /// </summary>
        /// <param name="weighingId">Weighing.WeighingId.</param>
        /// <returns>File.FileId. -1: weighingId doesn't exist</returns>
        public long ReadFileId(long weighingId)
        {
            // Returns -1 as the not-found marker instead of the bool that ReadInfo gives back.
            long fileId;
            long scaleConfigId;
            Weighing.ResultType _;
            Weighing.RecordSource _RecordSource;
            String _Note;
            return ReadInfo(weighingId, out fileId, out scaleConfigId, out _, out _RecordSource, out _Note)
                ? fileId
                : -1;
        }

        /// <summary>
        /// Reads Weighings Primary Keys
        /// </summary>
        /// <returns>List with Weighing.WeighingId</returns>
        public List<long> ReadIdList()
        {
            // Returns every weighing id, earliest SamplesMinDateTime first. Rows with equal times
            // come back in no set order, and an empty table gives an empty list.
            using (var command = Factory.CreateCommand("SELECT WeighingId FROM " + TableName
                                                       + " ORDER BY SamplesMinDateTime"))
            {
                using (var reader = command.ExecuteReader())
                {
                    var list = new List<long>();
                    while (reader.Read())
                    {
                        list.Add((Int64)reader["WeighingId"]);
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Reads Weighings Primary Keys
        /// </summary>
        /// <param name="scaleConfigId">ScaleConfig.ScaleConfigId.</param>
        /// <returns>List with Weighing.WeighingId</returns>
        public List<long> ReadIdList(long scaleConfigId)
        {
            // The same ordering as the parameterless overload, limited to one scale config. An id
            // with no weighings gives an empty list.
            using (var command = Factory.CreateCommand("SELECT WeighingId FROM " + TableName
                                                       + " WHERE ScaleConfigId = @ScaleConfigId"
                                                       + " ORDER BY SamplesMinDateTime"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));

                using (var reader = command.ExecuteReader())
                {
                    var list = new List<long>();
                    while (reader.Read())
                    {
                        list.Add((Int64)reader["WeighingId"]);
                    }
                    return list;
                }
            }
        }

        /// <summary>
        /// Checks, if fileId exists in the file database table.
        /// </summary>
        /// <param name="fileId">File.FileId.</param>
        /// <returns>true: value exists.</returns>
        /// <exception cref="T:System.Data.Common.DbException">If executing command failed. Possible causes: Table wasn't found.</exception>
        public bool FileExists(long fileId)
        {
            return ValueExists("FileId", fileId);
        }

        /// <summary>
        /// Checks, if scaleConfigId exists in the ScaleConfig database table.
        /// </summary>
        /// <param name="scaleConfigId">ScaleConfig.ScaleConfigId.</param>
        /// <returns>true: value exists.</returns>
        /// <exception cref="T:System.Data.Common.DbException">If executing command failed. Possible causes: Table wasn't found.</exception>
        public bool ScaleConfigExists(long scaleConfigId)
        {
            return ValueExists("ScaleConfigId", scaleConfigId);
        }

        /// <summary>
        /// Updates a weighing in the database.
        /// </summary>
        /// <param name="weighingId">Weighing.WeighingId.</param>
        /// <param name="note">Note.</param>
        /// <param name="samplesMinDateTime">MinDateTime of the weighing samples from file.</param>
        /// <param name="samplesMaxDateTime">MaxDateTime of the weighing samples from file.</param>
        public void Update(long weighingId, string note, DateTime samplesMinDateTime, DateTime samplesMaxDateTime)
        {
            // Only the note and the sample span can change. File, config, result type, source,
            // download time and software version stay as Add wrote them. An unknown weighingId
            // updates no rows and raises no error.
            using (var command = Factory.CreateCommand("UPDATE " + TableName +
                                                       " SET Note = @Note,"
                                                       + " SamplesMinDateTime = @SamplesMinDateTime,"
                                                       + " SamplesMaxDateTime = @SamplesMaxDateTime"
                                                       + " WHERE WeighingId = @WeighingId"))
            {
                command.Parameters.Clear();
                // Parameters are bound by name, so the order they are added in does not have to
                // match their order in the SQL.
                command.Parameters.Add(Factory.CreateParameter("@WeighingId", weighingId));
                command.Parameters.Add(Factory.CreateParameter("@SamplesMinDateTime", samplesMinDateTime));
                command.Parameters.Add(Factory.CreateParameter("@SamplesMaxDateTime", samplesMaxDateTime));
                command.Parameters.Add(Factory.CreateParameter("@Note", note));
                command.ExecuteNonQuery();
            }
        }
    }
}
