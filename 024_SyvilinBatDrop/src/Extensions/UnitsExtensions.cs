using System;
using Syvilin.Bat.Common.Units;

namespace Syvilin.Bat.Drop.Extensions;

/// <summary>
/// Only grams and ounces are mapped; any other module unit throws ArgumentOutOfRangeException.
/// </summary>
public static class UnitsExtensions
{
	public static WeightUnits MapTo(this Bat2.Module.Model.Enums.Unit model)
	{
		return model switch
		       {
			       Bat2.Module.Model.Enums.Unit.Kg       => WeightUnits.Gram,
			       Bat2.Module.Model.Enums.Unit.Lb       => WeightUnits.Ounce,
			       _                                     => throw new ArgumentOutOfRangeException(nameof(model)),
		       };
	}

	/// <summary>
	/// The unit's short name in the program's language: kg for metric, lb for imperial.
	/// </summary>
	public static string GetLocalizableName(this Bat2.Module.Model.Enums.Unit model) =>
		model == Bat2.Module.Model.Enums.Unit.Lb ? Properties.Resources.Lb : Properties.Resources.Kg;
}
