using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Extensions;

namespace Syvilin.Bat1.Library.Device.Models.Curve
{
    /// <summary>
    /// Growth curve of day and weight points. It holds at most MaxCount points, with unique days
    /// from 0 to 999, kept sorted by day.
    /// </summary>
    public class Curve
    {
        #region Konstruktory

        public Curve()
        {
            Name = "";
            Note = "";
            Units = default(WeightUnits);
            PointList = new List<CurvePoint>();
            Id = -1;
        }

        public Curve(string name, WeightUnits units) : this()
        {
            Name = name;
            this.Units = units;
        }

        //Konstruktor kopie pro soubor
        public Curve(Curve sourceCurve)
        {
            if (sourceCurve == null) throw new ArgumentNullException(nameof(sourceCurve));

            Name = sourceCurve.Name;
            Note = sourceCurve.Note;
            Units = sourceCurve.Units;
            // The point list is new. Id is -1, so the copy is not tied to the source record unless
            // the caller sets Id.
            PointList = new List<CurvePoint>(sourceCurve.PointList);
            Id = -1;
        }
        #endregion
        #region Data
        //Název křivky
        public string Name { get; set; }

        // Poznámka
        public string Note { get; set; }

        //Jednotky hmotnosti
        public WeightUnits Units { get; set; }

        //Seznam bodů uniformity
        public List<CurvePoint> PointList { get; private set; }

        // Tabulka hejna: Id
        public long Id { get; set; }
        #endregion
        #region Seznam bodů

        // Kontrola, zda je v seznamu curve platný index vybraného bodu
        public bool CheckIndex(int index)
        {
            return index >= 0 && index < PointList.Count;
        }

        // Maximální počet bodů v seznamu
        public const int MaxCount = 30;

        // Minimální povolený den bodu křivky
        private const int MinDay = 0;

        // Maximální povolený den bodu křivky
        private const int MaxDay = 999;

        // Kontrola, zda bod s daným dnem již v seznamu není
        private bool DayExists(int day)
        {
            return PointList.Exists(point => point.Day == day);
        }

        //Kontrola, zda je day v platném rozsahu
        public bool CheckDay(int day)
        {
            // Both bounds are inclusive. A day already on the curve is rejected as well.
            if (day < MinDay || day > MaxDay) return false;
            return !DayExists(day);
        }

        //Kontrola, zda je weight v platném rozsahu
        public bool CheckWeight(float weight)
        {
            // The weight must be above 0 and at most the high-capacity maximum in this curve's
            // units: 50000 g, 50 kg or 99.999 lb.
            return weight > 0 && weight <= Units.MaxWeight(WeighingCapacity.High);
        }

        //Uspořádání seznamu bodů podle dne
        private void Sort()
        {
            PointList.Sort(CurvePoint.CompareByDay);
        }

        //Přidání bodu do seznamu, pokud je přidaní úspešné vrací true, v opačném případě vrací false
        public bool Add(int day, float weight)
        {
            //Ověřování rozsahu dne
            if (!CheckDay(day)) return false;

            //Ověřování rozsahu hmotnosti
            if (!CheckWeight(weight)) return false;

            //Ověřování překročení maxima
            if (PointList.Count >= MaxCount) return false;

            //Přidání bodu do seznamu a jeho uspořádání
            PointList.Add(new CurvePoint(day, weight));
            // CalculateWeight walks the points in order, so the list must stay sorted by day.
            Sort();
            return true;
        }

        //Smazaní bodu na daném indexu
        public void Delete(int index)
        {
            // An index out of range is ignored without an error.
            if (!CheckIndex(index)) return;

            PointList.RemoveAt(index);
        }
        #endregion
        //Nastavuje nové jednotky hmotnosti
        public void SetNewUnits(WeightUnits newUnits)
        {
            // Nothing changes when the units are the same. Otherwise each point is rebuilt with
            // its converted weight.
            if (newUnits == Units) return;

            List<CurvePoint> newList = new List<CurvePoint>();
            foreach (CurvePoint curvePoint in PointList)
            {
                //Převod na nové jednotky
                newList.Add(new CurvePoint(curvePoint.Day,
                    (float)Syvilin.Bat.Common.Units.Conversion.ConvertWeight.Convert(curvePoint.Weight, Units, newUnits)));
            }
            PointList = newList;
            // Units must change only after the loop, because each conversion reads the old Units.
            Units = newUnits;
        }

        //Vrací den bodu
        public int GetDay(int index)
        {
            if (CheckIndex(index))
                return PointList[index].Day;

            // -1 means the index is out of range. GetWeight returns 0 in that case.
            return -1;
        }

        //Vrací hmotnost bodu
        public double GetWeight(int index)
        {
            return !CheckIndex(index) ? 0 : PointList[index].Weight;
        }
        #region Porovnání

        [SuppressMessage("ReSharper", "StringCompareToIsCultureSpecific")]
        public static int CompareByName(Curve x, Curve y)
        {
            // string.Compare is culture-sensitive; a null name sorts first.
            int result = string.Compare(x.Name, y.Name);
            if (result < 0)
            {
                return -1;
            }

            return (result > 0) ? 1 : 0;
        }
        #endregion
        #region Výpočty

        /// <summary>
        /// Linear interpolation between the points around day. Before the first point it returns
        /// the first weight, after the last point the last weight, and 0 when there are no points.
        /// With (7, 150) and (14, 360), day 10 gives 210 * 3 / 7 + 150 = 240.
        /// </summary>
        public double CalculateWeight( int day )
        {
            int older = 0;

            if( PointList.Count == 0 )
            {
                return 0;
            }

            if ( day < GetDay( 0 ) )
            {
                return GetWeight( 0 );
            }

            for ( int i = 0; i < PointList.Count; i++ )
            {
                if ( GetDay( i ) == day )
                {
                    return GetWeight( i );
                }

                if ( GetDay( i ) > day )
                {
                    // The weights are double, so the division is not integer division. older is
                    // always a point with a smaller day, because an exact match returns earlier.
                    return ( GetWeight( i ) - GetWeight( older ) ) 
                            * ( day - GetDay( older ) ) / ( GetDay( i ) - GetDay( older ) ) + GetWeight( older );
                }

                older = i;
            }

            // The day is beyond the last point, so the curve stays flat at the last weight.
            return GetWeight( older );
        }
        #endregion
    }
}
