/*
 * Generates demo weighing data for broiler and parent flocks and writes it into the program
 * database. CreateBroilerData and CreateParentsData are the entry points. Each creates the
 * database and tables, then saves a series of weekly weighings per scale and house inside one
 * transaction. After that it saves the growth curves and the flock definitions that reference
 * them. Each weighing is built by CreateHistogramSampleList, which draws random weights clustered
 * around an average and flags each one according to the requested FlagType. SaveWeighing then
 * derives a scale configuration from that FlagType and hands config, file, weighing and samples to
 * the database tables in dependency order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Flag;
using Syvilin.Bat1.Library.Device.Models.Curve;
using Syvilin.Bat1.Models.Statistics;
using Syvilin.Bat1.Library.Device.Models.Files;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Library.Device.Models.Flock;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Ui;
using Syvilin.Bat1.Models;
using Bat1.Config;

namespace Syvilin.Bat1.DemoData
{
    /// <summary>
    /// Selects how demo samples are flagged and which weight sorting the saved scale configuration
    /// uses. The short names below are aliases with the same underlying values, so they reach the
    /// same switch cases as the long names.
    /// </summary>
    public enum FlagType
    {
        None,
        LightHeavy,
        LightOkHeavy,
        MaleFemale,
        Categorization,
        FleshingScore,

        // The names 008 uses.
        LH = LightHeavy,
        LoH = LightOkHeavy,
        Sex = MaleFemale,
        Categories = Categorization
    }

    /// <summary>
    /// Every save goes through Program.Database. The public entry points CreateBroilerData and
    /// CreateParentsData create the database and tables themselves; the other public Save methods
    /// do not.
    /// </summary>
    public class TestDemoData
    {
        /// <summary>
        /// Seeded from the clock's tick count truncated to int; read only by
        /// GetFlagFromTypeFleshingScore.
        /// </summary>
        private readonly Random randomGenerator = new Random((int)DateTime.Now.Ticks);
        /// <summary>
        /// Labels for the fleshing scores; its length sets how many flag values
        /// GetFlagFromTypeFleshingScore can draw.
        /// </summary>
        public static readonly string[] FleshingScores = new string[] { "1", "1.5", "2", "2.5", "3", "3.5", "4", "4.5", "5" };
        /// <summary>
        /// Exclusive upper bound for the random flag draw: 64 + 9 = 73, so Random.Next yields 64
        /// through 72, one value per entry in FleshingScores. The minimum it reads is a const, so
        /// the declaration order below does not affect the result.
        /// </summary>
        private static readonly int FleshingScoreIndexMaximum = FleshingScoreIndexMinimum + FleshingScores.Length;
        private const int FleshingScoreIndexMinimum = 64;

        /// <summary>
        /// Saves data from weighing that was uniform
        /// </summary>
        public void SaveUniformWeighing(DateTime startDateTime, string scaleName, string fileName, int samplesCount)
        {
            SampleList sampleList = new SampleList();

            for (int i = 0; i < samplesCount; i++)
            {
                Sample sample = new Sample();
                // Weights rise by 0.1 per sample from 0, e.g. 5 samples give 0, 0.1, 0.2, 0.3 and
                // 0.4, all unflagged.
                sample.Weight = i / 10.0f;
                sample.FlagItem = new FlagItem { Index = FilterFlag.None };
                sample.DateTime = startDateTime;
                sampleList.Add(sample);
                // Samples are exactly 20 seconds apart; DateTime is a value type, so only the
                // local copy advances.
                startDateTime = startDateTime.AddSeconds(20);
            }

            // The average passed is samplesCount / 10, but with FlagType.None SaveWeighing sets no
            // sorting limits from it.
            this.SaveWeighing(sampleList, scaleName, fileName, SavingMode.Automatic, FlagType.None, (float)(samplesCount / 10.0));
        }

        /// <summary>
        /// Creates samples with a histogram-like distribution
        /// </summary>
        public SampleList CreateHistogramSampleList(DateTime startDateTime, float average, float range, int count, FlagType type, Random randomNumber)
        {
            // Wraps the private overload, turning the flag type into a per-weight flag function
            // centred on the same average used to draw the weights.
            return CreateHistogramSampleList(startDateTime, average, range, count, GetFlagDeterminator(average, type), randomNumber);
        }

        public void SaveHistogramWeighing(DateTime startDateTime, string scaleName, string fileName, float average, Random randomNumber, FlagType type)
        {
            // From a nominal 300, CreateHistogramSampleList scales the count to 270–300, adds up
            // to a fifth more, then stores count/5 + count/6 + … + count/9 samples, about three
            // quarters of that figure.
            const float rng = 28f;
            const int cnt = 300;

            SampleList sampleList = CreateHistogramSampleList(startDateTime, average, rng, cnt, type, randomNumber);

            this.SaveWeighing(sampleList, scaleName, fileName, SavingMode.Automatic, type, average);
        }

        /// <summary>
        /// Builds a mixed-sex weighing. Females and males are drawn separately around their own
        /// averages, and each sample is flagged by its list's sex rather than by its weight. Both
        /// are stored as one manual-by-sex weighing.
        /// </summary>
        public void SaveHistogramWeighingsParents(DateTime startDateTime, string scaleName, string fileName, float averageFemales, float averageMales, Random randomNumber)
        {
            const float rngFemales = 15f;
            const int cntFemales = 150;
            const float rngMales = 10f;
            const int cntMales = 30;

            // Females get a nominal 150 samples within 15% of their average; males get a nominal
            // 30 within 10%.
            SampleList sampleListFemales = CreateHistogramSampleList(startDateTime, averageFemales, rngFemales, cntFemales, o => new FlagItem { Index = FilterFlag.Female }, randomNumber);
            SampleList sampleListMales = CreateHistogramSampleList(startDateTime, averageMales, rngMales, cntMales, o => new FlagItem { Index = FilterFlag.Male }, randomNumber);
            // The First/Read pair walks the male samples, appending each after all female samples.
            // Both lists were timed from the same startDateTime, so their timestamps interleave
            // rather than follow one another.
            sampleListMales.First();
            while (sampleListMales.Read())
            {
                sampleListFemales.Add(sampleListMales.Sample);
            }

            // FlagType.None keeps sorting off, so averageFemales is passed but sets no limits.
            this.SaveWeighing(sampleListFemales, scaleName, fileName, SavingMode.ManualBySex, FlagType.None, averageFemales);
        }


        /// <summary>
        /// Creates broiler data with a curve
        /// </summary>
        public void CreateBroilerData(FlagType dataType)
        {
            // Creates the database and its tables before anything is saved into them.
            Program.Database.CreateDatabase();
            Program.Database.CreateTables();

            // These are offsets from now and are not aligned to a weekday. Flocks start 121, 71
            // and 21 days ago, and the two older flocks close 6 weeks after their start.
            DateTime monday = DateTime.Now.AddDays(-21);
            DateTime mondayComplete = monday.AddDays(-100);
            DateTime mondayActive = monday.AddDays(-50);

            // Only the weighings are inside the transaction; on any exception they are rolled back
            // and the exception rethrown, so no curve or flock is written.
            Program.Database.Factory.BeginTransaction();
            try
            {
                Random randomNumber = new Random();
                // Prepare complete data for 2 finished flocks
                SaveCompleteBroiler(mondayComplete, randomNumber, dataType);
                SaveCompleteBroiler(mondayActive, randomNumber, dataType);
                // The newest flock gets only its first four weekly weighings, covering days 0 to
                // about 21.
                SaveIncompleteBroiler(monday, randomNumber, dataType);
                // End of data
                Program.Database.Factory.CommitTransaction();

            }
            catch (Exception)
            {
                Program.Database.Factory.RollbackTransaction();
                throw;
            }
            // One broiler curve is saved and shared by all three flock sets. The two older flocks
            // end 42 days after their start; the newest stays open with DateTime.MaxValue.
            Curve curve = SaveBroilerGrowthCurve();
            SaveFlocksBroilers(mondayComplete, mondayComplete.AddDays(42), curve);
            SaveFlocksBroilers(mondayActive, mondayActive.AddDays(42), curve);
            SaveFlocksBroilers(monday, DateTime.MaxValue, curve);
        }

        /// <summary>
        /// Follows the same sequence as CreateBroilerData for one parent flock that started 35 days
        /// ago. Weighings are saved inside a transaction, then the male and female curves and the
        /// open-ended flock definitions.
        /// </summary>
        public void CreateParentsData()
        {
            Program.Database.CreateDatabase();
            Program.Database.CreateTables();

            DateTime monday = DateTime.Now.AddDays(-35);

            Program.Database.Factory.BeginTransaction();
            try
            {
                Random randomNumber = new Random();
                SaveIncompleteParents(monday, randomNumber);
                // End of data
                Program.Database.Factory.CommitTransaction();

            }
            catch (Exception)
            {
                Program.Database.Factory.RollbackTransaction();
                throw;
            }

            // Both curves are saved before SaveFlocksParents, which attaches them to every flock
            // definition.
            Curve curveMales = SaveParentsMalesGrowthCurve();
            Curve curveFemales = SaveParentsFemalesGrowthCurve();

            SaveFlocksParents(monday, curveMales, curveFemales);
        }

        /// <summary>
        /// Half-width of the OK band for LightOkHeavy is 12.5% of the average, e.g. 0.8 kg gives
        /// 0.1 kg and limits 0.7–0.9 kg.
        /// </summary>
        public double GetDemodataDifference(float averageWeight)
        {
            return averageWeight * .125;
        }

        #region Categories
        /// <summary>
        /// Step between category bands is 5% of the average; band edges sit at ±1 and ±3 steps
        /// around it.
        /// </summary>
        public double GetCategoryDifference(float averageWeight)
        {
            return averageWeight * .05;
        }

        /// <summary>
        /// Builds a DEFAULT entry with no limits set, then five weight categories in ascending
        /// order. For an average of 1.0 kg the step is 0.05, giving 0–0.85, 0.85–0.95, 0.95–1.05,
        /// 1.05–1.15 and 1.15–2. Adjacent bands share their boundary value.
        /// </summary>
        public List<WeighingCategory> CreateCategories(float averageWeight)
        {
            double difference = GetCategoryDifference(averageWeight);
            return new List<WeighingCategory>() 
            {
                new WeighingCategory(){ Name = "DEFAULT" },
                new WeighingCategory(){ Name = "VERY LIGHT", LowLimit = 0, HighLimit = averageWeight - difference * 3},
                new WeighingCategory(){ Name = "LIGHT", LowLimit = averageWeight - difference * 3, HighLimit = averageWeight - difference },
                new WeighingCategory(){ Name = "AVERAGE", LowLimit = averageWeight - difference, HighLimit = averageWeight + difference },
                new WeighingCategory(){ Name = "HEAVY", LowLimit = averageWeight + difference, HighLimit = averageWeight + difference * 3 },
                new WeighingCategory(){ Name = "VERY HEAVY", LowLimit = averageWeight + difference * 3, HighLimit = 2 }
            };
        }
        #endregion

        #region Detail Sample Creation
        /// <summary>
        /// Draws weights in five overlapping bands that narrow toward the average, so the
        /// distribution peaks near it. For average 1.0 and range 28, the first band is 0.72–1.28
        /// (width 0.56, step 0.056). Each later band moves up one step and narrows by two:
        /// 0.776–1.224, 0.832–1.168, 0.888–1.112 and 0.944–1.056.
        /// </summary>
        private SampleList CreateHistogramSampleList(DateTime startDateTime, float average, float range, int count, Func<float, FlagItem> flagDeterminator, Random randomNumber)
        {
            SampleList sampleList = new SampleList();

            float minWeight = (float)(average * (1.0 - range / 100.0));
            float decadeWeight = (float)(average * 2 * range / 100.0);
            float steps = decadeWeight / 10.0f;

            List<float> samples = new List<float>();
            // The count is first scaled to 90–100% of the request, then raised by a random 0 to
            // just under a fifth, e.g. 280 becomes 280 plus 0–55.
            count = (int)(count * (0.9 + 0.1 * randomNumber.NextDouble()));
            count += randomNumber.Next(count * 2 / 10);
            for (int decade = 0; decade < 5; decade++)
            {
                // Later bands get fewer samples, count/5 down to count/9; with count 280 that is
                // 56, 46, 40, 35 and 31, 208 in all.
                for (int i = 0; i < count / (5 + decade); i++)
                {
                    float weight = minWeight + (float)randomNumber.NextDouble() * decadeWeight;
                    samples.Add(weight);
                }
                minWeight = minWeight + steps;
                decadeWeight = decadeWeight - 2 * steps;
            }

            // Shuffles so the stored order mixes the bands instead of running from widest to
            // narrowest. Next(samples.Count - 1) returns 0 to Count - 2, and Next(0) returns 0
            // when one item is left, so the loop always empties the list.
            List<float> shuffledSamples = new List<float>();
            Random randomNumber2 = new Random();
            while (samples.Count > 0)
            {
                int index = randomNumber2.Next(samples.Count - 1);
                shuffledSamples.Add(samples[index]);
                samples.RemoveAt(index);
            }

            foreach (float weight in shuffledSamples)
            {
                // Gaps between timestamps are 15–29 seconds plus 0–4 more, so 15 to 33 seconds;
                // the first sample gets startDateTime itself.
                int intervalSeconds = 15 + randomNumber.Next(15);
                Sample sample = new Sample();
                sample.Weight = weight;
                // The flag is decided from the final weight, so weight-based flags agree with the
                // sorting limits SaveWeighing sets for the same average.
                sample.FlagItem = flagDeterminator(weight);
                sample.DateTime = startDateTime;
                sampleList.Add(sample);
                startDateTime = startDateTime.AddSeconds(intervalSeconds + randomNumber.Next(5));
            }
            return sampleList;
        }

        /// <summary>
        /// Derives a scale configuration from the default config and stamps it with the scale name
        /// and current firmware version. It then sets histogram and saving mode and picks weight
        /// sorting from the flag type before storing everything.
        /// </summary>
        private void SaveWeighing(SampleList sampleList, string scaleName, string fileName, SavingMode savingMode, FlagType type, float averageWeight)
        {
            ScaleConfig scaleConfig = new ScaleConfig(Bat1Wrapper.DefaultConfig);
            scaleConfig.ScaleName = scaleName;
            scaleConfig.Version.Firmware = new System.Version(
                Library.Device.Models.Version.SwVersion.Major,
                Library.Device.Models.Version.SwVersion.Minor,
                Library.Device.Models.Version.SwVersion.Build);
            // Rebuilds the hardware version from its major and minor parts only, dropping any
            // build or revision part.
            scaleConfig.Version.Hardware = new System.Version(scaleConfig.Version.Hardware.Major, scaleConfig.Version.Hardware.Minor);
            scaleConfig.StatisticConfig.Histogram.Mode = HistogramMode.Range;
            scaleConfig.StatisticConfig.Histogram.Range = 30;
            scaleConfig.WeighingConfig.Saving.Mode = savingMode;
            // These defaults apply to None, MaleFemale, FleshingScore and any other value: sorting
            // off, no categories, file parameters enabled.
            SortingMode sortMode = SortingMode.Off;
            List<WeighingCategory> categories = null;
            bool fileParameterEnable = true;

            switch (type)
            {
                case FlagType.LightHeavy:
                    sortMode = SortingMode.Threshold;
                    // Only the low limit is set, to the average; this matches
                    // GetFlagFromTypeLightHeavy, which calls weights at or above the average
                    // heavy.
                    scaleConfig.WeighingConfig.WeightSorting.LowLimit = averageWeight;
                    break;

                case FlagType.LightOkHeavy:
                    sortMode = SortingMode.Limit;
                    // The limits mirror GetFlagFromTypeLightOkHeavy, e.g. average 1.0 gives 0.875
                    // and 1.125.
                    double difference = GetDemodataDifference(averageWeight);
                    scaleConfig.WeighingConfig.WeightSorting.LowLimit = averageWeight - difference;
                    scaleConfig.WeighingConfig.WeightSorting.HighLimit = averageWeight + difference;
                    break;

                case FlagType.Categorization:
                    sortMode = SortingMode.Category;
                    // The categories use the same 5% step as GetFlagFromTypeCategories, so stored
                    // flags line up with the stored bands.
                    categories = CreateCategories(averageWeight);
                    fileParameterEnable = false;
                    break;

                case FlagType.MaleFemale:
                case FlagType.FleshingScore:
                default:
                    break;
            }

            scaleConfig.WeighingConfig.WeightSorting.Mode = sortMode;
            scaleConfig.EnableFileParameters = fileParameterEnable;
            SaveSettingsToDatabase(categories, scaleConfig, fileName, sampleList);
        }

        /// <summary>
        /// Writes rows in dependency order, starting with the scale config to get its index.
        /// Categories and the file are then tied to that index, and the weighing to both file and
        /// config, spanning the earliest to latest sample time. Finally one row is written per
        /// sample. categories is null for every flag type except Categorization.
        /// </summary>
        private void SaveSettingsToDatabase(List<WeighingCategory> categories, ScaleConfig scaleConfig, string fileName, SampleList sampleList)
        {
            long scaleConfigIndex = Program.Database.ScaleConfigsTable.Add(scaleConfig);
            Program.Database.CategoriesTable.Add(categories, scaleConfigIndex, Database.Helpers.ParentType.ScaleConfig);

            File file = new File(fileName, "", new FileConfig(scaleConfig));
            long fileIndex = Program.Database.FilesTable.Add(file, scaleConfigIndex);

            long weighingIndex = Program.Database.WeighingsTable.Add(fileIndex, scaleConfigIndex, ResultType.Complete, RecordSource.Unknown, "", sampleList.MinDateTime, sampleList.MaxDateTime);

            sampleList.First();
            while (sampleList.Read() == true)
            {
                // Weight is stored as double and the flag index narrowed to short.
                Program.Database.SamplesTable.Add(weighingIndex, (double)sampleList.Sample.Weight, (short)sampleList.Sample.FlagItem.Index, sampleList.Sample.DateTime);
            }
        }
        /// <summary>
        /// Scales the average by a random factor from (100 - percent)% up to (100 + percent - 1)%
        /// in 1% steps. Percent 20 gives 0.80 to 1.19; percent 3 gives 0.97 to 1.02.
        /// </summary>
        private float RandomWeight(float average, int percent)
        {
            var rnd = new Random();
            int prozenty = rnd.Next(2 * percent);
            float koeficient = ((100 - percent) / 100.0f) + (prozenty / 100.0f);
            return average * koeficient;
        }

        /// <summary>
        /// Saves broilers data for the John scale with 2 houses
        /// </summary>
        private void SaveJohnBroilers(DateTime dateTime, float average, Random randomNumber, FlagType type)
        {
            // Each house gets its own random average within ±20%, so the houses differ from one
            // another and from the nominal weekly weight.
            SaveHistogramWeighing(dateTime, "JOHN", "HOUSE1", RandomWeight(average, 20), randomNumber, type);
            // Ukládání váhy 2
            dateTime = dateTime.AddMinutes(52);
            SaveHistogramWeighing(dateTime, "JOHN", "HOUSE2", RandomWeight(average, 20), randomNumber, type);
        }

        /// <summary>
        /// Saves broilers data for the Kate scale with 1 house
        /// </summary>
        private void SaveKateBroilers(DateTime dateTime, float average, Random randomNumber, FlagType type)
        {
            SaveHistogramWeighing(dateTime, "KATE", "HOUSE3", RandomWeight(average, 20), randomNumber, type);
        }

        /// <summary>
        /// Saves broilers for all scales
        /// </summary>
        private void SaveWeighingBroilers(DateTime dateTime, float average, Random randomNumber, FlagType type)
        {
            SaveJohnBroilers(dateTime, average, randomNumber, type);
            // KATE starts 15 minutes after JOHN's HOUSE1, before JOHN's HOUSE2 at 52 minutes.
            SaveKateBroilers(dateTime.AddMinutes(15), average, randomNumber, type);
        }

        #region FLagType-specific methods
        /// <summary>
        /// Returns a function evaluated per sample; the switch runs on every call but always sees
        /// the same captured type and average.
        /// </summary>
        private Func<float, FlagItem> GetFlagDeterminator(float averageWeight, FlagType demoDataFlagType)
        {
            return weight =>
                                                {
                                                    switch (demoDataFlagType)
                                                    {
                                                        case FlagType.None:
                                                            return new FlagItem(FilterFlag.None);
                                                        case FlagType.LightHeavy:
                                                            return GetFlagFromTypeLightHeavy(weight, averageWeight);
                                                        case FlagType.LightOkHeavy:
                                                            return GetFlagFromTypeLightOkHeavy(weight, averageWeight);
                                                        case FlagType.MaleFemale:
                                                            return GetFlagFromTypeSex(weight, averageWeight);
                                                        case FlagType.Categorization:
                                                            return GetFlagFromTypeCategories(weight, averageWeight);
                                                        case FlagType.FleshingScore:
                                                            return GetFlagFromTypeFleshingScore();
                                                        default:
                                                            return new FlagItem(FilterFlag.None);
                                                    }
                                                };
        }

        private FlagItem GetFlagFromTypeLightHeavy(float weight, float averageWeight)
        {
            // Weights equal to the average count as heavy.
            if (weight >= averageWeight)
            {
                return new FlagItem(FilterFlag.TooHeavy);
            }
            else
            {
                return new FlagItem(FilterFlag.TooLight);
            }
        }

        private FlagItem GetFlagFromTypeLightOkHeavy(float weight, float averageWeight)
        {
            // The OK band is inclusive at both ends, e.g. average 0.8: below 0.7 is light, 0.7–0.9
            // normal, above 0.9 heavy.
            double difference = GetDemodataDifference(averageWeight);
            if (weight < (averageWeight - difference))
            {
                return new FlagItem(FilterFlag.TooLight);
            }
            else if (weight >= (averageWeight - difference) && weight <= (averageWeight + difference))
            {
                return new FlagItem(FilterFlag.Normal);
            }
            else
            {
                return new FlagItem(FilterFlag.TooHeavy);
            }
        }
        /// <summary>
        /// Splits by weight alone: lighter than the average is female, at or above it male.
        /// SaveHistogramWeighingsParents does not use it; it flags each list by sex directly.
        /// </summary>
        private FlagItem GetFlagFromTypeSex(float weight, float averageWeight)
        {
            if (weight < averageWeight)
            {
                return new FlagItem(FilterFlag.Female);
            }
            else
            {
                return new FlagItem(FilterFlag.Male);
            }
        }

        /// <summary>
        /// Categories 1 to 5 (FlagIndex.FirstCategory + n) follow the bands of CreateCategories from
        /// lightest up. A weight exactly on a boundary goes to the lighter band.
        /// </summary>
        private FlagItem GetFlagFromTypeCategories(float weight, float averageWeight)
        {
            double difference = GetCategoryDifference(averageWeight);
            if (weight <= averageWeight - difference * 3)
            {
                return new FlagItem(FlagIndex.FirstCategory + 1);
            }
            else if (weight > averageWeight - difference * 3 && weight <= averageWeight - difference)
            {
                return new FlagItem(FlagIndex.FirstCategory + 2);
            }
            else if (weight > averageWeight - difference && weight <= averageWeight + difference)
            {
                return new FlagItem(FlagIndex.FirstCategory + 3);
            }
            else if (weight > averageWeight + difference && weight <= averageWeight + difference * 3)
            {
                return new FlagItem(FlagIndex.FirstCategory + 4);
            }
            else if (weight > averageWeight + difference * 3)
            {
                return new FlagItem(FlagIndex.FirstCategory + 5);
            }
            else
            {
                // Reached only when none of the comparisons hold, such as for a NaN weight.
                return new FlagItem(FilterFlag.Category0);
            }
        }

        private FlagItem GetFlagFromTypeFleshingScore()
        {
            // Ignores weight and draws a flag value from 64 to 72 with the shared generator,
            // independent of the random sources used for weights.
            return new FlagItem((FilterFlag)randomGenerator.Next(FleshingScoreIndexMinimum, FleshingScoreIndexMaximum));
        }
        #endregion

        /// <summary>
        /// Saves parents for John scale, two houses
        /// </summary>
        private void SaveJohnParents(DateTime dateTime, float averageFemales, float averageMales, Random randomNumber)
        {
            // Parent averages vary only ±3% per house, far less than the ±20% used for broilers.
            SaveHistogramWeighingsParents(dateTime, "JOHN", "HOUSE1", RandomWeight(averageFemales, 3), RandomWeight(averageMales, 3), randomNumber);
            // Ukládání váhy 2
            dateTime = dateTime.AddMinutes(52);
            SaveHistogramWeighingsParents(dateTime, "JOHN", "HOUSE2", RandomWeight(averageFemales, 3), RandomWeight(averageMales, 3), randomNumber);
        }

        /// <summary>
        /// Save parents to db
        /// </summary>
        private void SaveKateParents(DateTime dateTime, float averageFemales, float averageMales, Random randomNumber)
        {
            SaveHistogramWeighingsParents(dateTime, "KATE", "HOUSE3", RandomWeight(averageFemales, 3), RandomWeight(averageMales, 3), randomNumber);
        }

        /// <summary>
        /// Saves parents to db for all scales
        /// </summary>
        private void SaveWeighingParents(DateTime dateTime, float averageFemales, float averageMales, Random randomNumber)
        {
            SaveJohnParents(dateTime, averageFemales, averageMales, randomNumber);
            // KATE is weighed at the same time as JOHN's HOUSE1, unlike the broiler case, which
            // offsets it by 15 minutes.
            SaveKateParents(dateTime, averageFemales, averageMales, randomNumber);
        }

        /// <summary>
        /// Saves 6 weeks of data for one flock of Broilers
        /// </summary>
        private void SaveCompleteBroiler(DateTime start, Random randomNumber, FlagType type)
        {
            // Six weekly weighings on days 0 to 35. The extra 0.01 day per week shifts each later
            // weighing about 14.4 minutes, e.g. 35.05 days is 35 days and 72 minutes.
            SaveWeighingBroilers(start, 0.050f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(7.01), 0.197f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(14.02), 0.479f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(21.03), 0.866f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(28.04), 1.317f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(35.05), 1.787f, randomNumber, type);
        }

        /// <summary>
        /// Same schedule and averages as SaveCompleteBroiler, but it stops after the fourth week.
        /// </summary>
        private void SaveIncompleteBroiler(DateTime start, Random randomNumber, FlagType type)
        {
            SaveWeighingBroilers(start, 0.050f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(7.01), 0.197f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(14.02), 0.479f, randomNumber, type);
            SaveWeighingBroilers(start.AddDays(21.03), 0.866f, randomNumber, type);
        }

        private void SaveIncompleteParents(DateTime start, Random randomNumber)
        {
            // Nine weighings 7.01 days apart, about 56 days in all; the female and male averages
            // rise slightly from week to week.
            SaveWeighingParents(start, 3.626f, 4.498f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.629f, 4.502f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.635f, 4.499f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.632f, 4.51f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.641f, 4.512f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.645f, 4.518f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.649f, 4.522f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.650f, 4.523f, randomNumber);
            start = start.AddDays(7.01);
            SaveWeighingParents(start, 3.655f, 4.528f, randomNumber);
        }

        /// <summary>
        /// saves flock definition
        /// </summary>
        private void SaveFlockDefinitionBroilers(string nameBase, DateTime start, DateTime to, Curve curve)
        {
            // The flock name joins the start date in yyyy-MM-dd form, a space and the house name;
            // the house entry runs from midnight of the start date to to.
            FlockDefinition flock = new FlockDefinition(String.Concat(start.ToString("yyyy-MM-dd"), " ", nameBase));
            flock.Add(nameBase, start.Date, to);
            flock.CurveDefault = curve;
            Program.Database.SaveFlock(ref flock);
        }

        /// <summary>
        /// Creates flocks for 3 houses (2 houses for JOHN, one for KATE) and one flock for the whole farm
        /// </summary>
        private void SaveFlocksBroilers(DateTime start, DateTime to, Curve curve)
        {
            FlockDefinition flock;
            SaveFlockDefinitionBroilers("HOUSE1", start, to, curve);
            SaveFlockDefinitionBroilers("HOUSE2", start, to, curve);
            SaveFlockDefinitionBroilers("HOUSE3", start, to, curve);

            // After the three per-house flocks, a FARM flock covers all three houses over the same
            // range with the same curve.
            flock = new FlockDefinition(String.Concat(start.ToString("yyyy-MM-dd"), " FARM"));
            flock.Add("HOUSE1", start.Date, to);
            flock.Add("HOUSE2", start.Date, to);
            flock.Add("HOUSE3", start.Date, to);
            flock.CurveDefault = curve;
            Program.Database.SaveFlock(ref flock);
        }

        /// <summary>
        /// Saves COBB500 Broilers growth curve.
        /// </summary>
        private Curve SaveBroilerGrowthCurve()
        {
            // Curve points map day of age to weight in kilograms.
            Curve curve = new Curve("Cobb 500", WeightUnits.Kg);

            curve.Add(1, 0.049f);
            curve.Add(5, 0.117f);
            curve.Add(10, 0.290f);
            curve.Add(15, 0.543f);
            curve.Add(20, 0.862f);
            curve.Add(25, 1.23f);
            curve.Add(30, 1.631f);
            curve.Add(35, 2.049f);
            curve.Add(40, 2.469f);
            curve.Note = "COBB 500 broilers";
            // Saved before being returned, so the flocks that reference it receive a curve already
            // stored in the database.
            Program.Database.SaveCurve(ref curve);
            return curve;
        }

        /// <summary>
        /// Saves flock definition for parents in one house
        /// </summary>
        private void SaveFlockDefinitionParents(string nameBase, DateTime start, Curve curveMales, Curve curveFemales)
        {
            FlockDefinition flock = new FlockDefinition(String.Concat(start.ToString("yyyy-MM-dd"), " ", nameBase));

            // Parent flocks have no end date; the males curve is the default and the females curve
            // is set separately.
            flock.Add(nameBase, start.Date, DateTime.MaxValue);
            flock.CurveDefault = curveMales;
            flock.CurveFemales = curveFemales;
            // Each parent flock, including FARM, is given a starting day of 252.
            flock.StartedDay = 252;

            Program.Database.SaveFlock(ref flock);
        }


        private void SaveFlocksParents(DateTime start, Curve curveMales, Curve curveFemales)
        {
            FlockDefinition flock;
            SaveFlockDefinitionParents("HOUSE1", start, curveMales, curveFemales);
            SaveFlockDefinitionParents("HOUSE2", start, curveMales, curveFemales);
            SaveFlockDefinitionParents("HOUSE3", start, curveMales, curveFemales);

            // The FARM flock mirrors the three houses with the same curves and starting day.
            flock = new FlockDefinition(String.Concat(start.ToString("yyyy-MM-dd"), " FARM"));
            flock.Add("HOUSE1", start.Date, DateTime.MaxValue);
            flock.Add("HOUSE2", start.Date, DateTime.MaxValue);
            flock.Add("HOUSE3", start.Date, DateTime.MaxValue);

            flock.CurveDefault = curveMales;
            flock.CurveFemales = curveFemales;
            flock.StartedDay = 252;

            Program.Database.SaveFlock(ref flock);
        }

        /// <summary>
        /// Saves growth curve for parents - Males
        /// </summary>
        private Curve SaveParentsMalesGrowthCurve()
        {
            Curve curve = new Curve("Males", WeightUnits.Kg);

            // Two points, at days 250 and 300; the female curve uses the same days.
            curve.Add(250, 4.500f);
            curve.Add(300, 4.600f);
            curve.Note = "Parents - males";
            Program.Database.SaveCurve(ref curve);
            return curve;
        }

        /// <summary>
        /// Saves growth curve for parents - Females
        /// </summary>
        private Curve SaveParentsFemalesGrowthCurve()
        {
            Curve curve = new Curve("Females", WeightUnits.Kg);

            curve.Add(250, 3.600f);
            curve.Add(300, 3.700f);
            curve.Note = "Parents - females";
            Program.Database.SaveCurve(ref curve);
            return curve;
        }
        #endregion
    }
}
