/*
 * Groups the scale's units, mode and backlight enums with its Modbus and GSM sub-settings;
 * Configuration.Scale holds it.
 */
using Bat2.Module.Model.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class ScaleDetail
{
	public Unit Units { get; set; }
	public AutoMode AutoMode { get; set; }
	public JumpMode JumpMode { get; set; }
	public Backlight Backlight { get; set; }
	public Modbus Modbus { get; set; }
	public Gsm Gsm { get; set; }
}
