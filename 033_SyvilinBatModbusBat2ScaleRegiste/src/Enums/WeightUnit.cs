namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums
{
    /// <summary>
    /// The weight unit used by the BAT2 system
    /// </summary>
    public enum WeightUnit
    {
        /// <summary>
        /// The weight unit is KG
        /// </summary>
        Kg,

        /// <summary>
        /// The weight unit is Lb
        /// </summary>
        Lb
    }
}
