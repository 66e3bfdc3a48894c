namespace Syvilin.Bat.Common
{
    /// <summary>
    /// Sex of a weighed bird; Mixed when the scale does not tell males from females.
    /// </summary>
    public enum Sex
    {
        Mixed,
        Male,
        Female
    }
}
