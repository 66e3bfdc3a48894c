/*
 * Handles the form's buttons: each click picks a file where one is needed, then runs the scale
 * work through FormScaleWait.WaitTillFinishWork and shows an error box when that call does not
 * return true. The scale work opens its own Bat1Wrapper, stores the wrapper's FirmwareVersion in
 * firmwareVersion for later version checks, and disposes the wrapper when it is done. The error
 * text sits in a local that the work delegate may overwrite, so the message shown after the wait
 * names the cause the delegate found.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Enums;
using Bat1;
using Syvilin.Bat1.Ui;
using System.Linq;
using Syvilin.Bat1.DemoData;
using Syvilin.Bat1.Ui.Forms;
using Syvilin.Bat1.Diag.Properties;
using Exception = System.Exception;
using Version = Syvilin.Bat1.Library.Device.Models.Version;
using SyvilinUiProperties = Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Diag
{
    partial class FormDiagMain
    {
        #region Events

        private void ButtonUploadLogo_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog() != DialogResult.OK) return;
            UploadLogo(openFileDialog.FileName);
        }

        private void ButtonUploadLogoAgain_Click(object sender, EventArgs e)
        {
            // Again reuses the path left in openFileDialog by the last upload. The Again button is
            // only enabled after UploadLogo succeeds, and this check covers a file that was moved
            // or deleted since then.
            if (!System.IO.File.Exists(openFileDialog.FileName))
            {
                MessageBox.Show(Resources.NoSelectedFile);
                return;
            }
            UploadLogo(openFileDialog.FileName);
        }

        private void ButtonWriteDiagnostics_Click(object sender, EventArgs e)
        {
            string fileName;
            if (!GetFileNameFromDialog(out fileName, $@"*.{FileExtension.HARDCOPY}|*.{FileExtension.HARDCOPY}")) return;

            // Repaints the form after the file dialog closes and before the wait starts.
            Refresh();
            var errorMessage = SyvilinUiProperties.Resources.SCALE_NOT_CONNECTED;

            if (FormScaleWait.WaitTillFinishWork(this, delegate
            {
                try
                {
                    using (var bat1 = new Bat1Wrapper())
                    {
                        firmwareVersion = bat1.FirmwareVersion;
                        return bat1.WriteEeprom(fileName);
                    }
                }
                catch
                {
                    // Any exception, including one thrown while opening the wrapper, is reported
                    // as a missing driver rather than a missing scale.
                    errorMessage = SyvilinUiProperties.Resources.DRIVER_NOT_INSTALLED;
                    return false;
                }
            }))
            {
                return;
            }

            MessageBox.Show(GetTopMostForm(), errorMessage, SyvilinUiProperties.Resources.ERROR);
        }

        private void ButtonWriteDemoData_Click(object sender, EventArgs e)
        {
            // Writes 300 samples to each of the three demo files; the large variant writes 4500.
            WriteDemoDataToScale(()=>WriteDemoData(300));
        }

        private void ButtonWriteLargeDemoData_Click(object sender, EventArgs e)
        {
            WriteDemoDataToScale(()=>WriteDemoData(4500));
        }

        private void ButtonManyFiles_Click(object sender, EventArgs e)
        {
            WriteDemoDataToScale(WriteManyFiles);
        }

        private void ButtonOneBigFile_Click(object sender, EventArgs e)
        {
            WriteDemoDataToScale(WriteOneBigFile);
        }

        private void ButtonLoadCsvAndWriteToScale_Click(object sender, EventArgs e)
        {
            string fileName;
            if (!GetFileNameFromDialog(out fileName, @"*.csv|*.csv")) return;

            Refresh();
            // SelectedValue's text round-trips through Enum.Parse back to the chosen CsvDelimiter
            // member.
            var delimiter = (CsvDelimiter)Enum.Parse(typeof(CsvDelimiter), delimiterCombobox.SelectedValue.ToString());

            CsvParser parser;
            try
            {
                parser = new CsvParser(fileName, delimiter);
            }
            catch (Exception ex)
            {
                // Parse errors are shown with the exception text, and nothing is sent to the
                // scale.
                MessageBox.Show(GetTopMostForm(), SyvilinUiProperties.Resources.CANT_PARSE_CSV + "\n" + ex.Message, SyvilinUiProperties.Resources.ERROR);
                return;
            }

            if (FormScaleWait.WaitTillFinishWork(this, () => WriteDataFromLoadedFile(parser.Files))) return;
            MessageBox.Show(GetTopMostForm(), SyvilinUiProperties.Resources.SCALE_NOT_CONNECTED, SyvilinUiProperties.Resources.ERROR);
        }

        /// <summary>
        /// Returns false and leaves fileName empty when the dialog is cancelled; the dialog is
        /// disposed either way.
        /// </summary>
        private bool GetFileNameFromDialog(out string fileName, string filter)
        {
            OpenFileDialog fd = null;
            fileName = string.Empty;
            try
            {
                fd = new OpenFileDialog { Filter = filter, FileName = string.Empty };
                if (fd.ShowDialog() != DialogResult.OK) return false;
                fileName = fd.FileName;
                return true;
            }
            finally
            {
                fd?.Dispose();
            }
        }

        private bool WriteDataFromLoadedFile(Dictionary<string, SampleList> files)
        {
            Bat1Wrapper bat1 = null;
            try
            {
                bat1 = new Bat1Wrapper();
                firmwareVersion = bat1.FirmwareVersion;
                // All stops at the first file that fails to write, so WriteToScale then skips
                // SaveDevice. Each dictionary key becomes a file name on the scale.
                return WriteToScale(bat1, () => files.All(file =>
                {
                    int fileIndex;
                    return WriteSampleList(bat1, file.Key, file.Value, out fileIndex);
                }));
            }
            catch (Exception)
            {
                // Any exception becomes false, which the caller reports as not connected; the
                // finally block still disposes the wrapper.
                return false;
            }
            finally
            {
                bat1?.Dispose();
            }
        }

        private static IWin32Window GetTopMostForm()
        {
            // A new top-most form serves as the owner, so the message box appears above other
            // windows.
            return new Form { TopMost = true };
        }

        private void ButtonFormatFileSystem_Click(object sender, EventArgs e)
        {
            var errorMessage = SyvilinUiProperties.Resources.SCALE_NOT_CONNECTED;
            if (FormScaleWait.WaitTillFinishWork(this, delegate
            {
                Bat1Wrapper bat1 = null;
                try
                {
                    bat1 = new Bat1Wrapper();
                    firmwareVersion = bat1.FirmwareVersion;

                    // Formatting is only available on a BatDevice communication layer. Any other
                    // layer type gets the same failure text as a format that fails.
                    var bat = bat1.CommunicationLayer as BatDevice;
                    if (bat == null || !bat.FormatFilesystem())
                    {
                        errorMessage = "Operation failed. Cannot format file system.";
                        return false;
                    }

                    return true;
                }
                catch
                {
                    // Exceptions keep the default not-connected text.
                    return false;
                }
                finally
                {
                    bat1?.Dispose();
                }
            }))
            {
                return;
            }

            MessageBox.Show(GetTopMostForm(), errorMessage, SyvilinUiProperties.Resources.ERROR);
        }

        #endregion
    }
}
