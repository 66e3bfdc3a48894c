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
			       Bat2.Module.Model.Enums.Unit.Gram     => WeightUnits.Gram,
			       Bat2.Module.Model.Enums.Unit.Ounce    => WeightUnits.Ounce,
			       _                                     => throw new ArgumentOutOfRangeException(nameof(model)),
		       };
	}
}
