/*
 * Finds BAT2 export folders on ready drives and reads their CSV data. GetBat2ConnectInfo scans
 * each drive root in parallel through IItemInfo. It accepts folders whose names
 * TryGetBat2ConnectInfo can parse and that hold a non-empty Records-*.csv, and it keeps one entry
 * per serial number with the newest export time. GetBat2ConnectFlocksInfo then lists the Records
 * files of a chosen folder with their day counts and start stamps. GetBat2ConnectFlockFullData
 * loads one Records file and its matching Events file into a BatConnectData.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Api.Common.Models;

using Bat2Connect.Usb.Models;
using Bat2Connect.Usb.Reader;

using NLog;

using Sensors.Api.Models;

namespace Bat2Connect.Usb
{
	public class UsbReader
	{
		private const string SamplesFilePattern = "Records-*.csv";
		/// <summary>
		/// Milliseconds that GetBat2ConnectInfo waits for the drive scan before it returns whatever
		/// has been found.
		/// </summary>
		private const int SearchOverHardDriveTimeout = 2 * 1000;
		/// <summary>
		/// Records files of this many bytes or fewer count as holding no statistics.
		/// </summary>
		private const int EmptyStatisticFileLength = 120;

		private readonly IItemInfo itemInfo;

		#region Bat2Connect format RE

		/// <summary>
		/// The third dash part of a folder name counts as a serial number only at exactly this
		/// length and with a leading X.
		/// </summary>
		private const int Bat2ConnectSerialNumberLength = 20;

		#endregion // Bat2Connect format RE

		private readonly Logger logger = LogManager.GetCurrentClassLogger();

		internal UsbReader(IItemInfo itemInfo)
		{
			this.itemInfo = itemInfo ?? throw new ArgumentNullException(nameof(itemInfo));
		}

		public UsbReader()
		{
			this.itemInfo = new ItemInfo();
		}

		/// <summary>
		/// The result can be partial: the calling thread stops waiting after the timeout even while
		/// drives are still being searched.
		/// </summary>
		public ConcurrentBag<Bat2ConnectInfo> GetBat2ConnectInfo(CancellationToken cancelToken)
		{
			var drivers = itemInfo.GetDriveRootFolders();
			var exportInfos = new ConcurrentBag<Bat2ConnectInfo>();
			if (drivers == null)
			{
				return exportInfos;
			}

			using (var waitHandler = new AutoResetEvent(false))
			{
				WaitCallback action =
				async (obj) =>
				{
					var loopResult = Parallel.ForEach(drivers, driveInfo =>
					{
						try
						{
							CheckConnectDataOnSelectedDrive(driveInfo, ref exportInfos, cancelToken);
						}
						catch (Exception ex)
						{
							// A failure on one drive is logged, and the other drives are still
							// processed.
							logger.Warn(ex, "Read BAT2 Connect drives info exception.");
						}
					});

					// Parallel.ForEach returns only after every drive is handled, so the handle is
					// normally set on the first pass. If cancellation was already requested, it is
					// never set, and the caller waits out the full timeout.
					while (!cancelToken.IsCancellationRequested)
					{
						if (loopResult.IsCompleted)
						{
							try
							{
								// The caller may have timed out and disposed the handle already. A
								// late Set then throws ObjectDisposedException, which is ignored
								// here.
								waitHandler?.Set();
							}
							catch (ObjectDisposedException)
							{
							}
							break;
						}

						await Task.Delay(200);
					}
				};

				ThreadPool.QueueUserWorkItem(action);

				waitHandler.WaitOne(SearchOverHardDriveTimeout);
			}

			return exportInfos;
		}

		private void CheckConnectDataOnSelectedDrive(DirectoryInfo driveInfo,
			ref ConcurrentBag<Bat2ConnectInfo> exportInfos, CancellationToken cancelToken)
		{
			if (cancelToken.IsCancellationRequested)
			{
				return;
			}

			var connectFolders = itemInfo.GetUsbDataFolder(driveInfo);
			if (connectFolders == null || !connectFolders.Any())
			{
				return;
			}

			foreach (var folderInfo in connectFolders)
			{
				if (cancelToken.IsCancellationRequested)
				{
					return;
				}

				Bat2ConnectInfo info;
				if (TryGetBat2ConnectInfo(folderInfo, out info))
				{
					// Folders identified only by scale name carry an empty serial number, so they
					// match each other here and merge into one entry.
					var existInfo = exportInfos.FirstOrDefault(f => f.SerialNumber == info.SerialNumber);
					if (existInfo == null)
					{
						exportInfos.Add(info);
					}
					else if (existInfo.ExportTimeStamp < info.ExportTimeStamp)
					{
						// Only the timestamp and path move to the newer export. The scale name
						// stays as it was on the entry found first.
						existInfo.ExportTimeStamp = info.ExportTimeStamp;
						existInfo.FullName = folderInfo.FullName;
					}
				}
			}
		}


		public static BlockingCollection<Bat2ConnectStatisticsInfo> GetBat2ConnectFlocksInfo(Bat2ConnectInfo scaleInfo,
			CancellationToken cancelToken)
		{
			if (scaleInfo == null)
			{
				throw new ArgumentNullException(nameof(scaleInfo));
			}

			// FullName is the folder path set by TryGetBat2ConnectInfo. Only its top level is
			// searched for Records files.
			var dirInfo = new DirectoryInfo(scaleInfo.FullName);
			var recordsInfo = dirInfo.GetFiles(SamplesFilePattern);
			return ParseBat2ConnectFlocksInfo(recordsInfo, cancelToken);
		}

		public static BatConnectData GetBat2ConnectFlockFullData(     string fullPath
																	, string serialNumber
																	, CancellationToken cancelToken)
		{
			if (string.IsNullOrWhiteSpace(fullPath))
			{
				throw new ArgumentNullException(nameof(fullPath));
			}

			// Samples come from the sibling Events file, found by turning every "Records-" in the
			// path into "Events-". If that file is missing, no samples are loaded.
			var samples = SamplesReader.Read(fullPath.Replace("Records-", "Events-"), cancelToken);

			var statistics = StatisticsReader.Read(fullPath, cancelToken);
			var result = new BatConnectData()
			{
				SerialNumber = serialNumber,
			};

			// All samples and statistics go into a single platform.
			var platform = new Platform();
			result.Platforms.Add(platform);
			foreach (var sample in samples)
			{
				platform.Samples.Add(sample);
			}

			foreach (var stat in statistics)
			{
				platform.Statistics.Add(stat);
			}

			return result;
		}

		private static BlockingCollection<Bat2ConnectStatisticsInfo> ParseBat2ConnectFlocksInfo(FileInfo[] recordsInfo,
			CancellationToken cancelToken)
		{
			var flocksInfo = new BlockingCollection<Bat2ConnectStatisticsInfo>();

			Parallel.ForEach(recordsInfo, @record =>
			{
				// The file name must contain exactly one dash. A stamp that holds a further dash
				// skips the file.
				var pathParts = @record.Name.Split('-');
				if (pathParts.Length != 2)
				{
					return;
				}

				// Files holding only one line or none give zero or less and are left out.
				var days = (int)Bat2ConnectStatisticDays(@record.FullName);
				if (days <= 0)
				{
					return;
				}
				if (cancelToken.IsCancellationRequested)
				{
					return;
				}

				var stampParts = pathParts[1].Split('_');
				var date = DateTime.MinValue;
				// The stamp must split on underscores into seven pieces: year, month, day, an
				// unread fourth piece, hour, minute and seconds. The last four characters of the
				// seconds piece are cut off to drop ".csv". If any piece fails, the stamp stays
				// DateTime.MinValue.
				if (stampParts.Length == 7 && Int32.TryParse(stampParts[0], out var year)
										   && Int32.TryParse(stampParts[1], out var month)
										   && Int32.TryParse(stampParts[2], out var day)
										   && Int32.TryParse(stampParts[4], out var hour)
										   && Int32.TryParse(stampParts[5], out var min)
										   && Int32.TryParse(stampParts[6].Substring(0, stampParts[6].Length - 4), out var sec))
				{
					date = new
						DateTime(year,
								 month,
								 day,
								 hour,
								 min,
								 sec,
								 DateTimeKind.Unspecified);
				}

				flocksInfo.Add(new Bat2ConnectStatisticsInfo(){Days = days, FullPath = @record.FullName, InitialTimeStamp = date});
			});

			return flocksInfo;
		}

		public static bool TryGetBat2ConnectInfo(DirectoryInfo dirInfo, out Bat2ConnectInfo info)
		{
			info = null;
			// The folder name splits on dashes. Index 1 must be Unix seconds, and index 2 is
			// either the serial number or the scale name.
			var nameParts = dirInfo.Name.Split('-');
			if (nameParts.Length < 3)
			{
				return false;
			}

			string serialNumber = string.Empty, scaleName = string.Empty;
			if (nameParts[2].Length == Bat2ConnectSerialNumberLength && nameParts[2].StartsWith("X"))
			{
				serialNumber = nameParts[2];
			}
			else
			{
				scaleName = nameParts[2];
			}

			long exportTimestamp;
			if (!Int64.TryParse(nameParts[1], out exportTimestamp))
			{
				return false;
			}

			var exportTime = DateTimeOffset.FromUnixTimeSeconds(exportTimestamp);
			// A folder with a parsable name is still rejected unless at least one Records file is
			// larger than the empty-file size.
			if (!ContainsFolderStatisticData(dirInfo))
			{
				return false;
			}

			info = new Bat2ConnectInfo() { ExportTimeStamp = exportTime, FullName = dirInfo.FullName, SerialNumber = serialNumber, ScaleName = scaleName };
			return true;
		}

		private static bool ContainsFolderStatisticData(DirectoryInfo dirInfo)
		{
			var recordsInfo = dirInfo.GetFiles(SamplesFilePattern, SearchOption.TopDirectoryOnly);
			if (recordsInfo != null && recordsInfo.Length > 0)
			{
				var info = recordsInfo.FirstOrDefault(f => f.Length > EmptyStatisticFileLength);
				return info != null;
			}

			return false;
		}

		private static long Bat2ConnectStatisticDays(string fullPath)
		{
			long count = 0;
			using (var sr = new StreamReader(fullPath))
			{
				while (sr.ReadLine() != null)
				{
					count++;
				}
			}

			// The first line is not counted as a day, so an empty file gives -1 and a one-line
			// file gives 0.
			return count - 1;
		}
	}
}
