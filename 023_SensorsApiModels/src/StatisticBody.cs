using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Api.Common.Models;

namespace Sensors.Api.Models
{
    /// <summary>
    /// A statistics upload: the day's statistics of one or more scales.
    /// </summary>
    [DataContract]
    public class StatisticBody
    {
        [DataMember(Name = "dateTime")]
        public DateTime DateTime { get; set; }

        [DataMember(Name = "version")]
        public int Version { get; set; }

        [DataMember(Name = "scales")]
        public List<Scale> Scales { get; set; }
    }

    /// <summary>
    /// A scale (Id is its id in the cloud) and its flock's statistics.
    /// </summary>
    [DataContract]
    public class Scale
    {
        [DataMember(Name = "id")]
        public Guid Id { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "day")]
        public int Day { get; set; }

        [DataMember(Name = "flock")]
        public Flock Flock { get; set; }
    }

    [DataContract]
    public class Flock
    {
        [DataMember(Name = "females")]
        public SexStats Females { get; set; }

        [DataMember(Name = "males")]
        public SexStats Males { get; set; }
    }

    [DataContract]
    public class SexStats
    {
        [DataMember(Name = "stats")]
        public List<DailyStats> Stats { get; set; }
    }
}
