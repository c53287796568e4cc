// Stand-in for the peak model of the maker's WcfRawDataReaderService library, which is not to be
// had: a profile peak reduced to its intensity-weighted mean m/z and its highest intensity.
namespace WcfRawDataReaderService
{
    using System.Collections.Generic;
    using System.Linq;

    public class LcmsSample
    {
        public LcmsSample(double mz, double intensity)
        {
            Mz = mz;
            Intensity = intensity;
        }

        public double Mz { get; private set; }

        public double Intensity { get; private set; }
    }

    public class PeakModel
    {
        public float MZ { get; set; }

        public float Intensity { get; set; }
    }

    public class PeakModelBuilder
    {
        readonly List<LcmsSample> samples = new List<LcmsSample>();

        /// <summary>
        /// The flag's meaning is not known here: the only caller passes false, and it is ignored.
        /// </summary>
        public void Add(LcmsSample sample, bool unusedFlag)
        {
            samples.Add(sample);
        }

        public PeakModel CreatePeakModel()
        {
            var totalIntensity = samples.Sum(s => s.Intensity);
            return new PeakModel
            {
                MZ = (float)(samples.Sum(s => s.Mz * s.Intensity) / totalIntensity),
                Intensity = (float)samples.Max(s => s.Intensity),
            };
        }
    }
}
