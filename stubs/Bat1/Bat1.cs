// Stand-in for the BAT1 scale SDK: the port to a scale (Bat1.Bat1) and the device behind it
// (BatDevice), with just the members this project calls. It does not speak the scale's USB
// protocol: it takes the connection adapter and leaves it unused, and works on a simulated scale
// whose memory is the file named by the environment variable BAT1_SIMULATED_SCALE (see
// ScaleMemory). Without the variable no scale is connected: the scale does not answer, so Check,
// DeviceIsOn, the loads, SaveDevice, the clock and the EEPROM report failure.
using System;
using System.Collections.Generic;
using System.Linq;
using Bat1.Config;
using Bat1.Connection;
using Bat1.Definition;
using Newtonsoft.Json.Linq;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;

namespace Bat1
{
    /// <summary>
    /// A BAT1 scale. Get and Set work on the image read by LoadConfiguration or LoadDevice; until
    /// then the image is a scale with factory memory.
    /// </summary>
    public class BatDevice : IBat1RwAction, IDisposable
    {
        private const int LoadComplete = 1000;

        /// <summary>
        /// Null when no scale is connected.
        /// </summary>
        private readonly string memoryFile;

        private ScaleMemory image = ScaleMemory.CreateFactory();

        private bool isOn = true;

        private int loadEstimation;

        protected BatDevice(string memoryFile)
        {
            this.memoryFile = string.IsNullOrEmpty(memoryFile) ? null : memoryFile;
        }

        private bool Connected => memoryFile != null;

        private ScaleContents Contents => image.Contents;

        /// <summary>
        /// Deletes every file and group on the scale itself, not only in the image.
        /// </summary>
        public bool FormatFilesystem()
        {
            if (!Connected)
            {
                return false;
            }

            ScaleMemory memory = ScaleMemory.Read(memoryFile);
            foreach (ScaleContents contents in new[] { memory.Contents, Contents })
            {
                contents.Files.Clear();
                contents.Groups.Clear();
                contents.CurrentFile = -1;
            }

            memory.Write(memoryFile);
            return true;
        }

        #region Device

        public bool Check() => Connected;

        public bool DeviceIsOn(out bool isOn)
        {
            isOn = Connected && this.isOn;
            return Connected;
        }

        public bool DevicePowerOff()
        {
            if (!Connected)
            {
                return false;
            }

            isOn = false;
            return true;
        }

        public bool LoadConfiguration() => Load();

        /// <summary>
        /// The simulated scale always gives its whole memory, whatever complete says.
        /// </summary>
        public bool LoadDevice(bool complete) => Load();

        private bool Load()
        {
            if (!Connected)
            {
                return false;
            }

            loadEstimation = 0;
            image = ScaleMemory.Read(memoryFile);
            loadEstimation = LoadComplete;
            return true;
        }

        public bool LoadEstimation(ref int estimation)
        {
            if (!Connected)
            {
                return false;
            }

            estimation = loadEstimation;
            return true;
        }

        /// <summary>
        /// Writes the image's settings, files and groups to the scale; its clock and EEPROM stay.
        /// </summary>
        public bool SaveDevice()
        {
            if (!Connected)
            {
                return false;
            }

            ScaleMemory memory = ScaleMemory.Read(memoryFile);
            memory.Contents = Contents;
            memory.Write(memoryFile);
            return true;
        }

        public Version GetFirmwareVersion() => Version.Parse(image.FirmwareVersion);

        public Version GetHardwareVersion() => Version.Parse(image.HardwareVersion);

        public bool GetTime(out DateTime dateTime)
        {
            if (!Connected)
            {
                dateTime = default;
                return false;
            }

            dateTime = DateTime.Now.AddSeconds(ScaleMemory.Read(memoryFile).ClockOffsetSeconds);
            return true;
        }

        public bool SetTime(DateTime dateTime)
        {
            if (!Connected)
            {
                return false;
            }

            ScaleMemory memory = ScaleMemory.Read(memoryFile);
            memory.ClockOffsetSeconds = (dateTime - DateTime.Now).TotalSeconds;
            memory.Write(memoryFile);
            return true;
        }

        public int GetEepromSize() => ScaleMemory.EepromSize;

        public int GetLogoAddress() => ScaleMemory.LogoAddress;

        public int GetLogoSize() => ScaleMemory.LogoSize;

        public bool ReadEeprom(uint address, out byte[] data, int size)
        {
            data = null;
            if (!Connected || !InEeprom(address, size))
            {
                return false;
            }

            byte[] eeprom = ScaleMemory.Read(memoryFile).Eeprom;
            data = new byte[size];
            if (eeprom == null)
            {
                // Erased memory reads as 0xFF.
                for (int i = 0; i < size; i++)
                {
                    data[i] = 0xFF;
                }
            }
            else
            {
                Array.Copy(eeprom, address, data, 0, size);
            }

            return true;
        }

        public bool WriteEeprom(uint address, byte[] data, int size)
        {
            if (!Connected || data == null || data.Length < size || !InEeprom(address, size))
            {
                return false;
            }

            ScaleMemory memory = ScaleMemory.Read(memoryFile);
            if (memory.Eeprom == null)
            {
                memory.Eeprom = Enumerable.Repeat((byte)0xFF, ScaleMemory.EepromSize).ToArray();
            }

            Array.Copy(data, 0, memory.Eeprom, address, size);
            memory.Write(memoryFile);
            return true;
        }

        private static bool InEeprom(uint address, int size)
        {
            return size >= 0 && address + (long)size <= ScaleMemory.EepromSize;
        }

        #endregion

        #region Settings storage

        private static string Numbered(string name, int number) => $"{name}[{number}]";

        private static T Get<T>(Dictionary<string, JToken> settings, string name)
        {
            if (!settings.TryGetValue(name, out JToken value))
            {
                int bracket = name.IndexOf('[');
                value = ScaleMemory.Defaults[bracket < 0 ? name : name.Substring(0, bracket)];
            }

            return value.ToObject<T>();
        }

        private static void Set<T>(Dictionary<string, JToken> settings, string name, T value)
        {
            settings[name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }

        private static void DeleteNumbered(Dictionary<string, JToken> settings, params string[] names)
        {
            foreach (string key in settings.Keys.Where(k => names.Any(n => k.StartsWith(n + "[", StringComparison.Ordinal))).ToList())
            {
                settings.Remove(key);
            }
        }

        private T Get<T>(string name) => Get<T>(Contents.Settings, name);

        private void Set<T>(string name, T value) => Set(Contents.Settings, name, value);

        /// <summary>
        /// A file's own value, or the factory value when the file has none.
        /// </summary>
        private T GetFile<T>(int file, string name) => Get<T>(Contents.Files[file].Settings, name);

        private void SetFile<T>(int file, string name, T value) => Set(Contents.Files[file].Settings, name, value);

        private ScaleSample Sample(int file, int sample) => Contents.Files[file].Samples[sample];

        #endregion

        #region Scale settings

        public string GetScaleName() => Get<string>("ScaleName");
        public void SetScaleName(string name) => Set("ScaleName", name);

        public Country GetCountry() => Get<Country>("Country");
        public void SetCountry(Country country) => Set("Country", country);

        public Language GetLanguage() => Get<Language>("Language");
        public void SetLanguage(Language language) => Set("Language", language);

        public void SetCodePage(CodePage codePage) => Set("CodePage", codePage);

        public DateFormat GetDeviceDateFormat() => Get<DateFormat>("DateFormat");
        public void SetDeviceDateFormat(DateFormat dateFormat) => Set("DateFormat", dateFormat);

        public char GetDateSeparator1() => Get<char>("DateSeparator1");
        public void SetDateSeparator1(char separator) => Set("DateSeparator1", separator);

        public char GetDateSeparator2() => Get<char>("DateSeparator2");
        public void SetDateSeparator2(char separator) => Set("DateSeparator2", separator);

        public TimeFormat GetDeviceTimeFormat() => Get<TimeFormat>("TimeFormat");
        public void SetDeviceTimeFormat(TimeFormat timeFormat) => Set("TimeFormat", timeFormat);

        public char GetTimeSeparator() => Get<char>("TimeSeparator");
        public void SetTimeSeparator(char separator) => Set("TimeSeparator", separator);

        public DstType GetDaylightSavingType() => Get<DstType>("DaylightSavingType");
        public void SetDaylightSavingType(DstType dstType) => Set("DaylightSavingType", dstType);

        public WeightUnits GetWeighingUnits() => Get<WeightUnits>("WeighingUnits");
        public void SetWeighingUnits(WeightUnits units) => Set("WeighingUnits", units);

        public double GetWeighingRange() => Get<double>("WeighingRange");

        public int GetWeighingDecimals() => Get<int>("WeighingDecimals");

        public int GetWeighingMaxDivision() => Get<int>("WeighingMaxDivision");

        public int GetWeighingDivision() => Get<int>("WeighingDivision");
        public void SetWeighingDivision(int division) => Set("WeighingDivision", division);

        public WeighingCapacity GetWeighingCapacity() => Get<WeighingCapacity>("WeighingCapacity");
        public void SetWeighingCapacity(WeighingCapacity capacity) => Set("WeighingCapacity", capacity);

        public BeepTone GetToneDefault() => Get<BeepTone>("ToneDefault");
        public void SetToneDefault(BeepTone tone) => Set("ToneDefault", tone);

        public BeepTone GetToneLight() => Get<BeepTone>("ToneLight");
        public void SetToneLight(BeepTone tone) => Set("ToneLight", tone);

        public BeepTone GetToneOk() => Get<BeepTone>("ToneOk");
        public void SetToneOk(BeepTone tone) => Set("ToneOk", tone);

        public BeepTone GetToneHeavy() => Get<BeepTone>("ToneHeavy");
        public void SetToneHeavy(BeepTone tone) => Set("ToneHeavy", tone);

        public BeepTone GetToneKeyboard() => Get<BeepTone>("ToneKeyboard");
        public void SetToneKeyboard(BeepTone tone) => Set("ToneKeyboard", tone);

        public bool GetEnableSpecialSounds() => Get<bool>("EnableSpecialSounds");
        public void SetEnableSpecialSounds(bool enable) => Set("EnableSpecialSounds", enable);

        public byte GetVolumeSaving() => Get<byte>("VolumeSaving");
        public void SetVolumeSaving(byte volume) => Set("VolumeSaving", volume);

        public byte GetVolumeKeyboard() => Get<byte>("VolumeKeyboard");
        public void SetVolumeKeyboard(byte volume) => Set("VolumeKeyboard", volume);

        public DisplayMode GetDisplayMode() => Get<DisplayMode>("DisplayMode");
        public void SetDisplayMode(DisplayMode mode) => Set("DisplayMode", mode);

        public byte GetDisplayContrast() => Get<byte>("DisplayContrast");

        public BacklightMode GetBacklightMode() => Get<BacklightMode>("BacklightMode");
        public void SetBacklightMode(BacklightMode mode) => Set("BacklightMode", mode);

        public byte GetBacklightIntensity() => Get<byte>("BacklightIntensity");
        public void SetBacklightIntensity(byte intensity) => Set("BacklightIntensity", intensity);

        public ushort GetBacklightDuration() => Get<ushort>("BacklightDuration");
        public void SetBacklightDuration(ushort duration) => Set("BacklightDuration", duration);

        public byte GetPrinterPaperWidth() => Get<byte>("PrinterPaperWidth");
        public void SetPrinterPaperWidth(byte width) => Set("PrinterPaperWidth", width);

        public ComPortSettings GetPrinterCommunicationFormat() => Get<ComPortSettings>("PrinterCommunicationFormat");
        public void SetPrinterCommunicationFormat(ComPortSettings format) => Set("PrinterCommunicationFormat", format);

        public ushort GetPrinterCommunicationSpeed() => Get<ushort>("PrinterCommunicationSpeed");
        public void SetPrinterCommunicationSpeed(ushort speed) => Set("PrinterCommunicationSpeed", speed);

        public ushort GetPowerOffTimeout() => Get<ushort>("PowerOffTimeout");
        public void SetPowerOffTimeout(ushort timeout) => Set("PowerOffTimeout", timeout);

        public bool GetEnableFileParameters() => Get<bool>("EnableFileParameters");
        public void SetEnableFileParameters(bool enable) => Set("EnableFileParameters", enable);

        public byte[] GetPassword() => Get<byte[]>("Password");
        public void SetPassword(byte[] password) => Set("Password", password);

        #endregion

        #region Weighing settings

        public bool GetEnableMoreBirds() => Get<bool>("EnableMoreBirds");
        public void SetEnableMoreBirds(bool enable) => Set("EnableMoreBirds", enable);

        public ushort GetNumberOfBirds() => Get<ushort>("NumberOfBirds");
        public void SetNumberOfBirds(ushort count) => Set("NumberOfBirds", count);

        public SortingMode GetWeightSortingMode() => Get<SortingMode>("WeightSortingMode");
        public void SetWeightSortingMode(SortingMode mode) => Set("WeightSortingMode", mode);

        public SavingMode GetSavingMode() => Get<SavingMode>("SavingMode");
        public void SetSavingMode(SavingMode mode) => Set("SavingMode", mode);

        public byte GetFilter() => Get<byte>("Filter");
        public void SetFilter(byte filter) => Set("Filter", filter);

        public byte GetStabilisationTime() => Get<byte>("StabilisationTime");
        public void SetStabilisationTime(byte time) => Set("StabilisationTime", time);

        public int GetMinimumWeight() => Get<int>("MinimumWeight");
        public void SetMinimumWeight(int weight) => Set("MinimumWeight", weight);

        public ushort GetStabilisationRange() => Get<ushort>("StabilisationRange");
        public void SetStabilisationRange(ushort range) => Set("StabilisationRange", range);

        public int GetLowLimit() => Get<int>("LowLimit");
        public void SetLowLimit(int limit) => Set("LowLimit", limit);

        public int GetHighLimit() => Get<int>("HighLimit");
        public void SetHighLimit(int limit) => Set("HighLimit", limit);

        public byte GetUniformityRange() => Get<byte>("UniformityRange");
        public void SetUniformityRange(byte range) => Set("UniformityRange", range);

        public HistogramMode GetHistogramMode() => Get<HistogramMode>("HistogramMode");
        public void SetHistogramMode(HistogramMode mode) => Set("HistogramMode", mode);

        public byte GetHistogramRange() => Get<byte>("HistogramRange");
        public void SetHistogramRange(byte range) => Set("HistogramRange", range);

        public int GetHistogramStep() => Get<int>("HistogramStep");
        public void SetHistogramStep(int step) => Set("HistogramStep", step);

        public string GetCategoryName(int category) => Get<string>(Numbered("CategoryName", category));
        public void SetCategoryName(int category, string name) => Set(Numbered("CategoryName", category), name);

        public int GetCategoryLowLimit(int category) => Get<int>(Numbered("CategoryLowLimit", category));
        public void SetCategoryLowLimit(int category, int limit) => Set(Numbered("CategoryLowLimit", category), limit);

        public int GetCategoryHighLimit(int category) => Get<int>(Numbered("CategoryHighLimit", category));
        public void SetCategoryHighLimit(int category, int limit) => Set(Numbered("CategoryHighLimit", category), limit);

        public void DeleteAllCategories() =>
            DeleteNumbered(Contents.Settings, "CategoryName", "CategoryLowLimit", "CategoryHighLimit");

        public string GetFleshingScoreName(int score) => Get<string>(Numbered("FleshingScoreName", score));
        public void SetFleshingScoreName(int score, string name) => Set(Numbered("FleshingScoreName", score), name);

        public void DeleteAllFleshingScores() => DeleteNumbered(Contents.Settings, "FleshingScoreName");

        #endregion

        #region Files

        public int GetFilesCount() => Contents.Files.Count;

        public int FileCreate()
        {
            Contents.Files.Add(new ScaleFile());
            return Contents.Files.Count - 1;
        }

        public void FilesDeleteAll()
        {
            Contents.Files.Clear();
            Contents.CurrentFile = -1;
        }

        public void FileClearSamples(int file) => Contents.Files[file].Samples.Clear();

        public void FileAllocSamples(int file, int count)
        {
            List<ScaleSample> samples = Contents.Files[file].Samples;
            samples.Clear();
            for (int i = 0; i < count; i++)
            {
                samples.Add(new ScaleSample());
            }
        }

        public bool IsCurrentFile(int file) => Contents.CurrentFile == file;

        /// <summary>
        /// An index with no file leaves no file current.
        /// </summary>
        public void SetCurrentFile(int file)
        {
            Contents.CurrentFile = IsFile(file) ? file : -1;
        }

        private bool IsFile(int file) => file >= 0 && file < Contents.Files.Count;

        public string GetFileName(int file) => Contents.Files[file].Name;
        public void SetFileName(int file, string name) => Contents.Files[file].Name = name;

        public string GetFileNote(int file) => Contents.Files[file].Note;
        public void SetFileNote(int file, string note) => Contents.Files[file].Note = note;

        public ushort GetFileNumberOfBirds(int file) => GetFile<ushort>(file, "NumberOfBirds");
        public void SetFileNumberOfBirds(int file, ushort count) => SetFile(file, "NumberOfBirds", count);

        public int GetFileLowLimit(int file) => GetFile<int>(file, "LowLimit");
        public void SetFileLowLimit(int file, int limit) => SetFile(file, "LowLimit", limit);

        public int GetFileHighLimit(int file) => GetFile<int>(file, "HighLimit");
        public void SetFileHighLimit(int file, int limit) => SetFile(file, "HighLimit", limit);

        public SortingMode GetFileWeightSortingMode(int file) => GetFile<SortingMode>(file, "WeightSortingMode");
        public void SetFileWeightSortingMode(int file, SortingMode mode) => SetFile(file, "WeightSortingMode", mode);

        public bool GetFileEnableMoreBirds(int file) => GetFile<bool>(file, "EnableMoreBirds");
        public void SetFileEnableMoreBirds(int file, bool enable) => SetFile(file, "EnableMoreBirds", enable);

        public SavingMode GetFileSavingMode(int file) => GetFile<SavingMode>(file, "SavingMode");
        public void SetFileSavingMode(int file, SavingMode mode) => SetFile(file, "SavingMode", mode);

        public byte GetFileFilter(int file) => GetFile<byte>(file, "Filter");
        public void SetFileFilter(int file, byte filter) => SetFile(file, "Filter", filter);

        public byte GetFileStabilisationTime(int file) => GetFile<byte>(file, "StabilisationTime");
        public void SetFileStabilisationTime(int file, byte time) => SetFile(file, "StabilisationTime", time);

        public int GetFileMinimumWeight(int file) => GetFile<int>(file, "MinimumWeight");
        public void SetFileMinimumWeight(int file, int weight) => SetFile(file, "MinimumWeight", weight);

        public ushort GetFileStabilisationRange(int file) => GetFile<ushort>(file, "StabilisationRange");
        public void SetFileStabilisationRange(int file, ushort range) => SetFile(file, "StabilisationRange", range);

        public string GetFileCategoryName(int file, int category) => GetFile<string>(file, Numbered("CategoryName", category));
        public void SetFileCategoryName(int file, int category, string name) => SetFile(file, Numbered("CategoryName", category), name);

        public int GetFileCategoryLowLimit(int file, int category) => GetFile<int>(file, Numbered("CategoryLowLimit", category));
        public void SetFileCategoryLowLimit(int file, int category, int limit) => SetFile(file, Numbered("CategoryLowLimit", category), limit);

        public int GetFileCategoryHighLimit(int file, int category) => GetFile<int>(file, Numbered("CategoryHighLimit", category));
        public void SetFileCategoryHighLimit(int file, int category, int limit) => SetFile(file, Numbered("CategoryHighLimit", category), limit);

        public void DeleteAllFilesCategories()
        {
            foreach (ScaleFile file in Contents.Files)
            {
                DeleteNumbered(file.Settings, "CategoryName", "CategoryLowLimit", "CategoryHighLimit");
            }
        }

        public string GetFileFleshingScoreName(int file, int score) => GetFile<string>(file, Numbered("FleshingScoreName", score));
        public void SetFileFleshingScoreName(int file, int score, string name) => SetFile(file, Numbered("FleshingScoreName", score), name);

        public void DeleteAllFilesFleshingScores()
        {
            foreach (ScaleFile file in Contents.Files)
            {
                DeleteNumbered(file.Settings, "FleshingScoreName");
            }
        }

        public int GetFileSamplesCount(int file) => Contents.Files[file].Samples.Count;

        public DateTime GetSampleTimestamp(int file, int sample) => Sample(file, sample).Timestamp;
        public void SetSampleTimestamp(int file, int sample, DateTime timestamp) => Sample(file, sample).Timestamp = timestamp;

        public double GetSampleWeight(int file, int sample) => Sample(file, sample).Weight / 1000.0;
        public void SetSampleWeight(int file, int sample, int weight) => Sample(file, sample).Weight = weight;

        public SampleDesignation GetSampleFlag(int file, int sample)
        {
            ScaleSample stored = Sample(file, sample);
            return new SampleDesignation { Flag = stored.Flag, Index = stored.Index };
        }

        public void SetSampleFlag(int file, int sample, SampleDesignation flag)
        {
            ScaleSample stored = Sample(file, sample);
            stored.Flag = flag.Flag;
            stored.Index = flag.Index;
        }

        #endregion

        #region Groups

        public int GetGroupsCount() => Contents.Groups.Count;

        public int GroupCreate()
        {
            Contents.Groups.Add(new ScaleGroup());
            return Contents.Groups.Count - 1;
        }

        public void GroupsDeleteAll() => Contents.Groups.Clear();

        public string GetGroupName(int group) => Contents.Groups[group].Name;
        public void SetGroupName(int group, string name) => Contents.Groups[group].Name = name;

        public string GetGroupNote(int group) => Contents.Groups[group].Note;
        public void SetGroupNote(int group, string note) => Contents.Groups[group].Note = note;

        public int GetGroupFilesCount(int group) => Contents.Groups[group].Files.Count;

        public int GetGroupFile(int group, int n) => Contents.Groups[group].Files[n];

        /// <summary>
        /// An index with no file is not added: a group holds only files the scale has.
        /// </summary>
        public void AddGroupFile(int group, int file)
        {
            if (IsFile(file))
            {
                Contents.Groups[group].Files.Add(file);
            }
        }

        public void GroupClearFiles(int group) => Contents.Groups[group].Files.Clear();

        #endregion

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// The port to a BAT1 scale over a connection adapter, which it owns and disposes.
    /// </summary>
    public class Bat1 : BatDevice
    {
        private readonly IPacketAdapter adapter;

        public Bat1() : this(null)
        {
        }

        public Bat1(IPacketAdapter adapter) : base(Environment.GetEnvironmentVariable(ScaleMemory.VariableName))
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// Starts working with the scale whose configuration LoadConfiguration read; the simulated
        /// scale needs no preparation for its firmware.
        /// </summary>
        public void NewDevice()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                adapter?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
