/*
 * Converts Bat2Connect device configurations in both directions between the view-model types
 * edited in the application and the repository model types. The public MapFrom and MapTo entry
 * points take one configuration or a sequence of them. They fan out to private per-section
 * overloads for weighing, GSM/LTE, scale, Modbus, Ethernet and Wi-Fi, each chosen by its parameter
 * type. Several values change shape on the way: tokens gain or lose an authorization prefix, and
 * telephone numbers are padded to 16 slots or stripped of blanks. Modbus speeds move between an
 * enum and a baud rate, Wi-Fi security moves between an enum and an integer code, and growth
 * curves are filtered and merged with default curves. Every section mapper throws
 * ArgumentNullException on a null section, so a configuration needs all six sections set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.ViewModels.Helpers.Bat2Connect;
using Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;
using model = Syvilin.Bat.Drop.Repository.Models.Bat2Connect;
using viewModel = Syvilin.Bat.Drop.ViewModels.Template.Bat2Connect;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class Bat2ConnectConfigurationExtensions
    {
        #region Public methods

        #region ViewModel -> model

        /// <summary>
        /// Null items in the sequence are dropped rather than rejected. ToList runs every mapping
        /// at once, so a configuration with a missing section throws during this call, not later
        /// when the result is enumerated. A null sequence itself throws ArgumentNullException.
        /// </summary>
        public static IEnumerable<model.Configuration> MapFrom(
            this IEnumerable<viewModel.ConfigurationViewModel> vms
        )
        {
            if (vms != null)
            {
                return vms.Where(w => w != null).Select(MapFrom).ToList();
            }

            throw new ArgumentNullException(nameof(vms));
        }

        /// <summary>
        /// Builds the model by sending each of the six sections through its private overload. A
        /// null section raises ArgumentNullException from that overload, which names its own
        /// parameter rather than this one.
        /// </summary>
        public static model.Configuration MapFrom(this viewModel.ConfigurationViewModel vm)
        {
            if (vm != null)
            {
                return new model.Configuration
                {
                    Weighing = MapFrom(vm.Weighing),
                    GsmLte = MapFrom(vm.GsmLte),
                    Scale = MapFrom(vm.Scale),
                    Modbus = MapFrom(vm.Modbus),
                    Ethernet = MapFrom(vm.Ethernet),
                    Wifi = MapFrom(vm.Wifi)
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        #endregion

        #region model -> ViewModel

        /// <summary>
        /// Mirror of the sequence MapFrom: null items are skipped, the result is built eagerly with
        /// ToList, and a null sequence throws.
        /// </summary>
        public static IEnumerable<viewModel.ConfigurationViewModel> MapTo(
            this IEnumerable<model.Configuration> models
        )
        {
            if (models != null)
            {
                return models.Where(w => w != null).Select(MapTo).ToList();
            }

            throw new ArgumentNullException(nameof(models));
        }

        /// <summary>
        /// Same six-section fan-out in reverse. The reverse mappers are not all exact inverses: the
        /// token, telephone, speed, security and curve mappers below each normalise their values
        /// differently.
        /// </summary>
        public static viewModel.ConfigurationViewModel MapTo(this model.Configuration model)
        {
            if (model != null)
            {
                return new viewModel.ConfigurationViewModel
                {
                    Weighing = MapTo(model.Weighing),
                    GsmLte = MapTo(model.GsmLte),
                    Scale = MapTo(model.Scale),
                    Modbus = MapTo(model.Modbus),
                    Ethernet = MapTo(model.Ethernet),
                    Wifi = MapTo(model.Wifi),
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Weighing ViewModel -> model
        /// </summary>
        private static model.Weighing MapFrom(this WeighingViewModel vm)
        {
            if (vm != null)
            {
                // Copies the weighing settings field by field. Only GrowthCurves is transformed,
                // through the curve MapFrom below, which keeps just editable curves that have
                // points.
                return new model.Weighing
                {
                    FlockName = vm.FlockName,
                    LowPass = vm.LowPass,
                    StabilizationRange = vm.StabilizationRange,
                    StabilizationTime = vm.StabilizationTime,
                    SaveUpon = vm.SaveUpon,
                    UndefinedMarginAbove = vm.UndefinedMarginAbove,
                    UndefinedMarginBelow = vm.UndefinedMarginBelow,
                    MaleMarginAbove = vm.MaleMarginAbove,
                    MaleMarginBelow = vm.MaleMarginBelow,
                    FemaleMarginAbove = vm.FemaleMarginAbove,
                    FemaleMarginBelow = vm.FemaleMarginBelow,
                    UniformityRange = vm.UniformityRange,
                    CorrectionStart = vm.CorrectionStart,
                    CorrectionEnd = vm.CorrectionEnd,
                    CorrectionPercent = vm.CorrectionPercent,
                    StartDay = vm.StartDay,
                    InitialWeightFemale = vm.InitialWeightFemale,
                    InitialWeightMale = vm.InitialWeightMale,
                    InitialWeightUndefined = vm.InitialWeightUndefined,
                    CountingAge = vm.CountingAge,
                    FlockSex = vm.FlockSex,
                    MovingAverage = vm.MovingAverage,
                    UsingGrowthCurveId = vm.UsingGrowthCurveId,
                    FinalPhaseStartDay = vm.FinalPhaseStartDay,
                    CompareGrowthCurveId = vm.CompareGrowthCurveId,
                    GrowthCurves = MapFrom(vm.GrowthCurves),
                    BirdsType = vm.BirdsType,
                    WeighingMode = vm.WeighingMode,
                    InitialWeighingMode = vm.InitialWeighingMode,
                    FinalWeighingMode = vm.FinalWeighingMode,
                    WeighingTimeStart = vm.WeighingTimeStart,
                    WeighingTimeEnd = vm.WeighingTimeEnd,
                    CalibrationPreferredWeight = vm.CalibrationPreferredWeight
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// GsmLte ViewModel -> model
        /// </summary>
        private static model.GsmLte MapFrom(this GsmLteViewModel vm)
        {
            if (vm != null)
            {
                // SendingTime is always created here from the flat hour and minute fields, so the
                // model never gets a null SendingTime from this mapping. The token gains its
                // authorization prefix and the telephone numbers are padded to 16 slots.
                var model = new model.GsmLte
                {
                    SmsEnable = vm.SmsEnable,
                    SendingFrequency = vm.SendingFrequency,
                    SendingTime = new model.SendingTime
                    {
                        Hour = vm.SendingTimeHour,
                        Minute = vm.SendingTimeMinute
                    },
                    TelephoneNumbers = MapFrom(vm.TelephoneNumbers),
                    DataEnable = vm.DataEnable,
                    Apn = vm.Apn,
                    ServerAddress = vm.ServerAddress,
                    Token = MapFromToken(vm.Token)
                };
                return model;
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// Prefixes a non-blank token with "Authorization: bearer ", so "abc" becomes
        /// "Authorization: bearer abc". Null, empty or whitespace-only tokens become an empty
        /// string. MapToToken strips the same prefix on the way back.
        /// </summary>
        private static string MapFromToken(this string vm)
        {
            if (!string.IsNullOrWhiteSpace(vm))
            {
                return string.Concat("Authorization: bearer ", vm);
            }

            return string.Empty;
        }

        /// <summary>
        /// Always produces 16 slots, empty where no number is given. Input entries are copied by
        /// position into the existing slots, so the input can hold at most 16 entries. For example,
        /// two numbers fill slots 0 and 1 and leave 14 empty strings.
        /// </summary>
        private static List<string> MapFrom(this ICollection<string> model)
        {
            var items = new List<string>
            {
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty
            };

            if (model == null || model.Count == 0 )
            {
                return items;
            }

            // ElementAt is used because ICollection<string> has no indexer.
            for (var i = 0; i < model.Count; i++)
            {
                items[i] = model.ElementAt(i);
            }

            return items;
        }

        /// <summary>
        /// Scale ViewModel -> model
        /// </summary>
        private static model.Scale MapFrom(this ScaleViewModel vm)
        {
            if (vm != null)
            {
                // Plain field-by-field copy; no scale value is converted.
                return new model.Scale
                {
                    ScaleName = vm.ScaleName,
                    Country = vm.Country,
                    Language = vm.Language,
                    UsePounds = vm.UsePounds,
                    UseUniformity = vm.UseUniformity,
                    DateFormat = vm.DateFormat,
                    Use12HoursFormat = vm.Use12HoursFormat,
                    DisplayTurnOff = vm.DisplayTurnOff,
                    BacklightIntensity = vm.BacklightIntensity
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// Modbus ViewModel -> model
        /// </summary>
        private static model.Modbus MapFrom(this viewModel.ModbusViewModel vm)
        {
            if (vm != null)
            {
                // BaudRate is the only converted field: the enum becomes its numeric rate through
                // MapFromSpeed.
                return new model.Modbus
                {
                    Enable = vm.Enable,
                    Address = vm.Address,
                    BaudRate = MapFromSpeed(vm.BaudRate),
                    Parity = vm.Parity,
                    Protocol = vm.Protocol,
                    ReplyDelay = vm.ReplyDelay,
                    SilentInterval = vm.SilentInterval
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// Translates each ModbusSpeed member to its baud rate, for example S19200 to 19200. Any
        /// other value, such as an undefined integer cast to the enum, throws
        /// NotSupportedException. MapToSpeed behaves differently and falls back to S9600 on unknown
        /// rates.
        /// </summary>
        private static int MapFromSpeed(this ModbusSpeed model)
            => model switch
            {
                ModbusSpeed.S1200 => 1200,
                ModbusSpeed.S1800 => 1800,
                ModbusSpeed.S2400 => 2400,
                ModbusSpeed.S4800 => 4800,
                ModbusSpeed.S9600 => 9600,
                ModbusSpeed.S14400 => 14400,
                ModbusSpeed.S19200 => 19200,
                ModbusSpeed.S28800 => 28800,
                ModbusSpeed.S38400 => 38400,
                ModbusSpeed.S57600 => 57600,
                ModbusSpeed.S76800 => 76800,
                ModbusSpeed.S115200 => 115200,
                ModbusSpeed.S128000 => 128000,
                ModbusSpeed.S230400 => 230400,
                _ => throw new NotSupportedException($"Unsupported modbus speed: {model}"),
            };

        /// <summary>
        /// Ethernet ViewModel -> model
        /// </summary>
        private static model.Ethernet MapFrom(this EthernetViewModel vm)
        {
            if (vm != null)
            {
                // The token is prefixed as for GSM/LTE; all other Ethernet fields are copied
                // unchanged.
                return new model.Ethernet
                {
                    Enable = vm.Enable,
                    DhcpEnable = vm.DhcpEnable,
                    Address = vm.Address,
                    Mask = vm.Mask,
                    Gateway = vm.Gateway,
                    Dns = vm.Dns,
                    Mac = vm.Mac,
                    ServerAddress = vm.ServerAddress,
                    Token = MapFromToken(vm.Token)
            };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// Wifi ViewModel -> model
        /// </summary>
        private static model.Wifi MapFrom(this WifiViewModel vm)
        {
            if (vm != null)
            {
                // The view model's Password is stored as the model's Key. SecurityType becomes an
                // integer code: None 1, WPA/WPA2 personal 2, WEP 3, WPA/WPA2 enterprise 4, and any
                // other enum value 0. MapSecurityTo sends both 0 and 1 back to None.
                return new model.Wifi
                {
                    Ssid = vm.Ssid,
                    Key = vm.Password,
                    SecurityType = MapFrom(vm.SecurityType),
                    Enable = vm.Enable,
                    DhcpEnable = vm.DhcpEnable,
                    Address = vm.Address,
                    Mask = vm.Mask,
                    Gateway = vm.Gateway,
                    Dns = vm.Dns,
                    Mac = vm.Mac,
                    ServerAddress = vm.ServerAddress,
                    Token = MapFromToken(vm.Token)
                };
            }

            throw new ArgumentNullException(nameof(vm));
        }

        /// <summary>
        /// SecurityType ViewModel -> model
        /// </summary>
        private static int MapFrom(this SecurityType type)
            => type switch
            {
                SecurityType.None => 1,
                SecurityType.Wpa_Wpa2_personal => 2,
                SecurityType.Wep => 3,
                SecurityType.Wpa_Wpa2_Enterprise => 4,
                _ => 0,
            };

        /// <summary>
        /// model -> Weighing ViewModel
        /// </summary>
        private static WeighingViewModel MapTo(this model.Weighing model)
        {
            if (model != null)
            {
                // Reverse field-by-field copy. GrowthCurves is rebuilt from the default curves
                // plus the stored ones by the curve MapTo below.
                return new WeighingViewModel
                {
                    FlockName = model.FlockName,
                    LowPass = model.LowPass,
                    StabilizationRange = model.StabilizationRange,
                    StabilizationTime = model.StabilizationTime,
                    SaveUpon = model.SaveUpon,
                    UndefinedMarginAbove = model.UndefinedMarginAbove,
                    UndefinedMarginBelow = model.UndefinedMarginBelow,
                    MaleMarginAbove = model.MaleMarginAbove,
                    MaleMarginBelow = model.MaleMarginBelow,
                    FemaleMarginAbove = model.FemaleMarginAbove,
                    FemaleMarginBelow = model.FemaleMarginBelow,
                    UniformityRange = model.UniformityRange,
                    CorrectionStart = model.CorrectionStart,
                    CorrectionEnd = model.CorrectionEnd,
                    CorrectionPercent = model.CorrectionPercent,
                    StartDay = model.StartDay,
                    InitialWeightFemale = model.InitialWeightFemale,
                    InitialWeightMale = model.InitialWeightMale,
                    InitialWeightUndefined = model.InitialWeightUndefined,
                    CountingAge = model.CountingAge,
                    FlockSex = model.FlockSex,
                    MovingAverage = model.MovingAverage,
                    UsingGrowthCurveId = model.UsingGrowthCurveId,
                    FinalPhaseStartDay = model.FinalPhaseStartDay,
                    CompareGrowthCurveId = model.CompareGrowthCurveId,
                    GrowthCurves = MapTo(model.GrowthCurves),
                    BirdsType = model.BirdsType,
                    WeighingMode = model.WeighingMode,
                    InitialWeighingMode = model.InitialWeighingMode,
                    FinalWeighingMode = model.FinalWeighingMode,
                    WeighingTimeStart = model.WeighingTimeStart,
                    WeighingTimeEnd = model.WeighingTimeEnd,
                    CalibrationPreferredWeight = model.CalibrationPreferredWeight
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// model -> GrowthCurves ViewModel
        /// </summary>
        private static ObservableCollection<CurveViewModel> MapTo(this ICollection<model.GrowthCurve> model)
        {
            // Starts from the default curves of CurvesHelper, so the result holds them even when
            // the model has none. Stored curves are appended after them.
            var curves = CurvesHelper.GetDefaultCurves();

            if (model == null || model.Count == 0)
            {
                return curves;
            }

            // Caps the total at 21 curves by considering only 21 minus the default count of stored
            // curves; with 5 defaults, for example, at most 16. Curves with no days are skipped
            // but still use up that cap, since Take runs before the check. With 21 or more
            // defaults, Take gets zero or a negative count and nothing is appended.
            foreach (var item in model.Take(21 - curves.Count))
            {
                if (item.Days.Count == 0)
                {
                    continue;
                }
                curves.Add(CurveViewModel.MapTo(item));
            }

            return curves;
        }

        /// <summary>
        /// GrowthCurves ViewModel -> model
        /// </summary>
        private static ICollection<model.GrowthCurve> MapFrom(this ObservableCollection<CurveViewModel> viewModel)
        {
            var items = new List<model.GrowthCurve>();

            if (viewModel == null || viewModel.Count == 0)
            {
                return items;
            }

            foreach (var item in viewModel)
            {
                // Only curves that have points and are marked editable are written back; any curve
                // failing either check is left out of the model.
                if (item.Points.Count == 0 || !item.IsEditable)
                {
                    continue;
                }

                items.Add(CurveViewModel.MapFrom(item));
            }

            return items;
        }

        /// <summary>
        /// model -> GsmLte ViewModel
        /// </summary>
        private static GsmLteViewModel MapTo(this model.GsmLte model)
        {
            if (model != null)
            {
                // A null SendingTime yields hour 0 and minute 0 rather than failing. Telephone
                // numbers lose their blank slots and the token loses its authorization prefix.
                return new GsmLteViewModel
                {
                    SmsEnable = model.SmsEnable,
                    SendingFrequency = model.SendingFrequency,
                    SendingTimeHour = model.SendingTime?.Hour ?? 0,
                    SendingTimeMinute = model.SendingTime?.Minute ?? 0,
                    TelephoneNumbers = MapTo(model.TelephoneNumbers),
                    DataEnable = model.DataEnable,
                    Apn = model.Apn,
                    ServerAddress = model.ServerAddress,
                    Token = MapToToken(model.Token)
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// Removes a leading "Authorization: bearer " regardless of case, so "authorization: Bearer
        /// abc" gives "abc". Tokens without the prefix are returned as they are, and blank ones
        /// become empty.
        /// </summary>
        private static string MapToToken(this string model)
        {
            if (string.IsNullOrWhiteSpace(model)) return string.Empty;
            // 22 is the length of the prefix, so the range slice keeps everything after it.
            return model.StartsWith("Authorization: bearer ", StringComparison.InvariantCultureIgnoreCase)
                ? model[22..] : model;
        }

        /// <summary>
        /// Keeps only non-blank numbers, in their original order, so the 16 padded slots written by
        /// MapFrom shrink back to the numbers actually set. For example, slots "123", "", "456"
        /// followed by 13 empty ones give two entries.
        /// </summary>
        private static ObservableCollection<string> MapTo(this ICollection<string> model)
        {
            var telephonesNumbers = new ObservableCollection<string>();

            if (model == null || model.Count == 0)
            {
                return telephonesNumbers;
            }

            foreach (var item in model)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    telephonesNumbers.Add(item);
                }
            }

            return telephonesNumbers;
        }

        /// <summary>
        /// model -> Scale ViewModel
        /// </summary>
        private static ScaleViewModel MapTo(this model.Scale model)
        {
            if (model != null)
            {
                // Plain copy, the inverse of the scale MapFrom.
                return new ScaleViewModel
                {
                    ScaleName = model.ScaleName,
                    Country = model.Country,
                    Language = model.Language,
                    UsePounds = model.UsePounds,
                    UseUniformity = model.UseUniformity,
                    DateFormat = model.DateFormat,
                    Use12HoursFormat = model.Use12HoursFormat,
                    DisplayTurnOff = model.DisplayTurnOff,
                    BacklightIntensity = model.BacklightIntensity
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// model -> Modbus ViewModel
        /// </summary>
        private static ModbusViewModel MapTo(this model.Modbus model)
        {
            if (model != null)
            {
                // BaudRate goes through MapToSpeed, which never throws.
                return new ModbusViewModel
                {
                    Enable = model.Enable,
                    Address = model.Address,
                    BaudRate = MapToSpeed(model.BaudRate),
                    Parity = model.Parity,
                    Protocol = model.Protocol,
                    ReplyDelay = model.ReplyDelay,
                    SilentInterval = model.SilentInterval
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// Turns a stored baud rate back into the enum. Any rate not listed, such as 10000, becomes
        /// S9600, so a later MapFromSpeed writes 9600 instead of the stored value.
        /// </summary>
        private static ModbusSpeed MapToSpeed(this int value)
            => value switch
            {
                1200 => ModbusSpeed.S1200,
                1800 => ModbusSpeed.S1800,
                2400 => ModbusSpeed.S2400,
                4800 => ModbusSpeed.S4800,
                9600 => ModbusSpeed.S9600,
                14400 => ModbusSpeed.S14400,
                19200 => ModbusSpeed.S19200,
                28800 => ModbusSpeed.S28800,
                38400 => ModbusSpeed.S38400,
                57600 => ModbusSpeed.S57600,
                76800 => ModbusSpeed.S76800,
                115200 => ModbusSpeed.S115200,
                128000 => ModbusSpeed.S128000,
                230400 => ModbusSpeed.S230400,
                _ => ModbusSpeed.S9600,
            };

        /// <summary>
        /// model -> Ethernet ViewModel
        /// </summary>
        private static EthernetViewModel MapTo(this model.Ethernet model)
        {
            if (model != null)
            {
                // The token loses its authorization prefix; other Ethernet fields are copied
                // unchanged.
                return new EthernetViewModel
                {
                    Enable = model.Enable,
                    DhcpEnable = model.DhcpEnable,
                    Address = model.Address,
                    Mask = model.Mask,
                    Gateway = model.Gateway,
                    Dns = model.Dns,
                    Mac = model.Mac,
                    ServerAddress = model.ServerAddress,
                    Token = MapToToken(model.Token)
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// model -> Wifi ViewModel
        /// </summary>
        private static WifiViewModel MapTo(this model.Wifi model)
        {
            if (model != null)
            {
                // Key returns to Password. MapSecurityTo maps 2 to WPA/WPA2 personal, 3 to WEP and
                // 4 to WPA/WPA2 enterprise; everything else, including 0 and 1, becomes None.
                return new WifiViewModel
                {
                    Ssid = model.Ssid,
                    Password = model.Key,
                    SecurityType = MapSecurityTo(model.SecurityType),
                    Enable = model.Enable,
                    DhcpEnable = model.DhcpEnable,
                    Address = model.Address,
                    Mask = model.Mask,
                    Gateway = model.Gateway,
                    Dns = model.Dns,
                    Mac = model.Mac,
                    ServerAddress = model.ServerAddress,
                    Token = MapToToken(model.Token)
                };
            }

            throw new ArgumentNullException(nameof(model));
        }

        /// <summary>
        /// model -> SecurityType
        /// </summary>
        private static SecurityType MapSecurityTo(this int type)
            => type switch
            {
                2 => SecurityType.Wpa_Wpa2_personal,
                3 => SecurityType.Wep,
                4 => SecurityType.Wpa_Wpa2_Enterprise,
                _ => SecurityType.None,
            };

        #endregion
    }
}
