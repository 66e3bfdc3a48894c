/*
 * Wraps a Bat1 scale connection: it picks a version-specific implementation from the firmware
 * version read at construction, then passes every IBat1V7 call to it. ReadAll chains loading the
 * device, reading the global configuration and reading the files, then converts each file's
 * samples into that file's configured unit. Disposing releases the chosen implementation.
 */
using System;
using System.Collections.Generic;

using Bat1;
using Bat1.Definition;

using Syvilin.Bat.Common.Units;
using Syvilin.Bat1.Library.Device.Configuration;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;
using Syvilin.Bat1.Library.Device.V7;
using Syvilin.Bat1.Library.Device.V8;

namespace Syvilin.Bat1.Library.Device
{
  public class Bat1Device
       : IBat1V7, IDisposable
  {
    public static ScaleConfig DefaultConfig => Driver.DefaultConfig;

    public Version FirmwareVersion { get; private set; }


    /// <summary>
    /// Opens the port, loads its configuration and reads the firmware version. Major version 7
    /// selects Bat1Version7, and any other major version selects Bat1Version8. If any step throws,
    /// the port is disposed and the exception is rethrown, so a failed construction leaves no port
    /// open.
    /// </summary>
    private IBat1V7 InitDevice()
    {
      global::Bat1.Bat1 port = null;
      IBat1V7 retValue;
      try
      {
        port = new global::Bat1.Bat1();
        port.LoadConfiguration();
        FirmwareVersion = port.GetFirmwareVersion();

        if (FirmwareVersion.Major == 7)
        {
          retValue = new Bat1Version7(port);
        }
        else
        {
          retValue = new Bat1Version8(port);
        }

        port?.NewDevice();
      }
      catch
      {
        port?.Dispose();
        throw;
      }

      return retValue;

    }



    public Bat1Device()
    {
      // Throws if the device cannot be opened, so a constructed instance always has an
      // implementation.
      device = InitDevice();
    }



    private readonly IBat1V7 device ;


    public bool LoadConfig()
    {
      return device.LoadConfig();
    }


    public bool SaveDevice()
    {
      return device.SaveDevice();
    }


    public void WriteConfig(ScaleConfig scaleConfig)
    {
      device.WriteConfig(scaleConfig);
    }


    public bool GetDateTime(out DateTime dateTime)
    {
      return device.GetDateTime(out dateTime);
    }


    public bool SetDateTime()
    {
      return device.SetDateTime();
    }



    public bool LoadDevice()
    {
      return device.LoadDevice();
    }


    public List<WeighingData> ReadFiles(ScaleConfig scaleConfig)
    {
      return device.ReadFiles(scaleConfig);
    }

    public bool ClearAllFiles()
    {
      return device.ClearAllFiles();
    }



    public bool ReadEeprom(string fileName)
    {
      return device.ReadEeprom(fileName);
    }


    public bool UploadLogo(byte[] data)
    {
      return device.UploadLogo(data);
    }


    public bool WriteEeprom(string fileName)
    {
      return device.WriteEeprom(fileName);
    }


    public bool Check()
    {
      return device.Check();
    }


    public IBat1RwAction CommunicationLayer => device?.CommunicationLayer;


    public bool IsSupported()
    {
      return device.IsSupported();
    }


    public ScaleConfig ReadGlobalConfig()
    {
      return device.ReadGlobalConfig();
    }


    public string ReadScaleName()
    {
      return device.ReadScaleName();
    }


    public bool SetScaleName(string name)
    {
      return device.SetScaleName(name);
    }


    /// <summary>
    /// If loading fails, both outputs stay null. If file reading fails, scaleConfig is set but the
    /// list is null and the method returns false.
    /// </summary>
    public bool ReadAll(out ScaleConfig scaleConfig, out List<WeighingData> weighingDataList)
    {
      scaleConfig = null;
      weighingDataList = null;

      if (!device.LoadDevice())
      {
        return false;
      }

      scaleConfig = device.ReadGlobalConfig();
      weighingDataList = device.ReadFiles(scaleConfig);
      // A null result from the reader means reading the files failed.
      if (weighingDataList == null)
      {
        return false;
      }

      foreach (WeighingData weighingData in weighingDataList)
      {
        // Sample weights come in grams and are converted to each file's own unit, which may differ
        // from the global configuration's unit.
        weighingData.SampleList.Convert(WeightUnits.g, weighingData.ScaleConfig.Units.Units);
      }

      return true;
    }

    #region IDisposable Support
    /// <summary>
    /// Releases the implementation created in InitDevice, whatever the value of disposing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      device?.Dispose();
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
