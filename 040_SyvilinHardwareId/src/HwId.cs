/*
 * Reads the machine's DMI system UUID through the iTin library and exposes it as a Guid, caching
 * the first successful read in a static field. A failed query, a missing value or an unparsable
 * string each raise an exception to whoever reads SystemId.
 */
using System;

namespace Syvilin.HardwareId
{
    public static class HwId
    {
        private static Guid id;

        /// <summary>
        /// Guid.Empty marks "not yet read", so a machine whose UUID parses to all zeros is queried
        /// again on every access.
        /// </summary>
        public static Guid SystemId => id == Guid.Empty ? id = GetSystemId() : id;

        /// <summary>
        /// Gets the system GUID Id.
        /// </summary>
        /// <returns>System Guid</returns>
        /// <exception cref="System.InvalidOperationException">
        /// Cannot get system GUID
        /// or
        /// UUID value does not exist
        /// </exception>
        /// <exception cref="System.InvalidCastException"></exception>
        private static Guid GetSystemId()
        {
            var result = iTin.Hardware.Specification.DMI.CreateInstance().Structures.GetProperty(iTin.Hardware.Specification.Dmi.Property.DmiProperty.System.UUID);
            if (!result.Success)
            {
                throw new InvalidOperationException("Cannot get system GUID");
            }

            // A null value yields a null string, which is reported below as a missing UUID.
            var sid = result.Result.Value?.ToString();
            if (sid == null)
            {
                throw new InvalidOperationException(Properties.Resources.UuidNotExist);
            }

            if (Guid.TryParse(sid, out var uuid))
            {
                return uuid;
            }
            else
            {
                throw new InvalidCastException($"{sid} is not a valid GUID.");
            }
        }
    }
}
