/*
 * Holds a serial number, an export time stamp and a full name.
 */
using System;

namespace Syvilin.Bat.Drop.Models;

public class Bat2ConnectInfo
{
    public string? SerialNumber { get; set; }

    public DateTimeOffset ExportTimeStamp { get; set; }
    
    public string? FullName { get; set; }
}
