using System;
using System.Collections.Generic;
using Syvilin.Bat.Collector.Properties;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.Models.Pages
{
    /// <summary>
    /// The cloud page with its login and application settings pages.
    /// </summary>
    public class CloudModel : IMenuPage
    {
        public string Title => Resources.Cloud;

        public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Cloud.CloudView));

        public StockIcon Icon => StockIcon.CloudUpload;

        public Uri BarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Cloud.CloudBarMenuView));

        public Uri LoginContent { get; } = ModelHelper.GetUriFromType(typeof(Views.Cloud.CloudConnectionView));

        public Uri ApplicationSettingsContent { get; } = ModelHelper.GetUriFromType(typeof(Views.Cloud.ApplicationSettingsView));

        /// <summary>
        /// The settings page keeps the cloud page's bar menu.
        /// </summary>
        public Uri ApplicationSettingsBarMenu => BarMenu;

        public IEnumerable<Uri> GetChildren() => new[] { LoginContent, ApplicationSettingsContent };
    }
}
