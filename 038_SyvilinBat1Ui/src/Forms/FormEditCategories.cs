using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device.Extensions;
using Syvilin.Bat1.Models;
using Syvilin.Bat1.Ui.Extensions;
using Syvilin.Bat1.Ui.Fonts;
using Syvilin.Bat1.Ui.Helpers;
using Syvilin.Bat1.Ui.Properties;
using Keys = System.Windows.Forms.Keys;

namespace Syvilin.Bat1.Ui.Forms
{
    public partial class FormEditCategories : Form
    {
        #region Fields

        /// <summary>
        /// This holds the read-only flag, the icon colours and the drag and editing state for the
        /// grid.
        /// </summary>
        private readonly CategoryBaseControl control;
        private readonly UnitsConfig unitsConfig;

        // Step values for creating default values for new category.
        private const double GramsStep = 100;
        /// <summary>
        /// The steps match the rounding below: whole grams, or tenths in other units.
        /// </summary>
        private const double NonGramsStep = 0.1;

        // Decimals values for rounding of categories limits.
        private const int GramsDecimals = 0;
        private const int NonGramsDecimals = 3;

        // Maximum count of categories.
        private const int maxCategoryCount = 16;

        // Maximum length of category name.
        private const int MaxNameLength = 15;

        /// <summary>
        /// The order of this list matters. New names are taken from 'A' onward in this order, and
        /// the index below depends on it too.
        /// </summary>
        private static readonly List<char> validInputLetters = WeightSortingConfig.InputNameCharacters.ToList();
        /// <summary>
        /// This is the position just after 'Z' in the allowed characters. Everything from here to
        /// the end is listed as the permitted characters in the invalid-name message.
        /// </summary>
        private static readonly int specialLettersStartIndex = validInputLetters.IndexOf('Z') + 1;

        #endregion

        #region Properties

        /// <summary>
        /// Categories from FormEditCategories dataGridview.
        /// </summary>
        public ICollection<WeighingCategory> Categories { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="FormEditCategories"/>.
        /// </summary>
        /// <param name="unitsConfig">The <see cref="UnitsConfig"/> of the device.</param>
        /// <param name="categories">The categories that should be displayed.</param>
        /// <param name="readOnly">True if the user only should have a read access to the control, false if he should have full control (add/alter/delete) access.</param>
        public FormEditCategories(UnitsConfig unitsConfig, IEnumerable<WeighingCategory> categories, bool readOnly)
        {
            InitializeComponent();

            this.control = new CategoryBaseControl(readOnly);
            // unitsConfig must be assigned before SetTextFromResources, because the limit headers
            // show its unit.
            this.unitsConfig = unitsConfig;
            SetTextFromResources();

            if (readOnly)
            {
                // Disable buttons add category, save dialog
                this.buttonAddCategory.Enabled = false;
                this.buttonSaveDialog.Enabled = false;
                this.dataGridView.ReadOnly = true;
            }
            else
            {
                // Double buffering is only enabled when editable, which is when hover recolouring
                // and row moves repaint the grid.
                this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            // Column styles are applied before the rows are loaded so the icon font is in place
            // when the rows first show.
            InitDataGridView();
            LoadData(categories);
            this.dataGridView.Select();
        }

        #endregion

        #region Methods

        #region Init Methods

        /// <summary>
        /// Sets text resources to ui componenets.
        /// </summary>
        private void SetTextFromResources()
        {
            this.Text = Resources.EditCategoriesTitle;
            this.buttonSaveDialog.Text = Resources.SAVE;
            this.buttonCancelDialog.Text = Resources.CANCEL;
            this.toolTip.SetToolTip(this.buttonSaveDialog, Resources.ToolTipSave);
            this.toolTip.SetToolTip(this.buttonCancelDialog, Resources.ToolTipCancel);
            this.buttonAddCategory.Text = Resources.ADD;
            this.toolTip.SetToolTip(this.buttonAddCategory, Resources.ToolTipAddCategory);
            this.dataGridView.Columns[ColumnName.Name].HeaderText = Resources.Name;
            this.dataGridView.Columns[ColumnEdit.Name].HeaderText = Resources.Edit;
            this.dataGridView.Columns[ColumnDelete.Name].HeaderText = Resources.DELETE;

            this.dataGridView.Columns[ColumnLowLimit.Name].HeaderText = string.Format(Resources.LowLimitHeader + " ["+ this.unitsConfig.Units.ToLocalizableString() + "]");
            this.dataGridView.Columns[ColumnHighLimit.Name].HeaderText = string.Format(Resources.HighLimitHeader + " [" + this.unitsConfig.Units.ToLocalizableString() + "]");
        }

        /// <summary>
        /// Initializes the datagridview.
        /// </summary>
        private void InitDataGridView()
        {
            IconFont iconFont = new IconFont();
            iconFont.Reload(13);

            var columnEdit = (DataGridViewTextBoxColumn)this.dataGridView.Columns[ColumnEdit.Name];
            columnEdit.DefaultCellStyle.Font = iconFont.FontAwesome;
            columnEdit.DefaultCellStyle.ForeColor = control.EditColor;

            var columnDelete = (DataGridViewTextBoxColumn)this.dataGridView.Columns[ColumnDelete.Name];
            columnDelete.DefaultCellStyle.Font = iconFont.FontAwesome;
            columnDelete.DefaultCellStyle.ForeColor = control.DeleteColor;

            this.dataGridView.RowsDefaultCellStyle.BackColor = control.RowBackground;
            this.dataGridView.AlternatingRowsDefaultCellStyle.BackColor = control.RowAlternateBackground;
        }

        /// <summary>
        /// Loads all categories to datagridview.
        /// </summary>
        /// <param name="categories"></param>
        private void LoadData(IEnumerable<WeighingCategory> categories)
        {
            // Clear rows
            this.dataGridView.Rows.Clear();

            // Null or empty input leaves the grid with no rows at all, not even a default one.
            if (categories == null || !categories.Any()) return;

            int categoryCount = categories.Count();
            var defaultCategory = categories.FirstOrDefault();

            // Add default category
            this.dataGridView.Rows.Add(defaultCategory.Name, string.Empty, string.Empty, IconFont.Fa.Edit, string.Empty);
            // The default row has blank limits and no delete icon, so those cells are locked.
            this.dataGridView.Rows[0].Cells[ColumnLowLimit.Index].ReadOnly = true;
            this.dataGridView.Rows[0].Cells[ColumnHighLimit.Index].ReadOnly = true;
            this.dataGridView.Rows[0].Cells[ColumnDelete.Index].ReadOnly = true;

            // If only one category => return.
            if (categoryCount == 1) return;

            // Add other categories
            foreach (var category in categories.ToList().GetRange(1, categories.Count() - 1))
            {
                int newRow = this.dataGridView.Rows.Add(category.Name, category.LowLimit.ToString(CultureInfo.CurrentUICulture), category.HighLimit.ToString(CultureInfo.CurrentUICulture),
                    IconFont.Fa.Edit, IconFont.Fa.Trash);

                SetActionTooltipsToItem(newRow);
            }
        }

        /// <summary>
        /// Sets action tooltips to ROW in the dataGridView.
        /// </summary>
        /// <param name="rowIndex">Row where tooltips are set.</param>
        private void SetActionTooltipsToItem(int rowIndex)
        {
            if (!control.ReadOnly)
            {
                this.dataGridView.Rows[rowIndex].Cells[ColumnEdit.Name].ToolTipText = Resources.ToolTipRenameCategory;
                this.dataGridView.Rows[rowIndex].Cells[ColumnDelete.Name].ToolTipText = Resources.ToolTipDeleteCategory;
            }
        }

        #endregion

        #region Button Actions

        /// <summary>
        /// Adds a new weighing category.
        /// </summary>
        private void ButtonAddCategory_Click(object sender, EventArgs e)
        {
            // The maximum includes the default row.
            if (this.dataGridView.RowCount >= maxCategoryCount)
            {
                MessageBox.Show(string.Format(Resources.CategoriesMaximumReached, maxCategoryCount), Resources.Warning, MessageBoxButtons.OK);
                return;
            }

            var limits = GetNewCategoryDefaultLimits();
            double newLowLimit = limits.newLowLimit;
            double newHighLimit = limits.newHighLimit;

            int newRow = this.dataGridView.Rows.Add(GetNewCategoryName(), newLowLimit.ToString(CultureInfo.CurrentUICulture), newHighLimit.ToString(CultureInfo.CurrentUICulture), 
                IconFont.Fa.Edit, IconFont.Fa.Trash);

            // The new row's name cell goes straight into edit mode so the user can rename it.
            EditCategory(newRow);
        }

        /// <summary>
        /// Returns a name that doesn't exist in datagridview.
        /// Alphabetically ordered.
        /// </summary>
        /// <returns>A name.</returns>
        private string GetNewCategoryName()
        {
            var existedNames = new List<string>();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                // Column 0 is ColumnName, since the designer adds it first.
                existedNames.Add(row.Cells[0].Value.ToString());
            }

            int startLetterIndex = validInputLetters.IndexOf('A');
            // The new name is the first single character from 'A' onward that no row already uses
            // as its full name. At most 15 rows exist when this runs, because adding stops at
            // maxCategoryCount.
            var newName = validInputLetters.GetRange(startLetterIndex, validInputLetters.Count - startLetterIndex).FirstOrDefault(i => !existedNames.Contains(i.ToString()));

            return newName.ToString();
        }

        /// <summary>
        /// Returns default limit values for new category.
        /// </summary>
        private (double newLowLimit, double newHighLimit) GetNewCategoryDefaultLimits()
        {
            double incrementByUnit = GetWeightIncrementFromUnit(this.unitsConfig.Units);
            int rowCount = this.dataGridView.RowCount;

            // Must be added after second category is created.
            if (rowCount < 2) return (unitsConfig.Units.MinWeight(), incrementByUnit);

            // Increase by one WeightIncrement from last category.
            DataGridViewRow lastRow = this.dataGridView.Rows[rowCount - 1];
            // The last row's high limit is read back from its cell text and parsed. A value that
            // does not parse aborts adding with an exception.
            if (!NumberHelper.TryGetDoubleInvariant(lastRow.Cells[ColumnHighLimit.Index].Value.ToString(), out double lastItemHighLimit))
            {
                throw new InvalidCastException($"Try get last category high limit. Value: {lastRow.Cells[ColumnHighLimit.Index].Value} is not valid number!");
            }

            // The next category starts one MinWeight above the last row's high limit and ends one
            // step above it. In grams, a last high limit of 300 gives a low of 300 + MinWeight and
            // a high of 400. In other units, 1.5 gives a high of 1.6.
            return (lastItemHighLimit + unitsConfig.Units.MinWeight(), lastItemHighLimit + incrementByUnit);
        }

        /// <summary>
        /// Returns weight increment based on the <see cref="WeightUnits"/>.
        /// </summary>
        private static double GetWeightIncrementFromUnit(WeightUnits unit)
        {
            return unit == WeightUnits.gram ? GramsStep : NonGramsStep;
        }

        /// <summary>
        /// <see cref="FormEditCategories.Categories"/> will be set and return.
        /// and dialogResult gets DialogResult.OK.
        /// </summary>
        private void ButtonSaveDialog_Click(object sender, EventArgs e)
        {
            // Categories is set before DialogResult, because setting the result closes the dialog.
            // Reading the limits throws InvalidCastException if a limit cell does not parse.
            Categories = GetCategoriesFromUi();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns categories from FormEditCategories.
        /// </summary>
        /// <returns>List of weighing categories.</returns>
        private ICollection<WeighingCategory> GetCategoriesFromUi()
        {
            List<WeighingCategory> categories = new List<WeighingCategory>();

            // Get value from UI and add to model
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                WeighingCategory category = new WeighingCategory
                {
                    Name = row.Cells[ColumnName.Index].Value.ToString()
                };

                // Default category
                if (row.Index != 0)
                {
                    category.LowLimit = GetLowLimitValueFromUi(row, category.Name);
                    category.HighLimit = GetHighLimitValueFromUi(row, category.Name);
                }

                categories.Add(category);
            }

            return categories;
        }

        /// <summary>
        /// Returns the high limit from FormEditCategories.
        /// </summary>
        /// <param name="row">The row from DataGridView in FormEditCategories.</param>
        /// <param name="name">Category name.</param>
        /// <returns></returns>
        private double GetHighLimitValueFromUi(DataGridViewRow row, string name)
        {
            return this.GetLimitValueFromUi(row, name, false);
        }

        /// <summary>
        /// Returns the low limit from FormEditCategories.
        /// </summary>
        /// <param name="row">The row from DataGridView in FormEditCategories.</param>
        /// <param name="name">Category name.</param>
        /// <returns></returns>
        private double GetLowLimitValueFromUi(DataGridViewRow row, string name)
        {
            return this.GetLimitValueFromUi(row, name, true);
        }

        /// <summary>
        /// Returns the low or high limit from FormEditCategories.
        /// </summary>
        /// <param name="row">The row from DataGridView in FormEditCategories.</param>
        /// <param name="name">Category name.</param>
        /// <param name="isLowLimit">True if this is a low limit, false if it is a high limit.</param>
        /// <returns></returns>
        private double GetLimitValueFromUi(DataGridViewRow row, string name, bool isLowLimit)
        {
            var columnIndex = ColumnHighLimit.Index;
            var limitType = "high";
            if (isLowLimit)
            {
                columnIndex = ColumnLowLimit.Index;
                limitType = "low";
            }
            string value = row.Cells[columnIndex].Value.ToString();
            if (!NumberHelper.TryGetDoubleInvariant(value, out double limit))
            {
                throw new InvalidCastException($"Category: '{name}' has invalid {limitType} limit: '{value}'. It is not a valid number.");
            }
            return limit;
        }

        /// <summary>
        /// FormEditCategories dialogResults gets DialogResult.Cancel.
        /// </summary>
        private void ButtonCancelDialog_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region DataGridView Events

        /// <summary>
        /// Handles the datagridview actions.
        /// </summary>
        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks report a row index of -1.
            if (e.RowIndex < 0 || control.ReadOnly || !(sender is DataGridView)) return;

            if (e.ColumnIndex == ColumnDelete.Index)
            {
                DeleteCategory(e.RowIndex);
            }
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                EditCategory(e.RowIndex);
            }
        }

        /// <summary>
        /// Starts editing of category in row rowIndex.
        /// </summary>
        /// <param name="rowIndex">Index of row that should be edited.</param>
        private void EditCategory(int rowIndex)
        {
            DataGridViewRow currentRow = this.dataGridView.Rows[rowIndex];
            currentRow.Selected = true;
            DataGridViewCell currentCell = currentRow.Cells[0];
            this.dataGridView.CurrentCell = currentCell;

            // Passing true selects the whole cell text, so typing replaces the generated name.
            this.dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Deletes category in row rowIndex.
        /// </summary>
        /// <param name="rowIndex">Index of row that should be deleted.</param>
        private void DeleteCategory(int rowIndex)
        {
            //First category cannot be removed.
            if (rowIndex == 0)
            {
                MessageBox.Show(Resources.DeleteDefaultCategoryError, Resources.WeightSortCategories, MessageBoxButtons.OK);
                return;
            }

            this.dataGridView.Rows.RemoveAt(rowIndex);
        }

        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.dataGridView.Rows[e.RowIndex].ErrorText = string.Empty;

            if (control.CurrentEdittingControl != null)
            {
                // The handler is detached when editing ends, because the grid can show the same
                // editing control again and the handler would otherwise be attached twice.
                control.CurrentEdittingControl.KeyPress -= CurrentEdittingControl_KeyPress;
                control.CurrentEdittingControl = null;
            }
        }

        private void CurrentEdittingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // This applies to every editable cell. Typed letters become upper case before the name
            // check sees them. Digits and separators in the limit cells are unchanged.
            e.KeyChar = char.ToUpper(e.KeyChar);
        }

        /// <summary>
        /// Changes color of delete or edit icon when mouse hovers over it.
        /// </summary>
        private void DataGridView_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || control.ReadOnly) return;

            //Delete
            if (e.ColumnIndex == ColumnDelete.Index)
            {
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.DeleteColorHover;
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DeleteColorHover;
            }
            //Edit
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.EditColorHover;
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.EditColorHover;
            }
        }

        /// <summary>
        /// Changes color of delete or edit icon back to normal when mouse no longer hovers over it.
        /// </summary>
        private void DataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || control.ReadOnly) return;

            //Delete
            if (e.ColumnIndex == ColumnDelete.Index)
            {
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.DeleteColor;
                // When the mouse leaves, the hover colour is cleared from the selection colour
                // too, so a selected row does not keep it.
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DefaultSelectionColor;
            }
            //Edit
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.ForeColor = control.EditColor;
                this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.SelectionForeColor = control.DefaultSelectionColor;
            }
        }

        /// <summary>
        /// Validates the value in the selected cell.
        /// </summary>
        private void DataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (control.ReadOnly || e.RowIndex < 0 || e.RowIndex >= this.dataGridView.RowCount) return;

            bool valueValid = true;
            string errorMessage = string.Empty;

            // Validate Name
            if (e.ColumnIndex == ColumnName.Index)
            {
                valueValid = ValidateCategoryName(e.FormattedValue.ToString(), e.RowIndex, ref errorMessage);
            }
            else if (e.ColumnIndex == ColumnEdit.Index)
            {
                // Leaving the edit icon cell re-checks the row's stored name, since the icon
                // cell's own value is only a glyph.
                valueValid = ValidateCategoryName(this.dataGridView.Rows[e.RowIndex].Cells[ColumnName.Index].Value.ToString(), e.RowIndex, ref errorMessage);
            }

            // Validate limits
            else if (e.ColumnIndex == ColumnLowLimit.Index || e.ColumnIndex == ColumnHighLimit.Index)
            {
                valueValid = ValidateLimit(e.FormattedValue.ToString(), e.RowIndex, (e.ColumnIndex == ColumnLowLimit.Index), ref errorMessage);
            }

            if (!valueValid)
            {
                this.dataGridView.Rows[e.RowIndex].ErrorText = errorMessage;
                // Cancelling keeps the user in the cell until the value passes. The row's
                // ErrorText is cleared again in CellEndEdit.
                e.Cancel = true;
                MessageBox.Show(errorMessage, Resources.WeightSortCategories, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Validates limits.
        /// </summary>
        /// <param name="limit">The value that should be validated.</param>
        /// <param name="rowIndex">The row that is validated.</param>
        /// <param name="isLowLimit">Should <paramref name="limit"/> correspond to low limit value.</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private bool ValidateLimit(string limit, int rowIndex, bool isLowLimit, ref string errorMessage)
        {
            // Default category
            if (rowIndex == 0) return true;

            bool limitValueValid = NumberHelper.TryGetDoubleInvariant(limit, out double newLimit);
            if (!limitValueValid)
            {
                errorMessage = Resources.InvalidNumber;
                return false;
            }

            // Rounding happens before the range check, so the rounded value is what gets compared.
            // Grams round to whole numbers, so 250.6 becomes 251. Other units keep 3 decimals, so
            // 12.34567 becomes 12.346.
            newLimit = Math.Round(newLimit, GetDecimals(this.unitsConfig.Units));

            // Check limits.
            if (newLimit < unitsConfig.Units.MinWeight() || newLimit > unitsConfig.Units.MaxWeight(unitsConfig.WeighingCapacity))
            {
                errorMessage = string.Format(Resources.NumberIsOutsideOfRange, unitsConfig.Units.MinWeight().ToString(CultureInfo.CurrentUICulture), 
                    unitsConfig.Units.MaxWeight(unitsConfig.WeighingCapacity).ToString(CultureInfo.CurrentUICulture)) + " [" + 
                    unitsConfig.Units.ToLocalizableString() + "]";
                return false;
            }

            // LowLimit changed - Check if HighLimit must be changed.
            if (isLowLimit)
            {
                NumberHelper.TryGetDoubleInvariant(this.dataGridView.Rows[rowIndex].Cells[ColumnHighLimit.Index].Value.ToString(), out double highLimit);
                if (newLimit >= highLimit)
                {
                    // A low limit at or above the high limit pushes the high limit to just one
                    // MinWeight above it. A new low of 2.5 over a high of 2.0 makes the high 2.5 +
                    // MinWeight.
                    var tempHighLimit = newLimit + unitsConfig.Units.MinWeight();

                    // Can not set LowLimit to value in HighLimit. New temp HighLimit out of range.
                    if (tempHighLimit > unitsConfig.Units.MaxWeight(unitsConfig.WeighingCapacity))
                    {
                        errorMessage = Resources.CategoryLimitsError;
                        return false;
                    }
                    // The adjusted limit is written back into the other cell of the same row while
                    // this cell is still being validated.
                    this.dataGridView.Rows[rowIndex].Cells[ColumnHighLimit.Index].Value = tempHighLimit;
                }
            }

            // HighLimit changed - Check if LowLimit must be changed.
            else
            {
                NumberHelper.TryGetDoubleInvariant(this.dataGridView.Rows[rowIndex].Cells[ColumnLowLimit.Index].Value.ToString(), out double lowLimit);
                if (newLimit <= lowLimit)
                {
                    // The mirror case: a high limit at or below the low limit pulls the low limit
                    // to one MinWeight under it. This only succeeds if the new high is at least
                    // twice MinWeight.
                    var tempLowLimit = newLimit - unitsConfig.Units.MinWeight();

                    // Can not set HighLimit to value in LowLimit. New temp LowLimit out of range.
                    if (tempLowLimit < unitsConfig.Units.MinWeight())
                    {
                        errorMessage = Resources.CategoryLimitsError;
                        return false;
                    }
                    this.dataGridView.Rows[rowIndex].Cells[ColumnLowLimit.Index].Value = tempLowLimit;
                }
            }

            return true;
        }

        private static int GetDecimals(WeightUnits unit)
        {
            return unit == WeightUnits.gram ? GramsDecimals : NonGramsDecimals;
        }

        /// <summary>
        /// Validates category name.
        /// </summary>
        /// <param name="name">The name that should be validated.</param>
        /// <param name="index">The index of name, which is validated.</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        private bool ValidateCategoryName(string name, int index, ref string errorMessage)
        {
            // Empty NAME
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = Resources.CategoryNameEmpty;
                return false;
            }

            // TOO LONG NAME
            if (name.Length > MaxNameLength)
            {
                errorMessage = Resources.CategoryNameTooLong;
                return false;
            }

            // INVALID CHARACTERS
            foreach (char letter in name)
            {
                if (!WeightSortingConfig.InputNameCharacters.Contains(letter))
                {
                    errorMessage = string.Format(Resources.ContainsInvalidCharacter, letter) + "\n" + 
                        string.Format(Resources.PermittedCharacters, string.Join(",", validInputLetters.GetRange(specialLettersStartIndex, validInputLetters.Count - specialLettersStartIndex)));
                    return false;
                }
            }

            // SAME NAME
            int nameIndex = GetCategoriesIndex(name);
            // A name matching only its own row is allowed. The comparison is exact and case
            // sensitive, and the first matching row wins.
            if (nameIndex >= 0 && nameIndex != index)
            {
                errorMessage = Resources.NameIsNotUnique;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns row index of category SAME name otherwise -1.
        /// </summary>
        /// <param name="name">New category name.</param>
        /// <returns>Row index category of SAME name otherwise -1.</returns>
        private int GetCategoriesIndex(string name)
        {
            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                if (this.dataGridView.Rows[i].Cells[ColumnName.Index].Value.ToString() == name)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion

        #region Drag & Drop

        private void DataGridView_DragDrop(object sender, DragEventArgs e)
        {
            Point clientPoint = this.dataGridView.PointToClient(new Point(e.X, e.Y));
            control.RowIndexOfItemUnderMouseToDrop = this.dataGridView.HitTest(clientPoint.X, clientPoint.Y).RowIndex;

            if (e.Effect == DragDropEffects.Move)
            {
                //If draging failed.
                if (control.RowIndexFromMouseDown == control.RowIndexOfItemUnderMouseToDrop || control.RowIndexOfItemUnderMouseToDrop == -1) return;

                // Default category
                if (control.RowIndexFromMouseDown == 0 || control.RowIndexOfItemUnderMouseToDrop == 0)
                {
                    MessageBox.Show(Resources.DefaultCategoryMove, Resources.WeightSortCategories, MessageBoxButtons.OK);
                    return;
                }
                
                //Draging was successful, move row.
                var rowToMove = e.Data.GetData(typeof(DataGridViewRow)) as DataGridViewRow;
                // The row is removed before it is inserted, so the drop index counts positions
                // after removal. Dragging row 2 onto row 4 shifts the old row 4 to index 3, and
                // the moved row then lands at 4, just below it.
                this.dataGridView.Rows.RemoveAt(control.RowIndexFromMouseDown);
                this.dataGridView.Rows.Insert(control.RowIndexOfItemUnderMouseToDrop, rowToMove);
                rowToMove.Selected = true;
            }
        }

        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
            Point clientPoint;

            //If scrolled move Location by one row UP
            if (this.dataGridView.VerticalScrollingOffset > 0)
            {
                clientPoint = this.dataGridView.Location;
                clientPoint = this.PointToScreen(new Point(clientPoint.X, clientPoint.Y));

                if (e.Y <= clientPoint.Y + 35)
                {
                    this.dataGridView.FirstDisplayedScrollingRowIndex--;
                }
            }

            //If scrolled move Location by one row DOWN
            clientPoint = this.dataGridView.Location;
            clientPoint = this.PointToScreen(new Point(clientPoint.X + this.dataGridView.Width, clientPoint.Y + this.dataGridView.Height));

            // Hovering within 10 pixels of the grid's bottom edge scrolls down one row.
            if (e.Y >= clientPoint.Y - 10)
            {
                this.dataGridView.FirstDisplayedScrollingRowIndex++;
            }
        }

        /// <summary>
        /// Deletes selected cell value when delete btn is pressed.
        /// </summary>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete || control.ReadOnly) return;

            DataGridViewSelectedRowCollection selectedRows = this.dataGridView.SelectedRows;

            // user can delete only one row at a time
            if (selectedRows.Count == 1)
            {
                // The grid allows single full-row selection only. DeleteCategory still refuses row
                // 0.
                DeleteCategory(selectedRows[0].Index);
            }
        }

        /// <summary>
        /// Set the row index where dragging started.
        /// </summary>
        private void DataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (control.ReadOnly) return;

            control.RowIndexFromMouseDown = this.dataGridView.HitTest(e.X, e.Y).RowIndex;
            if (control.RowIndexFromMouseDown != -1)
            {
                Size dragSize = SystemInformation.DragSize;
                // The drag box is centred on the mouse-down point and sized by the system drag
                // threshold. A drag starts only once the pointer leaves it, so plain clicks on the
                // edit and delete icons still work.
                control.DragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
            }
            else
                control.DragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// Starts to drag new row.
        /// </summary>
        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // DragBoxFromMouseDown is only non-empty after a press on a row in editable mode.
                if (control.DragBoxFromMouseDown != Rectangle.Empty && !control.DragBoxFromMouseDown.Contains(e.X, e.Y))
                {
                    this.dataGridView.DoDragDrop(this.dataGridView.Rows[control.RowIndexFromMouseDown], DragDropEffects.Move);
                }
            }
        }

        #endregion

        private void DataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The editor background is white regardless of the alternating row colour.
            e.CellStyle.BackColor = Color.White;
            // The cast holds because every column in the designer is a text box column.
            control.CurrentEdittingControl = (DataGridViewTextBoxEditingControl)e.Control;
            control.CurrentEdittingControl.KeyPress += CurrentEdittingControl_KeyPress;
        }

        #endregion
    }
}
