using Syvilin.Wpf.Controls.Models.Card;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Cloud
{
    /// <summary>
    /// The cloud page: the login, data availability, activity and settings cards.
    /// </summary>
    public class CloudViewModel : PageViewModel
    {
        public CloudViewModel(PageModel model, ICardSmall batCloudCard, ICardSmall connectionCard, ICardSmall sensorsCard,
            ICardSmall settingsCard)
            : base(model)
        {
            BatCloudCard = batCloudCard;
            ConnectionCard = connectionCard;
            SensorsCard = sensorsCard;
            SettingsCard = settingsCard;
        }

        public ICardSmall BatCloudCard { get; }

        public ICardSmall ConnectionCard { get; }

        public ICardSmall SensorsCard { get; }

        public ICardSmall SettingsCard { get; }

        /// <summary>
        /// The bar menu shown on the home page as the cloud's overview.
        /// </summary>
        public CloudBarMenuViewModel Overview { get; set; }
    }
}
