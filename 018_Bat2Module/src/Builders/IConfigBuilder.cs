/*
 * Declares the configuration setters shared by all versions, plus two version interfaces that
 * differ only in their SetGsmSendMidnight overload. The default argument values given here apply
 * only when a call goes through these interface types. ConfigBuilder's own methods declare no
 * defaults, so calls made on the class itself must pass every argument.
 */
using System;
using Bat2.Module.Model;
using Bat2.Module.Model.Enums;

namespace Bat2.Module.Builders
{
    public interface IConfigBuilder : IBuilder<ConfigSection>
    {
        void SetHistogramRange(byte range = 40);
        void SetUniformityRange(byte range = 10);
        void SetGsmCheckNumbers(bool checkNumbers = false);
        void SetGsmSendOnRequest(bool sendOnRequest = false);
        void SetGsmUse(bool use = false);
        void SetGsmNumbers(string[] gsmNumbers);
        void SetRs485Speed(Speed speed = Speed.S9600);
        void SetRs485Parity(Parity parity = Parity.Even);
        void SetRs485ReplyDelay(ushort replyDelay = 0);
        void SetRs485SilentInterval(byte silentInterval = 50);
        void SetRs485Protocol(Protocol protocol = Protocol.ModbusRtu);
        void SetMargin(byte above = 30, byte below = 20);
        void SetMarginMale(byte above = 30, byte below = 20);
        void SetFilter(byte filter = 12);
        void SetStabilizationRange(float stabilizationRange = 3.0f);
        void SetStabilizationTime(byte stabilizationTime = 3);
        void SetJumpMode(JumpMode jumpMode = JumpMode.Both);
        void SetAutoMode(AutoMode autoMode = AutoMode.WithGain);
        void SetUnits(Unit units = Unit.Kg);
        void SetBacklight(Backlight backlight = Backlight.On);
        void SetWeightCorrection(float correction = 0.0f, ushort day1 = 0, ushort day2 = 0);
        void SetFlock(Action<IFlockBuilder> build, int index = 0);
        /// <summary>
        /// No default here, so callers always name the hardware explicitly.
        /// </summary>
        void SetHwVersion(HwVersion version);
    }
    
    public interface IConfigBuilder11X : IConfigBuilder
    {
        void SetGsmSendMidnight(bool sendMidnight, byte period);
    }

    public interface IConfigBuilder15X : IConfigBuilder
    {
        /// <summary>
        /// Also used for 16x builders, since Create16x returns this interface.
        /// </summary>
        void SetGsmSendMidnight(bool sendMidnight, byte period1, ushort period1ToDay, byte period2, DateTime time);
    }
}
