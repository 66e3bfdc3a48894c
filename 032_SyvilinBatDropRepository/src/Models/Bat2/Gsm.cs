/*
 * GSM settings in the Bat2 model: on/off switches, a sending time split into hours and minutes,
 * two periods with a day value, and a list of numbers that starts empty.
 */
using System.Collections.Generic;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Gsm
{
	public bool UseGsmCommunication { get; set; }
	public bool SendDataPeriodically { get; set; }
	public ushort TimeOfSendingHours { get; set; }
	public ushort TimeOfSendingMinutes { get; set; }
	public byte Period1 { get; set; }
	public ushort Day1 { get; set; }
	public byte Period2 { get; set; }
	public bool SendOnRequest { get; set; }
	public bool CheckNumbers { get; set; }
	public ICollection<string> Numbers { get; } = new List<string>();
}
