/*
 * Base for sensors read from a file. It holds a data source path and a command that lets the user
 * pick that path with a file-open dialog filtered to .csv files.
 */
using System.IO;
using System.Windows.Input;
using Microsoft.Win32;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Wpf.Commands;

namespace Syvilin.Bat.Collector.ViewModels.Sensor
{
    public abstract class RepositorySensorViewModel : SensorViewModel
    {
        private string dataSource;
        private ICommand searchDataSourceCommand;

        #region Constructors

        protected RepositorySensorViewModel(SensorType type) : base(type) { }

        #endregion

        #region Properties

        public string DataSource
        {
            get => dataSource;

            set => SetProperty(ref dataSource, value);
        }

        #endregion

        #region Commands

        public ICommand SearchDataSourceCommand => searchDataSourceCommand ?? (searchDataSourceCommand = new RelayCommand
            (
                () =>
                {
                    // The dialog opens in the folder of the current path. With no path set,
                    // GetDirectoryName gives null and the dialog chooses its own starting folder.
                    OpenFileDialog openFileDialog = new OpenFileDialog
                    {
                        InitialDirectory = Path.GetDirectoryName(DataSource),
                        Filter = "(.csv)|*.csv"
                    };
                    bool? result = openFileDialog.ShowDialog();
                    // ShowDialog returns true only on a confirmed choice; cancelling or closing
                    // leaves the current path as it was.
                    if (result.HasValue && result.Value)
                    {
                        DataSource = openFileDialog.FileName;
                    }
                },
                () => true
            ));

        #endregion
    }
}
