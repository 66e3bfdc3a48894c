/*
 * Lists four exception kinds with fixed codes from zero through three.
 */
namespace Syvilin.Bat1.Library
{
    public enum ExceptionType
    {
        UNDEFINED = 0,
        SWI = 1,
        PREFETCH_ABORT = 2,
        DATA_ABORT = 3
    }
}
