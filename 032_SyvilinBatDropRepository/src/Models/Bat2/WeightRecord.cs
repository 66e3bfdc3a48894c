/*
 * One sample: a plain DateTime, with no offset, and its weight.
 */
using System;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class WeightRecord
{
	public DateTime DateTime { get; set; }
	public double Weight { get; set; }
}
