// Stand-in for the BAT1 scale SDK: the read/write interface of a scale, with just the members this
// project calls. Get and Set work on the image of the scale's memory that LoadConfiguration or
// LoadDevice read and SaveDevice writes back; the clock and the EEPROM are read and written on the
// scale directly. Weights are whole numbers in thousandths of the unit (grams for kilograms).
using System;
using Bat1.Config;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;

namespace Bat1.Definition
{
    public interface IBat1RwAction
    {
        #region Device

        /// <summary>
        /// True when the scale answers.
        /// </summary>
        bool Check();

        /// <summary>
        /// False when the scale does not answer; otherwise isOn tells whether it is switched on.
        /// </summary>
        bool DeviceIsOn(out bool isOn);

        bool DevicePowerOff();

        bool LoadConfiguration();

        bool LoadDevice(bool complete);

        /// <summary>
        /// Progress of the last load in tenths of a percent.
        /// </summary>
        bool LoadEstimation(ref int estimation);

        bool SaveDevice();

        Version GetFirmwareVersion();

        Version GetHardwareVersion();

        bool GetTime(out DateTime dateTime);

        bool SetTime(DateTime dateTime);

        int GetEepromSize();

        bool ReadEeprom(uint address, out byte[] data, int size);

        bool WriteEeprom(uint address, byte[] data, int size);

        int GetLogoAddress();

        int GetLogoSize();

        #endregion

        #region Scale settings

        string GetScaleName();
        void SetScaleName(string name);

        Country GetCountry();
        void SetCountry(Country country);

        Language GetLanguage();
        void SetLanguage(Language language);

        void SetCodePage(CodePage codePage);

        DateFormat GetDeviceDateFormat();
        void SetDeviceDateFormat(DateFormat dateFormat);

        char GetDateSeparator1();
        void SetDateSeparator1(char separator);

        char GetDateSeparator2();
        void SetDateSeparator2(char separator);

        TimeFormat GetDeviceTimeFormat();
        void SetDeviceTimeFormat(TimeFormat timeFormat);

        char GetTimeSeparator();
        void SetTimeSeparator(char separator);

        DstType GetDaylightSavingType();
        void SetDaylightSavingType(DstType dstType);

        WeightUnits GetWeighingUnits();
        void SetWeighingUnits(WeightUnits units);

        double GetWeighingRange();

        int GetWeighingDecimals();

        int GetWeighingMaxDivision();

        int GetWeighingDivision();
        void SetWeighingDivision(int division);

        WeighingCapacity GetWeighingCapacity();
        void SetWeighingCapacity(WeighingCapacity capacity);

        BeepTone GetToneDefault();
        void SetToneDefault(BeepTone tone);

        BeepTone GetToneLight();
        void SetToneLight(BeepTone tone);

        BeepTone GetToneOk();
        void SetToneOk(BeepTone tone);

        BeepTone GetToneHeavy();
        void SetToneHeavy(BeepTone tone);

        BeepTone GetToneKeyboard();
        void SetToneKeyboard(BeepTone tone);

        bool GetEnableSpecialSounds();
        void SetEnableSpecialSounds(bool enable);

        byte GetVolumeSaving();
        void SetVolumeSaving(byte volume);

        byte GetVolumeKeyboard();
        void SetVolumeKeyboard(byte volume);

        DisplayMode GetDisplayMode();
        void SetDisplayMode(DisplayMode mode);

        byte GetDisplayContrast();

        BacklightMode GetBacklightMode();
        void SetBacklightMode(BacklightMode mode);

        byte GetBacklightIntensity();
        void SetBacklightIntensity(byte intensity);

        ushort GetBacklightDuration();
        void SetBacklightDuration(ushort duration);

        byte GetPrinterPaperWidth();
        void SetPrinterPaperWidth(byte width);

        ComPortSettings GetPrinterCommunicationFormat();
        void SetPrinterCommunicationFormat(ComPortSettings format);

        ushort GetPrinterCommunicationSpeed();
        void SetPrinterCommunicationSpeed(ushort speed);

        ushort GetPowerOffTimeout();
        void SetPowerOffTimeout(ushort timeout);

        bool GetEnableFileParameters();
        void SetEnableFileParameters(bool enable);

        byte[] GetPassword();
        void SetPassword(byte[] password);

        #endregion

        #region Weighing settings

        bool GetEnableMoreBirds();
        void SetEnableMoreBirds(bool enable);

        ushort GetNumberOfBirds();
        void SetNumberOfBirds(ushort count);

        SortingMode GetWeightSortingMode();
        void SetWeightSortingMode(SortingMode mode);

        SavingMode GetSavingMode();
        void SetSavingMode(SavingMode mode);

        byte GetFilter();
        void SetFilter(byte filter);

        byte GetStabilisationTime();
        void SetStabilisationTime(byte time);

        int GetMinimumWeight();
        void SetMinimumWeight(int weight);

        ushort GetStabilisationRange();
        void SetStabilisationRange(ushort range);

        int GetLowLimit();
        void SetLowLimit(int limit);

        int GetHighLimit();
        void SetHighLimit(int limit);

        byte GetUniformityRange();
        void SetUniformityRange(byte range);

        HistogramMode GetHistogramMode();
        void SetHistogramMode(HistogramMode mode);

        byte GetHistogramRange();
        void SetHistogramRange(byte range);

        int GetHistogramStep();
        void SetHistogramStep(int step);

        string GetCategoryName(int category);
        void SetCategoryName(int category, string name);

        int GetCategoryLowLimit(int category);
        void SetCategoryLowLimit(int category, int limit);

        int GetCategoryHighLimit(int category);
        void SetCategoryHighLimit(int category, int limit);

        void DeleteAllCategories();

        string GetFleshingScoreName(int score);
        void SetFleshingScoreName(int score, string name);

        void DeleteAllFleshingScores();

        #endregion

        #region Files

        int GetFilesCount();

        /// <summary>
        /// Adds an empty file and returns its index.
        /// </summary>
        int FileCreate();

        void FilesDeleteAll();

        void FileClearSamples(int file);

        /// <summary>
        /// Makes the file hold count empty samples, to be filled by the SetSample calls.
        /// </summary>
        void FileAllocSamples(int file, int count);

        bool IsCurrentFile(int file);
        void SetCurrentFile(int file);

        string GetFileName(int file);
        void SetFileName(int file, string name);

        string GetFileNote(int file);
        void SetFileNote(int file, string note);

        ushort GetFileNumberOfBirds(int file);
        void SetFileNumberOfBirds(int file, ushort count);

        int GetFileLowLimit(int file);
        void SetFileLowLimit(int file, int limit);

        int GetFileHighLimit(int file);
        void SetFileHighLimit(int file, int limit);

        SortingMode GetFileWeightSortingMode(int file);
        void SetFileWeightSortingMode(int file, SortingMode mode);

        bool GetFileEnableMoreBirds(int file);
        void SetFileEnableMoreBirds(int file, bool enable);

        SavingMode GetFileSavingMode(int file);
        void SetFileSavingMode(int file, SavingMode mode);

        byte GetFileFilter(int file);
        void SetFileFilter(int file, byte filter);

        byte GetFileStabilisationTime(int file);
        void SetFileStabilisationTime(int file, byte time);

        int GetFileMinimumWeight(int file);
        void SetFileMinimumWeight(int file, int weight);

        ushort GetFileStabilisationRange(int file);
        void SetFileStabilisationRange(int file, ushort range);

        string GetFileCategoryName(int file, int category);
        void SetFileCategoryName(int file, int category, string name);

        int GetFileCategoryLowLimit(int file, int category);
        void SetFileCategoryLowLimit(int file, int category, int limit);

        int GetFileCategoryHighLimit(int file, int category);
        void SetFileCategoryHighLimit(int file, int category, int limit);

        void DeleteAllFilesCategories();

        string GetFileFleshingScoreName(int file, int score);
        void SetFileFleshingScoreName(int file, int score, string name);

        void DeleteAllFilesFleshingScores();

        int GetFileSamplesCount(int file);

        DateTime GetSampleTimestamp(int file, int sample);
        void SetSampleTimestamp(int file, int sample, DateTime timestamp);

        /// <summary>
        /// The weight in kilograms.
        /// </summary>
        double GetSampleWeight(int file, int sample);

        /// <summary>
        /// The weight in thousandths of a kilogram.
        /// </summary>
        void SetSampleWeight(int file, int sample, int weight);

        SampleDesignation GetSampleFlag(int file, int sample);
        void SetSampleFlag(int file, int sample, SampleDesignation flag);

        #endregion

        #region Groups

        int GetGroupsCount();

        /// <summary>
        /// Adds an empty group and returns its index.
        /// </summary>
        int GroupCreate();

        void GroupsDeleteAll();

        string GetGroupName(int group);
        void SetGroupName(int group, string name);

        string GetGroupNote(int group);
        void SetGroupNote(int group, string note);

        int GetGroupFilesCount(int group);

        /// <summary>
        /// The index of the group's n-th file.
        /// </summary>
        int GetGroupFile(int group, int n);

        void AddGroupFile(int group, int file);

        void GroupClearFiles(int group);

        #endregion
    }
}
