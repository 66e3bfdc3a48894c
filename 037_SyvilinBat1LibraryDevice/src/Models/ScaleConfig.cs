namespace Syvilin.Bat1.Library.Device.Models
{
    using System.Linq;
    using global::Bat1.Config;
    using Extensions;
    using Files;
    using Language;
    using Statistics;
    using Version;
    using Weighing;
    using Syvilin.Bat.Common;
    using Syvilin.Bat.Common.Units;
    using Syvilin.Bat.Common.Units.Conversion;

    /// <summary>
    /// Struktura obsahuje nastavení váhy.
    /// </summary>
    public class ScaleConfig
    {
        /// <summary>
        /// Maximální povolený počet vlastních souborů a skupin souborů.
        /// </summary>
        private const int RestrictedFilesCount = 150;

        /// <summary>
        /// Získá verzi software a s ním spojené výrobní údaje.
        /// </summary>
        public ScaleConfigVersion Version;

        /// <summary>
        /// Získá nebo nastaví název váhy.
        /// </summary>
        public string ScaleName { get; set; }

        /// <summary>
        /// Získá nebo nastaví země.
        /// </summary>
        public Country Country { get; set; }

        /// <summary>
        /// Získá nebo nastaví nahrané jazyky.
        /// </summary>
        public ScaleLanguagesInDatabase LanguageInDatabase { get; set; }

        /// <summary>
        /// Získá nebo nastaví formát data.
        /// </summary>
        public DateFormat DateFormat { get; set; }

        /// <summary>
        /// Získá nebo nastaví datový oddělovač 1.
        /// </summary>
        public char DateSeparator1 { get; set; }

        /// <summary>
        /// Získá nebo nastaví oddělovač 2.
        /// </summary>
        public char DateSeparator2 { get; set; }

        /// <summary>
        /// Získá nebo nastaví čas.
        /// </summary>
        public TimeFormat TimeFormat { get; set; }

        /// <summary>
        /// Získá nebo nastaví časový oddělovač.
        /// </summary>
        public char TimeSeparator { get; set; }

        /// <summary>
        /// Získá nebo nastaví letní čas.
        /// </summary>
        public DstType DaylightSavingMode { get; set; }

        /// <summary>
        /// Získá nebo nastaví udávající, jak dlouho je přístroj zapnutý, když je na baterie.
        /// </summary>
        public int PowerOffTimeout { get; set; }

        /// <summary>
        /// Získá nebo nastaví nastavení jednotek.
        /// </summary>
        public UnitsConfig Units;

        /// <summary>
        /// Získá nebo nastaví nastavení zvuků.
        /// </summary>
        public SoundsConfig Sounds;

        /// <summary>
        /// Získá nebo nastaví nastavení displeje.
        /// </summary>
        public DisplayConfig Display;

        /// <summary>
        /// Získá nebo nastaví nastavení tiskárny.
        /// </summary>
        public PrintConfig Printer;

        /// <summary>
        /// Získá nebo nastaví nastavení ochranného kódu.
        /// </summary>
        public PasswordConfig PasswordConfig { get; set; }

        /// <summary>
        /// Získá nebo nastaví nastavení vážení.
        /// </summary>
        public WeighingConfig WeighingConfig { get; set; }

        /// <summary>
        /// Získá nebo nastaví, zda se mají použít parametry vážení z vlastního souboru.
        /// </summary>
        public bool EnableFileParameters { get; set; }

        /// <summary>
        /// Získá nebo nastaví nastavení statistiky.
        /// </summary>
        public StatisticConfig StatisticConfig;

        /// <summary>
        /// Získá nebo nastaví seznam dostupných vlastních souborů ve váze.
        /// </summary>
        public FileList FileList { get; set; }

        /// <summary>
        /// Získá nebo nastaví seznam dostupných skupin vlastních souborů ve váze.
        /// </summary>
        public FileGroupList FileGroupList { get; set; }

        /// <summary>
        /// Získá nebo nastaví aktuální vlastní soubor, nebo -1, pokud není nastaven.
        /// </summary>
        public int ActiveFileIndex { get; set; }

        /// <summary>
        /// The password always starts as four bytes, so the copy constructor can copy into a buffer
        /// of the same size.
        /// </summary>
        public ScaleConfig()
        {
            PasswordConfig = new PasswordConfig()
            {
                Password = new byte[4],
            };

            FileList = new FileList();
            FileGroupList = new FileGroupList();
            ActiveFileIndex = -1;
            StatisticConfig.Histogram = new Syvilin.Bat1.Models.HistogramConfig();
        }

        public ScaleConfig(ScaleConfig? config)
        {
            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            Version = config.Version;
            ScaleName = config.ScaleName;

            Country = config.Country;
            LanguageInDatabase = config.LanguageInDatabase;
            DateFormat = config.DateFormat;
            DateSeparator1 = config.DateSeparator1;
            DateSeparator2 = config.DateSeparator2;
            TimeFormat = config.TimeFormat;
            TimeSeparator = config.TimeSeparator;
            DaylightSavingMode = config.DaylightSavingMode;
            Units = config.Units;
            Sounds = config.Sounds;
            Display = config.Display;
            Printer = config.Printer;
            PowerOffTimeout = config.PowerOffTimeout;
            EnableFileParameters = config.EnableFileParameters;
            PasswordConfig = new PasswordConfig()
            {
                Enable = config.PasswordConfig.Enable,
                Password = new byte[4],
            };

            // The password bytes are copied into a new array, so the two configs never share one
            // buffer; CopyTo throws if the source array is longer than four bytes.
            config.PasswordConfig.Password.CopyTo(PasswordConfig.Password, 0);
            // WeighingConfig and StatisticConfig are assigned as they are, not rebuilt like the
            // file lists, so any reference members inside them are shared with the source.
            WeighingConfig = config.WeighingConfig;
            StatisticConfig = config.StatisticConfig;
            FileList = new FileList(config.FileList);
            FileGroupList = new FileGroupList(config.FileGroupList);
            ActiveFileIndex = config.ActiveFileIndex;
        }

        /// <summary>
        /// PasswordConfig is not set here, so it stays null after this constructor.
        /// </summary>
        public ScaleConfig(WeightUnits units)
        {
            Units.Units = units;
            ScaleName = "";
            FileList = new FileList();
            FileGroupList = new FileGroupList();
            ActiveFileIndex = -1;
            WeighingConfig = new WeighingConfig();
            StatisticConfig.Histogram = new Syvilin.Bat1.Models.HistogramConfig();
        }

        public bool CanAddFileRecord()
        {
            // Files and file groups share a single limit of 150 records.
            return FileList.List.Count + FileGroupList.List.Count < RestrictedFilesCount;
        }

        private static void SetNewUnitsSavingConfig(ref SavingConfig savingConfig, WeightUnits oldUnits, WeightUnits newUnits)
        {
            savingConfig.MinimumWeight = ConvertWeight.Convert(savingConfig.MinimumWeight, oldUnits, newUnits);
        }

        /// <summary>
        /// Metoda pro nastavení nových jednotek všem globálním parametrům a vlastním souborům.
        /// </summary>
        public void SetNewUnits(WeightUnits newUnits)
        {
            if (newUnits == Units.Units)
            {
                return;
            }

            // Everything in the loop converts from Units.Units, so the unit itself must be changed
            // last, after the loop.
            SetNewUnitsSavingConfig(ref WeighingConfig.Saving, Units.Units, newUnits);
            // Sorting limits are shifted by decimal point, while saving minimum weight, histogram
            // step and division get a real conversion.
            WeighingConfig.WeightSorting.HighLimit = ((float)WeighingConfig.WeightSorting.HighLimit).MoveDecimalPoint(Units.Units, newUnits);
            WeighingConfig.WeightSorting.LowLimit = ((float)WeighingConfig.WeightSorting.LowLimit).MoveDecimalPoint(Units.Units, newUnits);
            StatisticConfig.Histogram.Step = ConvertWeight.Convert(StatisticConfig.Histogram.Step, Units.Units, newUnits);
            Units.Division = ConvertWeight.Convert(Units.Division, Units.Units, newUnits);

            foreach (Files.File file in FileList.List)
            {
                SetNewUnitsSavingConfig(ref file.FileConfig.WeighingConfig.Saving, Units.Units, newUnits);
                // Only the first category of each file is converted; First() throws if a file has
                // no categories.
                file.FileConfig.WeighingConfig.WeightSorting.Categories.First().HighLimit = ConvertWeight.Convert(file.FileConfig.WeighingConfig.WeightSorting.Categories.First().HighLimit, Units.Units, newUnits);
                file.FileConfig.WeighingConfig.WeightSorting.Categories.First().LowLimit = ConvertWeight.Convert(file.FileConfig.WeighingConfig.WeightSorting.Categories.First().LowLimit, Units.Units, newUnits);
            }

            Units.Units = newUnits;
        }

        /// <summary>
        /// Posune desetinnou tečku hmotnostních parametrů a nastaví nové jednotky.
        /// </summary>
        public void MoveDecimalPoint(WeightUnits newUnits)
        {
            if (Units.Units == newUnits)
            {
                return;
            }

            bool isNewUnitsLb = Units.Units == WeightUnits.KILOGRAM && newUnits == WeightUnits.POUND;
            bool isNewUnitsKg = Units.Units == WeightUnits.POUND && newUnits == WeightUnits.KILOGRAM;

            // Switching between kilograms and pounds relabels the unit without changing any stored
            // value.
            if (isNewUnitsLb || isNewUnitsKg)
            {
                Units.Units = newUnits;
                return;
            }

            WeighingConfig.WeightSorting.HighLimit = ((float)WeighingConfig.WeightSorting.HighLimit).MoveDecimalPoint(Units.Units, newUnits);
            WeighingConfig.WeightSorting.LowLimit = ((float)WeighingConfig.WeightSorting.LowLimit).MoveDecimalPoint(Units.Units, newUnits);
            StatisticConfig.Histogram.Step = ((float)StatisticConfig.Histogram.Step).MoveDecimalPoint(Units.Units, newUnits);

            foreach (Files.File file in FileList.List)
            {
                file.FileConfig.WeighingConfig.WeightSorting.HighLimit = ((float)file.FileConfig.WeighingConfig.WeightSorting.HighLimit).MoveDecimalPoint(Units.Units, newUnits);
                file.FileConfig.WeighingConfig.WeightSorting.LowLimit = ((float)file.FileConfig.WeighingConfig.WeightSorting.LowLimit).MoveDecimalPoint(Units.Units, newUnits);
            }

            Units.Units = newUnits;
        }

        /// <summary>
        /// Metoda vrací vlastní soubor pro zadaný název souboru.
        /// </summary>
        /// <returns>Pokud soubor nebyl nalezen, metoda vrací null.</returns>
        public Files.File? GetFile(string fileName)
        {
            int index = FileList.GetIndex(fileName);
            if (index >= 0)
            {
                return FileList.List[index];
            }
            else
            {
                return null;
            }
        }
    }
}
