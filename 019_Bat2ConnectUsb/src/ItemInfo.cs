/*
 * Supplies UsbReader with the root folder of every ready drive and, for a given folder, its
 * top-level subfolders named EXPORT-*. An empty sequence stands for "nothing found".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bat2Connect.Usb
{
	public class ItemInfo : IItemInfo
	{
		private const string ExportFolderPattern = "EXPORT-*";

		#region IItemInfo

		public IEnumerable<DirectoryInfo> GetDriveRootFolders()
		{
			var drivers = DriveInfo.GetDrives();
			if (drivers == null || drivers.Length == 0)
			{
				return Enumerable.Empty<DirectoryInfo>();
			}

			var rootFolders = new List<DirectoryInfo>();
			foreach (var driver in drivers)
			{
				// Drives that are not ready are skipped, so empty card readers and optical drives
				// never reach UsbReader.
				if (driver.IsReady)
				{
					rootFolders.Add(driver.RootDirectory);
				}
			}

			return rootFolders;
		}

		public IEnumerable<DirectoryInfo> GetUsbDataFolder(DirectoryInfo parent)
		{
			if (parent == null)
			{
				return Enumerable.Empty<DirectoryInfo>();
			}

			// Only the first level is searched. The pattern is matched against folder names
			// directly below the drive root.
			var connectFolders = parent.GetDirectories(ExportFolderPattern, SearchOption.TopDirectoryOnly);
			if (connectFolders != null && connectFolders.Length > 0)
			{
				return connectFolders;
			}

			return Enumerable.Empty<DirectoryInfo>();
		}

		#endregion
	}
}
