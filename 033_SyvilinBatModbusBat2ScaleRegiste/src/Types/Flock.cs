/*
 * Holds a flock's settings, its title as raw bytes and as text, and a female and a male curve of
 * 30 points each. ConvertFlockName rebuilds Title from the raw bytes. IsChanged compares every
 * setting and both curves against another flock. Before the curves are compared, trailing all-zero
 * points are trimmed, so a short curve and the same curve padded with empty points count as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	[DataContract]
	public class Flock : IChangeable<Flock>
	{
		private const int MAX_FLOCK_NAME_LENGTH = 8;
		private const int MAX_CURVE_POINT = 30;

		/// <summary>
		/// This is the title as raw bytes. The constructor sizes it to MAX_FLOCK_NAME_LENGTH (8).
		/// </summary>
		private byte[] rawTitle;
		private CurvePoint[] femaleCurve;
		private CurvePoint[] maleCurve;

		public Flock()
		{
			this.SetFemaleCurve(InitArray(MAX_CURVE_POINT));
			this.SetMaleCurve(InitArray(MAX_CURVE_POINT));
			this.SetRawTitle(new byte[MAX_FLOCK_NAME_LENGTH]);
			// IsChanged calls Title.Equals, which throws on a null Title, so a new flock starts
			// with an empty string.
			this.Title = "";
		}

		public byte Number { get; set; }
		public string Title { get; set; }
		public ushort UseCurves { get; set; }
		public ushort UseBothGenders { get; set; }
		public byte WeighFromHour { get; set; }
		public byte WeighTillHour { get; set; }
		public byte[] GetRawTitle() => this.rawTitle;
		public void SetRawTitle(byte[] value) => this.rawTitle = value;

		/// <summary>
		/// These accessors hand out and store the arrays themselves, so callers share them with the
		/// flock.
		/// </summary>
		public CurvePoint[] GetFemaleCurve() => this.femaleCurve;
		public void SetFemaleCurve(CurvePoint[] value) => this.femaleCurve = value;
		public CurvePoint[] GetMaleCurve() => this.maleCurve;
		public void SetMaleCurve(CurvePoint[] value) => this.maleCurve = value;

		public void ConvertFlockName()
		{
			var name = "";
			var newName = new StringBuilder();
			newName.Append(name);
			// Each byte becomes the char with the same code. Spaces are dropped wherever they
			// occur, so "AB C" becomes "ABC". Zero bytes are not removed and remain as '\0'
			// characters.
			foreach (var nameByte in this.GetRawTitle())
			{
				var singleChar = (char)nameByte;
				if (singleChar != ' ')
				{
					newName.Append(singleChar);
				}
			}
			name = newName.ToString();
			this.Title = name;
		}

		/// <summary>
		/// Fills the array with new points whose day and weight are both 0, which
		/// TrimEmptyPointsFromEnd treats as empty.
		/// </summary>
		private static CurvePoint[] InitArray(int capacity)
		{
			var result = new List<CurvePoint>();
			for (int i = 0; i < capacity; i++)
			{
				result.Add(new CurvePoint());
			}

			return result.ToArray();
		}

		/// <summary>
		/// A null argument counts as changed. Titles are compared ordinally, so the comparison is
		/// case-sensitive.
		/// </summary>
		public bool IsChanged(Flock obj)
		{
			if (obj == null)
			{
				return true;
			}
			return Number != obj.Number || 
			       !Title.Equals(obj.Title, StringComparison.Ordinal) || 
			       UseCurves != obj.UseCurves || 
			       UseBothGenders != obj.UseBothGenders || 
			       WeighFromHour != obj.WeighFromHour || 
			       WeighTillHour != obj.WeighTillHour ||
			       IsCurveChanged(GetFemaleCurve(), obj.GetFemaleCurve()) ||
			       IsCurveChanged(GetMaleCurve(), obj.GetMaleCurve());
		}

		/// <summary>
		/// If only one array is null, or if both are null, the curves count as changed. Otherwise
		/// the trimmed curves must match point by point. For example, [(1,40),(0,0),(0,0)] and
		/// [(1,40)] both trim to [(1,40)] and are equal.
		/// </summary>
		private static bool IsCurveChanged(CurvePoint[] c1, CurvePoint[] c2)
		{
			if (c1 == null && c2 != null)
			{
				return true;
			}
			if (c1 != null && c2 == null)
			{
				return true;
			}
			if (c1 == null)
			{
				return true;
			}
			CurvePoint[] c1_trim = TrimEmptyPointsFromEnd(c1.ToList());
			CurvePoint[] c2_trim = TrimEmptyPointsFromEnd(c2.ToList());
			if (c1_trim.Count() != c2_trim.Count())
			{
				return true;
			}
			for (int i = 0; i < c1_trim.Count(); i++)
			{
				if (c1_trim[i].Day != c2_trim[i].Day)
				{
					return true;
				}
				if (c1_trim[i].WeightInGrams != c2_trim[i].WeightInGrams)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs from the end down to index 1 and stops at the first non-empty point, so only
		/// trailing empty points are removed. Index 0 is removed only when it is the single point left.
		/// </summary>
		private static CurvePoint[] TrimEmptyPointsFromEnd(List<CurvePoint> curve)
		{
			for (int i = curve.Count - 1; i > 0; i--)
			{
				if (curve[i].Day != 0 || curve[i].WeightInGrams != 0)
				{
					break;
				}
				RemoveEmptyPoint(ref curve, i);
			}
			// A curve of 30 empty points loses 29 in the loop and then its last one here, leaving
			// length 0.
			if (curve.Count == 1)
			{
				RemoveEmptyPoint(ref curve, 0);
			}
			return curve.ToArray();
		}

		/// <summary>
		/// The emptiness check is repeated here, so the call on index 0 keeps a single non-empty
		/// point.
		/// </summary>
		private static void RemoveEmptyPoint(ref List<CurvePoint> curve, int index)
		{
			if (curve[index].Day == 0 && curve[index].WeightInGrams == 0)
			{
				curve.RemoveAt(index);
			}
		}

		/// <summary>
		/// This equals the size of the raw title buffer.
		/// </summary>
		public static int MaxFlockNameLength => MAX_FLOCK_NAME_LENGTH;
	}
}
