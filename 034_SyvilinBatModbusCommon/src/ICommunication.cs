/*
 * Contract for a link that raises CommunicationCrashed on fatal errors and accepts updated
 * settings while running.
 */
using System;
using Syvilin.Bat.Modbus.Common.Parameters;

namespace Syvilin.Bat.Modbus.Common
{
    public interface ICommunication
    {
        event EventHandler CommunicationCrashed;

        void SetCommunicationParameters(CommunicationParameters communicationParams);
    }
}
