/*
 * Base for Bat2 sensor view models. It fixes the sensor type to Bat2, holds the scale type given
 * by the subclass, and checks proposed scale names against the device version. The version is a
 * settable property that is read at validation time. A static helper builds the matching error
 * text for a rejected name.
 */
using Communication.Contract.Wcf.DataContracts.Device.Configuration.Enums;
using System.Linq;
using Syvilin.Bat.Collector.Models.Enums;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public abstract class Bat2SensorViewModel : SensorViewModel
    {
        private ScaleType scaleType;

        private const int BAT2_SCALE_NAME_MAX_LENGTH = 10;

        public const int BAT2_V111_ID_MINIMUM = 1;
        public const int BAT2_V111_ID_MAXIMUM = 32767;

        public const long BAT2_V153_ID_MAXIMUM = 9999999999L;

        protected Bat2SensorViewModel(ScaleType scale) : base(SensorType.Bat2)
        {
            ScaleType = scale;
        }

        public ScaleType ScaleType
        {
            get => this.scaleType;

            private set => this.SetProperty(ref this.scaleType, value);
        }

        public DeviceVersion Version { get; set; }

        /// <summary>
        /// For V111, a name must parse as an integer from 1 to 32767, so "40000" and "0" fail.
        /// V150_NOT_SUPPORTED rejects every name. Any other version accepts up to ten characters
        /// that are all digits: "0123456789" passes, "12345678901" fails, and an empty string
        /// passes because All is true over no characters.
        /// </summary>
        public bool IsBat2ScaleNameValid(string scaleName)
        {
            if (Version == DeviceVersion.V111)
            {
                return IsBat2ScaleNameVersion111Valid(scaleName);
            }

            if (Version == DeviceVersion.V150_NOT_SUPPORTED)
            {
                return false;
            }

            if (scaleName.Count() > BAT2_SCALE_NAME_MAX_LENGTH)
            {
                return false;
            }

            return scaleName.All(c => c >= '0' && c <= '9');
        }

        private static bool IsBat2ScaleNameVersion111Valid(string name)
        {
            return int.TryParse(name, out int result) && result >= BAT2_V111_ID_MINIMUM && result <= BAT2_V111_ID_MAXIMUM;
        }

        /// <summary>
        /// Only V111 and V153 get a range text, and both ranges start at 1. Every other version
        /// gets the cannot-change message, including versions the validator would accept.
        /// </summary>
        public static string GetErrorMessageForBadBat2CableName(DeviceVersion version)
        {
            switch (version)
            {
                case DeviceVersion.V111:
                    return $"Scale name is not valid! " +
                        $"For version: '{version}' must be in range: {BAT2_V111_ID_MINIMUM} - {BAT2_V111_ID_MAXIMUM}";
                case DeviceVersion.V153:
                    return $"Scale name is not valid! " +
                        $"For version: '{version}' must be in range: {BAT2_V111_ID_MINIMUM} - {BAT2_V153_ID_MAXIMUM}";
                default:
                    return $"For scale version: '{version}' cannot change name!";
            }
        }
    }
}
