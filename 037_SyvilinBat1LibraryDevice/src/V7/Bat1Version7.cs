/*
 * Maps a scale's settings, weighing files and file groups between the ScaleConfig model and a
 * communication layer that exposes one getter and one setter per device setting. It also reads
 * each file's samples into WeighingData records, and handles load and save, the clock, the logo,
 * and EEPROM dumps to and from disk. Most device-level operations first call Check, which probes
 * the device up to three times and then powers it off if it reports being on. Writing a
 * configuration deletes every file and group on the device before rebuilding them. Fractional
 * settings travel as integer tenths, and weights are converted with IntToWeight/WeightToInt in the
 * configured units. The instance owns the communication layer and disposes it along with itself.
 */
using Bat1;
using Bat1.Config;
using Bat1.Definition;
using Syvilin.Bat.Common;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Language;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Syvilin.Bat1.Library.Device.V7
{
    /// <summary>
    /// Works only through the communication layer it is given and keeps no device state of its own,
    /// so every read and every write is a live call to the device.
    /// </summary>
    public class Bat1Version7 : IBat1V7, IDisposable
    {
        /// <summary>
        /// Stores the layer used by every method. Dispose later disposes it, so the caller hands
        /// ownership over here.
        /// </summary>
        public Bat1Version7(IBat1RwAction rwAction)
        {
            CommunicationLayer = rwAction;
        }

        /// <summary>
        /// Set only in the constructor, so the layer cannot be swapped during the object's
        /// lifetime.
        /// </summary>
        public IBat1RwAction CommunicationLayer { get; private set; }

        /// <summary>
        /// Builds a complete ScaleConfig from individual device getters, including every file with
        /// its settings and every group with its file indices, so one call makes many round trips
        /// to the device.
        /// </summary>
        public virtual ScaleConfig ReadGlobalConfig()
        {
            // Read once and reused, because the language conversion below depends on it.
            var firmwareVersion = CommunicationLayer.GetFirmwareVersion();
            var scaleConfig = new ScaleConfig
            {
                Version = {Firmware = firmwareVersion, Hardware = CommunicationLayer.GetHardwareVersion()},
                ScaleName = ReadScaleName(),
                Country = CommunicationLayer.GetCountry(),
                LanguageInDatabase = ScaleLanguage.ConvertToDatabase((int) CommunicationLayer.GetLanguage(), firmwareVersion),
                DateFormat = CommunicationLayer.GetDeviceDateFormat(),
                DateSeparator1 = CommunicationLayer.GetDateSeparator1(),
                DateSeparator2 = CommunicationLayer.GetDateSeparator2(),
                TimeFormat = CommunicationLayer.GetDeviceTimeFormat(),
                TimeSeparator = CommunicationLayer.GetTimeSeparator(),
                DaylightSavingMode = CommunicationLayer.GetDaylightSavingType(),
                Units =
                {
                    Units = CommunicationLayer.GetWeighingUnits(),
                    Range = (int) CommunicationLayer.GetWeighingRange(),
                    Decimals = CommunicationLayer.GetWeighingDecimals(),
                    MaxDivision = CommunicationLayer.GetWeighingMaxDivision()
                }
            };

            // Runs after the initializer, so Units.Units is already set when the raw integer is
            // converted into a weight. The same unit drives every IntToWeight call below.
            scaleConfig.Units.Division = CommunicationLayer.GetWeighingDivision().IntToWeight(scaleConfig.Units.Units);
            scaleConfig.Units.WeighingCapacity = CommunicationLayer.GetWeighingCapacity();
            scaleConfig.Sounds.ToneDefault = CommunicationLayer.GetToneDefault();
            scaleConfig.Sounds.ToneLight = CommunicationLayer.GetToneLight();
            scaleConfig.Sounds.ToneOk = CommunicationLayer.GetToneOk();
            scaleConfig.Sounds.ToneHeavy = CommunicationLayer.GetToneHeavy();
            scaleConfig.Sounds.ToneKeyboard = CommunicationLayer.GetToneKeyboard();
            scaleConfig.Sounds.EnableSpecial = CommunicationLayer.GetEnableSpecialSounds();
            scaleConfig.Sounds.VolumeSaving = CommunicationLayer.GetVolumeSaving();
            scaleConfig.Sounds.VolumeKeyboard = CommunicationLayer.GetVolumeKeyboard();
            scaleConfig.Display.Mode = CommunicationLayer.GetDisplayMode();
            scaleConfig.Display.Contrast = CommunicationLayer.GetDisplayContrast();
            scaleConfig.Display.Backlight.Mode = CommunicationLayer.GetBacklightMode();
            scaleConfig.Display.Backlight.Intensity = CommunicationLayer.GetBacklightIntensity();
            scaleConfig.Display.Backlight.Duration = CommunicationLayer.GetBacklightDuration();
            scaleConfig.Printer.PaperWidth = CommunicationLayer.GetPrinterPaperWidth();
            scaleConfig.Printer.CommunicationFormat = CommunicationLayer.GetPrinterCommunicationFormat();
            scaleConfig.Printer.CommunicationSpeed = CommunicationLayer.GetPrinterCommunicationSpeed();
            scaleConfig.PowerOffTimeout = CommunicationLayer.GetPowerOffTimeout();
            // Always reported as true on read, whatever the device holds. ReadFileConfig still
            // reads the device's own flag to decide where each file's saving settings come from.
            scaleConfig.EnableFileParameters = true;
            scaleConfig.PasswordConfig.Password = CommunicationLayer.GetPassword();
            // An all-zero password array counts as no password, so Enable is derived from the
            // stored bytes instead of being read separately.
            scaleConfig.PasswordConfig.Enable = !IsPasswordNull(scaleConfig.PasswordConfig.Password);

            scaleConfig.WeighingConfig = new WeighingConfig();
            scaleConfig.WeighingConfig.Saving.EnableMoreBirds = CommunicationLayer.GetEnableMoreBirds();
            scaleConfig.WeighingConfig.Saving.NumberOfBirds = (int)CommunicationLayer.GetNumberOfBirds();

            scaleConfig.WeighingConfig.WeightSorting.Mode = CommunicationLayer.GetWeightSortingMode();

            scaleConfig.WeighingConfig.Saving.Mode = CommunicationLayer.GetSavingMode();
            // The device stores filter, stabilisation time and stabilisation range in tenths; a
            // raw 15 becomes 1.5. WriteSavingConfig multiplies by 10 again.
            scaleConfig.WeighingConfig.Saving.Filter = CommunicationLayer.GetFilter() / 10.0;
            scaleConfig.WeighingConfig.Saving.StabilisationTime = CommunicationLayer.GetStabilisationTime() / 10.0;
            scaleConfig.WeighingConfig.Saving.MinimumWeight = CommunicationLayer.GetMinimumWeight().IntToWeight(scaleConfig.Units.Units);
            scaleConfig.WeighingConfig.Saving.StabilisationRange = CommunicationLayer.GetStabilisationRange() / 10.0;
            scaleConfig.WeighingConfig.WeightSorting.LowLimit = CommunicationLayer.GetLowLimit().IntToWeight(scaleConfig.Units.Units);
            scaleConfig.WeighingConfig.WeightSorting.HighLimit = CommunicationLayer.GetHighLimit().IntToWeight(scaleConfig.Units.Units);
            scaleConfig.StatisticConfig.UniformityRange = (int) CommunicationLayer.GetUniformityRange();
            scaleConfig.StatisticConfig.Histogram = new HistogramConfig
            {
                Mode = CommunicationLayer.GetHistogramMode(),
                Range = (int) CommunicationLayer.GetHistogramRange(),
                Step = CommunicationLayer.GetHistogramStep().IntToWeight(scaleConfig.Units.Units)
            };

            scaleConfig.FileList = new FileList();

            var filesCount = CommunicationLayer.GetFilesCount();
            // If several files report being current, the last one wins. If none does,
            // ActiveFileIndex keeps the value ScaleConfig gave it.
            for (var i = 0; i < filesCount; i++)
            {
                var name = CommunicationLayer.GetFileName(i);
                // A null note becomes an empty string, so later code never sees null notes.
                var note = CommunicationLayer.GetFileNote(i) ?? string.Empty;
                scaleConfig.FileList.Add(new Syvilin.Bat1.Library.Device.Models.Files.File(name, note, ReadFileConfig(i)));
                if (CommunicationLayer.IsCurrentFile(i))
                {
                    scaleConfig.ActiveFileIndex = i;
                }
            }

            scaleConfig.FileGroupList = new FileGroupList();

            {
                var groupsCount = CommunicationLayer.GetGroupsCount();
                for (var i = 0; i < groupsCount; i++)
                {
                    var name = CommunicationLayer.GetGroupName(i);
                    var note = CommunicationLayer.GetGroupNote(i) ?? string.Empty;
                    var group = new FileGroup(name);
                    group.SetNote(note);

                    // Groups store file indices, not names, so they only make sense against the
                    // file order read above.
                    var groupFilesCount = CommunicationLayer.GetGroupFilesCount(i);
                    for (var j = 0; j < groupFilesCount; j++)
                    {
                        group.AddFile(CommunicationLayer.GetGroupFile(i, j));
                    }

                    scaleConfig.FileGroupList.Add(group);
                }
            }

            return scaleConfig;
        }

        /// <summary>
        /// Device presence is probed up to three times, then the device is powered off if it
        /// reports being on. The call returns false if the probe never succeeds, the power state
        /// cannot be read, or the power-off fails.
        /// </summary>
        public bool Check()
        {
            if (!CheckDevice())
            {
                return false;
            }

            return PowerOff();
        }

        public string ReadScaleName()
        {
            return CommunicationLayer.GetScaleName();
        }

        /// <summary>
        /// Replaces the device's whole configuration. Existing files and groups are deleted first,
        /// so everything not in scaleConfig is lost. Units are written first, so the device unit
        /// matches the unit used to encode every weight integer written afterwards. Files come
        /// before groups because groups refer to file indices. No step reports success or failure
        /// back to the caller.
        /// </summary>
        public virtual void WriteConfig(ScaleConfig scaleConfig)
        {
            if (scaleConfig == null)
            {
                throw new ArgumentNullException("scaleConfig");
            }

            // Read before any writes and passed to the country step, which converts the language
            // code for this firmware.
            var firmwareVersion = CommunicationLayer.GetFirmwareVersion();

            DeleteAllFilesAndGroups();

            WriteWeighingConfig(scaleConfig);
            WriteFilesConfig(scaleConfig);
            WriteGroupsConfig(scaleConfig);
            WriteCountryConfig(scaleConfig, firmwareVersion);
            WritePasswordConfig(scaleConfig);
            WriteDisplayConfig(scaleConfig);
            WriteSoundsConfig(scaleConfig);
            WriteSavingConfig(scaleConfig);
            WriteStatisticsConfig(scaleConfig);
            WritePrinterConfig(scaleConfig);
            WriteAutoPowerOffConfig(scaleConfig);
        }

        /// <summary>
        /// The save only runs if Check succeeds, so a device that cannot be found or powered off is
        /// never written.
        /// </summary>
        public bool SaveDevice()
        {
            if (!Check())
            {
                return false;
            }

            return CommunicationLayer.SaveDevice();
        }

        public bool LoadDevice()
        {
            if (!Check())
            {
                return false;
            }

            // Blocks the calling thread for 200 ms between Check, which may just have powered the
            // device off, and the load.
            Task.Delay(200).GetAwaiter().GetResult();

            return CommunicationLayer.LoadDevice(true);
        }

        public bool LoadConfig()
        {
            if (!Check())
            {
                return false;
            }

            return CommunicationLayer.LoadConfiguration();
        }

        /// <summary>
        /// Reads the full global configuration, so it costs as many device calls as
        /// ReadGlobalConfig. Worked cases: 6.x and 7.5 return true, 8.0 returns true, while 7.0,
        /// 8.1 and 9.x return false.
        /// </summary>
        public virtual bool IsSupported()
        {
            var config = ReadGlobalConfig();

            if (config.Version.Firmware.Major > 8)
            {
                return false;
            }

            if (config.Version.Firmware.Major == 7 && config.Version.Firmware.Minor == 0)
            {
                return false;
            }

            if (config.Version.Firmware.Major == 8 && config.Version.Firmware.Minor > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads device data, clears the samples of every file in place while keeping the files and
        /// their settings, then saves the result back. A failed Check or load returns false before
        /// anything is cleared.
        /// </summary>
        public virtual bool ClearAllFiles()
        {
            if (!Check() || !CommunicationLayer.LoadDevice(true))
            {
                return false;
            }

            // The count is read once after the load, so the loop covers exactly the files present
            // at that moment.
            var count = CommunicationLayer.GetFilesCount();
            for (var i = 0; i < count; i++)
            {
                CommunicationLayer.FileClearSamples(i);
            }

            return CommunicationLayer.SaveDevice();
        }

        public virtual bool UploadLogo(byte[] data)
        {
            if (!Check())
            {
                return false;
            }

            // The length written is the device's logo size, not data.Length, so the caller must
            // supply at least that many bytes.
            return CommunicationLayer.WriteEeprom(
                (uint) CommunicationLayer.GetLogoAddress(),
                data,
                CommunicationLayer.GetLogoSize());
        }

        /// <summary>
        /// The raw estimate is in tenths; a raw 455 gives 45.5. On failure, percent is set to 0 so
        /// the out value is always assigned.
        /// </summary>
        public bool LoadEstimation(out float percent)
        {
            var estimation = 0;
            if (!CommunicationLayer.LoadEstimation(ref estimation))
            {
                percent = 0.0f;
                return false;
            }

            percent = estimation / 10.0f;
            return true;
        }

        /// <summary>
        /// Loads the device configuration first, then sets the clock to the host's local time. A
        /// failed load returns false without touching the clock.
        /// </summary>
        public bool SetDateTime()
        {
            if (!LoadConfig())
            {
                return false;
            }

            return CommunicationLayer.SetTime(DateTime.Now);
        }

        /// <summary>
        /// On failure, dateTime is forced to DateTime.MinValue, whatever the layer left in it, so
        /// callers get a fixed sentinel.
        /// </summary>
        public bool GetDateTime(out DateTime dateTime)
        {
            if (!CommunicationLayer.GetTime(out dateTime))
            {
                dateTime = DateTime.MinValue;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Skips Check. The result reflects only the save, not the name setter.
        /// </summary>
        public bool SetScaleName(string name)
        {
            CommunicationLayer.SetScaleName(name);
            return CommunicationLayer.SaveDevice();
        }

        /// <summary>
        /// Dumps the whole EEPROM from address 0 into fileName, creating or overwriting that file.
        /// Nothing is written to disk if the device read fails.
        /// </summary>
        public virtual bool ReadEeprom(string fileName)
        {
            if (!Check())
            {
                return false;
            }

            var size = CommunicationLayer.GetEepromSize();

            byte[] data;
            if (!CommunicationLayer.ReadEeprom(0, out data, size))
            {
                return false;
            }

            // Writes exactly size bytes, the device's reported EEPROM size.
            var fileStream = System.IO.File.Create(fileName);
            fileStream.Write(data, 0, size);
            fileStream.Close();
            return true;
        }

        /// <summary>
        /// Restores an EEPROM image from fileName, starting at address 0 and using the device's
        /// EEPROM size as the length. A missing file returns false before anything is sent.
        /// </summary>
        public virtual bool WriteEeprom(string fileName)
        {
            if (!Check())
            {
                return false;
            }

            var size = CommunicationLayer.GetEepromSize();
            // The buffer matches the device size, so a file shorter than the EEPROM leaves the
            // remaining bytes zero.
            var data = new byte[size];

            if (!System.IO.File.Exists(fileName))
            {
                return false;
            }

            var fileStream = System.IO.File.OpenRead(fileName);
            fileStream.Read(data, 0, size);
            fileStream.Close();

            if (!CommunicationLayer.WriteEeprom(0, data, size))
            {
                return false;
            }

            return true;
        }

        private bool CheckDevice()
        {
            // Retries with no delay between attempts and stops at the first success.
            const int MaxRetry = 3;
            for (var i = 0; i < MaxRetry; i++)
            {
                if (CommunicationLayer.Check())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the device is already off, or if it was on and powered off successfully.
        /// It returns false only when the state query or the power-off fails.
        /// </summary>
        private bool PowerOff()
        {
            bool isOn;
            if (!CommunicationLayer.DeviceIsOn(out isOn))
            {
                return false;
            }

            if (isOn && !CommunicationLayer.DevicePowerOff())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when every byte is zero, and also for an empty array because All returns true on an
        /// empty sequence. A null array makes the LINQ call throw ArgumentNullException.
        /// </summary>
        public static bool IsPasswordNull(byte[] password)
        {
            return password.All(key => key == 0);
        }

        /// <summary>
        /// Writes the country, language, code page and date/time formatting. The language is
        /// converted twice: once for the connected firmware, to send to the device, and once as if
        /// for firmware 8.0, to look up the matching locale in CountryTable.
        /// </summary>
        private void WriteCountryConfig(ScaleConfig scaleConfig, Version fwVersion)
        {
            CommunicationLayer.SetCountry(scaleConfig.Country);
            // The converted value is narrowed to a byte before it becomes a Language, so only its
            // low eight bits survive.
            CommunicationLayer.SetLanguage((Language) (int) (byte) ScaleLanguage.ConvertToScale(scaleConfig.LanguageInDatabase, fwVersion));

            var tmpLanguage = (Language) (byte) ScaleLanguage.ConvertToScale(scaleConfig.LanguageInDatabase, new Version(8, 0));
            // Takes the first locale whose language matches. If none matches, code page 0 is sent.
            var localeSetting = CountryTable.GetCountryLocale().Values.FirstOrDefault(f => f.Language == tmpLanguage);

            var codePage = (CodePage) 0;
            if (localeSetting != null)
            {
                codePage = localeSetting.Settings.CodePage;
            }

            CommunicationLayer.SetCodePage(codePage);

            CommunicationLayer.SetDeviceDateFormat(scaleConfig.DateFormat);
            CommunicationLayer.SetDateSeparator1(scaleConfig.DateSeparator1);
            CommunicationLayer.SetDateSeparator2(scaleConfig.DateSeparator2);
            CommunicationLayer.SetDeviceTimeFormat(scaleConfig.TimeFormat);
            CommunicationLayer.SetTimeSeparator(scaleConfig.TimeSeparator);
            CommunicationLayer.SetDaylightSavingType(scaleConfig.DaylightSavingMode);
        }

        /// <summary>
        /// Only the unit and the division are written. Range, decimals, maximum division and
        /// capacity, which ReadGlobalConfig reads, are not sent back.
        /// </summary>
        private void WriteWeighingConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetWeighingUnits(scaleConfig.Units.Units);
            CommunicationLayer.SetWeighingDivision(scaleConfig.Units.Division.WeightToInt(scaleConfig.Units.Units));
        }

        private void WriteSoundsConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetToneDefault(scaleConfig.Sounds.ToneDefault);
            CommunicationLayer.SetToneLight(scaleConfig.Sounds.ToneLight);
            CommunicationLayer.SetToneOk(scaleConfig.Sounds.ToneOk);
            CommunicationLayer.SetToneHeavy(scaleConfig.Sounds.ToneHeavy);
            CommunicationLayer.SetToneKeyboard(scaleConfig.Sounds.ToneKeyboard);
            CommunicationLayer.SetEnableSpecialSounds(scaleConfig.Sounds.EnableSpecial);
            // The byte and ushort casts below mean each setting must fit that width. Volumes and
            // intensities must be 0–255, and durations, speeds and timeouts 0–65535.
            CommunicationLayer.SetVolumeSaving((byte) scaleConfig.Sounds.VolumeSaving);
            CommunicationLayer.SetVolumeKeyboard((byte) scaleConfig.Sounds.VolumeKeyboard);
        }

        private void WriteDisplayConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetDisplayMode(scaleConfig.Display.Mode);
            CommunicationLayer.SetBacklightMode(scaleConfig.Display.Backlight.Mode);
            CommunicationLayer.SetBacklightIntensity((byte) scaleConfig.Display.Backlight.Intensity);
            CommunicationLayer.SetBacklightDuration((ushort) scaleConfig.Display.Backlight.Duration);
        }

        private void WritePrinterConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetPrinterPaperWidth((byte) scaleConfig.Printer.PaperWidth);
            CommunicationLayer.SetPrinterCommunicationFormat(scaleConfig.Printer.CommunicationFormat);
            CommunicationLayer.SetPrinterCommunicationSpeed((ushort) scaleConfig.Printer.CommunicationSpeed);
        }

        private void WriteAutoPowerOffConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetPowerOffTimeout((ushort) scaleConfig.PowerOffTimeout);
        }

        /// <summary>
        /// When the password is disabled, a zero-filled four-byte array is both sent and stored
        /// back into the caller's scaleConfig. IsPasswordNull therefore reports it as disabled on
        /// the next read.
        /// </summary>
        private void WritePasswordConfig(ScaleConfig scaleConfig)
        {
            if (scaleConfig.PasswordConfig.Enable)
            {
                CommunicationLayer.SetPassword(scaleConfig.PasswordConfig.Password);
            }
            else
            {
                var emptyPassword = new byte[4];
                scaleConfig.PasswordConfig.Password = emptyPassword;
                CommunicationLayer.SetPassword(scaleConfig.PasswordConfig.Password);
            }
        }

        /// <summary>
        /// Writes the global saving and sorting settings. Filter, stabilisation time and
        /// stabilisation range go back as tenths (1.5 becomes 15), and weights are encoded in the
        /// configured units. The byte casts limit filter and stabilisation time to 25.5 or less.
        /// </summary>
        private void WriteSavingConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetWeightSortingMode(scaleConfig.WeighingConfig.WeightSorting.Mode);
            CommunicationLayer.SetSavingMode(scaleConfig.WeighingConfig.Saving.Mode);
            CommunicationLayer.SetFilter((byte) (10 * scaleConfig.WeighingConfig.Saving.Filter));
            CommunicationLayer.SetStabilisationTime((byte) (10 * scaleConfig.WeighingConfig.Saving.StabilisationTime));
            CommunicationLayer.SetMinimumWeight(scaleConfig.WeighingConfig.Saving.MinimumWeight.WeightToInt(scaleConfig.Units.Units));
            CommunicationLayer.SetStabilisationRange((ushort) (10 * scaleConfig.WeighingConfig.Saving.StabilisationRange));
            CommunicationLayer.SetEnableMoreBirds(scaleConfig.WeighingConfig.Saving.EnableMoreBirds);
            CommunicationLayer.SetNumberOfBirds((ushort) scaleConfig.WeighingConfig.Saving.NumberOfBirds);
            // Written here, after WriteFilesConfig has already decided from this same flag whether
            // to send per-file saving settings.
            CommunicationLayer.SetEnableFileParameters(scaleConfig.EnableFileParameters);
            CommunicationLayer.SetLowLimit(scaleConfig.WeighingConfig.WeightSorting.LowLimit.WeightToInt(scaleConfig.Units.Units));
            CommunicationLayer.SetHighLimit(scaleConfig.WeighingConfig.WeightSorting.HighLimit.WeightToInt(scaleConfig.Units.Units));
        }

        /// <summary>
        /// The device keeps only one of range or step, depending on the mode. Limit mode writes
        /// only the range, any other mode writes only the step, and the other value is left as the
        /// device has it.
        /// </summary>
        private void WriteStatisticsConfig(ScaleConfig scaleConfig)
        {
            CommunicationLayer.SetHistogramMode(scaleConfig.StatisticConfig.Histogram.Mode);
            CommunicationLayer.SetUniformityRange((byte) scaleConfig.StatisticConfig.UniformityRange);

            if (scaleConfig.StatisticConfig.Histogram.Mode == HistogramMode.Limit)
            {
                CommunicationLayer.SetHistogramRange((byte) scaleConfig.StatisticConfig.Histogram.Range);
            }
            else
            {
                // weight
                CommunicationLayer.SetHistogramStep(scaleConfig.StatisticConfig.Histogram.Step.WeightToInt(scaleConfig.Units.Units));
            }
        }

        /// <summary>
        /// Files and groups share one budget: creation is allowed only while their combined count
        /// is below 199. For example, 150 files plus 48 groups allows one more entry, and 150 plus
        /// 49 allows none.
        /// </summary>
        private bool CanCreateFileOrGroup()
        {
            var files = CommunicationLayer.GetFilesCount();
            var groups = CommunicationLayer.GetGroupsCount();
            return files + groups < 199;
        }

        /// <summary>
        /// Creates files in list order, so their device indices follow the list. That order is what
        /// group file indices and ActiveFileIndex refer to. Once the shared budget is reached, the
        /// remaining files are dropped silently.
        /// </summary>
        private void WriteFilesConfig(ScaleConfig scaleConfig)
        {
            foreach (var fileItem in scaleConfig.FileList.List)
            {
                if (!CanCreateFileOrGroup())
                {
                    break;
                }

                var fileId = CommunicationLayer.FileCreate();
                CommunicationLayer.SetFileName(fileId, fileItem.Name);
                CommunicationLayer.SetFileNote(fileId, fileItem.Note);

                var fileConfig = fileItem.FileConfig.WeighingConfig;
                // Bird count and sorting limits are always written per file. The remaining saving
                // settings are written per file only when file parameters are enabled, matching
                // the read logic in ReadFileConfig.
                CommunicationLayer.SetFileNumberOfBirds(fileId, (ushort) fileConfig.Saving.NumberOfBirds);
                CommunicationLayer.SetFileLowLimit(fileId, fileItem.FileConfig.WeighingConfig.WeightSorting.LowLimit.WeightToInt(scaleConfig.Units.Units));
                CommunicationLayer.SetFileHighLimit(fileId, fileItem.FileConfig.WeighingConfig.WeightSorting.HighLimit.WeightToInt(scaleConfig.Units.Units));

                if (scaleConfig.EnableFileParameters)
                {
                    CommunicationLayer.SetFileWeightSortingMode(fileId, fileConfig.WeightSorting.Mode);
                    CommunicationLayer.SetFileEnableMoreBirds(fileId, fileConfig.Saving.EnableMoreBirds);
                    CommunicationLayer.SetFileSavingMode(fileId, fileConfig.Saving.Mode);
                    CommunicationLayer.SetFileFilter(fileId, (byte) (10 * fileConfig.Saving.Filter));
                    CommunicationLayer.SetFileStabilisationTime(fileId, (byte) (10f * fileConfig.Saving.StabilisationTime));
                    CommunicationLayer.SetFileMinimumWeight(fileId, fileConfig.Saving.MinimumWeight.WeightToInt(scaleConfig.Units.Units));
                    CommunicationLayer.SetFileStabilisationRange(fileId, (ushort) (10 * fileConfig.Saving.StabilisationRange));
                }
            }

            // Skipped when the list is empty or the index is negative, so no current file is
            // selected in those cases.
            if (scaleConfig.FileList.List.Count > 0 && scaleConfig.ActiveFileIndex >= 0)
            {
                CommunicationLayer.SetCurrentFile(scaleConfig.ActiveFileIndex);
            }
        }

        /// <summary>
        /// Runs after WriteFilesConfig, so the files the groups point to already exist and have
        /// used up part of the shared budget. A large file list can therefore leave room for few or
        /// no groups.
        /// </summary>
        private void WriteGroupsConfig(ScaleConfig scaleConfig)
        {
            foreach (var fileGroup in scaleConfig.FileGroupList.List)
            {
                if (!CanCreateFileOrGroup())
                {
                    return;
                }

                var groupId = CommunicationLayer.GroupCreate();
                CommunicationLayer.SetGroupName(groupId, fileGroup.Name);
                CommunicationLayer.SetGroupNote(groupId, fileGroup.Note);
                // Clears any file list on the new group before adding indices, so the group holds
                // exactly the indices in FileIndexList.
                CommunicationLayer.GroupClearFiles(groupId);

                foreach (var fileIndex in fileGroup.FileIndexList)
                {
                    CommunicationLayer.AddGroupFile(groupId, fileIndex);
                }
            }
        }

        /// <summary>
        /// Groups are deleted before files, so no group is left pointing at files that have just
        /// been removed.
        /// </summary>
        private void DeleteAllFilesAndGroups()
        {
            CommunicationLayer.GroupsDeleteAll();
            CommunicationLayer.FilesDeleteAll();
        }

        /// <summary>
        /// Builds one file's settings. Bird count and sorting limits always come from the file
        /// itself. The other saving settings come from the file when the device's file-parameter
        /// flag is set, and from the global settings otherwise, so each file gets a complete
        /// configuration either way.
        /// </summary>
        private FileConfig ReadFileConfig(int index)
        {
            var fileConfig = new FileConfig();

            // Read from the device on every call, so weights decode with the unit currently on the
            // scale.
            var systemUnits = CommunicationLayer.GetWeighingUnits();

            fileConfig.WeighingConfig.Saving.NumberOfBirds = (int) CommunicationLayer.GetFileNumberOfBirds(index);

            fileConfig.WeighingConfig.WeightSorting.LowLimit = CommunicationLayer.GetFileLowLimit(index).IntToWeight(systemUnits);
            fileConfig.WeighingConfig.WeightSorting.HighLimit = CommunicationLayer.GetFileHighLimit(index).IntToWeight(systemUnits);

            if (CommunicationLayer.GetEnableFileParameters())
            {
                fileConfig.WeighingConfig.WeightSorting.Mode = CommunicationLayer.GetFileWeightSortingMode(index);
                fileConfig.WeighingConfig.Saving.EnableMoreBirds = CommunicationLayer.GetFileEnableMoreBirds(index);
                fileConfig.WeighingConfig.Saving.Mode = CommunicationLayer.GetFileSavingMode(index);
                fileConfig.WeighingConfig.Saving.Filter = CommunicationLayer.GetFileFilter(index) / 10.0;
                fileConfig.WeighingConfig.Saving.StabilisationTime = CommunicationLayer.GetFileStabilisationTime(index) / 10.0;
                fileConfig.WeighingConfig.Saving.MinimumWeight = CommunicationLayer.GetFileMinimumWeight(index).IntToWeight(systemUnits);
                fileConfig.WeighingConfig.Saving.StabilisationRange = CommunicationLayer.GetFileStabilisationRange(index) / 10.0;
            }
            else
            {
                fileConfig.WeighingConfig.WeightSorting.Mode = CommunicationLayer.GetWeightSortingMode();
                fileConfig.WeighingConfig.Saving.EnableMoreBirds = CommunicationLayer.GetEnableMoreBirds();
                fileConfig.WeighingConfig.Saving.Mode = CommunicationLayer.GetSavingMode();
                fileConfig.WeighingConfig.Saving.Filter = CommunicationLayer.GetFilter() / 10.0;
                fileConfig.WeighingConfig.Saving.StabilisationTime = CommunicationLayer.GetStabilisationTime() / 10.0;
                fileConfig.WeighingConfig.Saving.MinimumWeight = CommunicationLayer.GetMinimumWeight().IntToWeight(systemUnits);
                fileConfig.WeighingConfig.Saving.StabilisationRange = CommunicationLayer.GetStabilisationRange() / 10.0;
            }

            return fileConfig;
        }

        /// <summary>
        /// Reads every sample of one file with its timestamp, weight and flag. The list is then
        /// sorted by timestamp, so its order is chronological rather than the device's storage
        /// order.
        /// </summary>
        private SampleList ReadFileSamples(int fileIndex)
        {
            var count = CommunicationLayer.GetFileSamplesCount(fileIndex);
            var sampleList = new SampleList();

            for (var i = 0; i < count; i++)
            {
                var sample = new Sample
                {
                    DateTime = CommunicationLayer.GetSampleTimestamp(fileIndex, i),
                    Weight = (float) CommunicationLayer.GetSampleWeight(fileIndex, i)
                };

                var flag = CommunicationLayer.GetSampleFlag(fileIndex, i);
                sample.FlagItem = FlagItem.Create(flag);

                sampleList.Add(sample);
            }

            sampleList.SortByTime();

            return sampleList;
        }

        /// <summary>
        /// Finds the file in scaleConfig by the name the device reports, so scaleConfig should come
        /// from the same device state. The record is built with id -1, marked as a new scale result
        /// from a save, with an empty final text.
        /// </summary>
        private WeighingData ReadFile(int fileIndex, ScaleConfig scaleConfig)
        {
            var fileName = CommunicationLayer.GetFileName(fileIndex);
            var file = scaleConfig.GetFile(fileName);
            var sampleList = ReadFileSamples(fileIndex);
            return new WeighingData(-1L, ResultType.NEW_SCALE, RecordSource.SAVE, file, sampleList, scaleConfig, "");
        }

        /// <summary>
        /// Returns one WeighingData per file that reads without throwing. A file whose read throws
        /// is skipped, so the list can be shorter than the device's file count, and the skipped
        /// entries are not reported.
        /// </summary>
        public virtual List<WeighingData> ReadFiles(ScaleConfig scaleConfig)
        {
            if (scaleConfig == null)
            {
                throw new ArgumentNullException("scaleConfig");
            }

            var dataSet = new List<WeighingData>();
            var filesCount = CommunicationLayer.GetFilesCount();

            for (var i = 0; i < filesCount; i++)
            {
                try
                {
                    dataSet.Add(ReadFile(i, scaleConfig));
                }
                catch (Exception)
                {
                    continue;
                }
            }

            return dataSet;
        }

        /// <summary>
        /// Disposes the communication layer on every call, whatever the value of disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            ((IDisposable) CommunicationLayer).Dispose();
        }

        /// <summary>
        /// Standard dispose pattern: releases the layer and suppresses finalization for this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
