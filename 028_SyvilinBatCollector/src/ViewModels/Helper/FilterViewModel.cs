using System.Windows.Input;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Mvvm.Observable;

namespace Syvilin.Bat.Collector.ViewModels.Helper
{
    /// <summary>
    /// Base of the filters: FilterIsChanged tells a filter that differs from its default, the reset command
    /// brings the default back.
    /// </summary>
    public abstract class FilterViewModel : ObservableObject
    {
        private bool filterIsChanged;
        private ICommand resetFilterCommand;

        public bool FilterIsChanged
        {
            get => filterIsChanged;
            set => SetProperty(ref filterIsChanged, value);
        }

        public ICommand ResetFilterCommand => resetFilterCommand ?? (resetFilterCommand = new RelayCommand(ResetFilter));

        protected abstract void ResetFilter();
    }
}
