/*
 * Byte-coded RS-485 protocol choice: Modbus RTU 0 or Modbus ASCII 1.
 */
namespace Bat2.Module.Model.Enums
{
    public enum Protocol : byte
    {
        ModbusRtu = 0,
        ModbusAscii = 1,
    }
}
