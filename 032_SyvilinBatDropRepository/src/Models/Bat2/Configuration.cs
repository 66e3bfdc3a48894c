/*
 * Current Bat2 device settings: identity, hardware type, firmware version, scale and weighing
 * details, a selected flock index and a flock list that starts empty.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Configuration
{
	public string Name { get; set; }
	public string IdentificationNumber { get; set; }
	public HardwareVersion Type { get; set; }
	public Version FirmwareVersion { get; set; }
	public int SelectedFlockIndex { get; set; }
	public ScaleDetail Scale { get; set; }
	public Weighing Weighing { get; set; }
	public ICollection<Flock> Flocks { get; } = new List<Flock>();
}
