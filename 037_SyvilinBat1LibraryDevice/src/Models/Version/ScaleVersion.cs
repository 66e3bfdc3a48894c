/*
 * Scale version constants: major version 8, minor version 0.
 */
namespace Syvilin.Bat1.Library.Device.Models.Version
{
	public static class ScaleVersion
	{
		public const int Major = 8;
		public const int Minor = 0;
	}
}
