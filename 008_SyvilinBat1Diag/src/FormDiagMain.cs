/*
 * Sets up the form and holds the scale-writing steps shared by the button handlers. The
 * constructor fills the delimiter and language lists and ties the sorting radio buttons to
 * demoDataFlagType, which later decides how demo samples are flagged and how each file is
 * configured. Every write goes through WriteToScale: load the device, delete all files and groups,
 * run the given writer, then save. The writers build files with WriteSampleList and
 * WriteConfiguration. Logo upload converts the bitmap before contacting the scale.
 */
using System;
using System.Windows.Forms;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Version = Syvilin.Bat1.Library.Device.Models.Version;
using Syvilin.Bat1.Ui;
using System.Linq;
using System.Collections.Generic;
using Syvilin.Bat1.Ui.Forms;
using Syvilin.Bat1.DemoData;
using Syvilin.Bat1.Diag.Properties;
using Bat1.Config;
using SyvilinUiProperties = Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Diag
{
    public partial class FormDiagMain : Form
    {
        #region Constructor

        public FormDiagMain()
        {
            InitializeComponent();

            // The list is bound rather than filled through Items, so SelectedValue holds a
            // CsvDelimiter member.
            delimiterCombobox.DataSource = Enum.GetValues(typeof(CsvDelimiter));

            cultureComboBox.Items.AddRange(SwLanguageClass.GetLanguageStrings().ToArray());
            cultureComboBox.SelectionChangeCommitted += CultureChanged;
            // Setting SelectedItem raises the designer-wired SelectedIndexChanged, which applies
            // English as the language at startup. SelectionChangeCommitted fires only when the
            // user picks an item.
            cultureComboBox.SelectedItem = SwLanguageClass.GetLanguageString(SwLanguage.English);

            labelVersion.Text = Version.SwVersion.ToString();

            demo = new TestDemoData();

            // Handlers are attached after InitializeComponent has already checked None. That
            // initial check therefore never reaches the handler, and demoDataFlagType keeps its
            // field default until the user picks a button.
            foreach (var radioButtonFlag in groupBoxFlags.Controls.OfType<RadioButton>().ToList())
            {
                radioButtonFlag.CheckedChanged += RadioButtonFlagOnCheckedChanged;
            }
        }

        #endregion

        #region RadioButton flags

        private void RadioButtonFlagOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            var radioButton = sender as RadioButton;
            // Changing the selection raises CheckedChanged on both the old and the new button;
            // only the newly checked one updates the flag.
            if (radioButton == null || !radioButton.Checked)
                return;

            demoDataFlagType = GetFlagFromRadioButton(radioButton);
        }

        private FlagType GetFlagFromRadioButton(RadioButton radioButton)
        {
            // The mapping is by control Name, so renaming a radio button in the designer makes
            // this throw ArgumentOutOfRangeException when that button is selected.
            switch (radioButton.Name)
            {
                case "radioButtonFlagNone":
                    return FlagType.None;
                case "radioButtonFlagLH":
                    return FlagType.LH;
                case "radioButtonFlagLOH":
                    return FlagType.LoH;
                case "radioButtonflagSex":
                    return FlagType.Sex;
                case "radioButtonFlagCategories":
                    return FlagType.Categories;
                case "radioButtonFlagFleshingScore":
                    return FlagType.FleshingScore;
                default:
                    throw new ArgumentOutOfRangeException("radioButton");
            }
        }

        #endregion

        #region Language combobox

        private void CultureComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The displayed text is turned back into a language code before it is set.
            SwLanguageClass.SetLanguage(SwLanguageClass.GetLanguageCode(cultureComboBox.Items[cultureComboBox.SelectedIndex].ToString()));
        }

        private void CultureChanged(object sender, EventArgs eventArgs) { }

        #endregion

        #region Logo

        private void UploadLogo(string fileName)
        {
            byte[] data;
            // Conversion happens before any contact with the scale. A bitmap it rejects shows
            // LogoError, and the scale is not touched.
            if (!Logo.ConvertImage(fileName, out data))
            {
                MessageBox.Show(Resources.LogoError, SyvilinUiProperties.Resources.ERROR);
                return;
            }
            Refresh();
            if (FormScaleWait.WaitTillFinishWork(this, delegate
            {
                try
                {
                    using (var bat1 = new Bat1Wrapper())
                    {
                        firmwareVersion = bat1.FirmwareVersion;
                        return bat1.UploadLogo(data);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }))
            {
                // Only a successful upload enables Again, which re-sends the same file path.
                buttonUploadLogoAgain.Enabled = true;
                return;
            }
            MessageBox.Show(GetTopMostForm(), SyvilinUiProperties.Resources.SCALE_NOT_CONNECTED, SyvilinUiProperties.Resources.ERROR);
        }

        #endregion

        #region DemoData

        private static bool LoadDevice(Bat1Wrapper bat1)
        {
            bool isOn;
            // Returns false when the power state cannot be read or when a running scale refuses to
            // power off. The scale is switched off before its data is loaded.
            if (!bat1.CommunicationLayer.DeviceIsOn(out isOn)) return false;

            if (isOn && !bat1.CommunicationLayer.DevicePowerOff()) return false;

            return bat1.LoadDevice();
        }

        private static bool WriteSampleList(Bat1Wrapper bat1, string fileName, SampleList sampleList, out int fileIndex)
        {
            // File indexes come from FileCreate, and the new file is made current before its
            // samples are allocated.
            fileIndex = bat1.CommunicationLayer.FileCreate();
            bat1.CommunicationLayer.SetFileName(fileIndex, fileName);
            bat1.CommunicationLayer.SetFileNote(fileIndex, string.Empty);
            bat1.CommunicationLayer.SetCurrentFile(fileIndex);

            bat1.CommunicationLayer.FileAllocSamples(fileIndex, sampleList.Count);
            // First rewinds the list so Read walks it from the start. Samples are stored in the
            // order they are read, at indexes 0 to Count-1.
            sampleList.First();
            var sampleIndex = 0;
            while (sampleList.Read())
            {
                bat1.CommunicationLayer.SetSampleTimestamp(fileIndex, sampleIndex, sampleList.Sample.DateTime);
                // Weight is sent as an integer in thousandths, truncated: 1.2345 becomes 1234.5
                // and then 1234.
                var weight = sampleList.Sample.Weight * 1000;
                bat1.CommunicationLayer.SetSampleWeight(fileIndex, sampleIndex, (int)weight);
                bat1.CommunicationLayer.SetSampleFlag(fileIndex, sampleIndex, sampleList.Sample.FlagItem.Tansform());
                sampleIndex++;
            }
            return true;
        }

        private bool WriteDemoData(Bat1Wrapper bat1, string fileName, float averageWeight, int count, Random randomNumber)
        {
            bat1.CommunicationLayer.SetEnableFileParameters(true);
            // Samples start at the current time and center on averageWeight. They are flagged
            // according to the radio-button choice and drawn from the shared random generator.
            var sampleList = demo.CreateHistogramSampleList(DateTime.Now, averageWeight, 28f, count, demoDataFlagType, randomNumber);

            int fileIndex;
            if (!WriteSampleList(bat1, fileName, sampleList, out fileIndex)) return false;

            // Configuration is written after the samples. For categories or fleshing scores on old
            // firmware, the file's samples are already written when CheckVersionSupport throws,
            // and the exception skips SaveDevice.
            WriteConfiguration(bat1, averageWeight, fileIndex);
            return true;
        }

        private void WriteConfiguration(Bat1Wrapper bat1, float averageWeight, int fileIndex)
        {
            var demodataDifference = demo.GetDemodataDifference(averageWeight);
            // These are the defaults used by None, and Sex keeps the sorting default: automatic
            // saving with sorting off.
            var savingMode = SavingMode.Auto;
            var sortingMode = SortingMode.Off;

            switch (demoDataFlagType)
            {
                case FlagType.None:
                    sortingMode = SortingMode.Off;
                    break;

                case FlagType.LH:
                    // The limit is in thousandths, rounded; for example, 1.23 gives 1230.
                    bat1.CommunicationLayer.SetFileLowLimit(fileIndex, (int)Math.Round(averageWeight * 1000, 0));
                    sortingMode = SortingMode.LH;
                    break;

                case FlagType.LoH:
                    // The limits sit at the average minus and plus the demo difference. With an
                    // average of 1.23 and a difference of 0.1, they are 1130 and 1330.
                    bat1.CommunicationLayer.SetFileLowLimit(fileIndex, (int)Math.Round((averageWeight - demodataDifference) * 1000, 0));
                    bat1.CommunicationLayer.SetFileHighLimit(fileIndex, (int)Math.Round((averageWeight + demodataDifference) * 1000, 0));
                    sortingMode = SortingMode.LOH;
                    break;

                case FlagType.Sex:
                    savingMode = SavingMode.ByDataset;
                    break;

                case FlagType.Categories:
                    CheckVersionSupport();
                    savingMode = SavingMode.Auto;
                    sortingMode = SortingMode.Categories;
                    CreateCategories(bat1, fileIndex, averageWeight);
                    break;

                case FlagType.FleshingScore:
                    CheckVersionSupport();
                    savingMode = SavingMode.Auto;
                    sortingMode = SortingMode.FleshingDegree;
                    CreateFleshingScores(bat1, fileIndex);
                    break;

                default:
                    throw new ArgumentOutOfRangeException($"Not supported flag: {demoDataFlagType}");
            }

            // The file's own modes and the scale-wide modes are set to the same values.
            bat1.CommunicationLayer.SetFileSavingMode(fileIndex, savingMode);
            bat1.CommunicationLayer.SetSavingMode(savingMode);
            bat1.CommunicationLayer.SetFileWeightSortingMode(fileIndex, sortingMode);
            bat1.CommunicationLayer.SetWeightSortingMode(sortingMode);
        }

        private void CheckVersionSupport()
        {
            // Each writer sets firmwareVersion before any configuration is written, so here it
            // holds the connected scale's version.
            if (firmwareVersion.Major < 8)
                throw new NotSupportedException($"Connected scale has firmware: {firmwareVersion}, but for requested function you need at least 8.0");
        }

        private void CreateCategories(Bat1Wrapper bat1, int fileIndex, float averageWeight)
        {
            var categories = demo.CreateCategories(averageWeight);
            var categoryIndex = 0;
            foreach (var category in categories)
            {
                // Limits are converted to thousandths by truncation. The first category's limits
                // are computed but ignored by CreateFileCategory.
                CreateFileCategory(bat1, category.Name, categoryIndex, fileIndex, (int)(category.LowLimit * 1000), (int)(category.HighLimit * 1000));
                categoryIndex++;
            }
        }

        private static void CreateFileCategory(Bat1Wrapper bat1, string name, int categoryIndex, int fileIndex, int lowLimit, int highLimit) 
        {
            bat1.CommunicationLayer.SetFileCategoryName(fileIndex, categoryIndex, name);

            // First category doesn't have any limits. Other categories needs limits to be set
            if (categoryIndex == 0) return;
            bat1.CommunicationLayer.SetFileCategoryLowLimit(fileIndex, categoryIndex, lowLimit);
            bat1.CommunicationLayer.SetFileCategoryHighLimit(fileIndex, categoryIndex, highLimit);
        }

        private static void CreateFleshingScores(Bat1Wrapper bat1, int fileIndex)
        {
            // Score names are stored at the same positions they have in
            // TestDemoData.FleshingScores.
            for (int i = 0; i < TestDemoData.FleshingScores.Length; i++)
            {
                bat1.CommunicationLayer.SetFileFleshingScoreName(fileIndex, i, TestDemoData.FleshingScores[i]);
            }
        }

        private static bool WriteToScale(Bat1Wrapper bat1, Func<bool> writeData)
        {
            // Powering off and loading happen first. The writer then runs on a scale emptied of
            // all files and groups, so any data already on the scale is lost.
            if (!LoadDevice(bat1)) return false;

            bat1.CommunicationLayer.FilesDeleteAll();
            bat1.CommunicationLayer.GroupsDeleteAll();

            // SaveDevice runs only after the writer succeeds; when the writer returns false,
            // saving is skipped.
            if (!writeData.Invoke()) return false;

            return bat1.SaveDevice();
        }
        #endregion
    }
}
