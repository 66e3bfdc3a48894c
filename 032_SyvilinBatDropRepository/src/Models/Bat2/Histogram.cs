/*
 * A histogram given as a center value, a step width and a list of ushort slot values.
 */
using System.Collections.Generic;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Histogram
{
	public double Center { get; set; }
	public double Step { get; set; }
	public ICollection<ushort> Slots { get; } = new List<ushort>();
}
