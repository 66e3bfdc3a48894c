using System;
using System.Collections.Generic;
using Syvilin.Bat.Collector.Properties;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.Models.Pages
{
    /// <summary>
    /// The sensors page with its sensor detail, add and edit pages.
    /// </summary>
    public class SensorsModel : IMenuPage
    {
        public string Title => Resources.Sensors;

        /// <summary>
        /// Source is the only settable URI; the page URIs are fixed.
        /// </summary>
        public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorsView));

        public StockIcon Icon => StockIcon.Sensor;

        public Uri BarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorsBarMenuView));

        public Uri DetailContent { get; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorDetailView));

        public Uri DetailBarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorDetailBarMenuView));

        public Uri AddSensor { get; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorAddWizardView));

        public Uri EditSensor { get; } = ModelHelper.GetUriFromType(typeof(Views.Sensor.SensorEditView));

        /// <summary>
        /// The detail, add and edit pages are children; the detail's bar menu is not.
        /// </summary>
        public IEnumerable<Uri> GetChildren() => new[] { DetailContent, AddSensor, EditSensor };
    }
}
