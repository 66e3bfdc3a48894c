/*
 * Extends the base card with a status text, a CardState flag and a state icon, each raising
 * PropertyChanged when it changes. A view can then show a compact card whose state starts as Ok
 * with the check icon.
 */
using System;
using ReactiveUI;
using Syvilin.Wpf.Controls.Models.Card;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Wpf.Controls.ViewModels.Card
{
    public class CardSmallViewModel : CardBaseViewModel, ICardSmall
    {
        private string status;
        private CardState flag;
        private PackIconStockIconsKind stateIcon;

        public CardSmallViewModel(PackIconStockIconsKind icon, string title, Action switchToDetailAction) : base(icon, title,
            switchToDetailAction)
        {
            // These defaults are set after the base constructor, so every new small card starts in
            // the Ok state whatever icon it was given.
            StateIcon = PackIconStockIconsKind.MetroCheck;
            Flag = CardState.Ok;
        }

        public string Status
        {
            get => status;
            set => this.RaiseAndSetIfChanged(ref status, value);
        }

        public CardState Flag
        {
            get => flag;
            set => this.RaiseAndSetIfChanged(ref flag, value);
        }

        public PackIconStockIconsKind StateIcon
        {
            get => stateIcon;
            set => this.RaiseAndSetIfChanged(ref stateIcon, value);
        }
    }
}
