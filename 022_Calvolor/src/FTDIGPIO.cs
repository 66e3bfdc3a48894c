/*
 * Pin-level types for the GPIO code: a four-pin input snapshot, logic levels, pin direction and
 * polarity.
 */
namespace Calvolor
{
    public struct InputPins
    {
        public LogicLevel Pin0;
        public LogicLevel Pin1;
        public LogicLevel Pin2;
        public LogicLevel Pin3;
    }
    public enum LogicLevel
    {
        L = 0,
        H = 1,
        /// <summary>
        /// Undef is -1 so it stays apart from the 0 and 1 levels.
        /// </summary>
        Undef = -1
    }

    public enum PinDirection
    {
        Input = 0,
        Output = 1
    }

    public enum LogicPolarity
    {
        ActiveH = 0,
        ActiveL = 1
    }

}
