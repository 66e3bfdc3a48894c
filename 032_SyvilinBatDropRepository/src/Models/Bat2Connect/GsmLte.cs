/*
 * GSM/LTE section: SMS switch, sending frequency and time, telephone numbers, mobile data switch
 * and APN, plus the inherited server address and token.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

[DataContract]
public class GsmLte : ApiConfiguration
{
	[DataMember(Name = "sms_enable")] public bool SmsEnable { get; set; }

	[DataMember(Name = "sending_frequency")]
	public SendingFrequency SendingFrequency { get; set; }

	[DataMember(Name = "sending_time")] public SendingTime SendingTime { get; set; }

	/// <summary>
	/// Settable with no initializer, unlike the Bat2 Gsm list, so it is null until assigned.
	/// </summary>
	[DataMember(Name = "telephone_numbers")]
	public ICollection<string> TelephoneNumbers { get; set; }

	[DataMember(Name = "data_enable")] public bool DataEnable { get; set; }

	[DataMember(Name = "apn_address")] public string Apn { get; set; }
}
