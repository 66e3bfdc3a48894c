using Syvilin.Bat.Collector.ViewModels.Cloud;
using Syvilin.Bat.Collector.ViewModels.Sensor;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Home
{
    /// <summary>
    /// The home page: the sensors' and the cloud's overviews as cards.
    /// </summary>
    public class HomeViewModel : PageViewModel
    {
        /// <summary>
        /// Both cards are bar menu view models kept as given; they follow the watchers themselves.
        /// </summary>
        public HomeViewModel(PageModel model, SensorsBarMenuViewModel sensorCard, CloudBarMenuViewModel cloudCard)
            : base(model)
        {
            SensorCard = sensorCard;
            CloudCard = cloudCard;
        }

        public SensorsBarMenuViewModel SensorCard { get; }

        public CloudBarMenuViewModel CloudCard { get; }
    }
}
