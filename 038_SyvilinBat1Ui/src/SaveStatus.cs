/*
 * A global flag tracks unsaved weighings: Check returns true at once when nothing is pending,
 * otherwise asks a Yes/No question naming ScaleName and returns true only when the user answers
 * Yes.
 */
using System.Windows.Forms;
using Syvilin.Bat1.Ui.Properties;

namespace Syvilin.Bat1.Ui
{
    public static class SaveStatus
    {
        public static bool Saved = true;

        public static string ScaleName = "";

        public static bool Check(string windowTitle)
        {
            if (SaveStatus.Saved)
            {
                return true;
            }

            if (MessageBox.Show(string.Format(Resources.WEIGHINGS_NOT_SAVED, ScaleName), windowTitle, MessageBoxButtons.YesNo) != System.Windows.Forms.DialogResult.Yes)
            {
                return false;
            }

            return true;
        }
    }
}
