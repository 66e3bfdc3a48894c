/*
 * Chooses the display template for a sample item by its runtime class, looking the template up by
 * resource key from the container element. The checks run in a fixed order: temperature, humidity,
 * CO2, statistic, bird weight. The first one that matches wins, so a sample whose class passes
 * more than one check gets the earliest template. A timestamped sample that matches none gets
 * null. Items that are null or are not timestamped samples go to the base selector.
 */
using System.Windows;
using Syvilin.Bat.Common.Sample.Base;
using System.Windows.Controls;
using Syvilin.Bat.Common.Sample.Co2;
using Syvilin.Bat.Common.Sample.Humidity;
using Syvilin.Bat.Common.Sample.Temperature;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Collector.Models;

namespace Syvilin.Bat.Collector.DataTemplate
{
    public class ValueTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null)
            {
                TimeStampedSample sampleItem = item as TimeStampedSample;
                if (sampleItem != null)
                {
                    if (sampleItem is TemperatureSample)
                    {
                        // The container must be a FrameworkElement for this lookup. A missing key
                        // or a resource that is not a DataTemplate makes the method return null.
                        var pageResource = (container as FrameworkElement).TryFindResource("TemplateTemperatureSample");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sampleItem is HumiditySample)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("TemplateHumiditySample");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sampleItem is Co2Sample)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("TemplateCo2Sample");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sampleItem is StatisticSample)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("TemplateStatisticSample");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    if (sampleItem is BirdWeight)
                    {
                        var pageResource = (container as FrameworkElement).TryFindResource("TemplateBirdWeightSample");
                        return pageResource as System.Windows.DataTemplate;
                    }

                    // Returning null here means no template is chosen for a sample of an unlisted
                    // class.
                    return null;
                }
            }

            // The base DataTemplateSelector returns null, so non-sample items get no template
            // either.
            return base.SelectTemplate(item, container);
        }
    }
}
