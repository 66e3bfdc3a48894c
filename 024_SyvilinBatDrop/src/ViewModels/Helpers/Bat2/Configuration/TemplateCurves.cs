/*
 * Builds a fixed set of weight-by-day curves that callers can offer as templates. GetTemplates is
 * the only public entry point. It calls two private builders, and each one creates a
 * TemplateCurveViewModel, attaches one ProductCurveViewModel to its Products, and appends
 * CurveViewModel objects to that product's Birds. Each curve's Points is filled with
 * CurvePointViewModel rows of day and weights. No state is kept between calls, so there is no call
 * order to respect and every call rebuilds the whole tree from the same literal values.
 */
using System.Collections.Generic;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;

/// <summary>
/// Has no fields, so nothing persists between calls and each call starts from nothing.
/// </summary>
public static class TemplateCurves
{
  /// <summary>
  /// Returns exactly two templates, in the order the builders are listed: the four-curve template
  /// first, then the two-curve one. Each call yields new objects, so editing one result does not
  /// change what a later call returns.
  /// </summary>
  public static IEnumerable<TemplateCurveViewModel> GetTemplates()
  {
    // The collection expression targets IEnumerable, so the compiler chooses the concrete
    // collection type; callers should treat the result only as a sequence to enumerate.
    return
    [
      GetAviagenCurves(),
      GetCobbCurves()
    ];
  }

  /// <summary>
  /// Builds the template with one product holding four curves, two with a single weight column and
  /// two with both columns filled. Curves are appended in a fixed order, and that is the order they
  /// have in the product's Birds.
  /// </summary>
  private static TemplateCurveViewModel GetAviagenCurves()
  {
    // Company is set in the initializer, while Products is only appended to, so that collection
    // must already exist once the object is constructed.
    var item = new TemplateCurveViewModel
    {
      Company = "Aviagen"
    };

    // The same local is used for all four Birds.Add calls below, so every curve of this template
    // ends up under this one product whatever its own Name says.
    var ross308 = new ProductCurveViewModel
    {
      Product = "Ross"
    };
    // The product is attached before any curve exists; its curves are appended afterwards through
    // this local variable.
    item.Products.Add(ross308);

    // Every curve in this file passes false to the CurveViewModel constructor; a curve added here
    // would match the others by doing the same.
    var ross308Broiler = new CurveViewModel(false)
    {
      Name = "Ross 308 Broiler"
    };
    // Single-column curve: every point sets MaleWeight to 0, so only FemaleWeight carries values.
    // Days run 0 to 13 one by one, then mostly in steps of four, then one by one again from 67 to
    // 70, giving 30 points. Example: from day 0 to day 1 the value rises from 42 to 57, a gain of
    // 15.
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 0, FemaleWeight = 42, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 1, FemaleWeight = 57, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 2, FemaleWeight = 73, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 3, FemaleWeight = 91, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 4, FemaleWeight = 111, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 5, FemaleWeight = 134, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 6, FemaleWeight = 160, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 189, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 8, FemaleWeight = 220, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 9, FemaleWeight = 256, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 10, FemaleWeight = 294, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 11, FemaleWeight = 336, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 12, FemaleWeight = 381, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 13, FemaleWeight = 429, MaleWeight = 0 });
    // First wider gap: day 13 to day 17 goes from 429 to 655, a gain of 226 over four days. Every
    // row in this file is listed in ascending Day order.
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 17, FemaleWeight = 655, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 21, FemaleWeight = 929, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 25, FemaleWeight = 1244, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 29, FemaleWeight = 1590, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 33, FemaleWeight = 1956, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 37, FemaleWeight = 2334, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 41, FemaleWeight = 2715, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 45, FemaleWeight = 3091, MaleWeight = 0 });
    // Gaps in this stretch vary: 45 to 50 and 62 to 67 are five days, and the others are four.
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 50, FemaleWeight = 3547, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 54, FemaleWeight = 3894, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 58, FemaleWeight = 4222, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 62, FemaleWeight = 4526, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 67, FemaleWeight = 4868, MaleWeight = 0 });
    // From day 67 the rows are daily again, ending at day 70 with 5051, the largest value of this
    // curve.
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 68, FemaleWeight = 4931, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 69, FemaleWeight = 4992, MaleWeight = 0 });
    ross308Broiler.Points.Add(new CurvePointViewModel { Day = 70, FemaleWeight = 5051, MaleWeight = 0 });
    // The finished curve is appended to the product's Birds only after all its points are in
    // place.
    ross308.Birds.Add(ross308Broiler);

    // Two-column curve: both FemaleWeight and MaleWeight are filled. At day 0 both are 40, and
    // from day 7 on the male value is always the larger.
    var ross308Ps = new CurveViewModel(false)
    {
      Name = "Ross 308 PS"
    };
    // Day grid: day 0, weekly up to 98, every 14 days up to 168, then every 28 days up to 448,
    // giving 1 + 14 + 5 + 10 = 30 points.
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 0, FemaleWeight = 40, MaleWeight = 40 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 115, MaleWeight = 150 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 14, FemaleWeight = 215, MaleWeight = 320 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 21, FemaleWeight = 335, MaleWeight = 525 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 28, FemaleWeight = 450, MaleWeight = 755 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 35, FemaleWeight = 560, MaleWeight = 945 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 42, FemaleWeight = 660, MaleWeight = 1130 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 49, FemaleWeight = 760, MaleWeight = 1280 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 56, FemaleWeight = 860, MaleWeight = 1420 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 63, FemaleWeight = 960, MaleWeight = 1545 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 70, FemaleWeight = 1060, MaleWeight = 1670 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 77, FemaleWeight = 1160, MaleWeight = 1795 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 84, FemaleWeight = 1260, MaleWeight = 1920 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 91, FemaleWeight = 1360, MaleWeight = 2045 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 98, FemaleWeight = 1460, MaleWeight = 2170 });
    // The step widens here from 7 to 14 days (98 to 112). Female goes from 1460 to 1670 (+210) and
    // male from 2170 to 2420 (+250).
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 112, FemaleWeight = 1670, MaleWeight = 2420 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 126, FemaleWeight = 1915, MaleWeight = 2715 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 140, FemaleWeight = 2195, MaleWeight = 3035 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 154, FemaleWeight = 2500, MaleWeight = 3355 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 168, FemaleWeight = 2820, MaleWeight = 3675 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 196, FemaleWeight = 3340, MaleWeight = 4090 });
    // From day 224 each 28-day step adds a steady 80 to the female column (3490 up to 4130) and
    // 120 to the male column (4210 up to 5170).
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 224, FemaleWeight = 3490, MaleWeight = 4210 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 252, FemaleWeight = 3570, MaleWeight = 4330 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 280, FemaleWeight = 3650, MaleWeight = 4450 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 308, FemaleWeight = 3730, MaleWeight = 4570 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 336, FemaleWeight = 3810, MaleWeight = 4690 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 364, FemaleWeight = 3890, MaleWeight = 4810 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 392, FemaleWeight = 3970, MaleWeight = 4930 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 420, FemaleWeight = 4050, MaleWeight = 5050 });
    ross308Ps.Points.Add(new CurvePointViewModel { Day = 448, FemaleWeight = 4130, MaleWeight = 5170 });
    // Second curve of the same product; Birds now holds two entries.
    ross308.Birds.Add(ross308Ps);

    // Same layout as the first single-column curve, with MaleWeight 0 throughout, but a different
    // day grid and slightly lower values.
    var ross708Broiler = new CurveViewModel(false)
    {
      Name = "Ross 708 Broiler"
    };
    // Days 0 to 10 daily, then 13, every four days from 17 to 45, then 50, 54, 58, 62, and daily
    // from 65 to 70, again 30 points. At day 70 the value is 4907, against 5051 in the first
    // curve; from day 0 to day 1 it rises from 42 to 56, a gain of 14.
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 0, FemaleWeight = 42, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 1, FemaleWeight = 56, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 2, FemaleWeight = 71, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 3, FemaleWeight = 88, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 4, FemaleWeight = 107, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 5, FemaleWeight = 129, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 6, FemaleWeight = 153, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 180, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 8, FemaleWeight = 210, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 9, FemaleWeight = 243, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 10, FemaleWeight = 279, MaleWeight = 0 });
    // The gap here is three days, 10 to 13, with the value going from 279 to 406 (+127).
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 13, FemaleWeight = 406, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 17, FemaleWeight = 618, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 21, FemaleWeight = 876, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 25, FemaleWeight = 1174, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 29, FemaleWeight = 1503, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 33, FemaleWeight = 1854, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 37, FemaleWeight = 2218, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 41, FemaleWeight = 2586, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 45, FemaleWeight = 2953, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 50, FemaleWeight = 3401, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 54, FemaleWeight = 3745, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 58, FemaleWeight = 4071, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 62, FemaleWeight = 4376, MaleWeight = 0 });
    // Daily rows resume at day 65, three days after 62, and run to day 70.
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 65, FemaleWeight = 4588, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 66, FemaleWeight = 4655, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 67, FemaleWeight = 4721, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 68, FemaleWeight = 4785, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 69, FemaleWeight = 4847, MaleWeight = 0 });
    ross708Broiler.Points.Add(new CurvePointViewModel { Day = 70, FemaleWeight = 4907, MaleWeight = 0 });
    // Appended to the same product as the two curves above, through the product local declared at
    // the top of this builder.
    ross308.Birds.Add(ross708Broiler);

    // Two-column curve on the same 30-point day grid as the earlier two-column curve.
    var ross708Ps = new CurveViewModel(false)
    {
      Name = "Ross 708 PS"
    };
    // The MaleWeight column here matches the earlier two-column curve row for row (40, 150, 320
    // and so on up to 5170); only FemaleWeight differs, for example 110 here against 115 at day 7.
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 0, FemaleWeight = 40, MaleWeight = 40 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 110, MaleWeight = 150 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 14, FemaleWeight = 215, MaleWeight = 320 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 21, FemaleWeight = 310, MaleWeight = 525 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 28, FemaleWeight = 400, MaleWeight = 755 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 35, FemaleWeight = 490, MaleWeight = 945 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 42, FemaleWeight = 580, MaleWeight = 1130 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 49, FemaleWeight = 670, MaleWeight = 1280 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 56, FemaleWeight = 760, MaleWeight = 1420 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 63, FemaleWeight = 850, MaleWeight = 1545 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 70, FemaleWeight = 940, MaleWeight = 1670 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 77, FemaleWeight = 1030, MaleWeight = 1795 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 84, FemaleWeight = 1120, MaleWeight = 1920 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 91, FemaleWeight = 1210, MaleWeight = 2045 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 98, FemaleWeight = 1300, MaleWeight = 2170 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 112, FemaleWeight = 1480, MaleWeight = 2420 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 126, FemaleWeight = 1700, MaleWeight = 2715 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 140, FemaleWeight = 1960, MaleWeight = 3035 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 154, FemaleWeight = 2245, MaleWeight = 3355 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 168, FemaleWeight = 2545, MaleWeight = 3675 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 196, FemaleWeight = 3055, MaleWeight = 4090 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 224, FemaleWeight = 3330, MaleWeight = 4210 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 252, FemaleWeight = 3450, MaleWeight = 4330 });
    // Late female steps: 3450 to 3515 adds 65, and from day 280 each 28-day step adds 60, reaching
    // 3875 at day 448.
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 280, FemaleWeight = 3515, MaleWeight = 4450 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 308, FemaleWeight = 3575, MaleWeight = 4570 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 336, FemaleWeight = 3635, MaleWeight = 4690 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 364, FemaleWeight = 3695, MaleWeight = 4810 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 392, FemaleWeight = 3755, MaleWeight = 4930 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 420, FemaleWeight = 3815, MaleWeight = 5050 });
    ross708Ps.Points.Add(new CurvePointViewModel { Day = 448, FemaleWeight = 3875, MaleWeight = 5170 });
    // Fourth and last curve; Birds now holds four entries in the order they were added.
    ross308.Birds.Add(ross708Ps);

    // Handed back to GetTemplates, which places it first in the result.
    return item;
  }

  /// <summary>
  /// Builds the second template: one product with two single-column curves of 30 points each.
  /// </summary>
  private static TemplateCurveViewModel GetCobbCurves()
  {
    // Built the same way as in the first builder: Company is set here and the product is appended
    // afterwards.
    var item = new TemplateCurveViewModel
    {
      Company = "Cobb"
    };

    // Sole product of this template; both curves below are added to its Birds.
    var cobb500Broiler = new ProductCurveViewModel
    {
      Product = "Cobb 500"
    };
    item.Products.Add(cobb500Broiler);

    // Single-column curve with MaleWeight 0 on every row.
    var cobb500BroilerCurve = new CurveViewModel(false)
    {
      Name = "Cobb 500 Broiler"
    };
    // Days 0 to 10 daily, then 12, 14, 17, every four days from 21 to 45, then 50, 54, 57, and
    // daily from 58 to 63, giving 30 points. Day 0 to 1 goes from 42 to 63, a gain of 21, which is
    // a steeper first step than either single-column curve of the first template (+15 and +14).
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 0, FemaleWeight = 42, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 1, FemaleWeight = 63, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 2, FemaleWeight = 74, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 3, FemaleWeight = 90, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 4, FemaleWeight = 109, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 5, FemaleWeight = 134, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 6, FemaleWeight = 163, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 193, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 8, FemaleWeight = 228, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 9, FemaleWeight = 269, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 10, FemaleWeight = 313, MaleWeight = 0 });
    // Two-day steps start here (10, 12, 14) before the gaps widen to three and four days.
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 12, FemaleWeight = 414, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 14, FemaleWeight = 528, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 17, FemaleWeight = 722, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 21, FemaleWeight = 1018, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 25, FemaleWeight = 1349, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 29, FemaleWeight = 1706, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 33, FemaleWeight = 2081, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 37, FemaleWeight = 2466, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 41, FemaleWeight = 2855, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 45, FemaleWeight = 3240, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 50, FemaleWeight = 3707, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 54, FemaleWeight = 4059, MaleWeight = 0 });
    // The 54 to 57 step is three days. After it every row is one day apart up to day 63, whose
    // 4759 is the last and largest value.
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 57, FemaleWeight = 4309, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 58, FemaleWeight = 4389, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 59, FemaleWeight = 4466, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 60, FemaleWeight = 4542, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 61, FemaleWeight = 4616, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 62, FemaleWeight = 4688, MaleWeight = 0 });
    cobb500BroilerCurve.Points.Add(new CurvePointViewModel { Day = 63, FemaleWeight = 4759, MaleWeight = 0 });
    // First curve of this product.
    cobb500Broiler.Birds.Add(cobb500BroilerCurve);

    // Single-column curve whose first point is at day 7, not at day 0 as in the other five curves
    // of this file.
    var _2018MalePs = new CurveViewModel(false)
    {
      Name = "Cobb 500 SF PS Female (2018)"
    };
    // Weekly rows from day 7 to 126 (18 points), then every 14 days from 140 to 294 (12 points),
    // giving 30 in all; MaleWeight stays 0 on every row.
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 7, FemaleWeight = 150, MaleWeight = 0 });
    // The empty parentheses before the initializer call the same parameterless constructor as the
    // rows written without them, so these rows build the same kind of object.
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 14, FemaleWeight = 285, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 21, FemaleWeight = 410, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 28, FemaleWeight = 550, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 35, FemaleWeight = 660, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 42, FemaleWeight = 760, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 49, FemaleWeight = 860, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 56, FemaleWeight = 960, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 63, FemaleWeight = 1060, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 70, FemaleWeight = 1150, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 77, FemaleWeight = 1240, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 84, FemaleWeight = 1330, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel( ) { Day = 91, FemaleWeight = 1420, MaleWeight = 0 });
    // The rows go back to the initializer-only form here; nothing else about them changes.
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 98, FemaleWeight = 1515, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 105, FemaleWeight = 1615, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 112, FemaleWeight = 1725, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 119, FemaleWeight = 1855, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 126, FemaleWeight = 2005, MaleWeight = 0 });
    // The step widens from 7 to 14 days (126 to 140), and the value goes from 2005 to 2350 (+345).
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 140, FemaleWeight = 2350, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 154, FemaleWeight = 2700, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 168, FemaleWeight = 3120, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 182, FemaleWeight = 3320, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 196, FemaleWeight = 3500, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 210, FemaleWeight = 3660, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 224, FemaleWeight = 3735, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 238, FemaleWeight = 3800, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 252, FemaleWeight = 3855, MaleWeight = 0 });
    // Growth flattens at the end (3900, 3940, 3970), so the last 14-day step adds only 30.
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 266, FemaleWeight = 3900, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 280, FemaleWeight = 3940, MaleWeight = 0 });
    _2018MalePs.Points.Add(new CurvePointViewModel { Day = 294, FemaleWeight = 3970, MaleWeight = 0 });
    // Second and last curve of this product.
    cobb500Broiler.Birds.Add(_2018MalePs);

    // Handed back to GetTemplates, which places it second in the result.
    return item;
  }
}
