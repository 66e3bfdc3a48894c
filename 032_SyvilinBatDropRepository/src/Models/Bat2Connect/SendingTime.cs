/*
 * Time of day for GSM/LTE sending, as separate int hour and minute values.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

[DataContract]
public class SendingTime
{
	[DataMember(Name = "hour")] public int Hour { get; set; }

	[DataMember(Name = "minute")] public int Minute { get; set; }
}
