/*
 * Edits the saving, more-birds and sorting settings of a ScaleConfig, either its global
 * WeighingConfig or the WeighingConfig of the file at SelectedFileIndex when file-specific
 * parameters are enabled. SetUserControl, called directly or through the three-argument
 * constructor, fills the combo items, hooks the control events and hands the config to the base
 * class; it must run before Redraw or any edit. Redraw copies config values into the controls with
 * IsLoading set. Each later user edit goes through ControlsToConfig, which writes the values back
 * into the config chosen by SelectConfig, recomputes which controls are enabled, and, while file
 * parameters are off, copies the global values into every file. Category and fleshing score lists
 * are edited in modal dialogs and stored with the same global-or-file choice.
 */
namespace Syvilin.Bat1.Ui.Forms.UserControls
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Globalization;
  using System.Linq;
  using System.Windows.Forms;
  using global::Bat1.Config;
  using Library;
  using Library.Device.Helpers;
  using Library.Device.Models;
  using Library.Device.Models.Files;
  using Models;
  using Base;

  using Utilities.Extensions;

  public sealed class UserControlScaleConfigSaving : UserControlScaleConfigBase
  {
    /// <summary>
    /// When true, only ScaleConfig.WeighingConfig is edited: SelectConfig ignores the file list,
    /// and the per-file guards on SelectedFileIndex are skipped.
    /// </summary>
    private bool onlyGlobalConfig;
    /// <summary>
    /// Display time for the help tooltip, passed to ToolTip.Show in milliseconds, so five seconds.
    /// </summary>
    private const int TOOL_TIP_DURATION_LONG = 5000;

    private IContainer components;
    private NumericUpDown numericUpDownSavingStabilizationRange;
    private NumericUpDown numericUpDownSavingStabilizationTime;
    private NumericUpDown numericUpDownSavingMinimumWeight;
    private NumericUpDown numericUpDownSavingFilter;
    private Label labelStabilizationRangeUnits;
    private Label labelStabilizationTimeSec;
    private Label labelMinimumWeightUnits;
    private Label labelFilterSec;
    private Label labelStabilizationRange;
    private Label labelStabilizationTime;
    private Label labelSavingMinimumWeight;
    private ComboBox comboBoxSavingMode;
    private Label labelSavingMode;
    private Label labelSavingFilter;
    private GroupBox groupBoxSorting;
    private Button buttonEditCategories;
    private NumericUpDown numericUpDownSortingHighLimit;
    private NumericUpDown numericUpDownSortingLowLimit;
    private Label labelHighLimitUnits;
    private Label labelLowLimitUnits;
    private Label labelHighLimit;
    private ComboBox comboBoxSortingMode;
    private Label labelSortingMode;
    private Label labelLowLimit;
    private GroupBox groupBoxMoreBirds;
    private NumericUpDown numericUpDownNumberOfBirds;
    private Label labelMoreBirds;
    private CheckBox checkBoxEnableFileSettings;
    private CheckBox checkBoxEnableMoreBirds;
    private GroupBox groupBoxSaving;
    private ToolTip toolTip;
    private FlowLayoutPanel flowLayoutPanelEnableFileParameters;
    private Label labelHelp;
    private Button buttonEditFleshingScore;

    public UserControlScaleConfigSaving()
    {
      this.InitializeComponent();

      // The icon font is only loaded at run time, so the form designer can still open the control.
      if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
      {
        var iconFont = new Fonts.IconFont();
        iconFont.Reload(14f);
        this.labelHelp.Font = iconFont.FontAwesome;
        this.labelHelp.Text = Fonts.IconFont.Fa.Help;
      }

      // -1 means no file is selected; in per-file mode Redraw and ControlsToConfig do nothing
      // until a valid index is set.
      this.SelectedFileIndex = -1;

      this.buttonEditCategories.Text = Properties.Resources.EditCategoriesTitle;
      this.buttonEditFleshingScore.Text = Properties.Resources.EditFleshingScoreTitle;
      this.labelHelp.Click += this.PictureBoxHelpToolTip;
      this.labelHelp.MouseEnter += this.PictureBoxHelpToolTip;
      // The resource text is formatted with a newline as its first argument; PictureBoxHelpToolTip
      // shows the same text.
      this.toolTip.SetToolTip(this.checkBoxEnableFileSettings, string.Format(Properties.Resources.EnableFileSpecificSavingToolTip, "\n"));
      // Keeps the help icon's colour in step with the control's Enabled state.
      this.EnabledChanged += this.OnEnabledChanged;
    }

    public UserControlScaleConfigSaving(ScaleConfig scaleConfig, bool onlyGlobalConfig, bool readOnly)
      : this()
    {
      this.SetUserControl(scaleConfig, onlyGlobalConfig, readOnly);
    }

    /// <summary>
    /// Index into ScaleConfig.FileList.List. SelectConfig resets it to 0 when it is past the end of
    /// the list.
    /// </summary>
    public int SelectedFileIndex { get; set; }

    public void SetUserControl(ScaleConfig scaleConfig, bool onlyGlobalConfigFlag, bool readOnly)
    {
      // Must be set before SetTextFromResources, which uses it to choose the saving group's title.
      this.onlyGlobalConfig = onlyGlobalConfigFlag;
      this.SetTextFromResources();
      this.InitControlsEvents();
      this.ReadOnly = readOnly;
      // The three weight spinners and their unit labels are given to the base class in matching
      // order.
      this.SetSpinnerItems(
        new List<NumericUpDown>
          {
            this.numericUpDownSavingMinimumWeight,
            this.numericUpDownSortingLowLimit,
            this.numericUpDownSortingHighLimit
          });
      this.SetUnitLabels(
        new List<Label>
          {
            this.labelMinimumWeightUnits,
            this.labelLowLimitUnits,
            this.labelHighLimitUnits
          });
      this.SetScaleConfig(scaleConfig);
      // Runs last, so the read-only enable states override whatever the earlier steps set.
      this.SetReadOnlyMode();
    }

    public override void Redraw()
    {
      try
      {
        // In per-file mode a negative index returns at once. In global mode an index of -1 passes
        // both tests (-1 >= Count is false), so the global config is still drawn.
        if ((!this.onlyGlobalConfig && this.SelectedFileIndex < 0) || this.SelectedFileIndex >= this.ScaleConfig.FileList.List.Count)
        {
          return;
        }

        // IsLoading makes ControlsToConfig return early, so the ValueChanged events raised by the
        // assignments below do not write back into the config. The finally block clears it even
        // when an assignment throws, for example when a value falls outside a spinner's Minimum
        // and Maximum.
        this.IsLoading = true;
        var weighingConfig = this.SelectConfig();
        this.SetUnits();
        this.comboBoxSavingMode.SelectedIndex = (int)weighingConfig.Saving.Mode;
        var sortingMode = (byte)weighingConfig.WeightSorting.Mode;
        // The combo has five items, so stored modes 0 to 4 select an item. Any higher value, for
        // example 7, gives -1, which SetSorting treats like its default branch and hides both edit
        // buttons.
        this.comboBoxSortingMode.SelectedIndex = sortingMode > this.comboBoxSortingMode.Items.Count - 1 ? -1 : sortingMode;
        // Each value goes to a string and is parsed back in the same culture to get the decimal
        // the spinner needs.
        this.numericUpDownSavingFilter.Value = decimal.Parse(weighingConfig.Saving.Filter.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        this.numericUpDownSavingMinimumWeight.Value = decimal.Parse(DisplayFormat.RoundWeight(weighingConfig.Saving.MinimumWeight, this.ScaleConfig.Units.Units), CultureInfo.CurrentCulture);
        this.numericUpDownSavingStabilizationTime.Value = decimal.Parse(weighingConfig.Saving.StabilisationTime.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        // "N1" rounds to one decimal place, matching the spinner's DecimalPlaces of 1.
        this.numericUpDownSavingStabilizationRange.Value = decimal.Parse(weighingConfig.Saving.StabilisationRange.ToString("N1", CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        this.checkBoxEnableMoreBirds.Checked = weighingConfig.Saving.EnableMoreBirds;
        this.numericUpDownNumberOfBirds.Value = decimal.Parse(weighingConfig.Saving.NumberOfBirds.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture);
        this.numericUpDownSortingLowLimit.Value = decimal.Parse(DisplayFormat.RoundWeight(weighingConfig.WeightSorting.LowLimit, this.ScaleConfig.Units.Units), CultureInfo.CurrentCulture);
        this.numericUpDownSortingHighLimit.Value = decimal.Parse(DisplayFormat.RoundWeight(weighingConfig.WeightSorting.HighLimit, this.ScaleConfig.Units.Units), CultureInfo.CurrentCulture);
        this.checkBoxEnableFileSettings.Checked = this.ScaleConfig.EnableFileParameters;
        // Enable states are recomputed from the values just loaded. SetSaving runs last because it
        // can force the sorting mode to None.
        this.RedrawUnits();
        this.SetMoreBirds();
        this.SetSorting();
        this.SetSaving();
      }
      finally
      {
        this.IsLoading = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void OnEnabledChanged(object sender, EventArgs eventArgs)
    {
      this.RefreshHelpPicture(Enabled);
    }

    /// <summary>
    /// Blue when usable, dark gray otherwise.
    /// </summary>
    private void RefreshHelpPicture(bool enable)
    {
      var color = Color.DarkGray;
      if (enable)
      {
        color = Color.DodgerBlue;
      }
      this.labelHelp.ForeColor = color;
    }

    private void SetReadOnlyMode()
    {
      // Sorting is handled separately below, because an edit button may have to stay clickable in
      // read-only mode.
      this.groupBoxSaving.Enabled = !this.ReadOnly;
      this.groupBoxMoreBirds.Enabled = !this.ReadOnly;

      // special mode: the user can only configure sorting categories
      if (this.buttonEditCategories.Visible)
      {
        this.buttonEditCategories.Enabled = true;
        // The group stays enabled so the visible button can still open its dialog, which is itself
        // given the ReadOnly flag.
        this.SetSortingItemsReadOnlyMode();
      }
      else if (this.buttonEditFleshingScore.Visible)
      {
        this.buttonEditFleshingScore.Enabled = true;
        this.SetSortingItemsReadOnlyMode();
      }
      else
      {
        this.groupBoxSorting.Enabled = !this.ReadOnly;
      }

      this.flowLayoutPanelEnableFileParameters.Enabled = !this.ReadOnly;
      this.RefreshHelpPicture(!this.ReadOnly);
    }

    private void SetSortingItemsReadOnlyMode()
    {
      // The group must be enabled for any child to be usable; each child then follows ReadOnly on
      // its own.
      this.groupBoxSorting.Enabled = true;
      this.labelSortingMode.Enabled = !this.ReadOnly;
      this.labelLowLimit.Enabled = !this.ReadOnly;
      this.labelLowLimitUnits.Enabled = !this.ReadOnly;
      this.numericUpDownSortingLowLimit.Enabled = !this.ReadOnly;
      this.labelHighLimit.Enabled = !this.ReadOnly;
      this.labelHighLimitUnits.Enabled = !this.ReadOnly;
      this.numericUpDownSortingHighLimit.Enabled = !this.ReadOnly;
      this.comboBoxSortingMode.Enabled = !this.ReadOnly;
    }

    /// <summary>
    /// In global-only mode the groups are left as they are. Otherwise the three groups are enabled
    /// only while file-specific parameters are on.
    /// </summary>
    private void CheckControlsEnability()
    {
      if (this.onlyGlobalConfig)
      {
        return;
      }

      bool enable = this.onlyGlobalConfig || this.ScaleConfig.EnableFileParameters;
      this.EnableControls(enable);
    }

    private void SetSaving()
    {
      // In read-only mode the enable states come from SetReadOnlyMode and are not recomputed here.
      if (this.ReadOnly)
      {
        return;
      }

      this.CheckControlsEnability();
      // The stabilization time and range apply only to the first saving mode, the resource named
      // SavingModeAutomatic.
      bool enable = this.comboBoxSavingMode.SelectedIndex == 0;
      this.labelStabilizationTime.Enabled = enable;
      this.numericUpDownSavingStabilizationTime.Enabled = enable;
      this.labelStabilizationTimeSec.Enabled = enable;
      this.labelStabilizationRange.Enabled = enable;
      this.numericUpDownSavingStabilizationRange.Enabled = enable;
      this.labelStabilizationRangeUnits.Enabled = enable;
      // The third saving mode, SavingModeManualBySex, forces sorting to None and locks the sorting
      // combo. Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
      // config only changes because ControlsToConfig reads the combo after calling this method.
      if (this.comboBoxSavingMode.SelectedIndex == 2)
      {
        this.comboBoxSortingMode.SelectedIndex = (int)SortingMode.None;
        this.comboBoxSortingMode.Enabled = false;
        this.SetSorting();
        return;
      }

      this.comboBoxSortingMode.Enabled = true;
    }

    private void ControlsToConfig()
    {
      // Returning during IsLoading stops Redraw's own assignments from being written straight
      // back.
      if (this.ReadOnly || this.IsLoading)
      {
        return;
      }

      if (!this.onlyGlobalConfig && this.SelectedFileIndex < 0)
      {
        return;
      }

      WeighingConfig weighingConfig = this.SelectConfig();

      // Combo indices are cast directly to SavingMode and SortingMode, so item order must match
      // the enum values.
      weighingConfig.Saving.Mode = (SavingMode)this.comboBoxSavingMode.SelectedIndex;
      // SetSaving has to run before the sorting mode is read on the next line, so that a sorting
      // mode forced to None is the one that gets stored.
      this.SetSaving();
      weighingConfig.WeightSorting.Mode = (SortingMode)this.comboBoxSortingMode.SelectedIndex;
      weighingConfig.Saving.Filter = (double)this.numericUpDownSavingFilter.Value;
      weighingConfig.Saving.MinimumWeight = (double)this.numericUpDownSavingMinimumWeight.Value;
      weighingConfig.WeightSorting.LowLimit = (double)this.numericUpDownSortingLowLimit.Value;
      weighingConfig.WeightSorting.HighLimit = (double)this.numericUpDownSortingHighLimit.Value;
      weighingConfig.Saving.StabilisationTime = (double)this.numericUpDownSavingStabilizationTime.Value;
      weighingConfig.Saving.StabilisationRange = (double)this.numericUpDownSavingStabilizationRange.Value;
      weighingConfig.Saving.EnableMoreBirds = this.checkBoxEnableMoreBirds.Checked;
      weighingConfig.Saving.NumberOfBirds = (int)this.numericUpDownNumberOfBirds.Value;

      // Stored before CopyToFiles, which decides on this flag whether the global values are copied
      // out to the files.
      this.ScaleConfig.EnableFileParameters = this.checkBoxEnableFileSettings.Checked;

      this.CheckControlsEnability();
      this.SetMoreBirds();
      this.SetSorting();
      this.CopyToFiles();
    }

    /// <summary>
    /// Returns the global config in global-only mode or while file parameters are off. Otherwise it
    /// returns the selected file's config. With three files and an index of 5, the index is reset
    /// to 0 and file 0 is used. A negative index is not corrected here; callers check for it first.
    /// </summary>
    private WeighingConfig SelectConfig()
    {
      var result = this.ScaleConfig.WeighingConfig;
      if (this.onlyGlobalConfig || !this.ScaleConfig.EnableFileParameters)
      {
        return result;
      }

      if (this.SelectedFileIndex >= this.ScaleConfig.FileList.List.Count)
      {
        this.SelectedFileIndex = 0;
      }

      result = this.ScaleConfig.FileList.List[this.SelectedFileIndex].FileConfig.WeighingConfig;
      return result;
    }

    private void SetMoreBirds()
    {
      if (this.ReadOnly)
      {
        return;
      }

      // Follows the checkbox, so the bird count can only be changed while weighing of more birds
      // is ticked.
      this.EnableMoreBirds(this.checkBoxEnableMoreBirds.Checked);
    }

    private void EnableMoreBirds(bool enable)
    {
      this.labelMoreBirds.Enabled = enable;
      this.numericUpDownNumberOfBirds.Enabled = enable;
    }

    /// <summary>
    /// Shows the limit fields first, then enables them by mode: None disables both,
    /// DistributionOnlyHeavy enables only the low limit, and DistributionOkAndHeavy enables both.
    /// Any other index, including Categories, FleshingScore and -1, takes the default branch. That
    /// branch hides the limits and shows the matching edit button. In read-only mode it keeps the
    /// group enabled but disables the mode combo and its label.
    /// </summary>
    private void SetSorting()
    {
      this.VisibleSortingLimitItems(true, null);
      switch (this.comboBoxSortingMode.SelectedIndex)
      {
        case (int)SortingMode.None:
        this.EnableLowLimit(false);
        this.EnableHighLimit(false);
        break;
        case (int)SortingMode.DistributionOnlyHeavy:
        this.EnableLowLimit(true);
        this.EnableHighLimit(false);
        break;
        case (int)SortingMode.DistributionOkAndHeavy:
        this.EnableLowLimit(true);
        this.EnableHighLimit(true);
        break;
        default:
        if (this.ReadOnly)
        {
          this.groupBoxSorting.Enabled = true;
          this.comboBoxSortingMode.Enabled = false;
          this.labelSortingMode.Enabled = false;
        }
        else
        {
          this.comboBoxSortingMode.Enabled = true;
        }

        this.EnableLowLimit(false);
        this.EnableHighLimit(false);
        this.VisibleSortingLimitItems(false, (SortingMode)this.comboBoxSortingMode.SelectedIndex);
        return;
      }

      // For the limit modes, read-only disables the whole group, because no edit button needs to
      // stay usable.
      if (this.ReadOnly)
      {
        this.groupBoxSorting.Enabled = false;
      }
    }

    /// <summary>
    /// Both edit buttons sit at the same place as the low-limit spinner, so the limit fields are
    /// hidden whenever a button is shown. A null mode, or any mode other than Categories or
    /// FleshingScore, hides both buttons.
    /// </summary>
    private void VisibleSortingLimitItems(bool enable, SortingMode? mode)
    {
      this.labelLowLimit.Visible = enable;
      this.labelHighLimit.Visible = enable;
      this.labelLowLimitUnits.Visible = enable;
      this.labelHighLimitUnits.Visible = enable;
      this.numericUpDownSortingLowLimit.Visible = enable;
      this.numericUpDownSortingHighLimit.Visible = enable;

      if (mode != null)
      {
        switch ((SortingMode)mode)
        {
          case SortingMode.Categories:
          this.buttonEditFleshingScore.Visible = false;
          this.buttonEditCategories.Visible = true;
          return;
          case SortingMode.FleshingScore:
          this.buttonEditFleshingScore.Visible = true;
          this.buttonEditCategories.Visible = false;
          return;
        }
      }

      this.buttonEditFleshingScore.Visible = false;
      this.buttonEditCategories.Visible = false;

    }

    private void EnableLowLimit(bool enable)
    {
      this.labelLowLimit.Enabled = enable;
      this.numericUpDownSortingLowLimit.Enabled = enable;
      this.labelLowLimitUnits.Enabled = enable;
    }

    private void EnableHighLimit(bool enable)
    {
      this.labelHighLimit.Enabled = enable;
      this.numericUpDownSortingHighLimit.Enabled = enable;
      this.labelHighLimitUnits.Enabled = enable;
    }

    /// <summary>
    /// Shared handler for every edit that needs no special handling.
    /// </summary>
    private void OnChangeCommitted(object sender, EventArgs e)
    {
      this.ControlsToConfig();
    }

    /// <summary>
    /// Wired to Click rather than CheckedChanged, so Redraw setting Checked in code does not start
    /// this dialog. If the user answers No when unchecking, the box is ticked again and nothing is
    /// stored. Otherwise the flag is saved, CopyToFiles overwrites every file with the global
    /// values when the flag is now off, and Redraw reloads the controls from whichever config is
    /// now selected.
    /// </summary>
    private void CheckBoxEnableFileSettingsOnClick(object sender, EventArgs eventArgs)
    {
      if (!this.checkBoxEnableFileSettings.Checked)
      {
        if (MessageBox.Show(string.Format(Properties.Resources.DisableFileParametersWarning, "\n"), Properties.Resources.Warning, MessageBoxButtons.YesNo)
            == DialogResult.No)
        {
          this.checkBoxEnableFileSettings.Checked = true;
          return;
        }
      }

      this.ControlsToConfig();
      this.CopyToFiles();
      this.Redraw();
    }
    
    private void SetTextFromResources()
    {
      // This order must follow the SortingMode values, because indices are cast to and from the
      // enum in SetSorting, ControlsToConfig and Redraw.
      this.comboBoxSortingMode.Items.AddRange(
        new object[]
          {
            Properties.Resources.WeightSortNone,
            Properties.Resources.WeightSortLightHeavy,
            Properties.Resources.WeightSortLightOkHeavy,
            Properties.Resources.WeightSortCategories,
            Properties.Resources.WeightSortFleshingScore
          });
      this.comboBoxSavingMode.Items.AddRange(
        new object[] { Properties.Resources.SavingModeAutomatic, Properties.Resources.SavingModeManual, Properties.Resources.SavingModeManualBySex });

      this.groupBoxSaving.Text = this.onlyGlobalConfig ? Properties.Resources.NodeConfiguration : Properties.Resources.NodeSaving;
      this.labelSavingMode.Text = Properties.Resources.Mode;
      this.labelSortingMode.Text = Properties.Resources.Mode;

      this.labelSavingFilter.Text = Properties.Resources.Filter;
      this.labelFilterSec.Text = Properties.Resources.Second;
      this.labelStabilizationTimeSec.Text = Properties.Resources.Second;
      this.labelSavingMinimumWeight.Text = Properties.Resources.MinimumWeight;
      this.labelStabilizationTime.Text = Properties.Resources.StabilizationTime;
      this.labelStabilizationRange.Text = Properties.Resources.StabilizationRange;
      this.labelStabilizationRangeUnits.Text = @"%";
      this.checkBoxEnableMoreBirds.Text = Properties.Resources.EnableMoreBirds;
      this.labelMoreBirds.Text = Properties.Resources.NumberOfBirds;
      this.groupBoxSorting.Text = Properties.Resources.Sorting;
      this.labelLowLimit.Text = Properties.Resources.Limit_LowLimit;
      this.labelHighLimit.Text = Properties.Resources.HIGH_LIMIT;
      this.checkBoxEnableFileSettings.Text = Properties.Resources.EnableFileSpecificSettings;
    }

    /// <summary>
    /// CheckedChanged and ValueChanged also fire when values are set in code, which is why
    /// ControlsToConfig checks IsLoading. The two limit spinners get their own handlers so they can
    /// keep the low limit below the high limit.
    /// </summary>
    private void InitControlsEvents()
    {
      this.comboBoxSavingMode.SelectionChangeCommitted += this.OnChangeCommitted;
      this.comboBoxSortingMode.SelectionChangeCommitted += this.OnChangeCommitted;
      this.checkBoxEnableMoreBirds.CheckedChanged += this.OnChangeCommitted;
      this.checkBoxEnableFileSettings.Click += this.CheckBoxEnableFileSettingsOnClick;
      this.numericUpDownSavingFilter.ValueChanged += this.OnChangeCommitted;
      this.numericUpDownSavingMinimumWeight.ValueChanged += this.OnChangeCommitted;
      this.numericUpDownSavingStabilizationTime.ValueChanged += this.OnChangeCommitted;
      this.numericUpDownSavingStabilizationRange.ValueChanged += this.OnChangeCommitted;
      this.numericUpDownNumberOfBirds.ValueChanged += this.OnChangeCommitted;
      this.numericUpDownSortingLowLimit.ValueChanged += this.NumericUpDownSortingLowLimitOnValueChanged;
      this.numericUpDownSortingHighLimit.ValueChanged += this.NumericUpDownSortingHighLimitOnValueChanged;
    }

    private void NumericUpDownSortingLowLimitOnValueChanged(object sender, EventArgs eventArgs)
    {
      // Capping low at high's Maximum minus one increment means low plus one increment never
      // exceeds high's Maximum, so the assignment below stays in range.
      this.numericUpDownSortingLowLimit.Maximum = this.numericUpDownSortingHighLimit.Maximum - this.WeightIncrement;
      if (this.numericUpDownSortingLowLimit.Value >= this.numericUpDownSortingHighLimit.Value)
      {
        // With a WeightIncrement of 0.1, if the high limit is 2.0 and the low limit is raised to
        // 2.0, the high limit becomes 2.1. That assignment raises the high spinner's handler,
        // which sees 2.1 > 2.0 and only calls ControlsToConfig.
        var value = this.numericUpDownSortingLowLimit.Value + this.WeightIncrement;
        this.numericUpDownSortingHighLimit.Value = value;
      }

      this.ControlsToConfig();
    }

    private void NumericUpDownSortingHighLimitOnValueChanged(object sender, EventArgs eventArgs)
    {
      // Mirror of the low-limit rule: high's Minimum is low's Minimum plus one increment, so
      // lowering low by one increment never falls below low's Minimum.
      this.numericUpDownSortingHighLimit.Minimum = this.numericUpDownSortingLowLimit.Minimum + this.WeightIncrement;
      if (this.numericUpDownSortingHighLimit.Value <= this.numericUpDownSortingLowLimit.Value)
      {
        var value = this.numericUpDownSortingHighLimit.Value - this.WeightIncrement;
        this.numericUpDownSortingLowLimit.Value = value;
      }

      this.ControlsToConfig();
    }

    /// <summary>
    /// The dialog gets the current list and the units. The list is replaced only when the dialog
    /// returns OK.
    /// </summary>
    private void ButtonEditCategories_Click(object sender, EventArgs e)
    {
      var categories = this.GetCategories();
      var form = new FormEditCategories(this.ScaleConfig.Units, categories, this.ReadOnly);
      if (form.ShowDialog() == DialogResult.OK)
      {
        this.SetCategories(form.Categories);
      }
    }

    /// <summary>
    /// Reads from the selected file when file parameters are on and the control is not global-only;
    /// it does not check the index range.
    /// </summary>
    private ICollection<WeighingCategory> GetCategories()
    {
      var categories = this.ScaleConfig.WeighingConfig.WeightSorting.Categories;
      if (!this.onlyGlobalConfig && this.ScaleConfig.EnableFileParameters)
      {
        categories = this.ScaleConfig.FileList.List[this.SelectedFileIndex].FileConfig.WeighingConfig.WeightSorting.Categories;
      }

      return categories;
    }

    /// <summary>
    /// In per-file mode only the selected file gets the new list. Otherwise the global list is
    /// replaced, and while file parameters are off each file gets its own categories.Clone()
    /// instead of the shared instance. When the control is global-only and file parameters are on,
    /// the files are left unchanged.
    /// </summary>
    private void SetCategories(ICollection<WeighingCategory> categories)
    {
      if (!this.onlyGlobalConfig && this.ScaleConfig.EnableFileParameters)
      {
        this.ScaleConfig.FileList.List[this.SelectedFileIndex].FileConfig.WeighingConfig.WeightSorting.Categories = categories;
        return;
      }

      this.ScaleConfig.WeighingConfig.WeightSorting.Categories = categories;
      if (this.ScaleConfig.EnableFileParameters)
      {
        return;
      }

      foreach (var file in this.ScaleConfig.FileList.List)
      {
        file.FileConfig.WeighingConfig.WeightSorting.Categories = categories.Clone();
      }
    }

    /// <summary>
    /// Raised by both Click and MouseEnter on the help label.
    /// </summary>
    private void PictureBoxHelpToolTip(object sender, EventArgs eventArgs)
    {
      this.toolTip.Show(string.Format(Properties.Resources.EnableFileSpecificSavingToolTip, "\n"), this.labelHelp, UserControlScaleConfigSaving.TOOL_TIP_DURATION_LONG);
    }

    /// <summary>
    /// Enable controls, so they can be changed.
    /// </summary>
    /// <param name="enable">True to enable controls.</param>
    private void EnableControls(bool enable)
    {
      this.groupBoxSaving.Enabled = enable;
      this.groupBoxMoreBirds.Enabled = enable;
      // Sorting stays enabled in read-only mode so an edit button can still open its dialog.
      this.groupBoxSorting.Enabled = this.ReadOnly || enable;
    }

    /// <summary>
    /// Runs only while file-specific parameters are off, making every file mirror the global saving
    /// and sorting values. Categories are rebuilt as new WeighingCategory objects holding Name,
    /// LowLimit and HighLimit, so files do not share category instances with the global config.
    /// </summary>
    private void CopyToFiles()
    {
      if (this.ScaleConfig.EnableFileParameters)
      {
        return;
      }

      foreach (var file in this.ScaleConfig.FileList.List)
      {
        file.FileConfig.WeighingConfig.Saving.Mode = this.ScaleConfig.WeighingConfig.Saving.Mode;
        file.FileConfig.WeighingConfig.Saving.Filter = this.ScaleConfig.WeighingConfig.Saving.Filter;
        file.FileConfig.WeighingConfig.Saving.MinimumWeight = this.ScaleConfig.WeighingConfig.Saving.MinimumWeight;
        file.FileConfig.WeighingConfig.Saving.StabilisationTime = this.ScaleConfig.WeighingConfig.Saving.StabilisationTime;
        file.FileConfig.WeighingConfig.Saving.StabilisationRange = this.ScaleConfig.WeighingConfig.Saving.StabilisationRange;
        file.FileConfig.WeighingConfig.Saving.EnableMoreBirds = this.ScaleConfig.WeighingConfig.Saving.EnableMoreBirds;
        file.FileConfig.WeighingConfig.Saving.NumberOfBirds = this.ScaleConfig.WeighingConfig.Saving.NumberOfBirds;
        file.FileConfig.WeighingConfig.WeightSorting.Mode = this.ScaleConfig.WeighingConfig.WeightSorting.Mode;
        file.FileConfig.WeighingConfig.WeightSorting.LowLimit = this.ScaleConfig.WeighingConfig.WeightSorting.LowLimit;
        file.FileConfig.WeighingConfig.WeightSorting.HighLimit = this.ScaleConfig.WeighingConfig.WeightSorting.HighLimit;

        file.FileConfig.WeighingConfig.WeightSorting.Categories.Clear();
        foreach (var category in this.ScaleConfig.WeighingConfig.WeightSorting.Categories)
        {
          file.FileConfig.WeighingConfig.WeightSorting.Categories.Add(
            new WeighingCategory
              {
                Name = category.Name,
                LowLimit = category.LowLimit,
                HighLimit = category.HighLimit
              });
        }
      }
    }

    private void ButtonEditFleshingScore_Click(object sender, EventArgs e)
    {
      var scores = this.GetFleshingScores();
      // The using block disposes the dialog after it closes, whatever the result.
      using (var form = new FormEditFleshingScore(scores, this.ReadOnly))
      {
        if (form.ShowDialog() == DialogResult.OK)
        {
          this.SetFleshingScores(form.FleshingScores);
        }
      }
    }

    /// <summary>
    /// Same global-or-file choice as SelectConfig, without the index reset.
    /// </summary>
    private ICollection<string> GetFleshingScores()
    {
      if (this.onlyGlobalConfig || !this.ScaleConfig.EnableFileParameters)
      {
        return this.ScaleConfig.WeighingConfig.WeightSorting.FleshingScores;
      }

      return this.ScaleConfig.FileList.List[this.SelectedFileIndex].FileConfig.WeighingConfig.WeightSorting.FleshingScores;
    }

    /// <summary>
    /// Same storage rules as SetCategories: either the selected file only, or the global list
    /// copied to each file through Clone while file parameters are off.
    /// </summary>
    private void SetFleshingScores(ICollection<string> scores)
    {
      if (!this.onlyGlobalConfig && this.ScaleConfig.EnableFileParameters)
      {
        this.ScaleConfig.FileList.List[this.SelectedFileIndex].FileConfig.WeighingConfig.WeightSorting.FleshingScores = scores;

        return;
      }

      this.ScaleConfig.WeighingConfig.WeightSorting.FleshingScores = scores;
      if (this.ScaleConfig.EnableFileParameters)
      {
        return;
      }

      foreach (var file in this.ScaleConfig.FileList.List)
      {
        file.FileConfig.WeighingConfig.WeightSorting.FleshingScores = scores.Clone();
      }
    }

    /// <summary>
    /// Creates and lays out the child controls. The decimal constructors use the int-array form, in
    /// which 65536 in the last element means a scale of one decimal place. So filter runs from 0.1
    /// to 5.0 seconds, stabilization time from 0.1 to 5 seconds, stabilization range from 0.1 to
    /// 99.0 percent, and number of birds from 1 to 99. The weight spinners get no range here.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      this.toolTip = new ToolTip(this.components);
      this.flowLayoutPanelEnableFileParameters = new FlowLayoutPanel();
      this.checkBoxEnableFileSettings = new CheckBox();
      this.labelHelp = new Label();
      this.groupBoxSaving = new GroupBox();
      this.labelSavingMode = new Label();
      this.numericUpDownSavingStabilizationRange = new NumericUpDown();
      this.labelStabilizationTime = new Label();
      this.labelStabilizationRange = new Label();
      this.numericUpDownSavingStabilizationTime = new NumericUpDown();
      this.labelSavingMinimumWeight = new Label();
      this.labelFilterSec = new Label();
      this.numericUpDownSavingMinimumWeight = new NumericUpDown();
      this.comboBoxSavingMode = new ComboBox();
      this.labelMinimumWeightUnits = new Label();
      this.numericUpDownSavingFilter = new NumericUpDown();
      this.labelSavingFilter = new Label();
      this.labelStabilizationRangeUnits = new Label();
      this.labelStabilizationTimeSec = new Label();
      this.groupBoxMoreBirds = new GroupBox();
      this.checkBoxEnableMoreBirds = new CheckBox();
      this.labelMoreBirds = new Label();
      this.numericUpDownNumberOfBirds = new NumericUpDown();
      this.groupBoxSorting = new GroupBox();
      this.buttonEditCategories = new Button();
      this.numericUpDownSortingHighLimit = new NumericUpDown();
      this.numericUpDownSortingLowLimit = new NumericUpDown();
      this.labelHighLimitUnits = new Label();
      this.labelLowLimitUnits = new Label();
      this.labelHighLimit = new Label();
      this.comboBoxSortingMode = new ComboBox();
      this.labelSortingMode = new Label();
      this.labelLowLimit = new Label();
      this.buttonEditFleshingScore = new Button();
      this.flowLayoutPanelEnableFileParameters.SuspendLayout();
      this.groupBoxSaving.SuspendLayout();
      ((ISupportInitialize)this.numericUpDownSavingStabilizationRange).BeginInit();
      ((ISupportInitialize)this.numericUpDownSavingStabilizationTime).BeginInit();
      ((ISupportInitialize)this.numericUpDownSavingMinimumWeight).BeginInit();
      ((ISupportInitialize)this.numericUpDownSavingFilter).BeginInit();
      this.groupBoxMoreBirds.SuspendLayout();
      ((ISupportInitialize)this.numericUpDownNumberOfBirds).BeginInit();
      this.groupBoxSorting.SuspendLayout();
      ((ISupportInitialize)this.numericUpDownSortingHighLimit).BeginInit();
      ((ISupportInitialize)this.numericUpDownSortingLowLimit).BeginInit();
      this.SuspendLayout();
      //
      // flowLayoutPanelEnableFileParameters
      //
      this.flowLayoutPanelEnableFileParameters.AutoSize = true;
      this.flowLayoutPanelEnableFileParameters.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.flowLayoutPanelEnableFileParameters.Controls.Add(this.checkBoxEnableFileSettings);
      this.flowLayoutPanelEnableFileParameters.Controls.Add(this.labelHelp);
      this.flowLayoutPanelEnableFileParameters.Location = new Point(5, 259);
      this.flowLayoutPanelEnableFileParameters.Name = "flowLayoutPanelEnableFileParameters";
      this.flowLayoutPanelEnableFileParameters.Size = new Size(185, 23);
      this.flowLayoutPanelEnableFileParameters.TabIndex = 27;
      //
      // checkBoxEnableFileSettings
      //
      this.checkBoxEnableFileSettings.AutoSize = true;
      this.checkBoxEnableFileSettings.ImageAlign = ContentAlignment.MiddleRight;
      this.checkBoxEnableFileSettings.ImeMode = ImeMode.NoControl;
      this.checkBoxEnableFileSettings.Location = new Point(3, 3);
      this.checkBoxEnableFileSettings.Margin = new Padding(3, 3, 0, 3);
      this.checkBoxEnableFileSettings.Name = "checkBoxEnableFileSettings";
      this.checkBoxEnableFileSettings.Size = new Size(153, 17);
      this.checkBoxEnableFileSettings.TabIndex = 8;
      this.checkBoxEnableFileSettings.Text = "Enable file-specific settings";
      this.checkBoxEnableFileSettings.TextImageRelation = TextImageRelation.TextBeforeImage;
      this.checkBoxEnableFileSettings.UseVisualStyleBackColor = true;
      //
      // labelHelp
      //
      this.labelHelp.Anchor = AnchorStyles.Left;
      this.labelHelp.AutoSize = true;
      this.labelHelp.Location = new Point(156, 5);
      this.labelHelp.Margin = new Padding(0);
      this.labelHelp.Name = "labelHelp";
      this.labelHelp.Size = new Size(29, 13);
      this.labelHelp.TabIndex = 28;
      this.labelHelp.Text = "Help";
      //
      // groupBoxSaving
      //
      this.groupBoxSaving.Controls.Add(this.labelSavingMode);
      this.groupBoxSaving.Controls.Add(this.numericUpDownSavingStabilizationRange);
      this.groupBoxSaving.Controls.Add(this.labelStabilizationTime);
      this.groupBoxSaving.Controls.Add(this.labelStabilizationRange);
      this.groupBoxSaving.Controls.Add(this.numericUpDownSavingStabilizationTime);
      this.groupBoxSaving.Controls.Add(this.labelSavingMinimumWeight);
      this.groupBoxSaving.Controls.Add(this.labelFilterSec);
      this.groupBoxSaving.Controls.Add(this.numericUpDownSavingMinimumWeight);
      this.groupBoxSaving.Controls.Add(this.comboBoxSavingMode);
      this.groupBoxSaving.Controls.Add(this.labelMinimumWeightUnits);
      this.groupBoxSaving.Controls.Add(this.numericUpDownSavingFilter);
      this.groupBoxSaving.Controls.Add(this.labelSavingFilter);
      this.groupBoxSaving.Controls.Add(this.labelStabilizationRangeUnits);
      this.groupBoxSaving.Controls.Add(this.labelStabilizationTimeSec);
      this.groupBoxSaving.Location = new Point(8, 9);
      this.groupBoxSaving.Margin = new Padding(8);
      this.groupBoxSaving.Name = "groupBoxSaving";
      this.groupBoxSaving.Padding = new Padding(8);
      this.groupBoxSaving.Size = new Size(151, 248);
      this.groupBoxSaving.TabIndex = 26;
      this.groupBoxSaving.TabStop = false;
      this.groupBoxSaving.Text = "Saving";
      //
      // labelSavingMode
      //
      this.labelSavingMode.AutoSize = true;
      this.labelSavingMode.ImeMode = ImeMode.NoControl;
      this.labelSavingMode.Location = new Point(11, 20);
      this.labelSavingMode.Name = "labelSavingMode";
      this.labelSavingMode.Size = new Size(37, 13);
      this.labelSavingMode.TabIndex = 14;
      this.labelSavingMode.Text = "Mode:";
      //
      // numericUpDownSavingStabilizationRange
      //
      this.numericUpDownSavingStabilizationRange.DecimalPlaces = 1;
      this.numericUpDownSavingStabilizationRange.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingStabilizationRange.Location = new Point(14, 193);
      this.numericUpDownSavingStabilizationRange.Maximum = new decimal(new int[] { 990, 0, 0, 65536 });
      this.numericUpDownSavingStabilizationRange.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingStabilizationRange.Name = "numericUpDownSavingStabilizationRange";
      this.numericUpDownSavingStabilizationRange.Size = new Size(102, 20);
      this.numericUpDownSavingStabilizationRange.TabIndex = 4;
      this.numericUpDownSavingStabilizationRange.Value = new decimal(new int[] { 1, 0, 0, 65536 });
      //
      // labelStabilizationTime
      //
      this.labelStabilizationTime.AutoSize = true;
      this.labelStabilizationTime.ImeMode = ImeMode.NoControl;
      this.labelStabilizationTime.Location = new Point(11, 138);
      this.labelStabilizationTime.Name = "labelStabilizationTime";
      this.labelStabilizationTime.Size = new Size(88, 13);
      this.labelStabilizationTime.TabIndex = 19;
      this.labelStabilizationTime.Text = "Stabilization time:";
      //
      // labelStabilizationRange
      //
      this.labelStabilizationRange.AutoSize = true;
      this.labelStabilizationRange.ImeMode = ImeMode.NoControl;
      this.labelStabilizationRange.Location = new Point(11, 177);
      this.labelStabilizationRange.Name = "labelStabilizationRange";
      this.labelStabilizationRange.Size = new Size(96, 13);
      this.labelStabilizationRange.TabIndex = 21;
      this.labelStabilizationRange.Text = "Stabilization range:";
      //
      // numericUpDownSavingStabilizationTime
      //
      this.numericUpDownSavingStabilizationTime.DecimalPlaces = 1;
      this.numericUpDownSavingStabilizationTime.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingStabilizationTime.Location = new Point(14, 154);
      this.numericUpDownSavingStabilizationTime.Maximum = new decimal(new int[] { 5, 0, 0, 0 });
      this.numericUpDownSavingStabilizationTime.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingStabilizationTime.Name = "numericUpDownSavingStabilizationTime";
      this.numericUpDownSavingStabilizationTime.Size = new Size(102, 20);
      this.numericUpDownSavingStabilizationTime.TabIndex = 3;
      this.numericUpDownSavingStabilizationTime.Value = new decimal(new int[] { 1, 0, 0, 65536 });
      //
      // labelSavingMinimumWeight
      //
      this.labelSavingMinimumWeight.AutoSize = true;
      this.labelSavingMinimumWeight.ImeMode = ImeMode.NoControl;
      this.labelSavingMinimumWeight.Location = new Point(11, 99);
      this.labelSavingMinimumWeight.Name = "labelSavingMinimumWeight";
      this.labelSavingMinimumWeight.Size = new Size(85, 13);
      this.labelSavingMinimumWeight.TabIndex = 17;
      this.labelSavingMinimumWeight.Text = "Minimum weight:";
      //
      // labelFilterSec
      //
      this.labelFilterSec.AutoSize = true;
      this.labelFilterSec.ImeMode = ImeMode.NoControl;
      this.labelFilterSec.Location = new Point(118, 79);
      this.labelFilterSec.Name = "labelFilterSec";
      this.labelFilterSec.Size = new Size(24, 13);
      this.labelFilterSec.TabIndex = 22;
      this.labelFilterSec.Text = "sec";
      //
      // numericUpDownSavingMinimumWeight
      //
      this.numericUpDownSavingMinimumWeight.Location = new Point(14, 115);
      this.numericUpDownSavingMinimumWeight.Name = "numericUpDownSavingMinimumWeight";
      this.numericUpDownSavingMinimumWeight.Size = new Size(102, 20);
      this.numericUpDownSavingMinimumWeight.TabIndex = 2;
      //
      // comboBoxSavingMode
      //
      this.comboBoxSavingMode.DropDownStyle = ComboBoxStyle.DropDownList;
      this.comboBoxSavingMode.FormattingEnabled = true;
      this.comboBoxSavingMode.Location = new Point(14, 36);
      this.comboBoxSavingMode.Name = "comboBoxSavingMode";
      this.comboBoxSavingMode.Size = new Size(128, 21);
      this.comboBoxSavingMode.TabIndex = 0;
      //
      // labelMinimumWeightUnits
      //
      this.labelMinimumWeightUnits.AutoSize = true;
      this.labelMinimumWeightUnits.ImeMode = ImeMode.NoControl;
      this.labelMinimumWeightUnits.Location = new Point(118, 118);
      this.labelMinimumWeightUnits.Name = "labelMinimumWeightUnits";
      this.labelMinimumWeightUnits.Size = new Size(19, 13);
      this.labelMinimumWeightUnits.TabIndex = 23;
      this.labelMinimumWeightUnits.Text = "kg";
      //
      // numericUpDownSavingFilter
      //
      this.numericUpDownSavingFilter.DecimalPlaces = 1;
      this.numericUpDownSavingFilter.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingFilter.Location = new Point(14, 76);
      this.numericUpDownSavingFilter.Maximum = new decimal(new int[] { 50, 0, 0, 65536 });
      this.numericUpDownSavingFilter.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
      this.numericUpDownSavingFilter.Name = "numericUpDownSavingFilter";
      this.numericUpDownSavingFilter.Size = new Size(102, 20);
      this.numericUpDownSavingFilter.TabIndex = 1;
      this.numericUpDownSavingFilter.Value = new decimal(new int[] { 1, 0, 0, 65536 });
      //
      // labelSavingFilter
      //
      this.labelSavingFilter.AutoSize = true;
      this.labelSavingFilter.ImeMode = ImeMode.NoControl;
      this.labelSavingFilter.Location = new Point(11, 60);
      this.labelSavingFilter.Name = "labelSavingFilter";
      this.labelSavingFilter.Size = new Size(32, 13);
      this.labelSavingFilter.TabIndex = 13;
      this.labelSavingFilter.Text = "Filter:";
      //
      // labelStabilizationRangeUnits
      //
      this.labelStabilizationRangeUnits.AutoSize = true;
      this.labelStabilizationRangeUnits.ImeMode = ImeMode.NoControl;
      this.labelStabilizationRangeUnits.Location = new Point(118, 196);
      this.labelStabilizationRangeUnits.Name = "labelStabilizationRangeUnits";
      this.labelStabilizationRangeUnits.Size = new Size(15, 13);
      this.labelStabilizationRangeUnits.TabIndex = 25;
      this.labelStabilizationRangeUnits.Text = "%";
      //
      // labelStabilizationTimeSec
      //
      this.labelStabilizationTimeSec.AutoSize = true;
      this.labelStabilizationTimeSec.ImeMode = ImeMode.NoControl;
      this.labelStabilizationTimeSec.Location = new Point(118, 158);
      this.labelStabilizationTimeSec.Name = "labelStabilizationTimeSec";
      this.labelStabilizationTimeSec.Size = new Size(24, 13);
      this.labelStabilizationTimeSec.TabIndex = 24;
      this.labelStabilizationTimeSec.Text = "sec";
      //
      // groupBoxMoreBirds
      //
      this.groupBoxMoreBirds.Controls.Add(this.checkBoxEnableMoreBirds);
      this.groupBoxMoreBirds.Controls.Add(this.labelMoreBirds);
      this.groupBoxMoreBirds.Controls.Add(this.numericUpDownNumberOfBirds);
      this.groupBoxMoreBirds.Location = new Point(170, 8);
      this.groupBoxMoreBirds.Name = "groupBoxMoreBirds";
      this.groupBoxMoreBirds.Size = new Size(156, 97);
      this.groupBoxMoreBirds.TabIndex = 6;
      this.groupBoxMoreBirds.TabStop = false;
      //
      // checkBoxEnableMoreBirds
      //
      this.checkBoxEnableMoreBirds.CheckAlign = ContentAlignment.TopLeft;
      this.checkBoxEnableMoreBirds.ImeMode = ImeMode.NoControl;
      this.checkBoxEnableMoreBirds.Location = new Point(6, 0);
      this.checkBoxEnableMoreBirds.Margin = new Padding(3, 3, 0, 3);
      this.checkBoxEnableMoreBirds.Name = "checkBoxEnableMoreBirds";
      this.checkBoxEnableMoreBirds.Size = new Size(115, 33);
      this.checkBoxEnableMoreBirds.TabIndex = 9;
      this.checkBoxEnableMoreBirds.Text = "Enable weighing of more birds";
      this.checkBoxEnableMoreBirds.UseVisualStyleBackColor = true;
      //
      // labelMoreBirds
      //
      this.labelMoreBirds.AutoSize = true;
      this.labelMoreBirds.ImeMode = ImeMode.NoControl;
      this.labelMoreBirds.Location = new Point(11, 45);
      this.labelMoreBirds.Name = "labelMoreBirds";
      this.labelMoreBirds.Size = new Size(84, 13);
      this.labelMoreBirds.TabIndex = 48;
      this.labelMoreBirds.Text = "Number of birds:";
      //
      // numericUpDownNumberOfBirds
      //
      this.numericUpDownNumberOfBirds.Location = new Point(14, 61);
      this.numericUpDownNumberOfBirds.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
      this.numericUpDownNumberOfBirds.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      this.numericUpDownNumberOfBirds.Name = "numericUpDownNumberOfBirds";
      this.numericUpDownNumberOfBirds.Size = new Size(128, 20);
      this.numericUpDownNumberOfBirds.TabIndex = 2;
      this.numericUpDownNumberOfBirds.Value = new decimal(new int[] { 1, 0, 0, 0 });
      //
      // groupBoxSorting
      //
      this.groupBoxSorting.Controls.Add(this.buttonEditFleshingScore);
      this.groupBoxSorting.Controls.Add(this.buttonEditCategories);
      this.groupBoxSorting.Controls.Add(this.numericUpDownSortingHighLimit);
      this.groupBoxSorting.Controls.Add(this.numericUpDownSortingLowLimit);
      this.groupBoxSorting.Controls.Add(this.labelHighLimitUnits);
      this.groupBoxSorting.Controls.Add(this.labelLowLimitUnits);
      this.groupBoxSorting.Controls.Add(this.labelHighLimit);
      this.groupBoxSorting.Controls.Add(this.comboBoxSortingMode);
      this.groupBoxSorting.Controls.Add(this.labelSortingMode);
      this.groupBoxSorting.Controls.Add(this.labelLowLimit);
      this.groupBoxSorting.Location = new Point(170, 112);
      this.groupBoxSorting.Margin = new Padding(8);
      this.groupBoxSorting.Name = "groupBoxSorting";
      this.groupBoxSorting.Padding = new Padding(8);
      this.groupBoxSorting.Size = new Size(156, 145);
      this.groupBoxSorting.TabIndex = 5;
      this.groupBoxSorting.TabStop = false;
      this.groupBoxSorting.Text = "Sorting";
      //
      // buttonEditCategories
      //
      this.buttonEditCategories.ImeMode = ImeMode.NoControl;
      this.buttonEditCategories.Location = new Point(14, 73);
      this.buttonEditCategories.Name = "buttonEditCategories";
      this.buttonEditCategories.Size = new Size(128, 23);
      this.buttonEditCategories.TabIndex = 20;
      this.buttonEditCategories.Text = "Edit categories";
      this.buttonEditCategories.UseVisualStyleBackColor = true;
      this.buttonEditCategories.Visible = false;
      this.buttonEditCategories.Click += this.ButtonEditCategories_Click;
      //
      // numericUpDownSortingHighLimit
      //
      this.numericUpDownSortingHighLimit.Location = new Point(14, 114);
      this.numericUpDownSortingHighLimit.Name = "numericUpDownSortingHighLimit";
      this.numericUpDownSortingHighLimit.Size = new Size(107, 20);
      this.numericUpDownSortingHighLimit.TabIndex = 2;
      //
      // numericUpDownSortingLowLimit
      //
      this.numericUpDownSortingLowLimit.Location = new Point(14, 74);
      this.numericUpDownSortingLowLimit.Name = "numericUpDownSortingLowLimit";
      this.numericUpDownSortingLowLimit.Size = new Size(107, 20);
      this.numericUpDownSortingLowLimit.TabIndex = 1;
      //
      // labelHighLimitUnits
      //
      this.labelHighLimitUnits.AutoSize = true;
      this.labelHighLimitUnits.ImeMode = ImeMode.NoControl;
      this.labelHighLimitUnits.Location = new Point(123, 117);
      this.labelHighLimitUnits.Name = "labelHighLimitUnits";
      this.labelHighLimitUnits.Size = new Size(19, 13);
      this.labelHighLimitUnits.TabIndex = 19;
      this.labelHighLimitUnits.Text = "kg";
      //
      // labelLowLimitUnits
      //
      this.labelLowLimitUnits.AutoSize = true;
      this.labelLowLimitUnits.ImeMode = ImeMode.NoControl;
      this.labelLowLimitUnits.Location = new Point(123, 78);
      this.labelLowLimitUnits.Name = "labelLowLimitUnits";
      this.labelLowLimitUnits.Size = new Size(19, 13);
      this.labelLowLimitUnits.TabIndex = 18;
      this.labelLowLimitUnits.Text = "kg";
      //
      // labelHighLimit
      //
      this.labelHighLimit.AutoSize = true;
      this.labelHighLimit.ImeMode = ImeMode.NoControl;
      this.labelHighLimit.Location = new Point(11, 98);
      this.labelHighLimit.Name = "labelHighLimit";
      this.labelHighLimit.Size = new Size(52, 13);
      this.labelHighLimit.TabIndex = 17;
      this.labelHighLimit.Text = "High limit:";
      //
      // comboBoxSortingMode
      //
      this.comboBoxSortingMode.DropDownStyle = ComboBoxStyle.DropDownList;
      this.comboBoxSortingMode.FormattingEnabled = true;
      this.comboBoxSortingMode.Location = new Point(14, 35);
      this.comboBoxSortingMode.Name = "comboBoxSortingMode";
      this.comboBoxSortingMode.Size = new Size(128, 21);
      this.comboBoxSortingMode.TabIndex = 0;
      //
      // labelSortingMode
      //
      this.labelSortingMode.AutoSize = true;
      this.labelSortingMode.ImeMode = ImeMode.NoControl;
      this.labelSortingMode.Location = new Point(11, 19);
      this.labelSortingMode.Name = "labelSortingMode";
      this.labelSortingMode.Size = new Size(37, 13);
      this.labelSortingMode.TabIndex = 14;
      this.labelSortingMode.Text = "Mode:";
      //
      // labelLowLimit
      //
      this.labelLowLimit.AutoSize = true;
      this.labelLowLimit.ImeMode = ImeMode.NoControl;
      this.labelLowLimit.Location = new Point(11, 59);
      this.labelLowLimit.Name = "labelLowLimit";
      this.labelLowLimit.Size = new Size(82, 13);
      this.labelLowLimit.TabIndex = 13;
      this.labelLowLimit.Text = "Limit / Low limit:";
      //
      // buttonEditFleshingScore
      //
      this.buttonEditFleshingScore.Location = new Point(14, 73);
      this.buttonEditFleshingScore.Name = "buttonEditFleshingScore";
      this.buttonEditFleshingScore.Size = new Size(128, 23);
      this.buttonEditFleshingScore.TabIndex = 28;
      this.buttonEditFleshingScore.Text = "Edit fleshing score";
      this.buttonEditFleshingScore.UseVisualStyleBackColor = true;
      this.buttonEditFleshingScore.Visible = false;
      this.buttonEditFleshingScore.Click += this.ButtonEditFleshingScore_Click;
      //
      // UserControlScaleConfigSaving
      //
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.flowLayoutPanelEnableFileParameters);
      this.Controls.Add(this.groupBoxSaving);
      this.Controls.Add(this.groupBoxMoreBirds);
      this.Controls.Add(this.groupBoxSorting);
      this.Name = "UserControlScaleConfigSaving";
      this.Size = new Size(333, 288);
      this.flowLayoutPanelEnableFileParameters.ResumeLayout(false);
      this.flowLayoutPanelEnableFileParameters.PerformLayout();
      this.groupBoxSaving.ResumeLayout(false);
      this.groupBoxSaving.PerformLayout();
      ((ISupportInitialize)this.numericUpDownSavingStabilizationRange).EndInit();
      ((ISupportInitialize)this.numericUpDownSavingStabilizationTime).EndInit();
      ((ISupportInitialize)this.numericUpDownSavingMinimumWeight).EndInit();
      ((ISupportInitialize)this.numericUpDownSavingFilter).EndInit();
      this.groupBoxMoreBirds.ResumeLayout(false);
      this.groupBoxMoreBirds.PerformLayout();
      ((ISupportInitialize)this.numericUpDownNumberOfBirds).EndInit();
      this.groupBoxSorting.ResumeLayout(false);
      this.groupBoxSorting.PerformLayout();
      ((ISupportInitialize)this.numericUpDownSortingHighLimit).EndInit();
      ((ISupportInitialize)this.numericUpDownSortingLowLimit).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
