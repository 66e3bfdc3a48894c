namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
    /// <summary>
    /// An interface indication a type can be compared against another one
    /// </summary>
    /// <typeparam name="T">The type it should compare with</typeparam>
    public interface IChangeable<in T>
    {
        /// <summary>
        /// Check whether this object is changed compared to the other object
        /// </summary>
        /// <param name="other">The other object</param>
        /// <returns>True if this object has changed, otherwise false</returns>
        bool IsChanged(T other);
    }
}
