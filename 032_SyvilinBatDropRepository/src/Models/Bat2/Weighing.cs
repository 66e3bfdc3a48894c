/*
 * Bat2 weighing settings as compact numbers: byte margins above and below for each sex, byte
 * histogram and uniformity ranges, two ushort days, a float correction, a filter byte and a
 * stabilization range and time.
 */
namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Weighing
{
	public byte MarginAboveFemale { get; set; }
	public byte MarginBelowFemale { get; set; }
	public byte MarginAboveMale { get; set; }
	public byte MarginBelowMale { get; set; }
	public byte HistogramRange { get; set; }
	public byte UniformityRange { get; set; }
	public ushort Day1 { get; set; }
	public ushort Day2 { get; set; }
	public float CorrectionValue { get; set; }
	public byte Filter { get; set; }
	public float StabilizationRange { get; set; }
	public byte StabilizationTime { get; set; }
}
