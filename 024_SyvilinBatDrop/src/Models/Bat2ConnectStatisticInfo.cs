/*
 * Holds an initial time stamp, a day count and a full path.
 */
using System;

namespace Syvilin.Bat.Drop.Models;

public class Bat2ConnectStatisticInfo
{
    public DateTime InitialTimeStamp { get; set; }
    
    public int Days { get; set; }
    
    public string? FullPath { get; set; }
}
