/*
 * Drive and export-folder lookup that UsbReader calls through, replaceable via its internal
 * constructor.
 */
using System.Collections.Generic;
using System.IO;

namespace Bat2Connect.Usb
{
	public interface IItemInfo
	{
		IEnumerable<DirectoryInfo> GetDriveRootFolders();

		IEnumerable<DirectoryInfo> GetUsbDataFolder(DirectoryInfo parent);
	}
}
