/*
 * A named curve of CurvePoint entries plus an editable flag; Flock.SelectedCurve holds one.
 */
using System.Collections.Generic;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2
{
	public class Curve
	{
		public string Name { get; set; }
		public bool IsEditable { get; set; }
		public ICollection<CurvePoint> Points { get; } = new List<CurvePoint>();
	}
}
