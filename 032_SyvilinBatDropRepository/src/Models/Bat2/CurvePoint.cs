/*
 * One curve point: a day number with separate female and male weights.
 */
namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class CurvePoint
{
	public ushort Day { get; set; }
	public double FemaleWeight { get; set; }
	public double MaleWeight { get; set; }
}
