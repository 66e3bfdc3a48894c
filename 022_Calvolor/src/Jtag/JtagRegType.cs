/*
 * Tells a JTAG data register apart from the instruction register.
 */
using Calvolor.Spi;

namespace Calvolor.Jtag
{
    public enum JtagRegType
    {
        Data,
        Instruction
    }
}
