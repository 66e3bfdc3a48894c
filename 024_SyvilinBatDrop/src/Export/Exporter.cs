/*
 * Picks an exporter implementation from the requested format and forwards export calls to it. The
 * Excel formats also receive the display unit from the general settings.
 */
using System;
using System.Linq;
using Syvilin.Bat.Drop.Extensions;
using Syvilin.Bat.Drop.Models.Enums;
using Syvilin.Bat.Drop.Settings;
using Syvilin.Bat.Drop.ViewModels.Home;

namespace Syvilin.Bat.Drop.Export;

public class Exporter : IExporter
{
    private readonly IExporter exporter;
    
    /// <summary>
    /// An unrecognised format throws here, when the object is built, not at export time.
    /// </summary>
    public Exporter(ExportFormat format)
    {
        exporter = GetFactory(format);
    }
    
    public bool Export(string fileName, Bat2DeviceViewModel device)
    {
        if (device is null) 
            throw new ArgumentNullException(nameof(device));

        // With no statistics, the inner exporter is never called and false is returned, so no file
        // is written.
        return device.Statistics.Any() && exporter.Export(fileName, device);
    }

    private static IExporter GetFactory(ExportFormat format)
    {
        var unit = GetDisplayUnit();
        
        return format switch
               {
                   ExportFormat.Manager =>
                       new ExportExcel(ExportDetail.Manager, unit),
                   ExportFormat.DataScientist =>
                       new ExportExcel(ExportDetail.DataScientist, unit),
                   ExportFormat.DataExport =>
                       new DataExport(),
                   _ => throw new ArgumentOutOfRangeException(nameof(format))
               };
    }

    private static Bat2.Module.Model.Enums.Unit GetDisplayUnit()
    {
        // Missing settings and unset display units both fall back to kilograms.
        var result = SettingsManager.GetGeneralSettings()
                                    ?.DisplayUnits ??
                     Bat2.Module.Model.Enums.Unit.Kg;
        return result;
    }
}
