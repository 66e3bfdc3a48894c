/*
 * Picks the XAML template for editing a sensor view model, looked up by resource key from the
 * container element. Thermometer, hydrometer and CO2 sensors each get their own template, while a
 * Bat2 sensor gets one only when its view model is a Bat2ModbusSensorViewModel. Any other sensor
 * view model gets null. Items that are null or are not sensor view models go to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Syvilin.Bat.Collector.ViewModels.Sensor;

namespace Syvilin.Bat.Collector.DataTemplate
{
    public class EditSensorTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                var sensorViewModel = item as SensorViewModel;
                if (sensorViewModel != null)
                {
                    if (sensorViewModel.Type == Models.Enums.SensorType.Thermometer)
                    {
                        // The container must be a FrameworkElement, or the `as` cast gives null
                        // and the lookup call throws. A key missing from the resources gives null,
                        // and so does a resource that is not a DataTemplate.
                        var pageResource = (container as FrameworkElement).TryFindResource("EditTemperatureSensorTemplate");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sensorViewModel.Type == Models.Enums.SensorType.Hydrometer)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("EditHumiditySensorTemplate");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sensorViewModel.Type == Models.Enums.SensorType.Co2)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("EditCo2SensorTemplate");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    // Both conditions must hold, so a Bat2 sensor held in any other view model
                    // class falls through to null below.
                    if (sensorViewModel.Type == Models.Enums.SensorType.Bat2 && sensorViewModel is Bat2ModbusSensorViewModel)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("EditBat2ModbusSensorTemplate");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    // Returning null here, rather than the base result, leaves a sensor of an
                    // unlisted type without an edit template.
                    return null;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
