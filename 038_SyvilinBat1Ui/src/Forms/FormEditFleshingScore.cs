/*
 * Shows an editable list of names in a grid and returns the edited list to the caller. Each row
 * holds a name plus edit and delete glyph cells. The constructor fills the grid from the passed
 * collection. Adding, renaming, deleting and drag reordering all change grid rows directly, so the
 * grid is the working copy. Save reads the name column back into FleshingScores in row order and
 * closes with OK. Before adding or validating, the grid's current names are copied into
 * scoreManager, and drag state is kept on the shared control object between the mouse and drag
 * handlers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat1.Ui.Fonts;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui.Forms
{
    public partial class FormEditFleshingScore : Form
    {
        /// <summary>
        /// The caller's collection; LoadData builds the rows from it.
        /// </summary>
        private readonly ICollection<string> originScores;
        /// <summary>
        /// Holds the read-only flag, colours, the active cell editor and the drag state that
        /// several handlers share.
        /// </summary>
        private readonly CategoryBaseControl control;

        /// <summary>
        /// Its FleshingScores list is overwritten from the grid before each use, so it always works
        /// on the names as currently shown.
        /// </summary>
        private readonly FleshingScoreManager scoreManager = new FleshingScoreManager(null);

        /// <summary>
        /// InitializeComponent must run first because every later step touches designer controls,
        /// and control must exist before InitDatagridView and LoadData read its colours and
        /// ReadOnly flag.
        /// </summary>
        public FormEditFleshingScore(ICollection<string> originScores, bool readOnly)
        {
            InitializeComponent();
            control = new CategoryBaseControl(readOnly);
            if (readOnly)
            {
                buttonAddFleshingScore.Enabled = false;
                buttonSaveDialog.Enabled = false;
                dataGridView.ReadOnly = true;
            }
            else
            {
                // Double buffering is turned on only in editable mode, where hover recolouring and
                // drag reordering cause frequent repaints.
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }
            SetTextFromResources();
            this.originScores = originScores;
            // Until Save is pressed the property returns the caller's own collection, so Cancel
            // hands back the input unchanged.
            FleshingScores = originScores;
            InitDatagridView();
            LoadData();
            dataGridView.Select();
        }

        public ICollection<string> FleshingScores { get; private set; }

        /// <summary>
        /// Clears any error that CellValidating put on the row and detaches the uppercase KeyPress
        /// handler, so an editor reused for the next edit does not collect a second handler.
        /// </summary>
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView.Rows[e.RowIndex].ErrorText = string.Empty;

            if (control.CurrentEdittingControl != null)
            {
                control.CurrentEdittingControl.KeyPress -= CurrentEdittingControl_KeyPress;
                control.CurrentEdittingControl = null;
            }
        }

        /// <summary>
        /// Adds one row per name, with the edit and trash glyphs stored as text in the two icon
        /// columns.
        /// </summary>
        private void LoadData()
        {
            dataGridView.Rows.Clear();
            foreach (var item in originScores)
            {
                var index = dataGridView.Rows.Add(item, IconFont.Fa.Edit, IconFont.Fa.Trash);
                SetActionTooltipsToItem(index);
            }
        }

        /// <summary>
        /// Per-cell tooltips are set only when editing is allowed.
        /// </summary>
        private void SetActionTooltipsToItem(int index)
        {
            if (!control.ReadOnly)
            {
                dataGridView.Rows[index].Cells[ColumnEdit.Index].ToolTipText = Resources.RenameFleshingScore;
                dataGridView.Rows[index].Cells[ColumnDelete.Index].ToolTipText = Resources.DeleteFleshingScore;
            }
        }

        /// <summary>
        /// The icon columns show glyph characters, so they need the icon font, loaded here at 13
        /// points, to render as icons.
        /// </summary>
        private void InitDatagridView()
        {
            var iconFont = new IconFont();
            iconFont.Reload(13f);
            var editColumn = (DataGridViewTextBoxColumn)dataGridView.Columns[ColumnEdit.Index];
            editColumn.DefaultCellStyle.Font = iconFont.FontAwesome;
            editColumn.DefaultCellStyle.ForeColor = control.EditColor;
            var deleteColumn = (DataGridViewTextBoxColumn)dataGridView.Columns[ColumnDelete.Index];
            deleteColumn.DefaultCellStyle.Font = iconFont.FontAwesome;
            deleteColumn.DefaultCellStyle.ForeColor = control.DeleteColor;
            dataGridView.RowsDefaultCellStyle.BackColor = control.RowBackground;
            dataGridView.AlternatingRowsDefaultCellStyle.BackColor = control.RowAlternateBackground;
        }

        private void SetTextFromResources()
        {
            dataGridView.Columns[ColumnName.Index].HeaderText = Resources.Name;
            dataGridView.Columns[ColumnEdit.Index].HeaderText = Resources.Edit;
            dataGridView.Columns[ColumnEdit.Index].ToolTipText = Resources.ToolTipRenameFleshingScore;
            dataGridView.Columns[ColumnDelete.Index].HeaderText = Resources.DELETE;
            dataGridView.Columns[ColumnDelete.Index].ToolTipText = Resources.ToolTipDeleteFleshingScore;
            Text = Resources.EditFleshingScoreTitle;
            buttonSaveDialog.Text = Resources.SAVE;
            buttonCancelDialog.Text = Resources.CANCEL;
            toolTip.SetToolTip(buttonSaveDialog, Resources.ToolTipSave);
            toolTip.SetToolTip(buttonCancelDialog, Resources.ToolTipCancel);
            buttonAddFleshingScore.Text = Resources.ADD;
            toolTip.SetToolTip(buttonAddFleshingScore, Resources.AddFleshingScore);
        }

        /// <summary>
        /// Takes a fresh snapshot of the rows; setting DialogResult closes the modal dialog with
        /// OK.
        /// </summary>
        private void ButtonSaveDialog_Click(object sender, System.EventArgs e)
        {
            FleshingScores = GetFleshingScoresFromUi();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Reads column 0 of each row in display order, so a drag reorder becomes the order of the
        /// returned list.
        /// </summary>
        private ICollection<string> GetFleshingScoresFromUi()
        {
            var list = new List<string>();
            foreach (DataGridViewRow r in dataGridView.Rows)
            {
                list.Add(r.Cells[0].Value.ToString());
            }
            return list;
        }

        private void ButtonCancelDialog_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// If AddWithAutoName reports failure nothing changes. Otherwise the manager's last entry
        /// is the new name; it is added as a row and opened for editing at once.
        /// </summary>
        private void ButtonAddFleshingScore_Click(object sender, System.EventArgs e)
        {
            scoreManager.FleshingScores = GetFleshingScoresFromUi().ToList();
            if (!scoreManager.AddWithAutoName())
            {
                return;
            }
            var index = dataGridView.Rows.Add(scoreManager.FleshingScores.LastOrDefault(), IconFont.Fa.Edit, IconFont.Fa.Trash);
            SetActionTooltipsToItem(index);
            EditFleshingScore(dataGridView.Rows.Count - 1);
        }

        /// <summary>
        /// Selection colour is also set so the hover colour shows on the highlighted row.
        /// </summary>
        private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || control.ReadOnly)
            {
                return;
            }
            if (e.ColumnIndex == ColumnDelete.Index)
            {
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.DeleteColorHover;
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DeleteColorHover;
            }
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.EditColorHover;
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.EditColorHover;
            }
        }

        /// <summary>
        /// Restores the colours set by InitDatagridView and the default selection colour when the
        /// pointer leaves an icon cell.
        /// </summary>
        private void DataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || control.ReadOnly)
            {
                return;
            }

            if (e.ColumnIndex == ColumnDelete.Index)
            {
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.DeleteColor;
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DefaultSelectionColor;
            }
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.EditColor;
                dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DefaultSelectionColor;
            }
        }

        /// <summary>
        /// Only clicks on the two glyph columns act; header clicks (row -1) and clicks on names are
        /// ignored.
        /// </summary>
        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || control.ReadOnly || !(sender is DataGridView))
            {
                return;
            }

            if (e.ColumnIndex == ColumnDelete.Index)
            {
                DeleteFleshingScore(e.RowIndex);
            }
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                EditFleshingScore(e.RowIndex);
            }
        }

        /// <summary>
        /// Selects the row, moves the current cell to the name column and starts editing with the
        /// existing text selected.
        /// </summary>
        private void EditFleshingScore(int index)
        {
            var row = dataGridView.Rows[index];
            row.Selected = true;
            var currentCell = row.Cells[0];
            dataGridView.CurrentCell = currentCell;
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Removing the row is the whole deletion; the list reflects it only when Save reads the
        /// grid.
        /// </summary>
        private void DeleteFleshingScore(int index)
        {
            dataGridView.Rows.RemoveAt(index);
        }

        /// <summary>
        /// MultiSelect is off, so at most one row can be selected and the Delete key removes that
        /// row.
        /// </summary>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete || control.ReadOnly)
            {
                return;
            }

            var selectedRows = dataGridView.SelectedRows;
            if (selectedRows.Count == 1)
            {
                DeleteFleshingScore(selectedRows[0].Index);
            }
        }

        /// <summary>
        /// Runs whenever a cell loses focus. For a non-name column, the row's stored name is
        /// checked instead of the typed text. The manager receives the grid's names, where the
        /// edited cell still holds its old value, and checks the new name against the row index. On
        /// failure the row shows the error, e.Cancel keeps focus in the cell, and a message box
        /// repeats it.
        /// </summary>
        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (control.ReadOnly || e.RowIndex < 0 || e.RowIndex >= dataGridView.RowCount)
            {
                return;
            }

            // FormattedValue is the text in the editor, not yet committed to the cell.
            var newName = e.FormattedValue.ToString();
            if (e.ColumnIndex != 0)
            {
                newName = dataGridView.Rows[e.RowIndex].Cells[0].Value.ToString();
            }

            scoreManager.FleshingScores = GetFleshingScoresFromUi().ToList();
            if (!scoreManager.ValidateExistedScoreName(newName, e.RowIndex, out var err))
            {
                dataGridView.Rows[e.RowIndex].ErrorText = err;
                e.Cancel = true;
                MessageBox.Show(err, Resources.WeightSortFleshingScore, MessageBoxButtons.OK);
            }
        }

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Gives the editor a white background instead of the row's background colour.
            e.CellStyle.BackColor = Color.White;            
            // The cast holds because every column is a text box column; the handler is removed
            // again in CellEndEdit.
            control.CurrentEdittingControl = (DataGridViewTextBoxEditingControl)e.Control;
            control.CurrentEdittingControl.KeyPress += CurrentEdittingControl_KeyPress;
        }

        /// <summary>
        /// Turns each typed character to upper case before the editor receives it.
        /// </summary>
        private void CurrentEdittingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.KeyChar = char.ToUpper(e.KeyChar);
        }

        /// <summary>
        /// A drag starts only while the left button is held and the pointer has left the box
        /// recorded at mouse down; an empty box means the press was not on a row.
        /// </summary>
        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
                control.DragBoxFromMouseDown != Rectangle.Empty &&
                !control.DragBoxFromMouseDown.Contains(e.X, e.Y))
            {
                // Proceed with the drag and drop, passing in the row.
                dataGridView.DoDragDrop(
                dataGridView.Rows[control.RowIndexFromMouseDown],
                DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Records the pressed row and a drag box centred on the press point. For example, with a
        /// 4x4 DragSize and a press at (100, 50), the box is 4x4 with its corner at (98, 48), and
        /// moving past it starts the drag.
        /// </summary>
        private void DataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (control.ReadOnly)
            {
                return;
            }
            // Get the index of the item the mouse is below.
            control.RowIndexFromMouseDown = dataGridView.HitTest(e.X, e.Y).RowIndex;
            if (control.RowIndexFromMouseDown != -1)
            {
                // Remember the point where the mouse down occurred. 
                // The DragSize indicates the size that the mouse can move 
                // before a drag event should be started.                
                Size dragSize = SystemInformation.DragSize;

                // Create a rectangle using the DragSize, with the mouse position being
                // at the center of the rectangle.
                control.DragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2),
                                                                       e.Y - (dragSize.Height / 2)),
                                                    dragSize);
            }
            else
                // Reset the rectangle if the mouse is not over a row.
                control.DragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// Drag coordinates are in screen space, so the grid's location, which is in form client
        /// coordinates, is converted with the form's PointToScreen. Within 35 pixels of the grid
        /// top, and only if already scrolled, the view scrolls up one row.
        /// </summary>
        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;

            if (dataGridView.VerticalScrollingOffset > 0)
            {
                if (e.Y <= PointToScreen(new Point(dataGridView.Location.X, dataGridView.Location.Y)).Y + 35)
                {
                    dataGridView.FirstDisplayedScrollingRowIndex -= 1;
                }
            }
            // Within 10 pixels of the grid bottom the view scrolls down one row.
            if (e.Y >= PointToScreen(new Point(dataGridView.Location.X + dataGridView.Width, dataGridView.Location.Y + dataGridView.Height)).Y - 10)
            {
                dataGridView.FirstDisplayedScrollingRowIndex += 1;
            }
        }

        private void DataGridView_DragDrop(object sender, DragEventArgs e)
        {
            // The mouse locations are relative to the screen, so they must be 
            // converted to client coordinates.
            Point clientPoint = dataGridView.PointToClient(new Point(e.X, e.Y));            

            // Get the row index of the item the mouse is below. 
            control.RowIndexOfItemUnderMouseToDrop =
                 dataGridView.HitTest(clientPoint.X, clientPoint.Y).RowIndex;                 

            // If the drag operation was a move then remove and insert the row.
            if (e.Effect == DragDropEffects.Move)
            {
                // A drop onto the source row or below the last row leaves the order as it was.
                if (control.RowIndexFromMouseDown == control.RowIndexOfItemUnderMouseToDrop || control.RowIndexOfItemUnderMouseToDrop == -1)
                {
                    return;
                }
                // The dragged row object is moved rather than copied. For rows A, B, C, dragging
                // row 0 onto row 2 removes A to give B, C, then inserts it at 2 to give B, C, A.
                var rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                dataGridView.Rows.RemoveAt(control.RowIndexFromMouseDown);
                dataGridView.Rows.Insert(control.RowIndexOfItemUnderMouseToDrop, rowToMove);
                rowToMove.Selected = true;
            }
        }
    }
}
