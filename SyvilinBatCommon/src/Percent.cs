using System.Globalization;
using System.Runtime.Serialization;

namespace Syvilin.Bat.Common
{
    /// <summary>
    /// A percentage in percentage points: (Percent)40.0 is 40 %. Instances are compared by value;
    /// a null Percent is equal only to null, and any order comparison with null is false.
    /// </summary>
    [DataContract]
    public sealed class Percent
    {
        [DataMember]
        private readonly double value;

        private Percent(double value)
        {
            this.value = value;
        }

        public static explicit operator Percent(double value) => new Percent(value);

        public static explicit operator double(Percent percent) => percent.value;

        public static bool operator ==(Percent left, Percent right) => left?.value == right?.value;

        public static bool operator !=(Percent left, Percent right) => !(left == right);

        public static bool operator <(Percent left, Percent right) => left?.value < right?.value;

        public static bool operator >(Percent left, Percent right) => left?.value > right?.value;

        public static bool operator <(Percent left, double right) => left?.value < right;

        public static bool operator >(Percent left, double right) => left?.value > right;

        public override bool Equals(object obj) => obj is Percent other && this.value == other.value;

        public override int GetHashCode() => this.value.GetHashCode();

        public override string ToString() => this.value.ToString(CultureInfo.CurrentCulture);
    }
}
