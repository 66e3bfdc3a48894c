namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// Modbus baud rates of a Bat2 Connect scale; the number is the rate in bits per second.
/// </summary>
public enum ModbusSpeed
{
    S1200,
    S1800,
    S2400,
    S4800,
    S9600,
    S14400,
    S19200,
    S28800,
    S38400,
    S57600,
    S76800,
    S115200,
    S128000,
    S230400
}
