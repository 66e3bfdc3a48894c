using System;
using System.Collections.Generic;
using Syvilin.Bat.Collector.Properties;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.Models.Pages
{
    /// <summary>
    /// The home page: the sensor and cloud overviews.
    /// </summary>
    public class HomeModel : IMenuPage
    {
        public string Title => Resources.Home;

        public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Home.HomeView));

        public StockIcon Icon => StockIcon.Home;

        public Uri BarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Home.HomeBarMenuView));

        /// <summary>
        /// No child pages. Each call returns a new empty array.
        /// </summary>
        public IEnumerable<Uri> GetChildren() => new Uri[0];
    }
}
