/*
 * Builds a ScaleConfig holding the scale's default settings once, the first time the static Driver
 * class is used, and exposes it as DefaultConfig. Values are copied field by field from
 * Config80.CreateDefaultConfig. Raw integer weights are turned into weights in the default units,
 * and three saving values are divided by ten. A fixed fleshing-score list, an empty group list and
 * a single active file named FILE000 are added as well.
 */
using System;
using System.Collections.Generic;
using Bat1.Config;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Language;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Library.Device.V7;
using Syvilin.Bat1.Models;

namespace Syvilin.Bat1.Library.Device
{
    public static class Driver
    {
        public static ScaleConfig DefaultConfig { get; private set; } = null!;

        static Driver()
        {
            // A static constructor runs before the first member access, so DefaultConfig is
            // already set whenever it is read.
            DefaultConfig = GetLocalDefaultConfig();
        }

        private static ScaleConfig GetLocalDefaultConfig()
        {
            Config80 config = Config80.CreateDefaultConfig();
            // Nested initializers written without new, such as Version, Units, Sounds, Display,
            // Printer and PasswordConfig, assign into objects that the ScaleConfig constructor
            // must already have created; a null sub-object would throw NullReferenceException
            // here.
            ScaleConfig scaleConfig = new()
            {
                Version =
                {
                    Firmware = config.FirmwareVersion,
                    Hardware = config.HardwareVersion
                },
                ScaleName = config.ScaleName,

                Country = config.LocaleInfo.Country,
                LanguageInDatabase = ScaleLanguage.ConvertToDatabase((int)config.LocaleInfo.Language,
                    config.FirmwareVersion),

                DateFormat = config.LocaleInfo.DateFormat,
                DateSeparator1 = config.LocaleInfo.DateSeparator1,
                DateSeparator2 = config.LocaleInfo.DateSeparator2,
                TimeFormat = config.LocaleInfo.TimeFormat,
                TimeSeparator = config.LocaleInfo.TimeSeparator,
                DaylightSavingMode = config.LocaleInfo.DstType,

                Units =
                {
                    Units = config.UnitsInfo.Units,
                    Range = (int)config.UnitsInfo.Range,
                    Decimals = config.UnitsInfo.Decimals,
                    MaxDivision = config.UnitsInfo.MaxDivision,
                    Division = config.UnitsInfo.Division.IntToWeight(config.UnitsInfo.Units),
                    WeighingCapacity = default
                },

                Sounds =
                {
                    ToneDefault = config.Sounds.ToneDefault,
                    ToneLight = config.Sounds.ToneLight,
                    ToneOk = config.Sounds.ToneOk,
                    ToneHeavy = config.Sounds.ToneHeavy,
                    ToneKeyboard = config.Sounds.ToneKeyboard,
                    EnableSpecial = config.Sounds.EnableSpecial,
                    VolumeSaving = config.Sounds.VolumeSaving,
                    VolumeKeyboard = config.Sounds.VolumeKeyboard
                },

                Display =
                {
                    Mode = config.Display.DisplayMode,
                    Contrast = config.Display.DisplayContrast,
                    Backlight =
                    {
                        Mode = config.Display.BacklightMode,
                        Intensity = config.Display.BacklightIntensity,
                        Duration = config.Display.BacklightDuration
                    }
                },

                Printer =
                {
                    PaperWidth = config.Printer.PaperWidth,
                    CommunicationFormat = config.Printer.CommunicationFormat,
                    CommunicationSpeed = config.Printer.CommunicationSpeed
                },
                PowerOffTimeout = config.PowerOffTimeout,
                EnableFileParameters = config.EnableFileParameters,
                PasswordConfig =
                {
                    Password = config.GetPassword()
                }
            };
            // Set after the initializer because it depends on the password just copied in; the
            // flag is true only when IsPasswordNull returns false for that password.
            scaleConfig.PasswordConfig.Enable = !Bat1Version7.IsPasswordNull(scaleConfig.PasswordConfig.Password);
            // Replaces WeighingConfig with a fresh object whose saving section starts with
            // NumberOfBirds set to 1.
            scaleConfig.WeighingConfig = new WeighingConfig
            {
                Saving =
                {
                    EnableMoreBirds = config.Weighing.EnableMoreBirds,
                    NumberOfBirds = 1
                }
            };
            scaleConfig.WeighingConfig.WeightSorting.Mode = config.Weighing.Sorting.Mode;

            scaleConfig.WeighingConfig.Saving.Mode = config.Weighing.Saving.Mode;
            // Filter, stabilisation time and stabilisation range are divided by 10.0, so a raw
            // value of 15 becomes 1.5.
            scaleConfig.WeighingConfig.Saving.Filter = config.Weighing.Saving.Filter / 10.0;
            scaleConfig.WeighingConfig.Saving.StabilisationTime = config.Weighing.Saving.StabilisationTime / 10.0;
            // Converted with scaleConfig.Units.Units, which the initializer above has already set,
            // so the raw integer is read in the default units; the histogram step and the sorting
            // limits below depend on the same order.
            scaleConfig.WeighingConfig.Saving.MinimumWeight =
                config.Weighing.Saving.MinimumWeight.IntToWeight(scaleConfig.Units.Units);
            scaleConfig.WeighingConfig.Saving.StabilisationRange = config.Weighing.Saving.StabilisationRange / 10.0;

            scaleConfig.StatisticConfig.UniformityRange = (int)config.StatisticParameters.UniformityRange;
            scaleConfig.StatisticConfig.Histogram = new HistogramConfig
            {
                Mode = config.StatisticParameters.Histogram.Mode,
                Range = (int)config.StatisticParameters.Histogram.Range,
                Step = config.StatisticParameters.Histogram.Step.IntToWeight(scaleConfig.Units.Units)
            };

            scaleConfig.FileGroupList = new FileGroupList();

            scaleConfig.WeighingConfig.WeightSorting.LowLimit =
                config.Weighing.Sorting.LowLimit.IntToWeight(scaleConfig.Units.Units);
            scaleConfig.WeighingConfig.WeightSorting.HighLimit =
                config.Weighing.Sorting.HighLimit.IntToWeight(scaleConfig.Units.Units);
            // Nine fixed scores from 1 to 5 in steps of 0.5, stored as text.
            scaleConfig.WeighingConfig.WeightSorting.FleshingScores = new List<string> { "1", "1.5", "2", "2.5", "3", "3.5", "4", "4.5", "5" };

            string fileName = "FILE000";
            string fileNote = string.Empty;
            scaleConfig.FileList = new FileList();
            // The file is created last, so the scaleConfig passed to it already carries every
            // value set above.
            scaleConfig.FileList.Add(new(fileName, fileNote,
                new (scaleConfig)));
            // Index 0 selects the file just added, the only entry in the new list.
            scaleConfig.ActiveFileIndex = 0;

            return scaleConfig;
        }
    }
}
