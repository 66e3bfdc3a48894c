/*
 * Declares the operations a V7 device object offers for its name, configuration, clock, stored
 * weighing files, EEPROM image and logo, most of them reporting success as a bool, plus access to
 * the communication layer beneath them.
 */
using System;
using System.Collections.Generic;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;

namespace Syvilin.Bat1.Library.Device.V7
{
    /// <summary>
    ///     IBat1V7 interface
    /// </summary>
    public interface IBat1V7 : IDisposable
    {
        string ReadScaleName();
        bool SetScaleName(string name);
        bool IsSupported();
        ScaleConfig ReadGlobalConfig();
        bool LoadConfig();
        bool SaveDevice();
        /// <summary>
        /// Returns nothing, unlike the other setters, so callers get no success flag here.
        /// </summary>
        void WriteConfig(ScaleConfig scaleConfig);
        /// <summary>
        /// Reports success as a bool and hands the clock value back through the out parameter.
        /// </summary>
        bool GetDateTime(out DateTime dateTime);
        /// <summary>
        /// Takes no argument, so the implementation chooses the time it writes.
        /// </summary>
        bool SetDateTime();
        bool LoadDevice();
        List<WeighingData> ReadFiles(ScaleConfig scaleConfig);
        bool ClearAllFiles();
        bool ReadEeprom(string fileName);
        bool UploadLogo(byte[] data);
        bool WriteEeprom(string fileName);
        bool Check();

        /// <summary>
        ///     access function for the device communication
        /// </summary>
        global::Bat1.Definition.IBat1RwAction CommunicationLayer { get; }
    }
}
