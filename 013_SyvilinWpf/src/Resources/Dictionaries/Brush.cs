namespace Syvilin.Wpf.Resources.Dictionaries
{
    /// <summary>
    /// Brushes of the themes; each name is a brush's key in the theme dictionaries.
    /// </summary>
    public enum Brush
    {
        Default,
        Primary,
        Positive,
        PositiveModule,
        ManualAllowed,
        Green,
        Orange,
        Black
    }
}
