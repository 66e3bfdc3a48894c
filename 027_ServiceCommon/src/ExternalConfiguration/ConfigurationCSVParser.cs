/*
 * Reads a delimited text file in two ways: Parse overwrites the values of matching Parameter
 * objects from name/value rows, and ParseCurves builds male and female curves from day/weight
 * rows. Each call reads the whole file afresh and splits every line on the configured delimiter.
 * Numbers are read with the configured decimal separator, and weights are clamped to a fixed range
 * before becoming Weight values. A failing curve row is logged and skipped, so one bad row does
 * not stop the rest of the file.
 */
using NLog;
using ServiceCommon.ExternalConfiguration.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;
using DeviceParameters = Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums.RegistersV153;
using WeightSampleControlType = Communication.Contract.Wcf.DataContracts.Device.WeighingCommand;

namespace ServiceCommon.ExternalConfiguration
{
    public class ConfigurationCsvParser
    {
        #region Private Constants

        private const int SettingsColumns = 2;
        private const int BothCurveColumns = 3;
        private const int NameIndex = 0;
        private const int FirstParameterIndex = 1;
        private const int SecondParameterIndex = 2;
        /// <summary>
        /// CheckWeightLimit raises weights below this value to it and lowers weights above
        /// WeightMaximum to that maximum.
        /// </summary>
        private const int WeightMinimum = 30;
        private const int WeightMaximum = 65_535;

        #endregion

        #region Private Fields

        private readonly string fileName;
        private readonly char delimiter;
        private readonly Encoding encoding = Encoding.UTF8;
        private readonly string decimalSeparator;
        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// Joins a command name and its value into the single WEIGHING_COMMAND parameter value.
        /// </summary>
        public static char CommandDelimiter => '_';

        public ConfigurationCsvParser(string fileName, char delimiter, string decimalSeparator)
        {
            this.fileName = fileName;
            this.delimiter = delimiter;
            this.decimalSeparator = decimalSeparator;

            // The fields are assigned first, but construction still fails with
            // FileNotFoundException when the path does not exist at this moment.
            if (!File.Exists(fileName))
                throw new FileNotFoundException();
        }

        #region Public Methods

        public void Parse(IEnumerable<Parameter> data)
        {
            // The Parameter objects in the list are the caller's own, so setting Value below
            // changes them for the caller.
            var parsedParams = data.ToList();
            var parametersArray = File.ReadLines(fileName, encoding)
                .Select(line => line.Split(delimiter))
                .ToList();
            foreach (var item in parametersArray)
            {
                // Rows with fewer than two fields carry no value and are ignored; any fields after
                // the second are ignored too.
                if (item.Count() < SettingsColumns)
                    continue;

                var name = item[NameIndex];
                var value = item[FirstParameterIndex];

                // A shortened name becomes the first device register name that starts with it;
                // with no match the name is kept as written.
                name = System.Enum.GetNames(typeof(DeviceParameters))
                           .FirstOrDefault(f => f.StartsWith(name, StringComparison.InvariantCulture))
                       ?? name;

                // Names that are not configuration registers may still be weighing commands; a
                // register with no matching Parameter in the input is skipped without notice.
                if (!System.Enum.TryParse(name, out ExternalConfigurationRegisters registry))
                    CheckForCommandParameter(name, value, parsedParams);
                else
                {
                    var requestedParam = parsedParams.FirstOrDefault(f => f.Name == registry);
                    if (requestedParam != null)
                        requestedParam.Value = value;
                }
            }
        }

        public Curves ParseCurves()
        {
            var curves = new Curves();
            var lineCounter = 0;

            var parametersArray = File.ReadLines(fileName, encoding)
                .Select(line => line.Split(delimiter))
                .ToList();
            foreach (var item in parametersArray)
            {
                try
                {
                    lineCounter++;
                    ParseCurveLine(item, ref curves);
                }
                catch (Exception ex)
                {
                    // A FormatException on the first line is taken as a header row and not logged;
                    // any other failure is logged with its 1-based line number, and the row is
                    // skipped.
                    if (lineCounter == 1 && ex is FormatException) continue;
                    logger.Warn(ex, $"Parse curves exception on line: {lineCounter}, " +
                                    $"line value: [{string.Join(delimiter.ToString(), item)}]");
                }
            }

            return curves;
        }

        #endregion

        #region Private Methods

        private void ParseCurveLine(string[] rowRecords, ref Curves curves)
        {
            if (rowRecords.Count() < SettingsColumns)
                return;

            var day = DayParse(rowRecords[NameIndex]);
            var maleWeight = WeightParse(rowRecords[FirstParameterIndex]);

            // A point is only appended when its day is greater than the last one, so days must
            // rise strictly; for example days 0, 7, 7, 3 give points at 0 and 7 only.
            if (!curves.Male.Points.Any() || day > curves.Male.Points.Last().X)
                curves.Male.Points.Add(new CurvePoint(day, maleWeight));

            // The female column is optional, and the male point is already added, so a row whose
            // female weight fails to parse still keeps its male point.
            if (rowRecords.Count() < BothCurveColumns || string.IsNullOrEmpty(rowRecords[SecondParameterIndex]))
                return;

            var femaleWeight = WeightParse(rowRecords[SecondParameterIndex]);

            if (!curves.Female.Points.Any() || day > curves.Female.Points.Last().X)
                curves.Female.Points.Add(new CurvePoint(day, femaleWeight));
        }

        private static void CheckForCommandParameter(string name, string value, IEnumerable<Parameter> data)
        {
            // Only names that parse as a weighing command are used; anything else is ignored.
            if (!System.Enum.TryParse(name, out WeightSampleControlType _))
                return;

            var param = data.FirstOrDefault(f => f.Name == ExternalConfigurationRegisters.WEIGHING_COMMAND);
            if (param == null)
                return;

            // For example a command name "A" with value "5" gives "A_5".
            param.Value = name + CommandDelimiter + value;
        }

        private int DayParse(string value) => GetValue<int>(value);

        private Weight WeightParse(string value)
        {
            try
            {
                double realValue = GetValue<double>(value);
                CheckWeightLimit(ref realValue);
                return new Weight(realValue);
            }
            catch(Exception ex)
            {
                // Logged and rethrown, so ParseCurves also logs the failure with the whole row and
                // its line number.
                logger.Info(ex, "Cannot parse weight: " + value + "; decimal separator: " + decimalSeparator);
                throw;
            }
            
        }

        /// <summary>
        /// For example 12.5 becomes 30, 70000 becomes 65535, and 1200 stays 1200.
        /// </summary>
        private static void CheckWeightLimit(ref double value)
        {
            if (value < WeightMinimum)
                value = WeightMinimum;

            if (value > WeightMaximum)
                value = WeightMaximum;
        }

        private T GetValue<T>(string value)
        {
            // Only the decimal separator is replaced; other settings keep NumberFormatInfo
            // defaults, and for int a value with a fractional part throws FormatException.
            var numberFormat = new NumberFormatInfo
            {
                NumberDecimalSeparator = decimalSeparator
            };

            return (T) Convert.ChangeType(value, typeof(T), numberFormat);
        }

        #endregion
    }
}
