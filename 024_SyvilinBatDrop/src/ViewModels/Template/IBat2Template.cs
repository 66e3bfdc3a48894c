namespace Syvilin.Bat.Drop.ViewModels.Template;

/// <summary>
/// Shared by Bat2 and Bat2 Connect templates, so either kind can be held, timestamped and cloned
/// the same way.
/// </summary>
public interface IBat2Template
{
    string Name { get; set; }

    DateTimeOffset CreatedTimeStamp { get; set; }

    DateTimeOffset UpdatedTimeStamp { get; set; }

    /// <summary>
    /// Clone current object including child objects.
    /// </summary>
    IBat2Template Clone();
}
