// Stand-in for the BAT1 scale SDK (the device's driver, not in this repository): the configuration
// types of namespace Bat1.Config with just the members this project names. The values are the
// simulated scale's own; where the project's folders name one value differently, the other
// spellings follow the first-declared name as aliases of the same value.
using System;
using System.Collections.Generic;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;

namespace Bat1.Config
{
    public enum SortingMode : byte
    {
        None,
        LightHeavy,
        LightOkHeavy,
        Categories,
        FleshingScore,

        Off = None,
        Disabled = None,
        LH = LightHeavy,
        Threshold = LightHeavy,
        DistributionOnlyHeavy = LightHeavy,
        ClassesUniformity = LightHeavy,
        LOH = LightOkHeavy,
        Limit = LightOkHeavy,
        DistributionOkAndHeavy = LightOkHeavy,
        Both = LightOkHeavy,
        CLASSES = Categories,
        Category = Categories,
        FLESHING_SCORE = FleshingScore,
        FleshingDegree = FleshingScore,
        Classes = FleshingScore
    }

    public enum SavingMode : byte
    {
        Automatic,
        Manual,
        ManualBySex,

        Auto = Automatic,
        Continously = Automatic,
        ByDataset = ManualBySex
    }

    /// <summary>
    /// Range: the histogram step follows from a range in percent around the average; Step: the
    /// step is given as a weight.
    /// </summary>
    public enum HistogramMode : byte
    {
        Range,
        Step,

        FixedRange = Range,
        Limit = Range,
        VAL = Range
    }

    public enum BacklightMode : byte
    {
        SwitchOnOnKey,
        AlwaysOffForBattery,
        AlwaysOn,

        Permanent = AlwaysOn
    }

    public enum DisplayMode : byte
    {
        Weight
    }

    public enum ComPortSettings : byte
    {
        EightN1
    }

    public enum BeepTone : byte
    {
        Ton06 = 6,
        Ton08 = 8,
        Ton09 = 9,
        Ton10 = 10,
        Ton11 = 11
    }

    /// <summary>
    /// Member names are shown as country titles.
    /// </summary>
    public enum Country : byte
    {
        Germany,
        CzechRepublic
    }

    /// <summary>
    /// The scale's language numbers, named in each language.
    /// </summary>
    public enum Language : byte
    {
        Cesky,
        Nederlands,
        English,
        Suomi,
        Francais,
        Deutsch,
        Nihongo,
        Portugues,
        Russkij,
        Espanol,
        Turkce,
        Magyar,
        Polski,
        Italiano
    }

    public enum CodePage : byte
    {
        Cp1250
    }

    public enum DateFormat : byte
    {
        DDMMYYYY
    }

    public enum TimeFormat : byte
    {
        TwentyFourHour
    }

    public enum DstType : byte
    {
        World
    }

    /// <summary>
    /// A sample's flag: the plain flags 0 to 5, or a range whose number sits in the sample's Index.
    /// </summary>
    public enum SampleFlag : byte
    {
        None = 0,
        Light = 1,
        Ok = 2,
        Heavy = 3,
        Male = 4,
        Female = 5,
        FleshingScore = 0x40,
        Category = 0x80
    }

    /// <summary>
    /// Index is the fleshing score or category number, or -1 for the plain flags.
    /// </summary>
    public struct SampleDesignation
    {
        public SampleFlag Flag { get; set; }
        public int Index { get; set; }
    }

    public class CountrySettings
    {
        public CodePage CodePage { get; set; }
        public DateFormat DateFormat { get; set; }
        public char DateSeparator1 { get; set; }
        public char DateSeparator2 { get; set; }
        public TimeFormat TimeFormat { get; set; }
        public char TimeSeparator { get; set; }
        public DstType DstType { get; set; }
    }

    public class LocaleSettings
    {
        public Language Language { get; set; }
        public CountrySettings Settings { get; set; }
    }

    public static class CountryTable
    {
        /// <summary>
        /// A new table on every call, so a caller may change it freely.
        /// </summary>
        public static Dictionary<Country, LocaleSettings> GetCountryLocale()
        {
            return new Dictionary<Country, LocaleSettings>
            {
                [Country.Germany] = Locale(Language.Deutsch),
                [Country.CzechRepublic] = Locale(Language.Cesky)
            };
        }

        private static LocaleSettings Locale(Language language)
        {
            return new LocaleSettings
            {
                Language = language,
                Settings = new CountrySettings
                {
                    CodePage = CodePage.Cp1250,
                    DateFormat = DateFormat.DDMMYYYY,
                    DateSeparator1 = '.',
                    DateSeparator2 = '.',
                    TimeFormat = TimeFormat.TwentyFourHour,
                    TimeSeparator = ':',
                    DstType = DstType.World
                }
            };
        }
    }

    /// <summary>
    /// A scale configuration of firmware 8. Weights are whole numbers in thousandths of the unit
    /// (grams for kilograms); filter, stabilisation time and range are in tenths.
    /// </summary>
    public class Config80
    {
        public Version FirmwareVersion { get; set; }
        public Version HardwareVersion { get; set; }
        public string ScaleName { get; set; }
        public LocaleParameters LocaleInfo { get; } = new LocaleParameters();
        public UnitsParameters UnitsInfo { get; } = new UnitsParameters();
        public SoundsParameters Sounds { get; } = new SoundsParameters();
        public DisplayParameters Display { get; } = new DisplayParameters();
        public PrinterParameters Printer { get; } = new PrinterParameters();
        public ushort PowerOffTimeout { get; set; }
        public bool EnableFileParameters { get; set; }
        public WeighingParameters Weighing { get; } = new WeighingParameters();
        public StatisticsParameters StatisticParameters { get; } = new StatisticsParameters();

        private readonly byte[] password = new byte[4];

        /// <summary>
        /// A copy, so changing it leaves the configuration as it is.
        /// </summary>
        public byte[] GetPassword() => (byte[])password.Clone();

        /// <summary>
        /// The factory configuration of the simulated scale: what it answers for every setting
        /// nothing has been written to.
        /// </summary>
        public static Config80 CreateDefaultConfig()
        {
            var config = new Config80
            {
                FirmwareVersion = new Version(8, 0, 0),
                HardwareVersion = new Version(1, 0),
                ScaleName = "SCALE 1",
                PowerOffTimeout = 900,
                EnableFileParameters = true
            };

            config.LocaleInfo.Country = Country.Germany;
            config.LocaleInfo.Language = Language.Deutsch;
            config.LocaleInfo.CodePage = CodePage.Cp1250;
            config.LocaleInfo.DateFormat = DateFormat.DDMMYYYY;
            config.LocaleInfo.DateSeparator1 = '.';
            config.LocaleInfo.DateSeparator2 = '.';
            config.LocaleInfo.TimeFormat = TimeFormat.TwentyFourHour;
            config.LocaleInfo.TimeSeparator = ':';
            config.LocaleInfo.DstType = DstType.World;

            config.UnitsInfo.Units = WeightUnits.Gram;
            config.UnitsInfo.Capacity = WeighingCapacity.Third;
            config.UnitsInfo.Range = 50000;
            config.UnitsInfo.Decimals = 0;
            config.UnitsInfo.MaxDivision = 100;
            config.UnitsInfo.Division = 1;

            config.Sounds.ToneDefault = BeepTone.Ton08;
            config.Sounds.ToneLight = BeepTone.Ton09;
            config.Sounds.ToneOk = BeepTone.Ton10;
            config.Sounds.ToneHeavy = BeepTone.Ton11;
            config.Sounds.ToneKeyboard = BeepTone.Ton06;
            config.Sounds.EnableSpecial = true;
            config.Sounds.VolumeSaving = 9;
            config.Sounds.VolumeKeyboard = 2;

            config.Display.DisplayMode = DisplayMode.Weight;
            config.Display.DisplayContrast = 32;
            config.Display.BacklightMode = BacklightMode.Permanent;
            config.Display.BacklightIntensity = 9;
            config.Display.BacklightDuration = 20;

            config.Printer.PaperWidth = 32;
            config.Printer.CommunicationFormat = ComPortSettings.EightN1;
            config.Printer.CommunicationSpeed = 9600;

            config.Weighing.EnableMoreBirds = false;
            config.Weighing.NumberOfBirds = 1;
            config.Weighing.Sorting.Mode = SortingMode.None;
            config.Weighing.Sorting.LowLimit = 1000;
            config.Weighing.Sorting.HighLimit = 2000;
            config.Weighing.Saving.Mode = SavingMode.Automatic;
            config.Weighing.Saving.Filter = 10;
            config.Weighing.Saving.StabilisationTime = 5;
            config.Weighing.Saving.MinimumWeight = 100;
            config.Weighing.Saving.StabilisationRange = 10;

            config.StatisticParameters.UniformityRange = 10;
            config.StatisticParameters.Histogram.Mode = HistogramMode.Range;
            config.StatisticParameters.Histogram.Range = 30;
            config.StatisticParameters.Histogram.Step = 10;

            return config;
        }

        public class LocaleParameters
        {
            public Country Country { get; set; }
            public Language Language { get; set; }
            public CodePage CodePage { get; set; }
            public DateFormat DateFormat { get; set; }
            public char DateSeparator1 { get; set; }
            public char DateSeparator2 { get; set; }
            public TimeFormat TimeFormat { get; set; }
            public char TimeSeparator { get; set; }
            public DstType DstType { get; set; }
        }

        public class UnitsParameters
        {
            public WeightUnits Units { get; set; }
            public WeighingCapacity Capacity { get; set; }
            public double Range { get; set; }
            public int Decimals { get; set; }
            public int MaxDivision { get; set; }
            public int Division { get; set; }
        }

        public class SoundsParameters
        {
            public BeepTone ToneDefault { get; set; }
            public BeepTone ToneLight { get; set; }
            public BeepTone ToneOk { get; set; }
            public BeepTone ToneHeavy { get; set; }
            public BeepTone ToneKeyboard { get; set; }
            public bool EnableSpecial { get; set; }
            public byte VolumeSaving { get; set; }
            public byte VolumeKeyboard { get; set; }
        }

        public class DisplayParameters
        {
            public DisplayMode DisplayMode { get; set; }
            public byte DisplayContrast { get; set; }
            public BacklightMode BacklightMode { get; set; }
            public byte BacklightIntensity { get; set; }
            public ushort BacklightDuration { get; set; }
        }

        public class PrinterParameters
        {
            public byte PaperWidth { get; set; }
            public ComPortSettings CommunicationFormat { get; set; }
            public ushort CommunicationSpeed { get; set; }
        }

        public class WeighingParameters
        {
            public bool EnableMoreBirds { get; set; }
            public ushort NumberOfBirds { get; set; }
            public SortingParameters Sorting { get; } = new SortingParameters();
            public SavingParameters Saving { get; } = new SavingParameters();
        }

        public class SortingParameters
        {
            public SortingMode Mode { get; set; }
            public int LowLimit { get; set; }
            public int HighLimit { get; set; }
        }

        public class SavingParameters
        {
            public SavingMode Mode { get; set; }
            public byte Filter { get; set; }
            public byte StabilisationTime { get; set; }
            public int MinimumWeight { get; set; }
            public ushort StabilisationRange { get; set; }
        }

        public class StatisticsParameters
        {
            public byte UniformityRange { get; set; }
            public HistogramParameters Histogram { get; } = new HistogramParameters();
        }

        public class HistogramParameters
        {
            public HistogramMode Mode { get; set; }
            public byte Range { get; set; }
            public int Step { get; set; }
        }
    }
}
