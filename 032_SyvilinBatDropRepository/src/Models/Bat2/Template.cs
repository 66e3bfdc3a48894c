/*
 * A saved configuration template with creation and update times, a selected firmware enum and a
 * type string; migration copies each field from the old shape.
 */
using System;
using Bat2.Module.Model.Enums;

namespace Syvilin.Bat.Drop.Repository.Models.Bat2;

public class Template
{
	public DateTimeOffset CreatedTimeStamp { get; set; }
	public DateTimeOffset UpdatedTimeStamp { get; set; }
	public Configuration Configuration { get; set; }
	public ConfigVersion SelectedFirmware { get; set; }
	public string SelectedType { get; set; }
}
