using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Api.Common.Models;
using Xunit;

namespace Syvilin.Tests
{
    public class ApiCommonModelsTests
    {
        private static List<ValidationResult> Validate(object model)
        {
            var results = new List<ValidationResult>();
            // Passing true for validateAllProperties makes the range attributes count; with false,
            // only required-field checks would run.
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results;
        }

        [Fact]
        public void CurvePointValidatesDayAndWeightRanges()
        {
            Assert.Empty(Validate(new CurvePoint { Day = 999, Weight = 0 }));
            // Day 999 passes and 1000 fails, Weight 0 passes and -1 fails, so both limits are
            // pinned.
            Assert.Equal(new[] { "Day", "Weight" }, Validate(new CurvePoint { Day = 1000, Weight = -1 }).Select(r => r.MemberNames.Single()));
        }

        [Fact]
        public void DailyStatsValidationNamesEachFieldOutOfRange()
        {
            Assert.Empty(Validate(new DailyStats { Day = 10, Count = 5, Average = 1200, Gain = -50 }));
            // Average stays at a valid 1200, so only Day, Count and Gain may be reported.
            var errors = Validate(new DailyStats { Day = -1, Count = 10000, Average = 1200, Gain = -100000 });
            Assert.Equal(new[] { "Day", "Count", "Gain" }, errors.Select(r => r.MemberNames.Single()));
        }
    }
}
