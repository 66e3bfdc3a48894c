/*
 * Stores scale configurations in one database table. Create builds the schema for a new database,
 * and Update appends later columns to an older table and fills them with defaults, so both end
 * with the same column order. Add and Update(id, config) flatten a ScaleConfig into named
 * parameters through the shared AddParameters, and Load reverses that mapping column by column.
 * The four-digit password travels as one integer via EncodePassword and DecodePassword, and
 * separator characters travel as one-character strings. Rows may be stored with or without a Name;
 * LoadNameList returns only named rows, while LoadScaleNameList returns the distinct ScaleName
 * values.
 */
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device.Models;
using System;
using System.Collections.Generic;

namespace Syvilin.Bat1.Database.Tables
{
    /// <summary>
    /// Table wrapper for the table named ScaleConfigs; TableName and Factory come from the base
    /// class and supply the table name, the SQL type names, commands and parameters used
    /// throughout.
    /// </summary>
    public class ScaleConfigs : DatabaseTable
    {
        #region --- Konstruktoren ---

        public ScaleConfigs(DatabaseFactory factory)
            : base("ScaleConfigs", factory)
        { }

        #endregion
        #region --- Öffentliche Methoden ---

        public void Create()
        {
            // The column order here is what Add relies on, because its INSERT lists values by
            // position. The last five columns sit in the same order the Update steps append them,
            // so fresh and migrated tables match. ScaleConfigId is autoincremented, which is why
            // Add passes NULL for it.
            Create(
                "CREATE TABLE " + TableName + " (" +
                "ScaleConfigId " + Factory.TypeLong + " PRIMARY KEY AUTOINCREMENT," +
                "Name " + Factory.TypeNVarChar + "(100)," +
                "MajorVersion " + Factory.TypeSmallInt + "," +
                "MinorVersion " + Factory.TypeSmallInt + "," +
                "BuildVersion " + Factory.TypeSmallInt + "," +
                "HwVersion " + Factory.TypeByte + "," +
                "ScaleName " + Factory.TypeNVarChar + "(15)," +
                "Country " + Factory.TypeByte + "," +
                "Language " + Factory.TypeByte + "," +
                "DateFormat " + Factory.TypeByte + "," +
                "DateSeparator1 " + Factory.TypeNChar + "(1)," +
                "DateSeparator2 " + Factory.TypeNChar + "(1)," +
                "TimeFormat " + Factory.TypeByte + "," +
                "TimeSeparator " + Factory.TypeNChar + "(1)," +
                "DaylightSavingMode " + Factory.TypeByte + "," +
                "Units " + Factory.TypeByte + "," +
                "UnitsDivision " + Factory.TypeDouble + "," +
                "SoundsToneDefault " + Factory.TypeByte + "," +
                "SoundsToneLight " + Factory.TypeByte + "," +
                "SoundsToneOk " + Factory.TypeByte + "," +
                "SoundsToneHeavy " + Factory.TypeByte + "," +
                "SoundsToneKeyboard " + Factory.TypeByte + "," +
                "SoundsEnableSpecial " + Factory.TypeByte + "," +
                "SoundsVolumeKeyboard " + Factory.TypeByte + "," +
                "SoundsVolumeSaving " + Factory.TypeByte + "," +
                "DisplayMode " + Factory.TypeByte + "," +
                "BacklightMode " + Factory.TypeByte + "," +
                "BacklightIntensity " + Factory.TypeByte + "," +
                "BacklightDuration " + Factory.TypeByte + "," +
                "PrinterPaperWidth " + Factory.TypeByte + "," +
                "PrinterCommFormat " + Factory.TypeByte + "," +
                "PrinterCommSpeed " + Factory.TypeInteger + "," +
                "PowerOffTimeout " + Factory.TypeSmallInt + "," +
                "EnableMoreBirds " + Factory.TypeByte + "," +
                "EnableFileParameters " + Factory.TypeByte + "," +
                "EnablePassword " + Factory.TypeByte + "," +
                "Password " + Factory.TypeInteger + "," +
                "WeightSortingMode " + Factory.TypeByte + "," +
                "SavingMode " + Factory.TypeByte + "," +
                "Filter " + Factory.TypeDouble + "," +
                "StabilisationTime " + Factory.TypeDouble + "," +
                "MinimumWeight " + Factory.TypeDouble + "," +
                "StabilisationRange " + Factory.TypeDouble + "," +
                "UniformityRange " + Factory.TypeByte + "," +
                "HistogramMode " + Factory.TypeByte + "," +
                "HistogramRange " + Factory.TypeByte + "," +
                "HistogramStep " + Factory.TypeDouble + "," +
                "ActiveFileIndex " + Factory.TypeSmallInt + "," +
                "WeighingCapacity " + Factory.TypeByte + "," +
                "NumberOfBirds " + Factory.TypeByte + "," +
                "LowLimit " + Factory.TypeDouble + "," +
                "HighLimit " + Factory.TypeDouble + 
                ")");
        }

        #endregion
        #region --- Methoden ---

        /// <summary>
        /// Adds ActiveFileIndex to a table created before that column existed; the ColumnExists
        /// check turns the step into a no-op on new or already migrated tables, so Update can be
        /// run repeatedly.
        /// </summary>
        private void UpdateToVersion_7_0_1_0()
        {
            if (ColumnExists("ActiveFileIndex"))
                return;

            AddColumn("ActiveFileIndex", Factory.TypeSmallInt);

            // Existing rows get -1, because the new column would otherwise hold NULL and the
            // (short) cast in Load would fail on it.
            using (var command = Factory.CreateCommand("UPDATE " + TableName + " SET ActiveFileIndex = @ActiveFileIndex"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ActiveFileIndex", -1));
                command.ExecuteNonQuery();
            }
        }

        private void UpdateToVersion_7_0_2_0()
        {
            if (ColumnExists("WeighingCapacity"))
                return;

            // Same pattern as the previous step: the column is appended only when missing, then
            // filled in every existing row.
            AddColumn("WeighingCapacity", Factory.TypeByte);

            using (var command = Factory.CreateCommand("UPDATE " + TableName + " SET WeighingCapacity = @WeighingCapacity"))
            {
                command.Parameters.Clear();
                // Every existing row gets the WeighingCapacity enum value 0, passed as that enum
                // type just as AddParameters passes config.Units.WeighingCapacity.
                command.Parameters.Add(Factory.CreateParameter("@WeighingCapacity", (Syvilin.Bat.Common.WeighingCapacity)0));
                command.ExecuteNonQuery();
            }
        }

        private void UpdateToVersion_8_0_4_0()
        {
            // Only NumberOfBirds is checked; its presence is taken to mean LowLimit and HighLimit
            // exist too, since this step adds all three together.
            if (ColumnExists("NumberOfBirds"))
                return;

            AddColumn("NumberOfBirds", Factory.TypeByte);
            AddColumn("LowLimit", Factory.TypeDouble);
            AddColumn("HighLimit", Factory.TypeDouble);

            // One statement fills all three new columns in every row with 0 birds, low limit 1 and
            // high limit 2, so Load meets no NULL in them.
            using (var command = Factory.CreateCommand("UPDATE " + TableName + 
                " SET NumberOfBirds=@NumberOfBirds, LowLimit=@LowLimit, HighLimit=@HighLimit"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@NumberOfBirds", 0));
                command.Parameters.Add(Factory.CreateParameter("@LowLimit", 1));
                command.Parameters.Add(Factory.CreateParameter("@HighLimit", 2));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs the schema steps oldest first; this order fixes the order of the appended columns,
        /// which must match Create and the positional INSERT in Add.
        /// </summary>
        public void Update()
        {
            UpdateToVersion_7_0_1_0();
            UpdateToVersion_7_0_2_0();
            UpdateToVersion_8_0_4_0();
        }

        /// <summary>
        /// Encodes a configuration's password into one number
        /// The password is split into 4 least-significant decimal digits
        /// where each digit represents one password character.
        /// </summary>
        /// <param name="config">ScaleConfig containing the password to encode</param>
        private static Int32 EncodePassword(ScaleConfig config)
        {
            // Worked example: digits {1,2,3,4} leave 10, 120, 1230 and 12340 after the four
            // passes, and the final division by 10 undoes the last shift to give 1234.
            var result = 0;

            // Each pass adds one element and shifts left by one decimal place, so the first
            // element ends up as the most significant digit.
            for (int i = 0; i < 4; ++i)
            {
                // With the password disabled no element is read, so Password may be null or short
                // and the result is 0; when enabled, at least four elements are needed, and each
                // must be 0 to 9 to decode unchanged, because a larger value carries into the next
                // digit.
                if (config.PasswordConfig.Enable == true)
                    result += config.PasswordConfig.Password[i];

                result *= 10;
            }

            return result / 10;
        }

        /// <summary>
        /// Reverses EncodePassword by peeling decimal digits off the right: 1234 gives {1,2,3,4}, 0
        /// gives four zeros, and any digits beyond the fourth are dropped, so 12345 gives
        /// {2,3,4,5}.
        /// </summary>
        private static byte[] DecodePassword(Int32 encoded)
        {
            var result = new byte[4];

            // Walks from the last index backwards so the least significant digit lands in index 3.
            for (int i = 3; i >= 0; --i)
            {
                result[i] = (byte) (encoded % 10);
                encoded /= 10;
            }

            return result;
        }

        private void AddParameters(ScaleConfig config, System.Data.Common.DbCommand command)
        {
            // Replaces a missing WeighingConfig with a default one on the caller's object, so the
            // reads below don't start from null; the passed config is changed by this.
            if (config.WeighingConfig == null)
                config.WeighingConfig = new WeighingConfig();

            // Packs the hardware version as Major * 10 + Minor into the byte column, for example
            // 1.2 becomes 12; a missing hardware version is stored as 0.
            int hardwareVersion = ((config.Version.Hardware == null) ? 0 :
                config.Version.Hardware.Major * 10 + config.Version.Hardware.Minor);

            command.Parameters.Add(Factory.CreateParameter("@MajorVersion", config.Version.Firmware?.Major ?? 0));
            command.Parameters.Add(Factory.CreateParameter("@MinorVersion", config.Version.Firmware?.Minor ?? 0));
            // System.Version reports Build as -1 when only major and minor were given, so it is
            // clamped to 0; a missing firmware version stores 0 for all three parts.
            command.Parameters.Add(Factory.CreateParameter("@BuildVersion", Math.Max(config.Version.Firmware?.Build ?? 0, 0)));
            command.Parameters.Add(Factory.CreateParameter("@HwVersion", hardwareVersion));
            command.Parameters.Add(Factory.CreateParameter("@ScaleName", config.ScaleName));
            command.Parameters.Add(Factory.CreateParameter("@Country", config.Country));
            command.Parameters.Add(Factory.CreateParameter("@Language", config.LanguageInDatabase));
            command.Parameters.Add(Factory.CreateParameter("@DateFormat", config.DateFormat));
            // Separator chars are stored as one-character strings to fit the NChar(1) columns;
            // Load turns them back into chars with FirstChar.
            command.Parameters.Add(Factory.CreateParameter("@DateSeparator1", config.DateSeparator1.ToString()));
            command.Parameters.Add(Factory.CreateParameter("@DateSeparator2", config.DateSeparator2.ToString()));
            command.Parameters.Add(Factory.CreateParameter("@TimeFormat", config.TimeFormat));
            command.Parameters.Add(Factory.CreateParameter("@TimeSeparator", config.TimeSeparator.ToString()));
            command.Parameters.Add(Factory.CreateParameter("@DaylightSavingMode", config.DaylightSavingMode));

            command.Parameters.Add(Factory.CreateParameter("@Units", config.Units.Units));
            command.Parameters.Add(Factory.CreateParameter("@UnitsDivision", config.Units.Division));

            command.Parameters.Add(Factory.CreateParameter("@SoundsToneDefault", config.Sounds.ToneDefault));
            command.Parameters.Add(Factory.CreateParameter("@SoundsToneLight", config.Sounds.ToneLight));
            command.Parameters.Add(Factory.CreateParameter("@SoundsToneOk", config.Sounds.ToneOk));
            command.Parameters.Add(Factory.CreateParameter("@SoundsToneHeavy", config.Sounds.ToneHeavy));
            command.Parameters.Add(Factory.CreateParameter("@SoundsToneKeyboard", config.Sounds.ToneKeyboard));
            command.Parameters.Add(Factory.CreateParameter("@SoundsEnableSpecial", config.Sounds.EnableSpecial));
            command.Parameters.Add(Factory.CreateParameter("@SoundsVolumeKeyboard", config.Sounds.VolumeKeyboard));
            command.Parameters.Add(Factory.CreateParameter("@SoundsVolumeSaving", config.Sounds.VolumeSaving));

            command.Parameters.Add(Factory.CreateParameter("@DisplayMode", config.Display.Mode));
            command.Parameters.Add(Factory.CreateParameter("@BacklightMode", config.Display.Backlight.Mode));
            command.Parameters.Add(Factory.CreateParameter("@BacklightIntensity", config.Display.Backlight.Intensity));
            command.Parameters.Add(Factory.CreateParameter("@BacklightDuration", config.Display.Backlight.Duration));

            command.Parameters.Add(Factory.CreateParameter("@PrinterPaperWidth", config.Printer.PaperWidth));
            command.Parameters.Add(Factory.CreateParameter("@PrinterCommFormat", config.Printer.CommunicationFormat));
            command.Parameters.Add(Factory.CreateParameter("@PrinterCommSpeed", config.Printer.CommunicationSpeed));
            command.Parameters.Add(Factory.CreateParameter("@PowerOffTimeout", config.PowerOffTimeout));
            command.Parameters.Add(Factory.CreateParameter("@EnableMoreBirds", config.WeighingConfig.Saving.EnableMoreBirds));
            command.Parameters.Add(Factory.CreateParameter("@EnableFileParameters", config.EnableFileParameters));

            command.Parameters.Add(Factory.CreateParameter("@EnablePassword", config.PasswordConfig.Enable));
            // Both the flag and the encoded password are stored; a disabled password encodes as 0
            // whatever digits the config holds.
            command.Parameters.Add(Factory.CreateParameter("@Password", EncodePassword(config)));

            command.Parameters.Add(Factory.CreateParameter("@WeightSortingMode", config.WeighingConfig.WeightSorting.Mode));
            command.Parameters.Add(Factory.CreateParameter("@SavingMode", config.WeighingConfig.Saving.Mode));
            command.Parameters.Add(Factory.CreateParameter("@Filter", config.WeighingConfig.Saving.Filter));
            command.Parameters.Add(Factory.CreateParameter("@StabilisationTime", config.WeighingConfig.Saving.StabilisationTime));
            command.Parameters.Add(Factory.CreateParameter("@MinimumWeight", config.WeighingConfig.Saving.MinimumWeight));
            command.Parameters.Add(Factory.CreateParameter("@StabilisationRange", config.WeighingConfig.Saving.StabilisationRange));

            command.Parameters.Add(Factory.CreateParameter("@UniformityRange", config.StatisticConfig.UniformityRange));
            command.Parameters.Add(Factory.CreateParameter("@HistogramMode", config.StatisticConfig.Histogram.Mode));
            command.Parameters.Add(Factory.CreateParameter("@HistogramRange", config.StatisticConfig.Histogram.Range));
            command.Parameters.Add(Factory.CreateParameter("@HistogramStep", config.StatisticConfig.Histogram.Step));

            // Cast to short to match the SmallInt column, which Load reads back as short.
            command.Parameters.Add(Factory.CreateParameter("@ActiveFileIndex", (short)config.ActiveFileIndex));

            command.Parameters.Add(Factory.CreateParameter("@WeighingCapacity", config.Units.WeighingCapacity));

            command.Parameters.Add(Factory.CreateParameter("@NumberOfBirds", config.WeighingConfig.Saving.NumberOfBirds));
            command.Parameters.Add(Factory.CreateParameter("@LowLimit", config.WeighingConfig.WeightSorting.LowLimit));
            command.Parameters.Add(Factory.CreateParameter("@HighLimit", config.WeighingConfig.WeightSorting.HighLimit));
        }

        /// <summary>
        /// Inserts a new row and returns its generated ScaleConfigId. Name may be null, in which
        /// case LoadNameList skips the row and GetId can't find it, since Name = NULL never matches
        /// in SQL.
        /// </summary>
        public long Add(ScaleConfig config, string name)
        {
            if (config == null)
                throw new ArgumentNullException("config");

            // VALUES is positional, so this list must follow Create's column order exactly. NULL
            // lets AUTOINCREMENT pick the id, and the trailing SELECT last_insert_rowid() returns
            // that id as the scalar result of the batch.
            using (var command = Factory.CreateCommand(
                "INSERT INTO " + TableName + " VALUES (" +
                "NULL, @Name," +
                "@MajorVersion, @MinorVersion, @BuildVersion, @HwVersion," +
                "@ScaleName, @Country," +
                "@Language, @DateFormat, @DateSeparator1, @DateSeparator2, @TimeFormat, @TimeSeparator," +
                "@DaylightSavingMode, @Units, @UnitsDivision, @SoundsToneDefault, @SoundsToneLight, @SoundsToneOk," +
                "@SoundsToneHeavy, @SoundsToneKeyboard, @SoundsEnableSpecial, @SoundsVolumeKeyboard," +
                "@SoundsVolumeSaving, @DisplayMode, @BacklightMode, @BacklightIntensity, @BacklightDuration," +
                "@PrinterPaperWidth, @PrinterCommFormat, @PrinterCommSpeed, @PowerOffTimeout," +
                "@EnableMoreBirds, @EnableFileParameters, @EnablePassword, @Password, @WeightSortingMode," +
                "@SavingMode, @Filter, @StabilisationTime, @MinimumWeight, @StabilisationRange," +
                "@UniformityRange, @HistogramMode, @HistogramRange, @HistogramStep, @ActiveFileIndex, @WeighingCapacity," +
                "@NumberOfBirds, @LowLimit, @HighLimit); " +
                "SELECT last_insert_rowid()"))
            {
                // The parameters are cleared so the command starts empty; @Name goes in first,
                // then the shared set.
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@Name", name));
                AddParameters(config, command);
                // SQLite returns last_insert_rowid() as a 64-bit integer, which unboxes to long.
                return (long)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Overwrites every setting of an existing row but never its Name; an unknown id changes no
        /// row and raises no error.
        /// </summary>
        public void Update(long scaleConfigId, ScaleConfig config)
        {
            using (var command = Factory.CreateCommand(
                 "UPDATE " + TableName + " SET " +
                 "MajorVersion=@MajorVersion, MinorVersion=@MinorVersion, BuildVersion=@BuildVersion, HwVersion=@HwVersion, " +
                 "ScaleName=@ScaleName, Country=@Country," +
                 "Language=@Language, DateFormat=@DateFormat, DateSeparator1=@DateSeparator1, DateSeparator2=@DateSeparator2, " +
                 "TimeFormat=@TimeFormat, TimeSeparator=@TimeSeparator," +
                 "DaylightSavingMode=@DaylightSavingMode, Units=@Units, UnitsDivision=@UnitsDivision, " +
                 "SoundsToneDefault=@SoundsToneDefault, SoundsToneLight=@SoundsToneLight, SoundsToneOk=@SoundsToneOk," +
                 "SoundsToneHeavy=@SoundsToneHeavy, SoundsToneKeyboard=@SoundsToneKeyboard, " +
                 "SoundsEnableSpecial=@SoundsEnableSpecial, SoundsVolumeKeyboard=@SoundsVolumeKeyboard," +
                 "SoundsVolumeSaving=@SoundsVolumeSaving, " +
                 "DisplayMode=@DisplayMode, BacklightMode=@BacklightMode, BacklightIntensity=@BacklightIntensity, " +
                 "BacklightDuration=@BacklightDuration," +
                 "PrinterPaperWidth=@PrinterPaperWidth, PrinterCommFormat=@PrinterCommFormat, " +
                 "PrinterCommSpeed=@PrinterCommSpeed, PowerOffTimeout=@PowerOffTimeout," +
                 "EnableMoreBirds=@EnableMoreBirds, EnableFileParameters=@EnableFileParameters, " +
                 "EnablePassword=@EnablePassword, Password=@Password," +
                 "WeightSortingMode=@WeightSortingMode, SavingMode=@SavingMode, Filter=@Filter, " +
                 "StabilisationTime=@StabilisationTime, MinimumWeight=@MinimumWeight," +
                 "StabilisationRange=@StabilisationRange, UniformityRange=@UniformityRange, " +
                 "HistogramMode=@HistogramMode, HistogramRange=@HistogramRange, HistogramStep=@HistogramStep," +
                 "ActiveFileIndex=@ActiveFileIndex, WeighingCapacity=@WeighingCapacity, NumberOfBirds=@NumberOfBirds, " +
                 "LowLimit=@LowLimit, HighLimit=@HighLimit " +
                 "WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                AddParameters(config, command);
                // @ScaleConfigId feeds only the WHERE clause; the parameters are matched by name,
                // so adding it after the shared set is fine.
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Stores a configuration without a Name.
        /// </summary>
        public long Add(ScaleConfig config)
        {
            return Add(config, null);
        }

        public bool Exists(string name)
        {
            return ValueExists("Name", name);
        }

        /// <summary>
        /// Returns the id of the first row with this name. With no match, ExecuteScalar yields null
        /// and the unboxing cast throws, so the name must exist.
        /// </summary>
        public long GetId(string name)
        {
            using (var command = Factory.CreateCommand(
                "SELECT ScaleConfigId FROM " + TableName + " WHERE Name = @Name"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@Name", name));
                return (long)command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Returns the number of rows removed: 1 for an existing id, 0 otherwise.
        /// </summary>
        public int Delete(long scaleConfigId)
        {
            using (var command = Factory.CreateCommand(
                "DELETE FROM " + TableName + " WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Turns a stored separator back into a char, using a space for a null or empty string;
        /// longer strings keep only their first character.
        /// </summary>
        private static char FirstChar(string text)
        {
            return string.IsNullOrEmpty(text) ? ' ' : text[0];
        }

        /// <summary>
        /// Rebuilds a ScaleConfig from one row, reading columns by name, so column order doesn't
        /// matter here. Each unboxing cast must match the stored type, and a NULL in any column
        /// read here fails its cast, which is why the Update steps fill defaults.
        /// </summary>
        public ScaleConfig Load(long scaleConfigId)
        {
            using (var command = Factory.CreateCommand(
                "SELECT * FROM " + TableName + " WHERE ScaleConfigId = @ScaleConfigId"))
            {
                command.Parameters.Clear();
                command.Parameters.Add(Factory.CreateParameter("@ScaleConfigId", scaleConfigId));

                using (var reader = command.ExecuteReader())
                {
                    // An unknown id is treated as an error rather than returned as null.
                    if (!reader.Read())
                        throw new Exception(string.Format("Scale configuration Id {0} doesn't exist", scaleConfigId));

                    var config = new ScaleConfig();
                    
                    // Unboxing needs the exact stored type: SmallInt columns are read as short,
                    // Byte columns as byte, Double columns as double and Integer as int.
                    short major = (short)reader["MajorVersion"];
                    short minor = (short)reader["MinorVersion"];
                    short build = (short)reader["BuildVersion"];
                    // A stored build of 0 yields a three-part version, so a two-part firmware
                    // version saved earlier comes back as major.minor.0.
                    config.Version.Firmware = new System.Version(major, minor, build);

                    byte hwVersion = (byte)reader["HwVersion"];
                    // Hands back the packed Major * 10 + Minor byte written by AddParameters for
                    // unpacking.
                    config.Version.SetHardwareVersionFromNumber(hwVersion);

                    config.ScaleName = (string)reader["ScaleName"];
                    config.Country = (global::Bat1.Config.Country)(byte)reader["Country"];
                    config.LanguageInDatabase = (Syvilin.Bat1.Library.Device.Models.Language.ScaleLanguagesInDatabase)(byte)reader["Language"];
                    config.DateFormat = (global::Bat1.Config.DateFormat) (byte)reader["DateFormat"];
                    config.DateSeparator1 = FirstChar((string)reader["DateSeparator1"]);
                    config.DateSeparator2 = FirstChar((string)reader["DateSeparator2"]);
                    config.TimeFormat = (global::Bat1.Config.TimeFormat)(byte)reader["TimeFormat"];
                    config.TimeSeparator = FirstChar((string)reader["TimeSeparator"]);
                    config.DaylightSavingMode = (global::Bat1.Config.DstType)(byte)reader["DaylightSavingMode"];

                    config.Units.Units = (Syvilin.Bat.Common.Units.WeightUnits)(byte)reader["Units"];
                    config.Units.Division = (double)reader["UnitsDivision"];

                    config.Sounds.ToneDefault = (global::Bat1.Config.BeepTone)(byte)reader["SoundsToneDefault"];
                    config.Sounds.ToneLight = (global::Bat1.Config.BeepTone)(byte)reader["SoundsToneLight"];
                    config.Sounds.ToneOk = (global::Bat1.Config.BeepTone)(byte)reader["SoundsToneOk"];
                    config.Sounds.ToneHeavy = (global::Bat1.Config.BeepTone)(byte)reader["SoundsToneHeavy"];
                    config.Sounds.ToneKeyboard = (global::Bat1.Config.BeepTone)(byte)reader["SoundsToneKeyboard"];
                    // Flags are stored as bytes and read as true only when the stored value is
                    // exactly 1.
                    config.Sounds.EnableSpecial = (byte)reader["SoundsEnableSpecial"] == 1;
                    config.Sounds.VolumeKeyboard = (byte)reader["SoundsVolumeKeyboard"];
                    config.Sounds.VolumeSaving = (byte)reader["SoundsVolumeSaving"];

                    config.Display.Mode = (global::Bat1.Config.DisplayMode)(byte)reader["DisplayMode"];
                    config.Display.Backlight.Mode = (global::Bat1.Config.BacklightMode)(byte)reader["BacklightMode"];
                    config.Display.Backlight.Intensity = (byte)reader["BacklightIntensity"];
                    config.Display.Backlight.Duration = (byte)reader["BacklightDuration"];

                    config.Printer.PaperWidth = (byte)reader["PrinterPaperWidth"];
                    config.Printer.CommunicationFormat = (global::Bat1.Config.ComPortSettings)(byte)reader["PrinterCommFormat"];
                    config.Printer.CommunicationSpeed = (int)reader["PrinterCommSpeed"];
                    config.PowerOffTimeout = (short)reader["PowerOffTimeout"];

                    // A fresh WeighingConfig is created before its Saving and WeightSorting parts
                    // are filled from the row.
                    config.WeighingConfig = new WeighingConfig();
                    config.WeighingConfig.Saving.EnableMoreBirds = (byte)reader["EnableMoreBirds"] == 1;
                    config.EnableFileParameters = (byte)reader["EnableFileParameters"] == 1;

                    config.PasswordConfig.Enable = (byte)reader["EnablePassword"] == 1;
                    // The digits are restored even when EnablePassword is false; in that case they
                    // are all 0, because EncodePassword stored 0.
                    config.PasswordConfig.Password = DecodePassword((Int32)reader["Password"]);

                    config.WeighingConfig.WeightSorting.Mode = (global::Bat1.Config.SortingMode) (byte)reader["WeightSortingMode"];
                    config.WeighingConfig.Saving.Mode = (global::Bat1.Config.SavingMode) (byte)reader["SavingMode"];
                    config.WeighingConfig.Saving.Filter = (double)reader["Filter"];
                    config.WeighingConfig.Saving.StabilisationTime = (double)reader["StabilisationTime"];
                    config.WeighingConfig.Saving.MinimumWeight = (double)reader["MinimumWeight"];
                    config.WeighingConfig.Saving.StabilisationRange = (double)reader["StabilisationRange"];

                    config.StatisticConfig.UniformityRange = (byte)reader["UniformityRange"];
                    // The histogram settings replace the whole object instead of being set on an
                    // existing instance.
                    config.StatisticConfig.Histogram = new Syvilin.Bat1.Models.HistogramConfig() {
                        Mode = (global::Bat1.Config.HistogramMode)(byte)reader["HistogramMode"],
                        Range = (byte)(byte)reader["HistogramRange"],
                        Step = (double)reader["HistogramStep"]
                    };
                    config.ActiveFileIndex = (short)reader["ActiveFileIndex"];

                    config.Units.WeighingCapacity = (Syvilin.Bat.Common.WeighingCapacity)(byte)reader["WeighingCapacity"];

                    config.WeighingConfig.Saving.NumberOfBirds = (byte)reader["NumberOfBirds"];
                    config.WeighingConfig.WeightSorting.LowLimit = (double)reader["LowLimit"];
                    config.WeighingConfig.WeightSorting.HighLimit = (double)reader["HighLimit"];

                    return config;
                }
            }
        }

        /// <summary>
        /// Returns the names of all named configurations in the order the database yields them;
        /// unnamed rows stored through Add(config) are left out.
        /// </summary>
        public List<string> LoadNameList()
        {
            // The command is declared outside try so finally can dispose it; it stays null if
            // CreateCommand throws, hence the null-conditional call.
            System.Data.Common.DbCommand command = null;
            try
            {
                // NULL names are filtered in SQL, so the string cast below never meets DBNull.
                command = Factory.CreateCommand("SELECT Name FROM " + TableName + " WHERE Name IS NOT NULL");
                using (var reader = command.ExecuteReader())
                {
                    var result = new List<string>();
                    while (reader.Read())
                        result.Add((string)reader["Name"]);
                    return result;
                }
            }
            finally
            {
                command?.Dispose();
            }
        }

        /// <summary>
        /// Returns each distinct ScaleName once, sorted; GROUP BY collapses rows that share a name.
        /// </summary>
        public List<string> LoadScaleNameList()
        {
            System.Data.Common.DbCommand command = null;
            try
            {
                command = Factory.CreateCommand("SELECT ScaleName FROM " + TableName + " GROUP BY ScaleName");
                using (var reader = command.ExecuteReader())
                {
                    var result = new List<string>();
                    while (reader.Read())
                        result.Add((string)reader["ScaleName"]);
                    // Sorted in code with the default string comparer, whatever order the grouping
                    // returned.
                    result.Sort();
                    return result;
                }
            }
            finally
            {
                command?.Dispose();
            }
        }

        #endregion
    }
}
