/*
 * Defines sample flags for weight limits, sex, sixteen-value fleshing-score and category ranges,
 * and grouping modes.
 */
namespace Syvilin.Bat1.Library.Device.Models.Flag
{
  public enum Flag
  {
    None = 0,

    Light,
    Ok,
    Heavy,

    Male,
    Female,

    FleshingScore1 = 64,
    FleshingScoreLast = FleshingScore1 + 0xf,
    Category1 = 128,
    CategoryLast = Category1 + 0xf,

    /// <summary>
    /// Counting resumes after CategoryLast, so GroupSex is 144.
    /// </summary>
    GroupSex,
    GroupLimit,
    GroupCategorization,
    GroupFleshingScore,
    GroupAll,
  }
}
