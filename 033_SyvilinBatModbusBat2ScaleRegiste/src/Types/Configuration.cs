/*
 * Groups the scale's version, name, weight unit and its saving and statistic parameter sets. The
 * constructor creates both parameter sets, so a new instance never has them null.
 */
using System.Runtime.Serialization;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers.Types
{
    [DataContract]
    public class Configuration
    {
	    public Configuration()
	    {
		    this.SavingParameters = new SavingParameters();
		    this.StatisticParameters = new StatisticParameters();
	    }

	    public Version Version { get; set; }
		public string ScaleName { get; set; }
		public WeightUnit WeightUnit  { get; set; }

		public SavingParameters SavingParameters { get; set; }
	    public StatisticParameters StatisticParameters { get; set; }
	}
}
