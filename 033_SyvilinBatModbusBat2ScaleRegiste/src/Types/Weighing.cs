/*
 * Holds the weighing state as raw ushort fields, plus a WeighingParameters object. The constructor
 * creates that object, so a new Weighing never has it null.
 */
using System.Runtime.Serialization;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
	[DataContract]
	public class Weighing
	{
		public Weighing()
		{
			this.WeighingParameters = new WeighingParameters();
		}
		public ushort Online { get; set; }
		public ushort UseFlock { get; set; }
		public ushort FlockNumber { get; set; }
		public ushort UseBothGenders { get; set; }
		public ushort WaitingForStart { get; set; }
		public ushort ComparisonFlock { get; set; }

		public WeighingParameters WeighingParameters { get; set; }
	}
}
