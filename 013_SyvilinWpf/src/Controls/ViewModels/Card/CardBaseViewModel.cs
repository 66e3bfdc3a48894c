/*
 * Base card view model that keeps a fixed title and a change-notifying icon. It also builds a
 * command that runs the action given at construction, so a view can bind to all three.
 */
using System;
using System.Windows.Input;
using ReactiveUI;
using Syvilin.Wpf.Controls.Models.Card;
using Syvilin.Wpf.StockIcons;

namespace Syvilin.Wpf.Controls.ViewModels.Card
{
    public class CardBaseViewModel : ReactiveObject, ICard
    {
        private PackIconStockIconsKind icon;

        public CardBaseViewModel(PackIconStockIconsKind icon, string title, Action switchToDetailAction)
        {
            Icon = icon;
            Title = title;

            // A null action is allowed; the command then does nothing when it is executed.
            SwitchToDetailCommand = ReactiveCommand.Create(() => { switchToDetailAction?.Invoke(); });
        }

        public string Title { get; }

        public PackIconStockIconsKind Icon
        {
            get => icon;
            set => this.RaiseAndSetIfChanged(ref icon, value);
        }

        public ICommand SwitchToDetailCommand { get; }
    }
}
