/*
 * Sets a program's FEATURE_BROWSER_EMULATION value under HKLM, which picks the IE document mode
 * that program's embedded browser control renders with. The parameterless overload uses the
 * running assembly's file name and IE11 edge mode.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;

namespace InstallUtil
{
    public class WebBrowserSettings
    {
        #region Constants

        private const string BROWSER_EMULATION_SUB_KEY = "Software\\" + "Microsoft\\" + "Internet Explorer\\" + "Main\\" + "FeatureControl\\" + "FEATURE_BROWSER_EMULATION";
        /// <summary>
        /// Each member's number is written as the DWORD registry value, e.g. IE11EdgeMode stores
        /// 11001.
        /// </summary>
        public enum BrowserEmulation
        {
            IE10Default = 10000,
            IE10Standard = 10001,
            IE11Default = 11000,
            IE11EdgeMode = 11001
        }

        #endregion Constants

        #region Public Methods

        public static void SetDocumentModeForWebBrowser(string programName, BrowserEmulation emulationVersion = BrowserEmulation.IE11EdgeMode)
        {
            // Non-administrators get UnauthorizedAccessException and nothing is written.
            if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
            {
                var key = Registry.LocalMachine.CreateSubKey(BROWSER_EMULATION_SUB_KEY);

                var value = key.GetValue(programName);

                // The value is written only when it is absent or differs from the requested mode.
                if (value == null || (int)value != (int)emulationVersion)
                {
                    key.SetValue(programName, emulationVersion, RegistryValueKind.DWord);
                }
            }
            else throw new UnauthorizedAccessException("User must have administrator rights for setting document mode in registry!");
        }

        public static void SetDocumentModeForWebBrowser()
        {
            // Only the file name is used as the value name, e.g. "App.exe", not the full path.
            WebBrowserSettings.SetDocumentModeForWebBrowser(Path.GetFileName(Assembly.GetExecutingAssembly().Location), WebBrowserSettings.BrowserEmulation.IE11EdgeMode);
        }

        #endregion Public Methods
    }
}
