namespace Syvilin.Bat.Drop.Models.Enums;

/// <summary>
/// The detail views of a scale, in the order they are offered; a Wi-Fi scale has no State view
/// (ScaleDetailOptionsConverter removes the entry at index 2).
/// </summary>
public enum ScalePreview
{
    Statistics,
    Configuration,
    State
}
