/*
 * Carries the stored parts of one weighing: id, result type, record source, file, sample list,
 * scale config and note. The constructor sets all of them. Only the record source, sample list and
 * note can be replaced later. Weighing relies on the writable sample list to substitute an empty
 * list for manual weighings, and it reads ScaleConfig for units, uniformity range and histogram
 * settings.
 */
using Syvilin.Bat1.Library.Device.Models.Flag;

namespace Syvilin.Bat1.Library.Device.Models.Weighing
{
    using Syvilin.Bat1.Library.Device.Models.Files;

    public class WeighingData
    {
        private long id;

        public long Id { get { return this.id; } }

        private ResultType resultType;

        public ResultType ResultType { get { return this.resultType; } }

        private RecordSource recordSource;

        public RecordSource RecordSource
        {
            get { return recordSource; }
            set { recordSource = value; }
        }

        private Syvilin.Bat1.Library.Device.Models.Files.File file;

        public Syvilin.Bat1.Library.Device.Models.Files.File File { get { return this.file; } }

        private SampleList sampleList;
        /// <summary>
        /// Replacing this list does not refresh any results already built from it;
        /// Weighing.RecalculateResults must run again for that.
        /// </summary>
        public SampleList SampleList { get { return this.sampleList; } set { this.sampleList = value; } }

        private ScaleConfig scaleConfig;

        public ScaleConfig ScaleConfig { get { return this.scaleConfig; } }

        /// <summary>
        /// Optional note on CSV file, empty string if not default
        /// </summary>
        private string note;
        public string Note { get { return note; } set { note = value; } }

        public WeighingData(long id, ResultType resultType, RecordSource recordSource, Syvilin.Bat1.Library.Device.Models.Files.File file, SampleList sampleList,
            ScaleConfig scaleConfig, string note)
        {
            this.id = id;
            this.resultType = resultType;
            this.recordSource = recordSource;
            this.file = file;
            this.sampleList = sampleList;
            this.scaleConfig = scaleConfig;
            this.note = note;
        }
    }
}
