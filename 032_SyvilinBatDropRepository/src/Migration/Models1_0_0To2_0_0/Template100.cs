/*
 * Holds a version 1.0.0 template: creation and update times, a Configuration100, and the chosen
 * firmware and type.
 */
using System;
using Bat2.Module.Model.Enums;

namespace Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0 {
    public class Template100 {
        public DateTimeOffset CreatedTimeStamp { get; set; }
        public DateTimeOffset UpdatedTimeStamp { get; set; }
        public Configuration100 Configuration { get; set; }
        public ConfigVersion SelectedFirmware { get; set; }
        public string SelectedType { get; set; }
    }
}
