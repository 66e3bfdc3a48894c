/*
 * Converts hardware module types value by value between the repository enum and the memory-module
 * enum, covering six module kinds. Conversion toward the memory module rejects Unknown with
 * ArgumentOutOfRangeException and any other unlisted value with NotSupportedException, so callers
 * can tell the two cases apart.
 */
using System;

namespace Syvilin.Bat.Drop.Extensions;

public static class HardwareVersionExtensions
{
	/// <summary>
	/// This conversion never returns a default value: it fails for Unknown and for any repository
	/// value other than the six listed.
	/// </summary>
	public static Bat2.Module.Model.Enums.HwVersion MapTo(this Repository.Models.Enums.HardwareVersion model)
	{
		// Unknown sits ahead of the discard so that it gets its own exception type instead of the
		// not-supported message.
		return model switch
		       {
			       Repository.Models.Enums.HardwareVersion.NoModule => Bat2.Module.Model.Enums.HwVersion.NoModule,
			       Repository.Models.Enums.HardwareVersion.Gsm      => Bat2.Module.Model.Enums.HwVersion.Gsm,
			       Repository.Models.Enums.HardwareVersion.Modbus   => Bat2.Module.Model.Enums.HwVersion.Modbus,
			       Repository.Models.Enums.HardwareVersion.MBridge  => Bat2.Module.Model.Enums.HwVersion.MBridge,
			       Repository.Models.Enums.HardwareVersion.DacsLw1  => Bat2.Module.Model.Enums.HwVersion.DacsLw1,
			       Repository.Models.Enums.HardwareVersion.DacsAcs6 => Bat2.Module.Model.Enums.HwVersion.DacsAcs6,
			       Repository.Models.Enums.HardwareVersion.Unknown  => throw new ArgumentOutOfRangeException(nameof(model)),
			       _                                                => throw new NotSupportedException($"This model: {model} is not supported in BAT2 memory module!"),
		       };
	}

	/// <summary>
	/// Any module value outside the six module types throws rather than mapping to Unknown.
	/// </summary>
	public static Repository.Models.Enums.HardwareVersion MapFrom(this Bat2.Module.Model.Enums.HwVersion model)
	{
		return model switch
		       {
			       Bat2.Module.Model.Enums.HwVersion.NoModule => Repository.Models.Enums.HardwareVersion.NoModule,
			       Bat2.Module.Model.Enums.HwVersion.Gsm      => Repository.Models.Enums.HardwareVersion.Gsm,
			       Bat2.Module.Model.Enums.HwVersion.Modbus   => Repository.Models.Enums.HardwareVersion.Modbus,
			       Bat2.Module.Model.Enums.HwVersion.MBridge  => Repository.Models.Enums.HardwareVersion.MBridge,
			       Bat2.Module.Model.Enums.HwVersion.DacsLw1  => Repository.Models.Enums.HardwareVersion.DacsLw1,
			       Bat2.Module.Model.Enums.HwVersion.DacsAcs6 => Repository.Models.Enums.HardwareVersion.DacsAcs6,
			       _                                          => throw new ArgumentOutOfRangeException(nameof(model)),
		       };
	}
}
