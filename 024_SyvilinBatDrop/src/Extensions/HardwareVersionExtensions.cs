using System;

namespace Syvilin.Bat.Drop.Extensions;

/// <summary>
/// Translates hardware generations between the stored repository enum and the memory module enum,
/// value for value by name.
/// </summary>
public static class HardwareVersionExtensions
{
	/// <summary>
	/// Unknown has no module counterpart and throws ArgumentOutOfRangeException; any other value
	/// the switch does not list throws NotSupportedException.
	/// </summary>
	public static Bat2.Module.Model.Enums.HwVersion MapTo(this Repository.Models.Enums.HardwareVersion model)
	{
		return model switch
		       {
			       Repository.Models.Enums.HardwareVersion.Classic  => Bat2.Module.Model.Enums.HwVersion.Classic,
			       Repository.Models.Enums.HardwareVersion.Classic2 => Bat2.Module.Model.Enums.HwVersion.Classic2,
			       Repository.Models.Enums.HardwareVersion.Modular  => Bat2.Module.Model.Enums.HwVersion.Modular,
			       Repository.Models.Enums.HardwareVersion.Level    => Bat2.Module.Model.Enums.HwVersion.Level,
			       Repository.Models.Enums.HardwareVersion.Sense    => Bat2.Module.Model.Enums.HwVersion.Sense,
			       Repository.Models.Enums.HardwareVersion.Mobile   => Bat2.Module.Model.Enums.HwVersion.Mobile,
			       Repository.Models.Enums.HardwareVersion.Unknown  => throw new ArgumentOutOfRangeException(nameof(model)),
			       _                                                => throw new NotSupportedException($"This model: {model} is not supported in BAT2 memory module!"),
		       };
	}

	/// <summary>
	/// Any module value outside the six named generations throws rather than mapping to Unknown.
	/// </summary>
	public static Repository.Models.Enums.HardwareVersion MapFrom(this Bat2.Module.Model.Enums.HwVersion model)
	{
		return model switch
		       {
			       Bat2.Module.Model.Enums.HwVersion.Classic  => Repository.Models.Enums.HardwareVersion.Classic,
			       Bat2.Module.Model.Enums.HwVersion.Classic2 => Repository.Models.Enums.HardwareVersion.Classic2,
			       Bat2.Module.Model.Enums.HwVersion.Modular  => Repository.Models.Enums.HardwareVersion.Modular,
			       Bat2.Module.Model.Enums.HwVersion.Level    => Repository.Models.Enums.HardwareVersion.Level,
			       Bat2.Module.Model.Enums.HwVersion.Sense    => Repository.Models.Enums.HardwareVersion.Sense,
			       Bat2.Module.Model.Enums.HwVersion.Mobile   => Repository.Models.Enums.HardwareVersion.Mobile,
			       _                                          => throw new ArgumentOutOfRangeException(nameof(model)),
		       };
	}
}
