/*
 * Describes a device configuration in the version 1.0.0 layout, reusing current Bat2 types such as
 * Flock, ScaleDetail and Weighing for its parts.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class Configuration100 {
        public Configuration100() {
            Flocks = new List<Flock>();
        }

        public string Name { get; set; }
        public long IdentificationNumber { get; set; }
        public HardwareVersion Type { get; set; }
        public Version FirmwareVersion { get; set; }
        public int SelectedFlockIndex { get; set; }
        public ScaleDetail Scale { get; set; }
        public Weighing Weighing { get; set; }
        /// <summary>
        /// Get-only and filled in the constructor, so callers add items to this list rather than
        /// replacing it.
        /// </summary>
        public ICollection<Flock> Flocks { get; }
    }
}
