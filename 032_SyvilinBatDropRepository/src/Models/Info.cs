/*
 * Holds a single repository version as a System.Version value.
 */
using System;

namespace Syvilin.Bat.Drop.Repository.Models;

public class Info
{
	public Version RepositoryVersion { get; set; }
}
