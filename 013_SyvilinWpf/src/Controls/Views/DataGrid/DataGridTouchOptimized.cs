/*
 * A DataGrid for touch-style use: dragging with the left button held scrolls the grid's inner
 * ScrollViewer, which is found on Loaded. A release without any drag runs
 * SelectedItemChangedCommand with the selected item. The wasMoved flag carries state from the move
 * handler to the button-up handler, and Unloaded commits the current row edit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Syvilin.Wpf.Controls.Views.DataGrid
{
    public class DataGridTouchOptimized : System.Windows.Controls.DataGrid
    {
        /// <summary>
        /// First ScrollViewer found in the visual tree, set on Loaded; the move handler scrolls it.
        /// </summary>
        private ScrollViewer sv;
        /// <summary>
        /// Last pointer position seen with the button up; while the button is pressed it stays
        /// fixed as the drag's reference point.
        /// </summary>
        private Point oldMousePosition;
        private bool wasMoved;

        public static readonly DependencyProperty SelectedItemChangedCommandProperty =
            DependencyProperty.Register("SelectedItemChangedCommand", typeof(ICommand), typeof(DataGridTouchOptimized),
                new PropertyMetadata(null));

        static DataGridTouchOptimized()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridTouchOptimized),
                new FrameworkPropertyMetadata(typeof(DataGridTouchOptimized)));
        }

        public DataGridTouchOptimized()
        {
            Loaded += DataGridTouchOptimized_Loaded;
            Unloaded += DataGridTouchOptimized_Unloaded;
            MouseMove += DataGridTouchOptimized_MouseMove;
            MouseLeftButtonUp += DataGridTouchOptimized_MouseLeftButtonUp;
        }

        public ICommand SelectedItemChangedCommand
        {
            get => (ICommand)GetValue(SelectedItemChangedCommandProperty);
            set => SetValue(SelectedItemChangedCommandProperty, value);
        }

        /// <summary>
        /// Depth-first search: each child is tested for a ScrollViewer before its own subtree is
        /// searched, and the loop stops at the first one found. Returns null when there is none.
        /// </summary>
        public static ScrollViewer GetScrollViewer(UIElement element)
        {
            if (element == null) return null;

            ScrollViewer retour = null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element) && retour == null; i++)
            {
                retour = VisualTreeHelper.GetChild(element, i) as ScrollViewer;
                if (retour == null)
                    retour = GetScrollViewer(VisualTreeHelper.GetChild(element, i) as UIElement);
            }
            return retour;
        }

        private void DataGridTouchOptimized_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!wasMoved && SelectedItemChangedCommand != null)
            {
                // CanExecute and Execute both get SelectedItem, so a command that checks its
                // parameter sees the same value in each call.
                if (SelectedItemChangedCommand.CanExecute(SelectedItem))
                {
                    SelectedItemChangedCommand.Execute(SelectedItem);
                }
            }

            // Reset on every release, so the next press starts out as a tap.
            wasMoved = false;
        }

        private void DataGridTouchOptimized_MouseMove(object sender, MouseEventArgs e)
        {
            var dataGrid = (FrameworkElement)sender;
            var newMousePosition = Mouse.GetPosition(dataGrid);

            // While pressed, each move event shifts each offset by one unit, opposite to the drag,
            // measured against the press point rather than the last move. For example, a pointer
            // held below where it was pressed lowers the vertical offset by 1 on every move.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                wasMoved = true;

                if (newMousePosition.Y < oldMousePosition.Y)
                {
                    sv.ScrollToVerticalOffset(sv.VerticalOffset + 1);
                }

                if (newMousePosition.Y > oldMousePosition.Y)
                {
                    sv.ScrollToVerticalOffset(sv.VerticalOffset - 1);
                }

                if (newMousePosition.X < oldMousePosition.X)
                {
                    sv.ScrollToHorizontalOffset(sv.HorizontalOffset + 1);
                }

                if (newMousePosition.X > oldMousePosition.X)
                {
                    sv.ScrollToHorizontalOffset(sv.HorizontalOffset - 1);
                }
            }
            else
            {
                oldMousePosition = newMousePosition;
            }
        }

        private void DataGridTouchOptimized_Loaded(object sender, RoutedEventArgs e)
        {
            sv = GetScrollViewer(this);
        }

        private void DataGridTouchOptimized_Unloaded(object sender, RoutedEventArgs e)
        {
            var dg = (System.Windows.Controls.DataGrid)sender;
            // The true argument also ends edit mode for the row.
            dg.CommitEdit(DataGridEditingUnit.Row, true);
        }
    }
}
