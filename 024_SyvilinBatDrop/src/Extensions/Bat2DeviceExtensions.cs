/*
 * Converts BAT2 device data between the view model and the repository model in both directions.
 * Collection overloads drop null entries, and single-item overloads throw on null. Statistics are
 * deep-copied on the way through, down to stats, histograms and weight samples, so the two sides
 * share none of those objects. The repository side receives daily statistics oldest first, while
 * the view model receives them newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.ViewModels.Home;

namespace Syvilin.Bat.Drop.Extensions
{
    public static class Bat2DeviceExtensions
    {
        public static IEnumerable<Device> MapFrom(this IEnumerable<Bat2DeviceViewModel> vms)
        {
            if (vms is null)
            {
                throw new ArgumentNullException(nameof(vms));
            }

            // ToList builds the result once. Null view models are skipped, not mapped.
            return vms.Where(w => w is not null).Select(MapFrom).ToList();
        }
        
        public static Device MapFrom(this Bat2DeviceViewModel vm)
        {
            if (vm is null)
            {
                throw new ArgumentNullException(nameof(vm));
            }

            // Configuration is converted by MapFromViewModel, and the other fields are copied as
            // they are.
            var tmp = new Device
            {
                DownloadTimeStamp = vm.DownloadTimeStamp,
                Configuration = vm.Configuration.MapFromViewModel(),
                WeighingStatus = vm.WeighingStatus
            };

            // A null statistics collection leaves the device with whatever statistics it starts
            // with, instead of letting Clone throw.
            if (vm.Statistics is not null)
            {
                // Days are sorted ascending by TimeStamp, so the earliest day is added first.
                // MapTo reverses this order.
                foreach (var s in vm.Statistics.Clone().OrderBy(o => o.TimeStamp))
                {
                    tmp.Statistics.Add(s);
                }
            }

            return tmp;
        }

        private static ICollection<DailyStatistic> Clone(this IEnumerable<DailyStatistic> models)
        {
            if (models is null)
            {
                throw new ArgumentNullException(nameof(models));
            }

            // Null entries are dropped, so the result can be shorter than the input.
            return models.Where(w => w is not null).Select(Clone).ToList();
        }

        private static DailyStatistic Clone(this DailyStatistic model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            
            // Female and male stats go through the null-tolerant Stat clone, so a day without male
            // data keeps a null MaleStatistic.
            return new DailyStatistic
            {
                DayNumber = model.DayNumber,
                TimeStamp = model.TimeStamp,
                FemaleStatistic = model.FemaleStatistic.Clone(),
                MaleStatistic = model.MaleStatistic.Clone(),
            };
        }

        private static Stat Clone(this Stat model)
        {
            // Returning null for null lets optional gender stats pass through unchanged.
            if (model is null)
            {
                return null;
            }

            var tmp = new Stat
            {
                Count = model.Count,
                Average = model.Average,
                Gain = model.Gain,
                Target = model.Target,
                Sigma = model.Sigma,
                Cv = model.Cv,
                Uniformity = model.Uniformity,
                Histogram = model.Histogram.Clone()
            };

            // Samples are copied only when present, so the WeightRecord sequence clone never
            // returns null here.
            if (model.Samples != null)
            {
                foreach (var s in model.Samples.Clone())
                {
                    tmp.Samples.Add(s);
                }
            }

            return tmp;
        }

        private static Histogram Clone(this Histogram model)
        {
            if (model is null)
            {
                return null;
            }
            
            var tmp = new Histogram
            {
                Center = model.Center,
                Step = model.Step
            };

            // Slots are copied one by one into the new histogram's own collection.
            if (model.Slots != null)
            {
                foreach (var s in model.Slots)
                {
                    tmp.Slots.Add(s);
                }
            }
            
            return tmp;
        }

        private static ICollection<WeightRecord> Clone(this IEnumerable<WeightRecord> models)
        {
            if (models is null)
            {
                return null;
            }

            return models.Where(w => w is not null).Select(Clone).ToList();
        }

        private static WeightRecord Clone(this WeightRecord model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            
            // Rebuilding the DateTime from its parts drops anything finer than a second and gives
            // Kind Unspecified. For example, 10:15:30.750 becomes 10:15:30.
            return new WeightRecord
            {
                DateTime = new DateTime(model.DateTime.Year, model.DateTime.Month, model.DateTime.Day, model.DateTime.Hour, model.DateTime.Minute, model.DateTime.Second),
                Weight = model.Weight
            };
        }
        
        public static IEnumerable<Bat2DeviceViewModel> MapTo(this IEnumerable<Device> models)
        {
            if (models is null)
            {
                throw new ArgumentNullException(nameof(models));
            }

            return models.Where(w => w is not null).Select(MapTo).ToList();
        }

        public static Bat2DeviceViewModel MapTo(this Device model)
        {
            if (model is null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            
            var tmp = new Bat2DeviceViewModel
            {
                DownloadTimeStamp = model.DownloadTimeStamp,
                Configuration = model.Configuration.MapToViewModel(),
                WeighingStatus = model.WeighingStatus,
            };

            // Days are added newest first and each one is cloned, so editing the view model leaves
            // the device's statistics untouched.
            foreach (var s in model.Statistics.OrderByDescending(o => o.TimeStamp))
            {
                tmp.Statistics.Add(s.Clone());
            }

            return tmp;
        }
    }
}
