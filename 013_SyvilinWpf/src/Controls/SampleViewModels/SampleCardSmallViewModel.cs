/*
 * Small card view model preset with a cloud icon, the name "Cloud" and a null third argument. It
 * also sets the status CONNECTED, an Ok state and a seedling state icon.
 */
using Syvilin.Wpf.Controls.Models.Card;
using Syvilin.Wpf.Controls.ViewModels.Card;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Wpf.Controls.SampleViewModels
{
    public class SampleCardSmallViewModel : CardSmallViewModel
    {
        public SampleCardSmallViewModel()
            :base(PackIconStockIconsKind.FARCloud, "Cloud", null)
        {
            this.Status = "CONNECTED";
            this.Flag = CardState.Ok;
            this.StateIcon = PackIconStockIconsKind.FASSeedling;
        }
    }
}
