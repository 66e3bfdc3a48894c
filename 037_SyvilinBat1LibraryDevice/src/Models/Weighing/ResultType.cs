namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    /// <summary>
    /// Values follow declaration order from 0, so inserting a member shifts all later ones.
    /// </summary>
    public enum ResultType
    {
        NEW_SCALE,
        OLD_SCALE,
        MANUAL,

        // The names 035, 036 and 038 use; a weighing of results only, without samples, is MANUAL.
        Complete = NEW_SCALE,
        ManualWeighing = MANUAL,
        ManualResults = MANUAL,
        OnlineWeighing = MANUAL
    }
}
