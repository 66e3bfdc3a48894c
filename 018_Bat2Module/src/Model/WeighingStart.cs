using Bat2.Module.Extensions;
using SpanDex;

namespace Bat2.Module.Model
{
    /// <summary>
    /// Binary layout of the weighing start block, read and written field by field in declaration
    /// order; Read and Write must keep the same order as Size counts.
    /// </summary>
    public class WeighingStart
    {
        /// <summary>
        ///     Gibt an, ob die Preheating-Phase zurzeit Aktiv ist
        /// </summary>
        public byte Running { get; private set; }

        /// <summary>
        ///     Gibt an, ob die Waage sich für den Start des Wiegeprogramms im Standby-Modus befindet
        ///     und Ihr Anzeige im Wechsel der Uhrzeit und Batterieladzustandes entspricht.
        /// </summary>
        public byte WaitingForStart { get; private set; }

        /// <summary>
        ///     Test ob die Custom-Flock Funktion verwendet wird
        /// </summary>
        public byte UseFlock { get; private set; }

        /// <summary>
        ///     Aktuell verwendetetes Flock (0 - 10)
        /// </summary>
        public byte CurrentFlock { get; private set; }

        /// <summary>
        ///     Aktueller Tag des Wiegeprogramms
        /// </summary>
        public ushort CurveDayShift { get; private set; }

        /// <summary>
        ///     Aktuelles Datum und Uhrzeit
        /// </summary>
        public LongDateTime DateTime { get; private set; }

        public QuickWeighing QuickWeighing { get; private set; }

        /// <summary>
        ///     Aktuelle Uniformity-Range
        /// </summary>
        public byte UniformityRange { get; private set; }

        public byte Online { get; private set; }


        public WeighingStart()
        {
            this.DateTime = new LongDateTime();
            this.QuickWeighing = new QuickWeighing();
        }

        /// <summary>
        /// Six bytes are the four single-byte flags plus the big-endian CurveDayShift; the trailing
        /// ones are UniformityRange and Online.
        /// </summary>
        internal static int Size()
        {
            return 6 +
                   LongDateTime.Size() +
                   QuickWeighing.Size() +
                   1 +
                   1;
        }

        /// <summary>
        /// Field order here defines the wire format; reordering the initializer changes which bytes
        /// land in which property.
        /// </summary>
        internal static WeighingStart Read(ref SpanReader reader)
        {
            var model = new WeighingStart
            {
                Running = reader.ReadByte(),
                WaitingForStart = reader.ReadByte(),
                UseFlock = reader.ReadByte(),
                CurrentFlock = reader.ReadByte(),
                CurveDayShift = reader.ReadUInt16BigEndian(),
                DateTime = LongDateTime.Read(ref reader),
                QuickWeighing = QuickWeighing.Read(ref reader),
                UniformityRange = reader.ReadByte(),
                Online = reader.ReadByte()
            };
            return model;
        }

        /// <summary>
        /// Must mirror Read exactly, otherwise a written block is not read back to the same values.
        /// </summary>
        internal static void Write(WeighingStart self, ref SpanWriter writer)
        {
            writer.WriteByte(self.Running);
            writer.WriteByte(self.WaitingForStart);
            writer.WriteByte(self.UseFlock);
            writer.WriteByte(self.CurrentFlock);
            writer.WriteUInt16BigEndian(self.CurveDayShift);
            LongDateTime.Write(self.DateTime, ref writer);
            QuickWeighing.Write(self.QuickWeighing, ref writer);
            writer.WriteByte(self.UniformityRange);
            writer.WriteByte(self.Online);
        }
    }
}
