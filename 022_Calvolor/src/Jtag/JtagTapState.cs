/*
 * Lists six JTAG TAP controller states coded 1 to 6, so a default value of 0 matches none of them.
 */
using Calvolor.Spi;

namespace Calvolor.Jtag
{
    public enum JtagTapState
    {
        TestLogicState          = 0x1,
        RunTestIdelState        = 0x2,
        PauseTestDataRegisterState       = 0x3,
        PauseInstructionRegisterState       = 0x4,
        ShiftTestDataRegisterState = 0x5,
        ShiftInstructionRegisterState = 0x6
    }

}
