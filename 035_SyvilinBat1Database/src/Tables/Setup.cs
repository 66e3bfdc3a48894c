using System;
using System.Data.Common;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Database.Tables
{
    public class Setup : DatabaseTable
    {
        /// <summary>
        /// Upper bound, exclusive, that Load accepts for a stored language; anything at or above it
        /// falls back to English.
        /// </summary>
        private const int LanguageCount = 14;

        public Setup(DatabaseFactory factory) : base("Setup", factory)
        {
        }

        public void Create()
        {
            // Version columns and Language are small ints and the other settings are bytes. Save
            // writes these same widths and Load casts them back, so a type change here has to be
            // matched in both.
            Create("CREATE TABLE " + TableName + " ("
                   + "MajorVersion " + Factory.TypeSmallInt + "," 
                   + "MinorVersion " + Factory.TypeSmallInt + ","
                   + "DatabaseVersion " + Factory.TypeSmallInt + ","
                   + "BuildVersion " + Factory.TypeSmallInt + ","
                   + "Language " + Factory.TypeSmallInt + ","
                   + "ManualUnits " + Factory.TypeByte + ","
                   + "CurveUnits " + Factory.TypeByte + ","
                   + "ExportFormat " + Factory.TypeByte + ","
                   + "CsvTemplate " + Factory.TypeByte + ","
                   + "CsvDelimiter " + Factory.TypeByte + ","
                   + "CsvDecimalSeparator " + Factory.TypeByte + ","
                   + "CsvEncoding " + Factory.TypeByte + ")");
            // Writing the default row at once keeps the one-row rule that Check enforces and that
            // Load and LoadVersion need to find data.
            SetDefaults();
        }

        private void SetDefaults()
        {
            // Save also stamps the current software version, so a fresh table records the version
            // that created it.
            Save(new Library.Device.Models.Setup());
        }

        /// <summary>
        /// Adds the DatabaseVersion and Language columns, which leaves existing rows NULL in both.
        /// Load reads a NULL Language as English and LoadVersion reads a NULL DatabaseVersion as 0.
        /// Checking only DatabaseVersion relies on both columns always being added together.
        /// </summary>
        private void UpdateToVersion_7_0_1_0()
        {
            if (ColumnExists("DatabaseVersion"))
            {
                return;
            }
            AddColumn("DatabaseVersion", Factory.TypeSmallInt);
            AddColumn("Language", Factory.TypeSmallInt);
        }        
        
        public void Update()
        {
            UpdateToVersion_7_0_1_0();
        }

        /// <summary>
        /// A missing table is created. Zero rows or two or more rows lead to a drop and a recreate,
        /// which replaces any stored settings with defaults. Exactly one row is left untouched.
        /// </summary>
        public void Check()
        {
            if (!Exists())
            {
                Create();
                return;
            }
            
            var rowCount = RowCount();
            if (rowCount != 1)
            {
                DropIfExists();
                Create();
            }
        }

        /// <summary>
        /// SubMinor is written into the DatabaseVersion column. Each part is cast to short to match
        /// the small int columns that LoadVersion reads back as Int16.
        /// </summary>
        private void AddVersionToCommand(DbCommand command)
        {
            command.Parameters.Add(Factory.CreateParameter("@MajorVersion", (short)Library.Device.Models.Version.SwVersion.Major));
            command.Parameters.Add(Factory.CreateParameter("@MinorVersion", (short)Library.Device.Models.Version.SwVersion.Minor));
            command.Parameters.Add(Factory.CreateParameter("@DatabaseVersion", (short)Library.Device.Models.Version.SwVersion.SubMinor));
            command.Parameters.Add(Factory.CreateParameter("@BuildVersion", (short)Library.Device.Models.Version.SwVersion.Build));
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so it rewrites every row. With the single row that Check
        /// keeps, this refreshes the stored version without touching the settings. The scalar
        /// result is ignored.
        /// </summary>
        public void SaveVersion()
        {
            using (var command = Factory.CreateCommand("UPDATE " + TableName
                                                       + " SET MajorVersion = @MajorVersion,"
                                                       + " MinorVersion = @MinorVersion,"
                                                       + " DatabaseVersion = @DatabaseVersion,"
                                                       + " BuildVersion = @BuildVersion"))
            {
                command.Parameters.Clear();
                AddVersionToCommand(command);
                command.ExecuteScalar();
            }
        }

        public void Save(Library.Device.Models.Setup setup)
        {
            // Clearing first keeps the table at one row after the insert.
            Clear();
            using (var command = Factory.CreateCommand("INSERT INTO " + TableName + " ("
                                           + "MajorVersion, MinorVersion, DatabaseVersion, BuildVersion,"
                                           + "Language, ManualUnits, CurveUnits,"
                                           + "ExportFormat, CsvTemplate, CsvDelimiter, CsvDecimalSeparator, CsvEncoding) "
                                           + "VALUES (@MajorVersion, @MinorVersion, @DatabaseVersion, @BuildVersion,"
                                           + "@Language, @ManualUnits, @CurveUnits,"
                                           + "@ExportFormat, @CsvTemplate, @CsvDelimiter, @CsvDecimalSeparator, @CsvEncoding)"))
            {
                command.Parameters.Clear();
                // The version columns always take the running software version, not any value from
                // the passed setup.
                AddVersionToCommand(command);
                command.Parameters.Add(Factory.CreateParameter("@Language", (short)setup.Language));
                command.Parameters.Add(Factory.CreateParameter("@ManualUnits", (byte)setup.ManualUnits));
                command.Parameters.Add(Factory.CreateParameter("@CurveUnits", (byte)setup.CurveUnits));
                command.Parameters.Add(Factory.CreateParameter("@ExportFormat", (byte)setup.ExportFormat));
                command.Parameters.Add(Factory.CreateParameter("@CsvTemplate", (byte)setup.CsvConfig.Template));
                command.Parameters.Add(Factory.CreateParameter("@CsvDelimiter", (byte)setup.CsvConfig.Delimiter));
                command.Parameters.Add(Factory.CreateParameter("@CsvDecimalSeparator", (byte)setup.CsvConfig.DecimalSeparator));
                command.Parameters.Add(Factory.CreateParameter("@CsvEncoding", (byte)setup.CsvConfig.Encoding));
                command.ExecuteScalar();
            }
        }

        public Library.Device.Models.Setup Load()
        {
            // Reads every column, but only the first row is used.
            using (var command = Factory.CreateCommand("SELECT * FROM " + TableName))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.HasRows)
                    {
                        throw new Exception("Setup doesn't exist");
                    }
                    var setup = new Library.Device.Models.Setup();
                    reader.Read();
                    if (reader["Language"] == DBNull.Value)
                    {
                        setup.Language = SwLanguage.English;
                    }
                    else
                    {
                        setup.Language = (SwLanguage)(short)reader["Language"];
                        // Out-of-range values are reset. For example, a stored 20 is at or above
                        // 14 and becomes English, and so does any value below Unknown. Values from
                        // Unknown up to 13 are kept as they are.
                        if (setup.Language < SwLanguage.Unknown || (int)setup.Language >= LanguageCount)
                        {
                            setup.Language = SwLanguage.English;
                        }
                    }
                    // These columns have no range check. A NULL in any of them would throw,
                    // because DBNull cannot be cast to byte.
                    setup.ManualUnits = (Syvilin.Bat.Common.Units.WeightUnits)(byte)reader["ManualUnits"];
                    setup.CurveUnits = (Syvilin.Bat.Common.Units.WeightUnits)(byte)reader["CurveUnits"];
                    setup.ExportFormat = (ExportFormat)(byte)reader["ExportFormat"];
                    setup.CsvConfig.Template = (CsvTemplate)(byte)reader["CsvTemplate"];
                    setup.CsvConfig.Delimiter = (CsvDelimiter)(byte)reader["CsvDelimiter"];
                    setup.CsvConfig.DecimalSeparator = (CsvDecimalSeparator)(byte)reader["CsvDecimalSeparator"];
                    setup.CsvConfig.Encoding = (CsvEncoding)(byte)reader["CsvEncoding"];
                    return setup;
                }
            }
        }

        /// <summary>
        /// Reads the four version columns from the first row. It throws the same "Setup doesn't
        /// exist" exception as Load when the table is empty.
        /// </summary>
        public DatabaseVersion LoadVersion()
        {
            using (var command = Factory.CreateCommand("SELECT MajorVersion, MinorVersion, DatabaseVersion, BuildVersion"
                                                       + " FROM " + TableName))
            {
                using (var reader = command.ExecuteReader())
                {
                    if (!reader.HasRows)
                    {
                        throw new Exception("Setup doesn't exist");
                    }
                    reader.Read();
                    // Values are read as Int16 because the columns are created as small ints and
                    // written as short. DatabaseVersion is NULL in a database just brought up from
                    // before 7.0.1 and counts as 0.
                    return new DatabaseVersion
                    {
                        Major = (Int16)reader["MajorVersion"],
                        Minor = (Int16)reader["MinorVersion"],
                        SubMinor = reader["DatabaseVersion"] == DBNull.Value ? (Int16)0 : (Int16)reader["DatabaseVersion"],
                        Build = (Int16)reader["BuildVersion"],
                    };
                }
            }
        }
    }
}
