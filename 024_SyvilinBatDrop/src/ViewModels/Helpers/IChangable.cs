namespace Syvilin.Bat.Drop.ViewModels.Helpers;

/// <summary>
/// A view model that compares its values with another instance (a snapshot taken with DeepClone)
/// to detect unsaved changes.
/// </summary>
public interface IChangable<in T>
{
    bool IsEqualTo(T other);
}
