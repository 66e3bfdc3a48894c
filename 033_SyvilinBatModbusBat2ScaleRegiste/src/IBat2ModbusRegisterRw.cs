/*
 * Declares the read and write operations a caller can run against the scale's registers: bird
 * weights, statistics, clock, configuration, name, flocks, parameter sets and starting, stopping
 * or pausing weighing. Some reads return only a bool and expose their data through a separate
 * property, such as BirdWeights, Statistics, CurrentDateTime, Configuration or ScaleName. Others
 * return the data directly, such as ReadAllStatistics, ReadSavingParameters, GetFlocks or
 * ReadWeighingParameters. Every write returns a bool.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat.Common;
using Syvilin.Bat.Common.Sample.Statistics;
using Syvilin.Bat.Common.Sample.Weight;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums;
using Syvilin.Bat.Modbus.Bat2Scale.Registers.Types;
using Version = Syvilin.Bat.Modbus.Bat2Scale.Registers.Enums.Version;

namespace Syvilin.Bat.Modbus.Bat2Scale.Registers
{
	public interface IBat2ModbusRegisterRw
	{
		bool ReadLastBirdWeights();
		IEnumerable<BirdWeight> BirdWeights { get; }
		bool ReadTodayStatistics();
		StatisticSample Statistics { get; }
		IEnumerable<StatisticSample> ReadAllStatistics();
		bool ReadDateTime();
		/// <summary>
		/// The date and time are passed as separate ushort fields, not as one DateTime.
		/// </summary>
		bool WriteDateTime(ushort day, ushort month, ushort year, ushort hour, ushort min);
		DateTime CurrentDateTime { get; }
		bool ReadConfig();
		bool WriteConfig();

		Configuration Configuration
		{
			get; set;
		}

		bool VersionValid { get; }
		Version Version { get; }
		bool WriteDeviceName(string name);
		bool ReadDeviceName();
		string ScaleName { get; }
		bool WriteSavingParameters(SavingParameters parameters);
		SavingParameters ReadSavingParameters();
		bool WriteStatisticParameters(StatisticParameters parameters);
		StatisticParameters ReadStatisticParameters();
		Flock[] GetFlocks();
		bool ReadFlock(byte flockNumber);
		bool WriteFlock(Flock flock);
		bool Stop();
		bool Start();
		WeighingStatus GetWeighingStatus();
		bool Pause();
		bool Unpause();
		bool WriteWeighingParams(Flock flock, WeighingParameters parameters);
		Weighing ReadWeighingParameters();
	}
}
