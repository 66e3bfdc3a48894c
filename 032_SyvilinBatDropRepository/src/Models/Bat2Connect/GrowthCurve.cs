/*
 * A growth curve with an id, a name and separate lists of int days and double weights.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

[DataContract]
public class GrowthCurve
{
	/// <summary>
	/// Stores the list references it is given, without copying, so later changes made through the
	/// caller's lists also show here.
	/// </summary>
	public GrowthCurve(int id, string name, List<int> days, List<double> weights)
	{
		Id = id;
		Name = name;
		Days = days;
		Weights = weights;
	}

	[DataMember(Name = "Name")] public string Name { get; set; }

	[DataMember(Name = "id")] public int Id { get; set; }

	[DataMember(Name = "days")] public List<int> Days { get; set; }

	[DataMember(Name = "weights")] public List<double> Weights { get; set; }
}
