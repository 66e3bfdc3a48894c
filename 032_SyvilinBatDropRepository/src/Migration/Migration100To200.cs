/*
 * Rewrites the devices and templates JSON files in place, from their version 1.0.0 shape to the
 * current Bat2 model shape. Migrate runs the devices step before the templates step inside one try
 * block. Each step loads the file with the old model type, maps every record and saves the new
 * list to the same path. Only the devices file is kept in memory beforehand, and it is written
 * back if either step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syvilin.Bat.Drop.Repository.Migration.Models1_0_0To2_0_0;
using Syvilin.Bat.Drop.Repository.Models.Bat2;
using Syvilin.Bat.Repository.Json;

namespace Syvilin.Bat.Drop.Repository.Migration
{
	static internal class Migration100To200
	{
		/// <summary>
		/// Returns false on any exception rather than throwing. If templates fail after devices,
		/// the device file is restored to its previous content.
		/// </summary>
		public static bool Migrate(string devicesFullPath, string templatesFullPath)
		{
			// Stays null when no devices file existed, so the catch block has nothing to restore.
			byte[] devicesBackup = null;
			try
			{
				if (File.Exists(devicesFullPath))
					devicesBackup = File.ReadAllBytes(devicesFullPath);

				// The backup must be read before this call, because this step saves over the same
				// path.
				MigrateDevices(devicesFullPath);
				MigrateTemplates(templatesFullPath);

				return true;
			}
			catch (Exception)
			{
				if (devicesBackup != null)
				{
					try
					{
						// A failed restore is swallowed, so the method still returns false instead
						// of throwing.
						File.WriteAllBytes(devicesFullPath, devicesBackup);
					}
					catch (Exception)
					{
					}
				}
				return false;
			}
		}

		private static void MigrateDevices(string devicesFullPath)
		{
			// Both repositories use the same file: the first reads the old shape and the second
			// writes the new shape over it.
			var previousRepo = new JsonRepository<Device100>(devicesFullPath);
			var newRepo = new JsonRepository<Models.Bat2.Device>(devicesFullPath);
			var newDevices = new List<Models.Bat2.Device>();

			var devices = previousRepo.Load();
			// A null load returns before Save, leaving the file as it was.
			if (devices == null)
				return;

			foreach (var oldDevice in devices)
			{
				var newDevice = new Models.Bat2.Device
				{
					DownloadTimeStamp = oldDevice.DownloadTimeStamp,
					Configuration = oldDevice.Configuration.MapTo(),
					WeighingStatus = oldDevice.WeighingStatus
				};


				foreach (var oldStat in oldDevice.Statistics)
				{
					var dailyStat = new Models.Bat2.DailyStatistic
					{
						DayNumber = oldStat.DayNumber,
						TimeStamp = oldStat.TimeStamp,
						FemaleStatistic = oldStat.FemaleStatistic.MapTo(oldStat.TimeStamp),
						MaleStatistic = oldStat.MaleStatistic.MapTo(oldStat.TimeStamp)
					};

					newDevice.Statistics.Add(dailyStat);

				}

				newDevices.Add(newDevice);

			}

			newRepo.Save(newDevices);

		}

		private static void MigrateTemplates(string templatesFullPath)
		{
			var previousRepo = new JsonRepository<Template100>(templatesFullPath);
			var newRepo = new JsonRepository<Models.Bat2.Template>(templatesFullPath);
			var newTemplates = new List<Models.Bat2.Template>();

			var templates = previousRepo.Load();
			if (templates == null)
				return;

			foreach (var oldTemplate in templates)
			{
				var newTemplate = new Models.Bat2.Template
				{
					CreatedTimeStamp = oldTemplate.CreatedTimeStamp,
					UpdatedTimeStamp = oldTemplate.UpdatedTimeStamp,
					Configuration = oldTemplate.Configuration.MapTo(),
					SelectedFirmware = oldTemplate.SelectedFirmware,
					SelectedType = oldTemplate.SelectedType
				};

				newTemplates.Add(newTemplate);
			}

			newRepo.Save(newTemplates);
		}
	}
}
