namespace Syvilin.Bat.Common.Units
{
    /// <summary>
    /// Units a weight can be given in. The first six members are the units; the members after
    /// them are other spellings of the same unit with the same value, so they compare equal and
    /// convert alike. Enum.ToString() may return any spelling of a value.
    /// </summary>
    public enum WeightUnits
    {
        Gram,
        Kilogram,
        Pound,
        /// <summary>
        /// Pounds shown as pounds and ounces; the value is in pounds.
        /// </summary>
        PoundOz,
        Ounce,
        Milligrams,

        Grams = Gram,
        G = Gram,
        g = Gram,
        gram = Gram,
        GRAM = Gram,
        Kilograms = Kilogram,
        KG = Kilogram,
        Kg = Kilogram,
        kg = Kilogram,
        KILOGRAM = Kilogram,
        Pounds = Pound,
        POUND = Pound
    }
}
