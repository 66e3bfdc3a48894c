/*
 * Flock settings: a byte id, a name, gender and growth-curve switches, a byte weight range,
 * initial male and female weights and the chosen curve.
 */
namespace Syvilin.Bat.Drop.Repository.Models.Bat2
{
	public class Flock
	{
		public byte Id { get; set; }
		public string Name { get; set; }
		public bool UseBothGenders { get; set; }
		public bool UseGrowthCurves { get; set; }
		public byte WeightFrom { get; set; }
		public byte WeightTo { get; set; }
		public double InitialWeightMale { get; set; }
		public double InitialWeightFemale { get; set; }
		public Curve SelectedCurve { get; set; }
	}
}
