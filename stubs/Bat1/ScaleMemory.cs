// Stand-in for the BAT1 scale itself: the memory of a simulated scale, kept in a JSON file whose
// path is in the environment variable BAT1_SIMULATED_SCALE. No variable, no scale: the port then
// reports the scale as not connected. A path whose file does not exist yet is a scale with factory
// memory; the file is written the first time the scale stores something.
using System;
using System.Collections.Generic;
using System.IO;
using Bat1.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bat1
{
    /// <summary>
    /// Everything the simulated scale keeps. Settings are keyed by the name of their Get/Set pair
    /// ("LowLimit" for GetLowLimit/SetLowLimit), numbered ones by name and number ("CategoryName[2]");
    /// a setting that was never written answers with its Config80 factory value.
    /// </summary>
    internal sealed class ScaleMemory
    {
        public const string VariableName = "BAT1_SIMULATED_SCALE";

        /// <summary>
        /// 9600 bytes: two planes of 20 rows of 240 columns of a 240x160 display.
        /// </summary>
        public const int LogoSize = 9600;

        public const int EepromSize = 0x20000;

        public const int LogoAddress = EepromSize - LogoSize;

        public string About { get; set; } =
            "Memory of a simulated BAT1 scale (the stand-in for the device in stubs/Bat1), named by the " +
            "environment variable " + VariableName + ". Versions may be edited here; EEPROM null means erased.";

        public string FirmwareVersion { get; set; }

        public string HardwareVersion { get; set; }

        /// <summary>
        /// The scale's clock runs this many seconds ahead of the computer's.
        /// </summary>
        public double ClockOffsetSeconds { get; set; }

        public byte[] Eeprom { get; set; }

        public ScaleContents Contents { get; set; } = new ScaleContents();

        public static ScaleMemory CreateFactory()
        {
            Config80 config = Config80.CreateDefaultConfig();
            return new ScaleMemory
            {
                FirmwareVersion = config.FirmwareVersion.ToString(),
                HardwareVersion = config.HardwareVersion.ToString()
            };
        }

        public static ScaleMemory Read(string path)
        {
            if (!File.Exists(path))
            {
                return CreateFactory();
            }

            return JsonConvert.DeserializeObject<ScaleMemory>(File.ReadAllText(path));
        }

        public void Write(string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        /// <summary>
        /// The factory value of each setting, from Config80.CreateDefaultConfig().
        /// </summary>
        public static readonly IReadOnlyDictionary<string, JToken> Defaults = CreateDefaults();

        private static Dictionary<string, JToken> CreateDefaults()
        {
            Config80 c = Config80.CreateDefaultConfig();
            var values = new Dictionary<string, object>
            {
                ["ScaleName"] = c.ScaleName,
                ["Country"] = c.LocaleInfo.Country,
                ["Language"] = c.LocaleInfo.Language,
                ["CodePage"] = c.LocaleInfo.CodePage,
                ["DateFormat"] = c.LocaleInfo.DateFormat,
                ["DateSeparator1"] = c.LocaleInfo.DateSeparator1,
                ["DateSeparator2"] = c.LocaleInfo.DateSeparator2,
                ["TimeFormat"] = c.LocaleInfo.TimeFormat,
                ["TimeSeparator"] = c.LocaleInfo.TimeSeparator,
                ["DaylightSavingType"] = c.LocaleInfo.DstType,
                ["WeighingUnits"] = c.UnitsInfo.Units,
                ["WeighingCapacity"] = c.UnitsInfo.Capacity,
                ["WeighingRange"] = c.UnitsInfo.Range,
                ["WeighingDecimals"] = c.UnitsInfo.Decimals,
                ["WeighingMaxDivision"] = c.UnitsInfo.MaxDivision,
                ["WeighingDivision"] = c.UnitsInfo.Division,
                ["ToneDefault"] = c.Sounds.ToneDefault,
                ["ToneLight"] = c.Sounds.ToneLight,
                ["ToneOk"] = c.Sounds.ToneOk,
                ["ToneHeavy"] = c.Sounds.ToneHeavy,
                ["ToneKeyboard"] = c.Sounds.ToneKeyboard,
                ["EnableSpecialSounds"] = c.Sounds.EnableSpecial,
                ["VolumeSaving"] = c.Sounds.VolumeSaving,
                ["VolumeKeyboard"] = c.Sounds.VolumeKeyboard,
                ["DisplayMode"] = c.Display.DisplayMode,
                ["DisplayContrast"] = c.Display.DisplayContrast,
                ["BacklightMode"] = c.Display.BacklightMode,
                ["BacklightIntensity"] = c.Display.BacklightIntensity,
                ["BacklightDuration"] = c.Display.BacklightDuration,
                ["PrinterPaperWidth"] = c.Printer.PaperWidth,
                ["PrinterCommunicationFormat"] = c.Printer.CommunicationFormat,
                ["PrinterCommunicationSpeed"] = c.Printer.CommunicationSpeed,
                ["PowerOffTimeout"] = c.PowerOffTimeout,
                ["EnableFileParameters"] = c.EnableFileParameters,
                ["Password"] = c.GetPassword(),
                ["EnableMoreBirds"] = c.Weighing.EnableMoreBirds,
                ["NumberOfBirds"] = c.Weighing.NumberOfBirds,
                ["WeightSortingMode"] = c.Weighing.Sorting.Mode,
                ["LowLimit"] = c.Weighing.Sorting.LowLimit,
                ["HighLimit"] = c.Weighing.Sorting.HighLimit,
                ["SavingMode"] = c.Weighing.Saving.Mode,
                ["Filter"] = c.Weighing.Saving.Filter,
                ["StabilisationTime"] = c.Weighing.Saving.StabilisationTime,
                ["MinimumWeight"] = c.Weighing.Saving.MinimumWeight,
                ["StabilisationRange"] = c.Weighing.Saving.StabilisationRange,
                ["UniformityRange"] = c.StatisticParameters.UniformityRange,
                ["HistogramMode"] = c.StatisticParameters.Histogram.Mode,
                ["HistogramRange"] = c.StatisticParameters.Histogram.Range,
                ["HistogramStep"] = c.StatisticParameters.Histogram.Step,
                // Numbered settings: an unwritten category or score slot is blank.
                ["CategoryName"] = string.Empty,
                ["CategoryLowLimit"] = 0,
                ["CategoryHighLimit"] = 0,
                ["FleshingScoreName"] = string.Empty
            };

            var defaults = new Dictionary<string, JToken>();
            foreach (KeyValuePair<string, object> value in values)
            {
                defaults[value.Key] = JToken.FromObject(value.Value);
            }

            return defaults;
        }
    }

    /// <summary>
    /// The part of the memory that LoadDevice reads into the port and SaveDevice writes back.
    /// </summary>
    internal sealed class ScaleContents
    {
        public Dictionary<string, JToken> Settings { get; set; } = new Dictionary<string, JToken>();

        public List<ScaleFile> Files { get; set; } = new List<ScaleFile>();

        public List<ScaleGroup> Groups { get; set; } = new List<ScaleGroup>();

        public int CurrentFile { get; set; } = -1;
    }

    /// <summary>
    /// A file keeps its own values of the per-file settings, under the global settings' names.
    /// </summary>
    internal sealed class ScaleFile
    {
        public string Name { get; set; } = string.Empty;

        public string Note { get; set; } = string.Empty;

        public Dictionary<string, JToken> Settings { get; set; } = new Dictionary<string, JToken>();

        public List<ScaleSample> Samples { get; set; } = new List<ScaleSample>();
    }

    internal sealed class ScaleSample
    {
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Thousandths of a kilogram.
        /// </summary>
        public int Weight { get; set; }

        public SampleFlag Flag { get; set; }

        public int Index { get; set; } = -1;
    }

    internal sealed class ScaleGroup
    {
        public string Name { get; set; } = string.Empty;

        public string Note { get; set; } = string.Empty;

        public List<int> Files { get; set; } = new List<int>();
    }
}
