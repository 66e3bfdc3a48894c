/*
 * A WinForms control that edits the display part of a scale configuration: backlight mode,
 * duration and intensity, plus display mode. Redraw copies the config into the controls, and user
 * edits flow back through comboBox_SelectionChangeCommitted into ControlsToConfig, which writes
 * the config and updates which backlight fields are enabled. Combo box indices are cast directly
 * to and from BacklightMode and DisplayMode, so item order must match enum order.
 */
namespace Syvilin.Bat1.Ui.Forms.UserControls
{
  using System;
  using System.Windows.Forms;
  using Library.Device.Models;
  using Base;
  using global::Bat1.Config;


  /// <inheritdoc />
  public sealed class UserControlScaleConfigDisplay : UserControlScaleConfigBase
  {
    private System.ComponentModel.IContainer components;

    /// <inheritdoc />
    public UserControlScaleConfigDisplay( ScaleConfig scaleConfig, bool readOnly )
    {
      InitializeComponent();

      // ReadOnly is assigned before the config is loaded, so ControlsToConfig ignores any change
      // events from the start.
      ReadOnly = readOnly;
      SetScaleConfig( scaleConfig );
      Enabled = !readOnly;
    }


    /// <inheritdoc />
    public override void Redraw( )
    {
      // While IsLoading is set, the ValueChanged events raised by the assignments below do not
      // write back into the config; the finally block clears it even if a step throws.
      IsLoading = true;
      try
      {
        comboBoxBacklightMode.SelectedIndex = (int)ScaleConfig.Display.Backlight.Mode;
        // NumericUpDown throws if the value lies outside its range, which is 1 to 99 for duration
        // and 0 to 9 for intensity.
        numericUpDownBacklightDuration.Value = decimal.Parse(ScaleConfig.Display.Backlight.Duration.ToString( System.Globalization.CultureInfo.CurrentCulture ), System.Globalization.CultureInfo.CurrentCulture);
        numericUpDownBacklightIntensity.Value = decimal.Parse(ScaleConfig.Display.Backlight.Intensity.ToString( System.Globalization.CultureInfo.CurrentCulture ), System.Globalization.CultureInfo.CurrentCulture);

        comboBoxDisplayMode.SelectedIndex = (int)ScaleConfig.Display.Mode;

        // Needed here because ControlsToConfig, which normally refreshes the enabled state,
        // returns early while loading.
        SetBacklightMode();
      }
      finally
      {
        IsLoading = false;
      }
    }


    private void EnableDuration( bool enable )
    {
      labelDuration.Enabled = enable;
      numericUpDownBacklightDuration.Enabled = enable;
      labelDurationSec.Enabled = enable;
    }


    private void EnableIntensity( bool enable )
    {
      labelIntensity.Enabled = enable;
      numericUpDownBacklightIntensity.Enabled = enable;
    }


    private void SetBacklightMode( )
    {
      switch ((BacklightMode)comboBoxBacklightMode.SelectedIndex)
      {
        case BacklightMode.SwitchOnOnKey:
          EnableDuration( true );
          EnableIntensity( true );
          break;
        case BacklightMode.AlwaysOffForBattery:
          EnableDuration( false );
          EnableIntensity( false );
          break;
        case BacklightMode.AlwaysOn:
          EnableDuration( false );
          EnableIntensity( true );
          break;
        // Any other index, such as -1 for no selection, leaves the enabled state as it was.
        default:
          break;
      }
    }


    private void IntegerNumberKeyPress( object sender, KeyPressEventArgs e )
    {
      if ( !KeyFilter.IsInt( e.KeyChar ) )
      {
        // Marking the key handled discards it, so only characters accepted by KeyFilter.IsInt
        // reach the box.
        e.Handled = true;
      }
    }


    private void ControlsToConfig( )
    {
      if ( ReadOnly || IsLoading )
      {
        return;
      }

      ScaleConfig.Display.Backlight.Mode = (BacklightMode)comboBoxBacklightMode.SelectedIndex;
      SetBacklightMode();
      // Duration and intensity are stored even when their controls are disabled.
      ScaleConfig.Display.Backlight.Duration = (int)numericUpDownBacklightDuration.Value;
      ScaleConfig.Display.Backlight.Intensity = (int)numericUpDownBacklightIntensity.Value;

      ScaleConfig.Display.Mode = (DisplayMode)comboBoxDisplayMode.SelectedIndex;
    }


    /// <summary>
    /// Also wired to ValueChanged of both numeric boxes, so every edit goes through
    /// ControlsToConfig.
    /// </summary>
    private void comboBox_SelectionChangeCommitted( object sender, EventArgs e )
    {
      ControlsToConfig();
    }


    /// <summary>
    ///   Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    ///   true if managed resources
    ///   should be disposed; otherwise, false.
    /// </param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }

      base.Dispose( disposing );
    }


    #region Component Designer generated code

    /// <summary>
    ///   Required method for Designer support - do not modify
    ///   the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent( )
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( UserControlScaleConfigDisplay ) );
      groupBoxBacklight = new GroupBox();
      labelDurationSec = new Label();
      numericUpDownBacklightIntensity = new NumericUpDown();
      numericUpDownBacklightDuration = new NumericUpDown();
      label1 = new Label();
      comboBoxBacklightMode = new ComboBox();
      labelIntensity = new Label();
      labelDuration = new Label();
      groupBoxDisplayMode = new GroupBox();
      comboBoxDisplayMode = new ComboBox();
      label6 = new Label();
      groupBoxBacklight.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)numericUpDownBacklightIntensity ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)numericUpDownBacklightDuration ).BeginInit();
      groupBoxDisplayMode.SuspendLayout();
      SuspendLayout();
      // 
      // groupBoxBacklight
      // 
      resources.ApplyResources( groupBoxBacklight, "groupBoxBacklight" );
      groupBoxBacklight.Controls.Add( labelDurationSec );
      groupBoxBacklight.Controls.Add( numericUpDownBacklightIntensity );
      groupBoxBacklight.Controls.Add( numericUpDownBacklightDuration );
      groupBoxBacklight.Controls.Add( label1 );
      groupBoxBacklight.Controls.Add( comboBoxBacklightMode );
      groupBoxBacklight.Controls.Add( labelIntensity );
      groupBoxBacklight.Controls.Add( labelDuration );
      groupBoxBacklight.Name = "groupBoxBacklight";
      groupBoxBacklight.TabStop = false;
      // 
      // labelDurationSec
      // 
      resources.ApplyResources( labelDurationSec, "labelDurationSec" );
      labelDurationSec.Name = "labelDurationSec";
      // 
      // numericUpDownBacklightIntensity
      // 
      resources.ApplyResources( numericUpDownBacklightIntensity, "numericUpDownBacklightIntensity" );
      numericUpDownBacklightIntensity.Maximum = new decimal( new int[] { 9, 0, 0, 0 } );
      numericUpDownBacklightIntensity.Name = "numericUpDownBacklightIntensity";
      numericUpDownBacklightIntensity.Value = new decimal( new int[] { 1, 0, 0, 0 } );
      numericUpDownBacklightIntensity.ValueChanged += comboBox_SelectionChangeCommitted;
      numericUpDownBacklightIntensity.KeyPress += IntegerNumberKeyPress;
      // 
      // numericUpDownBacklightDuration
      // 
      resources.ApplyResources( numericUpDownBacklightDuration, "numericUpDownBacklightDuration" );
      numericUpDownBacklightDuration.Maximum = new decimal( new int[] { 99, 0, 0, 0 } );
      numericUpDownBacklightDuration.Minimum = new decimal( new int[] { 1, 0, 0, 0 } );
      numericUpDownBacklightDuration.Name = "numericUpDownBacklightDuration";
      numericUpDownBacklightDuration.Value = new decimal( new int[] { 1, 0, 0, 0 } );
      numericUpDownBacklightDuration.ValueChanged += comboBox_SelectionChangeCommitted;
      numericUpDownBacklightDuration.KeyPress += IntegerNumberKeyPress;
      // 
      // label1
      // 
      resources.ApplyResources( label1, "label1" );
      label1.Name = "label1";
      // 
      // comboBoxBacklightMode
      // 
      resources.ApplyResources( comboBoxBacklightMode, "comboBoxBacklightMode" );
      comboBoxBacklightMode.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBoxBacklightMode.FormattingEnabled = true;
      comboBoxBacklightMode.Items.AddRange( new object[] { resources.GetString( "comboBoxBacklightMode.Items" ), resources.GetString( "comboBoxBacklightMode.Items1" ), resources.GetString( "comboBoxBacklightMode.Items2" ) } );
      comboBoxBacklightMode.Name = "comboBoxBacklightMode";
      comboBoxBacklightMode.SelectionChangeCommitted += comboBox_SelectionChangeCommitted;
      // 
      // labelIntensity
      // 
      resources.ApplyResources( labelIntensity, "labelIntensity" );
      labelIntensity.Name = "labelIntensity";
      // 
      // labelDuration
      // 
      resources.ApplyResources( labelDuration, "labelDuration" );
      labelDuration.Name = "labelDuration";
      // 
      // groupBoxDisplayMode
      // 
      resources.ApplyResources( groupBoxDisplayMode, "groupBoxDisplayMode" );
      groupBoxDisplayMode.Controls.Add( comboBoxDisplayMode );
      groupBoxDisplayMode.Controls.Add( label6 );
      groupBoxDisplayMode.Name = "groupBoxDisplayMode";
      groupBoxDisplayMode.TabStop = false;
      // 
      // comboBoxDisplayMode
      // 
      resources.ApplyResources( comboBoxDisplayMode, "comboBoxDisplayMode" );
      comboBoxDisplayMode.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBoxDisplayMode.FormattingEnabled = true;
      comboBoxDisplayMode.Items.AddRange( new object[] { resources.GetString( "comboBoxDisplayMode.Items" ), resources.GetString( "comboBoxDisplayMode.Items1" ), resources.GetString( "comboBoxDisplayMode.Items2" ) } );
      comboBoxDisplayMode.Name = "comboBoxDisplayMode";
      comboBoxDisplayMode.SelectionChangeCommitted += comboBox_SelectionChangeCommitted;
      // 
      // label6
      // 
      resources.ApplyResources( label6, "label6" );
      label6.Name = "label6";
      // 
      // $this
      // 
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add( groupBoxDisplayMode );
      Controls.Add( groupBoxBacklight );
      Name = "UserControlScaleConfigDisplay";
      groupBoxBacklight.ResumeLayout( false );
      groupBoxBacklight.PerformLayout();
      ( (System.ComponentModel.ISupportInitialize)numericUpDownBacklightIntensity ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)numericUpDownBacklightDuration ).EndInit();
      groupBoxDisplayMode.ResumeLayout( false );
      groupBoxDisplayMode.PerformLayout();
      ResumeLayout( false );
    }

    #endregion

    private GroupBox groupBoxBacklight;
    private ComboBox comboBoxBacklightMode;
    private Label label1;
    private Label labelIntensity;
    private Label labelDuration;
    private GroupBox groupBoxDisplayMode;
    private ComboBox comboBoxDisplayMode;
    private Label label6;
    private Label labelDurationSec;
    private NumericUpDown numericUpDownBacklightIntensity;
    private NumericUpDown numericUpDownBacklightDuration;
  }
}
