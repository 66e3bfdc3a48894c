/*
 * Maps the Files table to File objects and their nested weighing settings, with one row per
 * weighing file belonging to a scale configuration. Create builds the table and Update brings an
 * older table up to the current columns. Add inserts rows and returns the FileId values the
 * database assigns, and the Load methods read rows back, with ReaderToFile shared by every
 * full-row read. Rows are found either by FileId or by ScaleConfigId plus Name. The ScaleConfigId
 * passed in must already exist in ScaleConfigs because of the foreign key.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using File = Syvilin.Bat1.Library.Device.Models.Files.File;

namespace Syvilin.Bat1.Database.Tables
{
    public class Files : DatabaseTable
    {
        public Files(DatabaseFactory factory)
            : base("Files", factory)
        {
        }

        public void Create()
        {
            // Name and Note hold at most 15 characters. The Byte columns hold the flag and the
            // enum values that Add casts to byte, and the Double columns hold the sorting limits
            // and saving parameters.
            Create("CREATE TABLE "
                + TableName
                + " (FileId "
                + Factory.TypeLong
                + " PRIMARY KEY AUTOINCREMENT"
                + ",ScaleConfigId "
                + Factory.TypeLong
                + " NOT NULL"
                + ",Name "
                + Factory.TypeNVarChar
                + "(15) NOT NULL"
                + ",Note "
                + Factory.TypeNVarChar
                + "(15)"
                + ",EnableMoreBirds "
                + Factory.TypeByte
                + ",NumberOfBirds "
                + Factory.TypeByte
                + ",WeightSortingMode "
                + Factory.TypeByte
                + ",LowLimit "
                + Factory.TypeDouble
                + ",HighLimit "
                + Factory.TypeDouble
                + ",SavingMode "
                + Factory.TypeByte
                + ",Filter "
                + Factory.TypeDouble
                + ",StabilizationTime "
                + Factory.TypeDouble
                + ",StabilizationRange "
                + Factory.TypeDouble
                + ",MinimumWeight "
                + Factory.TypeDouble
                + ",CONSTRAINT FK_P_ScaleConfigs FOREIGN KEY (ScaleConfigId)"
                + " REFERENCES ScaleConfigs(ScaleConfigId)"
                + ")");
        }

        /// <summary>
        /// A table that already has EnableMoreBirds is left as it is, so running Update again
        /// changes nothing.
        /// </summary>
        private void UpdateToVersion_7_0_1_0()
        {
            if (ColumnExists("EnableMoreBirds"))
            {
                return;
            }

            // The new column is NULL on existing rows until the UPDATE below runs.
            AddColumn("EnableMoreBirds", Factory.TypeByte);

            // Every existing row is set to 0 because ReaderToFile unboxes this column as a byte,
            // and a DBNull value would throw InvalidCastException there; 0 then reads back as
            // false.
            using (var command = Factory.CreateCommand(
                "UPDATE "
                    + TableName
                    + " SET EnableMoreBirds = @EnableMoreBirds"
                    )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter(
                    "@EnableMoreBirds", 0)
                    );
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the schema migration steps in order; there is one step so far.
        /// </summary>
        public void Update()
        {
            UpdateToVersion_7_0_1_0();
        }

        /// <summary>
        /// Inserts one row for the file under the given scale configuration and returns its new
        /// FileId.
        /// </summary>
        public long Add(File file, long scaleConfigId)
        {
            // Only the empty string is checked here; the column length and NOT NULL rules are left
            // to the database.
            if (file.Name == "")
            {
                throw new Exception("File name cannot be empty");
            }

            // The NULL in the FileId position lets AUTOINCREMENT assign the key, and the trailing
            // SELECT last_insert_rowid() in the same command returns it as the scalar result.
            using (var command = Factory.CreateCommand(
                "INSERT INTO "
                    + TableName
                    + " (FileId"
                    + ", ScaleConfigId"
                    + ", Name"
                    + ", Note"
                    + ", EnableMoreBirds"
                    + ", NumberOfBirds"
                    + ", WeightSortingMode"
                    + ", LowLimit"
                    + ", HighLimit"
                    + ", SavingMode"
                    + ", Filter"
                    + ", StabilizationTime"
                    + ", StabilizationRange"
                    + ", MinimumWeight"
                    + ")"
                    + " VALUES (NULL"
                    + ", @ScaleConfigId"
                    + ", @Name"
                    + ", @Note"
                    + ", @EnableMoreBirds"
                    + ", @NumberOfBirds"
                    + ", @WeightSortingMode"
                    + ", @LowLimit"
                    + ", @HighLimit"
                    + ", @SavingMode"
                    + ", @Filter"
                    + ", @StabilizationTime"
                    + ", @StabilizationRange"
                    + ", @MinimumWeight"
                    + ");"
                    + "SELECT last_insert_rowid()"
                   )
               )
            {
                command.Parameters.Clear();

                command.Parameters.Add(
                    Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", file.Name));
                command.Parameters.Add(
                    Factory.CreateParameter("@Note", file.Note));

                // EnableMoreBirds is passed as it is, while the enum-valued settings below are
                // cast to byte to fit their Byte columns.
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@EnableMoreBirds",
                        file.FileConfig.WeighingConfig.Saving
                            .EnableMoreBirds
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@NumberOfBirds",
                        (byte)file.FileConfig.WeighingConfig.Saving
                            .NumberOfBirds
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@WeightSortingMode",
                        (byte)file.FileConfig.WeighingConfig.WeightSorting.Mode
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@LowLimit",
                        file.FileConfig.WeighingConfig.WeightSorting
                            .LowLimit));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@HighLimit",
                        file.FileConfig.WeighingConfig.WeightSorting
                            .HighLimit));

                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@SavingMode",
                        (byte)file.FileConfig.WeighingConfig.Saving.Mode
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@Filter",
                        file.FileConfig.WeighingConfig.Saving.Filter));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@StabilizationTime",
                        file.FileConfig.WeighingConfig.Saving
                            .StabilisationTime
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@StabilizationRange",
                        file.FileConfig.WeighingConfig.Saving
                            .StabilisationRange
                        ));
                command.Parameters.Add(
                    Factory.CreateParameter(
                        "@MinimumWeight",
                        file.FileConfig.WeighingConfig.Saving.MinimumWeight));
                // ExecuteScalar yields the trailing SELECT's value, a boxed long that is unboxed
                // directly.
                return (long)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Inserts the files in list order and returns their FileIds in that same order, so
        /// idList[i] belongs to fileList.List[i]. No transaction is opened here, so rows added
        /// before a failing insert stay in the table.
        /// </summary>
        public List<long> Add(FileList fileList, long scaleConfigId)
        {
            var idList = new List<long>();
            foreach (var file in fileList.List)
            {
                idList.Add(Add(file, scaleConfigId));
            }

            return idList;
        }

        /// <summary>
        /// Removes every file row of the scale configuration and returns how many rows were
        /// deleted.
        /// </summary>
        public int Delete(long scaleConfigId)
        {
            using (var command = Factory.CreateCommand(
                "DELETE FROM "
                    + TableName
                    + " WHERE ScaleConfigId = @ScaleConfigId"
                   )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Rebuilds a File from the current reader row. It starts from a fresh FileConfig and
        /// overwrites each stored setting, so settings without a column keep FileConfig's defaults.
        /// Each column is unboxed to the type Add wrote; for example, a stored WeightSortingMode
        /// byte of 2 becomes (SortingMode)2.
        /// </summary>
        private File ReaderToFile(DbDataReader reader)
        {
            var fileConfig = new FileConfig();
            // Only a stored byte of exactly 1 reads as true; 0 or any other value gives false.
            fileConfig.WeighingConfig.Saving.EnableMoreBirds =
                (byte)reader["EnableMoreBirds"] == (byte)1;
            fileConfig.WeighingConfig.Saving.NumberOfBirds =
                (byte)reader["NumberOfBirds"];
            fileConfig.WeighingConfig.WeightSorting.Mode =
                (global::Bat1.Config.SortingMode)(byte)reader["WeightSortingMode"];
            fileConfig.WeighingConfig.WeightSorting.LowLimit =
                (double)reader["LowLimit"];
            fileConfig.WeighingConfig.WeightSorting.HighLimit =
                (double)reader["HighLimit"];
            fileConfig.WeighingConfig.Saving.Mode =
                (global::Bat1.Config.SavingMode)(byte)reader["SavingMode"];
            fileConfig.WeighingConfig.Saving.Filter =
                (double)reader["Filter"];
            fileConfig.WeighingConfig.Saving.StabilisationTime =
                (double)reader["StabilizationTime"];
            fileConfig.WeighingConfig.Saving.StabilisationRange =
                (double)reader["StabilizationRange"];
            fileConfig.WeighingConfig.Saving.MinimumWeight =
                (double)reader["MinimumWeight"];
            return new File(
                (string)reader["Name"],
                (string)reader["Note"],
                fileConfig);
        }

        /// <summary>
        /// Returns every file of the scale configuration in reader order. Through fileIdList it
        /// also returns the matching FileIds, so fileIdList[i] is the id of the i-th file in the
        /// returned list. Both lists are empty when the configuration has no files.
        /// </summary>
        public FileList LoadFileList(
            long scaleConfigId,
            out List<long> fileIdList)
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                    + " WHERE ScaleConfigId = @ScaleConfigId"
                   )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    var fileList = new FileList();
                    // The out list is created before any row is read, so a configuration with zero
                    // rows still gives the caller an empty list.
                    fileIdList = new List<long>();
                    while (reader.Read())
                    {
                        fileIdList.Add((long)reader["FileId"]);
                        fileList.Add(ReaderToFile(reader));
                    }

                    return fileList;
                }
            }
        }

        /// <summary>
        /// Returns null, rather than throwing, when no row has this FileId.
        /// </summary>
        public File Load(long fileId)
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM "
                    + TableName
                    + " WHERE FileId = @FileId"
                   )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FileId", fileId));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() ? ReaderToFile(reader) : null;
                }
            }
        }

        /// <summary>
        /// Finds the file by configuration and name and returns -1 when none matches. If several
        /// rows share the name, the first row the reader yields is used.
        /// </summary>
        public long LoadId(long scaleConfigId, string name)
        {
            using (var command = Factory.CreateCommand(
                "SELECT FileId FROM "
                    + TableName
                    + " WHERE ScaleConfigId = @ScaleConfigId"
                    + " AND Name = @Name"
                   )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", name));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    return reader.Read() ? (long)reader["FileId"] : (-1);
                }
            }
        }

        /// <summary>
        /// Unlike Load, a missing FileId throws here instead of returning null.
        /// </summary>
        public NameNote LoadNameNote(long fileId)
        {
            using (DbCommand command = Factory.CreateCommand(
                "SELECT Name, Note FROM "
                    + TableName
                    + " WHERE FileId = @FileId"
                    )
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FileId", fileId));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception(
                            $"File Id {fileId} doesn't exist");
                    }

                    return new NameNote
                        ((string) reader["Name"], (string) reader["Note"]);
                }
            }
        }

        /// <summary>
        /// A missing FileId throws, the same as in LoadNameNote.
        /// </summary>
        public string LoadName(long fileId)
        {
            using (DbCommand command = Factory.CreateCommand(
                "SELECT Name FROM "
                    + TableName
                    + " WHERE FileId = @FileId"
                    )
                )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FileId", fileId));
                using (DbDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new Exception(
                            $"File Id {fileId} doesn't exist");
                    }

                    return (string) reader["Name"];
                }
            }
        }

        /// <summary>
        /// GROUP BY Name yields each distinct name once across all scale configurations. The final
        /// order comes from List&lt;string&gt;.Sort with the default string comparer, not from the
        /// database.
        /// </summary>
        public List<string> LoadNameList()
        {
            using (var command = Factory.CreateCommand(
                "SELECT Name FROM "
                    + TableName
                    + " GROUP BY Name"
            ))
            using (var reader = command.ExecuteReader())
            {
                var nameList = new List<string>();
                while (reader.Read())
                {
                    nameList.Add((string)reader["Name"]);
                }
                
                nameList.Sort();
                return nameList;
            }
        }

        /// <summary>
        /// Each read overwrites note, so the result is the Note of the last matching row the reader
        /// yields, and an empty string when no row matches. No ORDER BY is given, so "last" means
        /// reader order.
        /// </summary>
        private string LoadLastNote(string name)
        {
            using (var command = Factory.CreateCommand(
                "SELECT Note FROM " + TableName + " WHERE Name = @Name")
            )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", name));
                using (var reader = command.ExecuteReader())
                {
                    var note = "";
                    while (reader.Read())
                    {
                        note = (string) reader["Note"];
                    }

                    return note;
                }
            }
        }

        /// <summary>
        /// Builds one NameNote per distinct file name, sorted with NameNote.CompareByName, and
        /// fills each one with the note from LoadLastNote. The first reader is disposed before the
        /// per-name queries run, and one query runs per name, so 3 distinct names cost 4 queries in
        /// all.
        /// </summary>
        public List<NameNote> LoadNameNoteList()
        {
            var noteList = new List<NameNote>();
            using (var command = Factory.CreateCommand(
                "SELECT Name, Note FROM "
                    + TableName
                    + " GROUP BY Name"
            ))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // The note starts empty and is filled in after sorting.
                    noteList.Add(
                        new NameNote((string)reader["Name"], ""));
                }
            }
            
            noteList.Sort(NameNote.CompareByName);
            
            foreach (var nameNote in noteList)
            {
                nameNote.SetNote(LoadLastNote(nameNote.Name));
            }
            
            return noteList;
        }

        /// <summary>
        /// Renames the file and replaces its note. An unknown FileId updates no rows and raises
        /// nothing.
        /// </summary>
        public void Update(long fileId, string name, string note)
        {
            if (name == "")
            {
                throw new Exception("File name cannot be empty");
            }

            using (var command = Factory.CreateCommand(
                "UPDATE "
                    + TableName
                    + " SET Name = @Name, Note = @Note"
                    + " WHERE FileId = @FileId"
                   )
               )
            {
                command.Parameters.Clear();
                command.Parameters.Add(
                    Factory.CreateParameter("@FileId", fileId));
                command.Parameters.Add(
                    Factory.CreateParameter("@Name", name));
                command.Parameters.Add(
                    Factory.CreateParameter("@Note", note));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs for each file in scaleConfig.FileList. It writes LowLimit and HighLimit from the
        /// first weight-sorting category, plus the saving MinimumWeight. Rows are matched by
        /// ScaleConfigId and Name, so every stored row with that name in the configuration gets the
        /// values, and a file with no stored row changes nothing. An empty Categories makes First()
        /// throw InvalidOperationException, and files handled before it stay updated.
        /// </summary>
        public void ChangeUnits(
            long scaleConfigId,
            ScaleConfig scaleConfig,
            WeightUnits oldUnits)
        {
            foreach (var file in scaleConfig.FileList.List)
            {
                // A new command is built for each file; only the parameter values differ between
                // them.
                using (var command = Factory.CreateCommand(
                    "UPDATE "
                        + TableName
                        + " SET LowLimit = @LowLimit"
                        + ", HighLimit = @HighLimit"
                        + ", MinimumWeight = @MinimumWeight"
                        + " WHERE ScaleConfigId = @ScaleConfigId"
                        + " AND Name = @Name"
                    )
                )
                {
                    command.Parameters.Clear();
                    command.Parameters.Add(
                        Factory.CreateParameter("@LowLimit",
                            file.FileConfig.WeighingConfig.WeightSorting
                                .Categories.First().LowLimit));
                    command.Parameters.Add(
                        Factory.CreateParameter("@HighLimit",
                            file.FileConfig.WeighingConfig.WeightSorting
                                .Categories.First().HighLimit));
                    command.Parameters.Add(
                        Factory.CreateParameter("@MinimumWeight",
                            file.FileConfig.WeighingConfig.Saving
                                .MinimumWeight));
                    command.Parameters.Add(
                        Factory.CreateParameter("@ScaleConfigId",
                            scaleConfigId));
                    command.Parameters.Add(
                        Factory.CreateParameter("@Name", file.Name));
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
