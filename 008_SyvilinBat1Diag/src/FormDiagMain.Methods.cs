/*
 * Builds the demo data sets that are written to the scale and runs them with shared error
 * handling. Each writer opens a Bat1Wrapper, stores its firmware version, and hands WriteToScale a
 * delegate that creates files on the emptied scale. WriteDemoDataToScale runs one writer under the
 * wait form and turns a failure into a message box.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Syvilin.Bat1.Diag.Properties;
using Syvilin.Bat1.Library;
using Syvilin.Bat1.Library.Device;
using Syvilin.Bat1.Library.Device.Models;
using Version = Syvilin.Bat1.Library.Device.Models.Version;

namespace Syvilin.Bat1.Diag
{
    partial class FormDiagMain
    {
        #region Private methods

        private void WriteDemoDataToScale(Func<bool> action)
        {
            var errorMessage = Ui.Properties.Resources.SCALE_NOT_CONNECTED;

            if (Ui.Forms.FormScaleWait.WaitTillFinishWork(this, delegate
            {
                try
                {
                    if (action.Invoke()) return true;

                    // failAttempt only grows here, so from the third failed write onward, counted
                    // across clicks, the message adds advice to format the file system.
                    failAttempt++;
                    if (failAttempt >= FailAttemptsToGiveAdvice)
                    {
                        errorMessage =
                            Ui.Properties.Resources.SCALE_NOT_CONNECTED +
                            "\nIf you are really sure that the scale is connected, you can try to format file system and repeat the operation.";
                    }

                    return false;
                }
                catch (NotSupportedException ex)
                {
                    // NotSupportedException comes from CheckVersionSupport when categories or
                    // fleshing scores are requested on firmware below 8; its text names the
                    // version it found.
                    errorMessage = ex.Message;
                    return false;
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            }))
            {
                return;
            }
            MessageBox.Show(GetTopMostForm(), errorMessage, Ui.Properties.Resources.ERROR);
        }

        private bool WriteManyFiles()
        {
            Bat1Wrapper bat1 = null;
            try
            {
                bat1 = new Bat1Wrapper();
                firmwareVersion = bat1.FirmwareVersion;

                return WriteToScale(bat1, delegate
                {
                    // Files are named HOUSE 001 to HOUSE 045, each holding 233 samples around
                    // 1.23.
                    for (int fileIndex = 1; fileIndex <= MaximumFileCount; fileIndex++)
                    {
                        if (!WriteDemoData(bat1, "HOUSE " + fileIndex.ToString("000", CultureInfo.InvariantCulture), 1.23f, 233, randomNumber)) return false;
                    }

                    // Creates ten groups, GROUP 00 to GROUP 09. Group 0 gets every file index from
                    // 0 to 44; group g gets only indexes divisible by g. For example, group 3 gets
                    // 0, 3, ..., 42, which is fifteen files.
                    for (int groupIndex = 0; groupIndex < 10; groupIndex++)
                    {
                        var index = bat1.CommunicationLayer.GroupCreate();
                        bat1.CommunicationLayer.SetGroupName(index, "GROUP " + groupIndex.ToString("00", CultureInfo.InvariantCulture));
                        bat1.CommunicationLayer.SetGroupNote(index, "NOTE");
                        bat1.CommunicationLayer.GroupClearFiles(index);
                        for (int fileIndex = 0; fileIndex < MaximumFileCount; fileIndex++)
                        {
                            // The groupIndex != 0 test comes first, so group 0 never evaluates a
                            // modulo by zero.
                            if (groupIndex != 0 && fileIndex % groupIndex != 0) continue;
                            bat1.CommunicationLayer.AddGroupFile(index, fileIndex);
                        }
                    }
                    return true;
                });
            }
            finally
            {
                bat1?.Dispose();
            }
        }

        private bool WriteOneBigFile()
        {
            Bat1Wrapper bat1 = null;
            try
            {
                bat1 = new Bat1Wrapper();
                firmwareVersion = bat1.FirmwareVersion;
                // Writes one file of 11000 samples.
                return WriteToScale(bat1, () => WriteDemoData(bat1, "HOUSE 1", 1.23f, 11000, randomNumber));
            }
            finally
            {
                bat1?.Dispose();
            }
        }

        private bool WriteDemoData(int count)
        {
            Bat1Wrapper bat1 = null;
            try
            {
                bat1 = new Bat1Wrapper();
                firmwareVersion = bat1.FirmwareVersion;
                // Writes three files with different average weights. The && operator stops at the
                // first file that fails, so the later files are not written and the device is not
                // saved.
                return WriteToScale(bat1, () => WriteDemoData(bat1, "HOUSE 1", 1.23f, count, randomNumber) &&
                WriteDemoData(bat1, "HOUSE 2", 1.42f, count, randomNumber) &&
                WriteDemoData(bat1, "HOUSE 3", 1.26f, count, randomNumber));
            }
            finally
            {
                bat1?.Dispose();
            }
        }
        #endregion
    }
}
