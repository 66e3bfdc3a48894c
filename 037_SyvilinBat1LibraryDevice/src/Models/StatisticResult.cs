namespace Syvilin.Bat1.Library.Device.Models
{
    using Extensions;
    using Flag;
    using Syvilin.Bat.Common.Units;
    using Syvilin.Bat.Common.Units.Conversion;
    using Syvilin.Bat1.Library.Device.Helpers;
    using Syvilin.Bat1.Models;
    using Syvilin.Bat1.Models.Statistics;

    /// <summary>
    /// Struktura obsahuje statistické hodnoty - počet jedinců, průměrnou váhu, sigma, variační koeficient.
    /// </summary>
    public class StatisticResult
    {
        /// <summary>
        /// Fixed number of histogram slots passed to CalculateHistogram.
        /// </summary>
        public const int HISTOGRAM_SLOT_COUNT = 39;

        /// <summary>
        /// Získá příznak výsledku statistických dat.
        /// </summary>
        public FlagItem Flag { get; private set; }

        public readonly DateTime WeighingStarted;

        /// <summary>
        /// Získá nebo nastaví počet zvířat.
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// Zaokrouhlená průměrná hmotnost na obrazovce displeje.
        /// </summary>
        public float Average { get; set; }

        /// <summary>
        /// Přesná průměrná hmotnost vypočítaná v programu.
        /// </summary>
        public float ExactAverage { get; set; }

        /// <summary>
        /// Zaokrouhlená sigma jedinců na obrazovce displeje.
        /// </summary>
        public float Sigma { get; set; }

        /// <summary>
        /// Přesná sigma vypočítaná v programu.
        /// </summary>
        public float ExactSigma { get; set; }

        /// <summary>
        /// Získá nebo nastaví variační koeficient.
        /// </summary>
        public float Cv { get; private set; }

        /// <summary>
        /// Získá nebo nastaví úroveň stejnoměrnosti.
        /// </summary>
        public float Uniformity { get; private set; }

        /// <summary>
        /// Získá nebo nastaví rychlost vážení (počet vážení za hodinu).
        /// </summary>
        public double WeighingSpeed { get; set; }

        /// <summary>
        /// Získá nebo nastaví histogram.
        /// </summary>
        public Histogram Histogram { get; private set; }

        /// <summary>
        /// Získá nebo nastaví průměrné skóre osvalení.
        /// </summary>
        public float? AverageFleshingScore { get; set; }

        public StatisticResult(SampleList sampleList, FlagItem flag, int uniformityRange, HistogramConfig histogramConfig, WeightUnits units)
        {
            StatisticCalculation statisticCalculation = new StatisticCalculation();

            Flag = flag;
            // Iterating moves the list's shared cursor and its Sample property.
            sampleList.First(flag);
            while (sampleList.Read(flag))
            {
                statisticCalculation.Add(sampleList.Sample.Weight);
            }

            Count = statisticCalculation.Count();

            ExactAverage = (float)statisticCalculation.Average();
            // Average is the display-rounded text parsed back with the current culture, so the
            // decimal separator written by RoundWeight has to match the culture that parses it.
            Average = float.Parse(DisplayFormat.RoundWeight(ExactAverage, units));

            ExactSigma = (float)statisticCalculation.Sigma();
            Sigma = float.Parse(DisplayFormat.RoundWeight(ExactSigma, units));

            Cv = (float)StatisticCalculation.GetCv(ExactAverage, ExactSigma);

            Uniformity = (float)statisticCalculation.Uniformity(uniformityRange, ExactAverage);

            // Výpočet rychlosti vážení
            TimeSpan elapsedTime = sampleList.MaxDateTime - sampleList.MinDateTime;
            // Speed uses the time span of the whole list, even when the flag filter counts only
            // some samples; e.g. 120 samples over 2 h gives 60 per hour. When all samples share
            // one time the speed is set to 1.
            if (elapsedTime.TotalHours != 0)
            {
                WeighingSpeed = Count / elapsedTime.TotalHours;
            }
            else
            {
                WeighingSpeed = 1;
            }

            Histogram = statisticCalculation.CalculateHistogram(histogramConfig, units, HISTOGRAM_SLOT_COUNT);

            // On an empty list this is DateTime.MaxValue, left by ClearMinMaxDateTime.
            WeighingStarted = sampleList.MinDateTime;
        }

        public StatisticResult(FlagItem flag, int count, float average, float sigma, float cv, float uniformity, DateTime weighingStarted)
        {
            Flag = flag;
            Count = count;

            // Summary data has no separate exact values, so the exact and rounded fields start out
            // equal; this result has no histogram and a speed of 0.
            ExactAverage = Average = average;
            ExactSigma = Sigma = sigma;
            Cv = cv;
            Uniformity = uniformity;
            Histogram = null;
            WeighingSpeed = 0;

            WeighingStarted = weighingStarted;
        }

        /// <summary>
        /// Přepočítá průměrnou hmotnost a sigmu do nových jednotek.
        /// </summary>
        public void ChangeUnits(WeightUnits oldUnits, WeightUnits newUnits)
        {
            if (oldUnits == newUnits)
            {
                return;
            }

            ExactAverage = (float)ConvertWeight.Convert(ExactAverage, oldUnits, newUnits);
            ExactSigma = (float)ConvertWeight.Convert(ExactSigma, oldUnits, newUnits);
            // Conversion works from the exact values and then truncates with CutWeight, whereas
            // the constructor rounds.
            Average = float.Parse(DisplayFormat.CutWeight(ExactAverage, newUnits));
            Sigma = float.Parse(DisplayFormat.CutWeight(ExactSigma, newUnits));
        }
    }
}
