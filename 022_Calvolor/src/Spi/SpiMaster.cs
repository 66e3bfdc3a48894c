/*
 * SPI settings: two enums pick a wait pin or a chip-select pin by an index from 0 to 4. Structs
 * group the chip-select pin levels, the initial clock and data-out levels with chip-select
 * polarity and pin, and a wait-for-write option with its pin, expected state and timeout.
 */
using System;

namespace Calvolor.Spi
{
    public enum SpiGpio
    {
        ADBUS2DataIn = 0,
        ACBUS0GPIOH0 = 1,
        ACBUS1GPIOH1 = 2,
        ACBUS2GPIOH2 = 3,
        ACBUS3GPIOH3 = 4
    }

    public enum SpiChipSelect
    {
        ADBUS3ChipSelect = 0,
        ADBUS4GPIOL0 = 1,
        ADBUS5GPIOL1 = 2,
        ADBUS6GPIOL2 = 3,
        ADBUS7GPIOL3 = 4
    }
    /// <summary>
    /// Holds one level for each SpiChipSelect member, in the same order.
    /// </summary>
    public struct SpiChipSelectPins
    {
        public LogicLevel bADBUS3ChipSelectPinState;
        public LogicLevel bADBUS4GPIOL0PinState;
        public LogicLevel bADBUS5GPIOL1PinState;
        public LogicLevel bADBUS6GPIOL2PinState;
        public LogicLevel bADBUS7GPIOL3PinState;
    }
    public struct SpiInitCondition
    {
        public LogicLevel ClockPin;
        public LogicLevel DataOutPin;
        public LogicPolarity ChipSelectPinPol;
        public SpiChipSelect dwChipSelectPin;
    }

    public struct SpiWaitDataWrite
    {
        public Boolean bWaitDataWriteComplete;
        public SpiGpio dwWaitDataWritePin;
        public Boolean bDataWriteCompleteState;
        public Int32 dwDataWriteTimeoutmSecs;
    }
}
