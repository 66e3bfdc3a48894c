/*
 * Results for one sex on one day: count, average, gain, target, sigma, Cv, a byte uniformity, a
 * histogram and the weight samples, whose list starts empty.
 */
using System.Collections.Generic;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Stat
{
	public int Count { get; set; }
	public double Average { get; set; }
	public double Gain { get; set; }
	public double Target { get; set; }
	public double Sigma { get; set; }
	public float Cv { get; set; }
	public byte Uniformity { get; set; }
	public Histogram Histogram { get; set; }
	public ICollection<WeightRecord> Samples { get; } = new List<WeightRecord>();
}
