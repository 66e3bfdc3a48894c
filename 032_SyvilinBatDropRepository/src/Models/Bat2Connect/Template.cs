/*
 * A named Bat2Connect template with a firmware version enum, creation and update times and its
 * configuration; unlike the section classes, it has no DataContract attributes.
 */
using System;
using Syvilin.Bat.Drop.Repository.Models.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2Connect;

public class Template
{
	public string Name { get; set; }
	public Bat2ConnectVersion FirmwareVersion { get; set; }
	public DateTimeOffset CreatedTimeStamp { get; set; }
	public DateTimeOffset UpdatedTimeStamp { get; set; }
	public Configuration Configuration { get; set; }
}
