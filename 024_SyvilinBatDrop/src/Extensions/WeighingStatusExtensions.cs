/*
 * Turns the device's running and waiting-for-start flags into a weighing status.
 */
using System;

namespace Syvilin.Bat.Drop.Extensions;

public static class WeighingStatusExtensions
{
	public static Repository.Models.Enums.WeighingStatus MapTo(this Bat2.Module.Model.WeighingStart model)
	{
		if (model is null)
			throw new ArgumentNullException(nameof(model));

		// Only the value 1 counts as set; any other number, such as 2, is read as not set.
		var running = model.Running == 1;
		var waitingForStart = model.WaitingForStart == 1;

		// Both flags set at once is contradictory, so that case throws.
		return (running, waitingForStart) switch
		       {
			       (false, true)  => Repository.Models.Enums.WeighingStatus.Waiting,
			       (true, false)  => Repository.Models.Enums.WeighingStatus.Weighing,
			       (false, false) => Repository.Models.Enums.WeighingStatus.Finished,
			       _              => throw new ArgumentOutOfRangeException(nameof(model), "Unsupported variation of weighing status."),
		       };
	}
}
