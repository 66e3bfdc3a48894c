using System.Windows.Input;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Wpf.Controls.Models.Card
{
    public interface ICard
    {
        string Title { get; }
        PackIconStockIconsKind Icon { get; }
        ICommand SwitchToDetailCommand { get; }
    }

    public interface ICardSmall : ICard
    {
        string Status { get; }
        CardState Flag { get; }
        PackIconStockIconsKind StateIcon { get; }
    }

    public enum CardState
    {
        Ok,
        Warning,
        Neutral,
        Normal
    }
}
