/*
 * Stores the updater's ETag and update state as string values under one HKLM subkey. Reads open
 * the key read-only and return null when the key or value is missing. Writes open the key writable
 * and create it when it is absent, and Remove deletes the whole subtree.
 */
using Microsoft.Win32;
using NLog;
using System;
using Syvilin.AutoUpdate.Schema;

namespace Syvilin.AutoUpdate
{
    public class UpdateRegistry : IUpdateRegistry
    {
        private readonly string key;
        private const string eTagKey = "ETag";
        private const string updateStateKey = "State";
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public UpdateRegistry(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// Null when nothing was installed or after Remove, which Installer.Update treats as having
        /// no prior install.
        /// </summary>
        public string Etag => ReadValue(eTagKey);

        public void Remove()
        {
            if (SubKeyExist())
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        public void Update(string etag)
        {
            using (RegistryKey install = GetSubKey())
            {
                install.SetValue(eTagKey, etag, RegistryValueKind.String);
            }
        }

        public void SetUpdateState(UpdateState updateState)
        {
            using (RegistryKey install = GetSubKey())
            {
                install.SetValue(updateStateKey, updateState.ToString(), RegistryValueKind.String);
            }
        }

        public UpdateState GetUpdateState()
        {
            // A missing value, or a name that TryParse cannot match, is reported as None.
            var stateResult = Enum.TryParse<UpdateState>(ReadValue(updateStateKey), out var state);
            logger.Debug($"Registry - parse result: {stateResult}");
            logger.Debug($"Registry - state: {state}");

            if(!stateResult)
            {
                return UpdateState.None;
            }

            return state;
        }

        private bool SubKeyExist()
        {
            using (RegistryKey install = Registry.LocalMachine.OpenSubKey(key))
            {
                return install != null;
            }
        }

        private RegistryKey GetSubKey()
        {
            // Opened writable so that SetValue works, with CreateSubKey covering the first write.
            return Registry.LocalMachine.OpenSubKey(key, writable: true) ?? Registry.LocalMachine.CreateSubKey(key);
        }

        private string ReadValue(string keyName)
        {
            using (RegistryKey install = Registry.LocalMachine.OpenSubKey(key))
            {
                if (install != null)
                {
                    object oValue = install.GetValue(keyName);
                    // A value stored with a non-string kind, such as a DWORD, reads as null.
                    return oValue == null ? null : oValue as string;
                }
            }
            return null;
        }
    }
}
