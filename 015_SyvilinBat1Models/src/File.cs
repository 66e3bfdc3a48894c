/*
 * Data contracts describe a stored weighing file in two shapes that share FileBase's name, note,
 * creation time and weighing configuration: FileBasicInfo carries only a sample count and the last
 * sample, while File carries the full sample and statistics collections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Syvilin.Bat1.Models.Statistics;

namespace Syvilin.Bat1.Models
{
	[DataContract]
	public class FileBasicInfo : FileBase
	{
		/// <summary>
		/// EmitDefaultValue = false leaves a zero count out of the output, as it does null
		/// references and the default DateTime.
		/// </summary>
		[DataMember(Name = "samplesCount", EmitDefaultValue = false)]
		public int SamplesCount { get; set; }

		[DataMember(Name = "lastSample", EmitDefaultValue = false)]
		public WeighingSample LastSample { get; set; }
	}

	[DataContract]
	public class File : FileBase
	{
		/// <summary>
		/// Both collections start empty, so a constructed File can be filled without null checks.
		/// </summary>
		public File()
		{
			Samples = new List<WeighingSample>();
			Statistics = new List<StatisticResult>();
		}

		[DataMember(Name = "samples", EmitDefaultValue = false)]
		public ICollection<WeighingSample> Samples { get; }

		[DataMember(Name = "statistics", EmitDefaultValue = false)]
		public ICollection<StatisticResult> Statistics { get; }
	}

	[DataContract]
	public abstract class FileBase
	{
		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "note", EmitDefaultValue = false)]
		public string Note { get; set; }

		[DataMember(Name = "created", EmitDefaultValue = false)]
		public DateTime Created { get; set; }

		[DataMember(Name = "weighingConfig", EmitDefaultValue = false)]
		public WeighingConfig WeighingConfig { get; set; }
	}
}
