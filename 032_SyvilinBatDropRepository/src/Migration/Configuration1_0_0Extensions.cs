/*
 * Converts a version 1.0.0 configuration into the current Bat2 configuration, copying each setting
 * across and turning the identification number into its string form.
 */
using System;
using Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0;


namespace Syvilin.Bat.Drop.Repository.Migration
{
	static internal class Configuration1_0_0Extensions
	{
		public static Models.Bat2.Configuration MapTo(this Configuration100 model)
		{
			if (model == null) return null;

			var resultObject = new Models.Bat2.Configuration
			{
				Name = model.Name,
				IdentificationNumber = model.IdentificationNumber.ToString(),
				Type = model.Type,
				FirmwareVersion = model.FirmwareVersion,
				SelectedFlockIndex = model.SelectedFlockIndex,
				Scale = model.Scale,
				Weighing = model.Weighing
			};

			// Flocks on the target is get-only and starts empty, so flocks are added one by one; a
			// null source collection throws here.
			foreach (var flock in model.Flocks)
			{
				resultObject.Flocks.Add(flock);
			}

			return resultObject;
		}
	}
}
