/*
 * Wraps a USB-connected Bat1 scale behind the IBat1V7 interface. It picks a firmware-specific
 * implementation once, at construction, and forwards nearly every call to it. The constructor
 * opens the device and reads its firmware version, then keeps either a Bat1Version7 or a
 * Bat1Version8 instance in a readonly field that all later methods use. ReadAll combines loading,
 * configuration reading and file reading into one call and converts the sample weights.
 * SetDefaultConfiguration pushes a fixed set of settings and one file through the communication
 * layer, then saves.
 */
using System;
using System.Collections.Generic;
using Bat1;
using Bat1.Config;
using Bat1.Definition;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Library.Device.V7;
using Version = System.Version;
using Syvilin.Bat1.Library.Device.V8;

namespace Syvilin.Bat1.Library.Device
{
    public class Bat1Wrapper : IBat1V7
    {
        #region Properties

        //Create by Init method, nicht entfernen!
        #pragma warning disable CS8618
        public Bat1Wrapper()
        {
            // All device I/O happens during construction, so any exception raised while opening or
            // reading the scale propagates out of the constructor and no wrapper object is
            // returned.
            device = InitDevice();
        }
        #pragma warning restore CS8618

        /// <summary>
        /// Assigned only in the constructor; every forwarding method below calls into this
        /// instance.
        /// </summary>
        private readonly IBat1V7 device;

        /// <summary>
        /// Returns the same ScaleConfig instance on every call, built once by Driver's static
        /// constructor, so changes one caller makes to it are seen by all others.
        /// </summary>
        public static ScaleConfig DefaultConfig => Driver.DefaultConfig;

        /// <summary>
        /// Filled in by InitDevice during construction and not assigned anywhere else.
        /// </summary>
        public Version? FirmwareVersion { get; private set; }
        
        private IBat1V7 InitDevice()
        {
            global::Bat1.Bat1? device = null;
            try
            {
                // The scale is opened over USB, its configuration is loaded and its firmware
                // version is read before the version-specific implementation is chosen.
                device = new(new global::Bat1.Connection.Usb.UsbPacketAdapter());
                device.LoadConfiguration();

                FirmwareVersion = device.GetFirmwareVersion();
                // Only major version 7 selects Bat1Version7; version 8 and any other major, for
                // example 6 or 9, select Bat1Version8.
                IBat1V7 versionDevice = FirmwareVersion.Major == 7 ? new Bat1Version7(device) : new Bat1Version8(device);
                // NewDevice runs after the implementation is built around the same Bat1 object,
                // and the implementation is returned only if this call succeeds.
                device.NewDevice();
                return versionDevice;
            }
            catch
            {
                // On any failure the partly opened Bat1 is disposed before rethrowing; the local
                // is still null if the Bat1 constructor itself threw.
                device?.Dispose();

                throw;
            }
        }

        #endregion


        #region Methods

        public bool LoadConfig()
        {
            return device.LoadConfig();
        }

        public bool SaveDevice()
        {
            return device.SaveDevice();
        }

        public void WriteConfig(ScaleConfig scaleConfig)
        {
            device.WriteConfig(scaleConfig);
        }

        public bool GetDateTime(out DateTime dateTime)
        {
            return device.GetDateTime(out dateTime);
        }

        public bool SetDateTime()
        {
            return device.SetDateTime();
        }

        public bool LoadDevice()
        {
            return device.LoadDevice();
        }

        public List<WeighingData>? ReadFiles(ScaleConfig scaleConfig)
        {
            return device.ReadFiles(scaleConfig);
        }

        public bool ClearAllFiles()
        {
            return device.ClearAllFiles();
        }

        public bool ReadEeprom(string fileName)
        {
            return device.ReadEeprom(fileName);
        }

        public bool UploadLogo(byte[]? data)
        {
            return device.UploadLogo(data);
        }

        public bool WriteEeprom(string fileName)
        {
            return device.WriteEeprom(fileName);
        }

        public bool Check()
        {
            return device.Check();
        }

        /// <summary>
        /// Exposes the chosen implementation's communication layer, which SetDefaultConfiguration
        /// uses for its direct setter calls.
        /// </summary>
        public IBat1RwAction? CommunicationLayer => device?.CommunicationLayer;

        #endregion


        #region IBat1V7

        public bool IsSupported()
        {
            return device.IsSupported();
        }

        public ScaleConfig ReadGlobalConfig()
        {
            return device.ReadGlobalConfig();
        }

        public string ReadScaleName()
        {
            return device.ReadScaleName();
        }

        public bool SetScaleName(string name)
        {
            return device.SetScaleName(name);
        }
        #endregion

        #region Wrapper

        /// <summary>
        /// Both out values start as null, so the caller sees null for whatever was not read: both
        /// values when loading fails, only the list when file reading fails.
        /// </summary>
        public bool ReadAll(out ScaleConfig? scaleConfig, out List<WeighingData>? weighingDataList)
        {
            scaleConfig = null;
            weighingDataList = null;
            if(device.LoadDevice() == false)
            {
                return false;
            }
            scaleConfig = device.ReadGlobalConfig();

            weighingDataList = device.ReadFiles(scaleConfig);
            // A null result from the reader means reading the files failed.
            if (weighingDataList == null)
            {
                return false;
            }
            foreach (WeighingData weighingData in weighingDataList)
            {
                // The samples of each file are treated as kilograms and converted to the units
                // stored in that file's own ScaleConfig, so files with different units each get
                // their own target unit.
                weighingData.SampleList.Convert(WeightUnits.kg, weighingData.ScaleConfig.Units.Units);
            }

            return true;
        }

        /// <summary>
        /// Replaces the scale's settings with a fixed profile using grams and a German locale. All
        /// groups and files are deleted first. Then units, limits, locale, display, sounds,
        /// weighing, statistics, printer and power settings are set, one file is created and
        /// selected, and the scale name and clock are set. SaveDevice runs after every setter.
        /// </summary>
        public void SetDefaultConfiguration()
        {
            if(device == null)
            {
                throw new MemberAccessException("Communication layer is not initialize!");
            }

            CommunicationLayer.GroupsDeleteAll();
            CommunicationLayer.FilesDeleteAll();
            CommunicationLayer.SetWeighingUnits(WeightUnits.g);
            CommunicationLayer.SetWeighingDivision(1);
            CommunicationLayer.SetWeighingCapacity(WeighingCapacity.Third);

            // The global sorting limits and the created file share these two limits, so both start
            // with the same range.
            int lowLimit = 1000;
            int highLimit = 2000;

            CommunicationLayer.SetLowLimit(lowLimit);
            CommunicationLayer.SetHighLimit(highLimit);
            CommunicationLayer.SetCountry(Country.Germany);

            CommunicationLayer.SetLanguage(Language.Deutsch);
            CommunicationLayer.SetCodePage(CodePage.Cp1250);

            CommunicationLayer.SetDeviceDateFormat(DateFormat.DDMMYYYY);
            CommunicationLayer.SetDateSeparator1('.');
            CommunicationLayer.SetDateSeparator2('.');
            CommunicationLayer.SetDeviceTimeFormat(TimeFormat.TwentyFourHour);
            CommunicationLayer.SetTimeSeparator(':');
            CommunicationLayer.SetDaylightSavingType(DstType.World);

            CommunicationLayer.SetDisplayMode(DisplayMode.Weight);
            CommunicationLayer.SetBacklightMode(BacklightMode.Permanent);
            CommunicationLayer.SetBacklightIntensity(9);
            CommunicationLayer.SetBacklightDuration(20);

            CommunicationLayer.SetToneDefault(BeepTone.Ton08);
            CommunicationLayer.SetToneLight(BeepTone.Ton09);
            CommunicationLayer.SetToneOk(BeepTone.Ton10);
            CommunicationLayer.SetToneHeavy(BeepTone.Ton11);
            CommunicationLayer.SetToneKeyboard(BeepTone.Ton06);
            CommunicationLayer.SetEnableSpecialSounds(true);
            CommunicationLayer.SetVolumeSaving(9);
            CommunicationLayer.SetVolumeKeyboard(2);

            CommunicationLayer.SetWeightSortingMode(SortingMode.None);
            CommunicationLayer.SetSavingMode(SavingMode.Continously);
            CommunicationLayer.SetFilter(10);
            CommunicationLayer.SetStabilisationTime(5);
            CommunicationLayer.SetMinimumWeight(100);
            CommunicationLayer.SetStabilisationRange(10);
            CommunicationLayer.SetEnableMoreBirds(false);
            CommunicationLayer.SetEnableFileParameters(true);
            CommunicationLayer.SetUniformityRange(10);

            CommunicationLayer.SetHistogramRange(30);
            CommunicationLayer.SetHistogramStep(10);
            CommunicationLayer.SetPrinterPaperWidth(32);
            CommunicationLayer.SetPrinterCommunicationFormat(ComPortSettings.EightN1);
            CommunicationLayer.SetPrinterCommunicationSpeed(9600);
            CommunicationLayer.SetPowerOffTimeout(900);

            // FileCreate returns the index of the new file, and every file setter below uses that
            // index.
            int fileIndex = CommunicationLayer.FileCreate();
            CommunicationLayer.SetFileName(fileIndex, "FILE000");
            CommunicationLayer.SetFileNote(fileIndex, "");
            CommunicationLayer.SetCurrentFile(fileIndex);
            CommunicationLayer.SetFileNumberOfBirds(fileIndex, 1);
            CommunicationLayer.SetFileLowLimit(fileIndex, lowLimit);
            CommunicationLayer.SetFileHighLimit(fileIndex, highLimit);

            CommunicationLayer.SetScaleName("SCALE 1");
            // Uses the local clock of the computer at the moment of the call.
            CommunicationLayer.SetTime(DateTime.Now);
            // A false result from SaveDevice becomes an InvalidOperationException, so this method
            // either completes or throws.
            if (SaveDevice() == false)
            {
                throw new InvalidOperationException("Saving the default configuration to the scale failed!");
            }
        }

        #endregion

        /// <summary>
        /// Releases the implementation chosen in InitDevice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            device?.Dispose();
        }

        public void Dispose()
        {
            // Do nicht ändern. Verschieben Sie Bereinigungscode in die Dispose(bool disposing)-Methode.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
