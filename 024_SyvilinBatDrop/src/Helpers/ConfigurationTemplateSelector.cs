using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Drop.ViewModels.Template;

namespace Syvilin.Bat.Drop.Helpers;

public class ConfigurationTemplateSelector : DataTemplateSelector
{
    /// <summary>
    ///     When overridden in a derived class, returns a <see cref="T:System.Windows.DataTemplate" /> based on custom logic.
    /// </summary>
    /// <returns>Returns a <see cref="T:System.Windows.DataTemplate" /> or null. The default value is null.</returns>
    /// <param name="item">The data object for which to select the template.</param>
    /// <param name="container">The data-bound object.</param>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Only a TemplatesViewModel whose selected template is one of the two Bat2 kinds gets a
        // template.
        if(item is TemplatesViewModel vm)
        {
            // Checked before Bat2TemplateViewModel so the connect variant wins if both types
            // match.
            if(vm.SelectedTemplate is Bat2ConnectTemplateViewModel)
            {
                return ConnectTemplate;
            }

            if(vm.SelectedTemplate is Bat2TemplateViewModel)
            {
                return OldTemplate;
            }
        }

        // Any other item, including a null selection, gets no template.
        return base.SelectTemplate(item, container);
    }

    public DataTemplate? OldTemplate { get; set; }

    public DataTemplate? ConnectTemplate { get; set; }
}
